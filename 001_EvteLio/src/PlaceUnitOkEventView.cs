/*
 * Finishes a unit placement result, with a camera step only for AI units. A null unit or a
 * player-controlled unit finishes at once. An AI unit that is not free first sends ExitActionCam.
 * Every path sends exactly one EventProcessingFinished.
 */
using Game;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using System.Collections;

/// <summary>
/// PlaceUnitOkEventView. Custom visual resolution for PlaceUnitOkEvent.
/// </summary>
public class PlaceUnitOkEventView : EventView
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    public PlaceUnitOkEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent e)
    {
        PlaceUnitOkEvent evt = e as PlaceUnitOkEvent;
        if (evt.Unit == null)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        }
        else if (evt.Unit.Controller == UnitControllerType.AI)
        {
            EventManager.Instance.StartCoroutine(this.ProcessAI(evt));
        }
        else
        {
            EventManager.Instance.StartCoroutine(this.ProcessPlayer(evt));
        }
    }

    private IEnumerator ProcessAI(PlaceUnitOkEvent evt)
    {
        CameraEvent camEvent = new CameraEvent();
        // A free AI unit skips the camera step. The empty CameraEvent is only the payload for
        // ExitActionCam.
        if (evt.Unit.IsFree())
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
            yield break;
        }
        
        MessageBroker.Instance.SendMessage(CameraEventQueues.Default, this, CameraEventMessages.ExitActionCam, camEvent);
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
    }

    private IEnumerator ProcessPlayer(PlaceUnitOkEvent evt)
    {
        // Sent on the coroutine's first step, so nothing is waited for.
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        yield break;
    }
}
