/*
 * Animates a door opened or closed by a unit. Any other object, a jammed door or a door with no
 * DoorComp view finishes at once. The view is found by the door's ClientID through the scene's ID
 * manager. During movement the open/close coroutine is started but not awaited. Otherwise the
 * event finishes only after it ends.
 */
using Game;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;
using UnityEngine;

/// <summary>
/// ObjectUsedEventView. Custom visual resolution for ObjectUsedEvent.
/// </summary>
public class ObjectUsedEventView : EventView
{
    /// <summary>
    /// Internal ObjectUsedEvent field.
    /// </summary>
    private ObjectUsedEvent objectUsedEvent;

    /// <summary>
    /// Class constructor.
    /// </summary>
    public ObjectUsedEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent evt)
    {
        this.objectUsedEvent = evt as ObjectUsedEvent;
        SHDoor door = this.objectUsedEvent.UsedObject as SHDoor;
        if (door != null)
        {
            SHUnit unit = this.objectUsedEvent.Unit as SHUnit;
            EventManager.Instance.StartCoroutine(this.ProcessDoorActivation(door, unit));
        }
        else
        {
            EventManager.Instance.EventFinished(this.objectUsedEvent);
        }
    }

    /// <summary>
    /// Closes/Opens a certain door.
    /// </summary>
    private IEnumerator ProcessDoorActivation(SHDoor door, SHUnit unit)
    {
        // A jammed door plays nothing.
        if (door.Jammed)
        {
            EventManager.Instance.EventFinished(this.objectUsedEvent);
            yield break;
        }

        DoorComp doorView = SceneManager.Instance.IDManager.GetObject(door.ClientID) as DoorComp;
        if (doorView == null)
        {
            Debug.LogError("Cannot find Door view object for the door with id: " + door.ClientID + "! Poke Sam !");
            EventManager.Instance.EventFinished(this.objectUsedEvent);
            yield break;
        }

        if (objectUsedEvent.DuringMovement)
        {
            Player player = SHTurnController.Instance.GetCurrentPlayer();
            
            // Example: a remote Faction2 player's hidden unit opening a door mid-move, with no
            // involuntary reveal, sets Animating false. Every other case sets it true.
            if (!objectUsedEvent.InvoluntaryRevealingHappened &&
                !player.BelongsToMe() &&
                player.Faction == UnitFaction.Faction2 &&
                unit.Visibility == UnitVisibility.Hidden)
            {
                doorView.Animating = false;
            }
            else
            {
                doorView.Animating = true;
            }

            // Not yielded, so EventFinished below runs without waiting for the door.
            doorView.StartCoroutine(doorView.PlayOpenCloseCoroutine(door.Opened));
        }
        else
        {
            doorView.Animating = true;
            yield return doorView.StartCoroutine(doorView.PlayOpenCloseCoroutine(door.Opened));
        }
        EventManager.Instance.EventFinished(this.objectUsedEvent);
    }
}
