using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using System.Collections;

/// <summary>
/// DeployPositionPlacedEventView. Custom visual resolution for DeployPositionPlacedEvent.
/// </summary>
public class DeployPositionPlacedEventView : EventView
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    public DeployPositionPlacedEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent e)
    {
        DeployPositionPlacedEvent evt = e as DeployPositionPlacedEvent;
        EventManager.Instance.StartCoroutine(Process(evt));
    }

    /// <summary>
    /// Default event processing procedure.
    /// </summary>
    private IEnumerator Process(DeployPositionPlacedEvent evt)
    {
        // Yielding delays completion by one frame, so the next event never starts in the same
        // frame as this one.
        yield return 1;
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
    }
}
