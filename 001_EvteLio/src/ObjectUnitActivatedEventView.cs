/*
 * Places an activated object unit on its safe tile and applies per-type setup before finishing.
 * The view jumps straight to the tile's object position and any equipment effects start. Scanner,
 * teleport and sentry gun types then get perception, rotation or deployment handling. Only the
 * sentry gun path waits, for its Deploy clip, before EventProcessingFinished.
 */
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Game;
using System.Collections;
using UnityEngine;

/// <summary>
/// ObjectUnitActivatedEventView. Custom visual resolution for ObjectUnitActivatedEvent.
/// </summary>
public class ObjectUnitActivatedEventView : EventView
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    public ObjectUnitActivatedEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent evt)
    {
        ObjectUnitActivatedEvent objectUnitEvent = evt as ObjectUnitActivatedEvent;
        EventManager.Instance.StartCoroutine(Process(objectUnitEvent));
    }

    private IEnumerator Process(ObjectUnitActivatedEvent objectUnitEvent)
    {
        SHUnit unit = objectUnitEvent.ObjectUnit;
        UnitManager unitUM = UnitManager.GetInstance(unit);

        SHTileModel safeTile = unit.SafeTile;
        Vector3 endPos = safeTile.View.GetObjectPosition();
        // Set directly, with no movement animation.
        unitUM.transform.position = endPos;

		UnitEquipmentFX equipmentFX = unitUM.GetComponent<UnitEquipmentFX>();
		if (equipmentFX != null)
		{
			equipmentFX.Activate();
		}
		
        if (unit.SHID == UnitSHID.ServoSkullScanner)
        {
            unitUM.ConfigurePerceptionIndicator(GameConstants.ServoSkullScannerPerceptionRange);
        }
        
        if (unit.SHID == UnitSHID.TeleportDeployOther)
        {
            Transform soldier = unitUM.transform.Find("soldier");
            if (soldier != null)
            {
                // Turns the "soldier" child 270 degrees about the up axis. Units without that
                // child are left as they are.
                soldier.localRotation = Quaternion.AngleAxis(270.0f, Vector3.up);
            }
        }
        
        // Play tarantula gun deployment.
        if (unit.SHID == UnitSHID.TarantulaSentryGun ||
            unit.SHID == UnitSHID.TarantulaSentryGunHigh)
        {
            unitUM.Animator.Stop();
            unitUM.UpdateAngle();

	        // The wait matches the Deploy clip length. The indicator then uses the unit's own
	        // PerceptionRange, unlike the scanner's fixed constant.
	        float length = unitUM.Animator.Play(AnimationActions.Deploy).length;
	        yield return new WaitForSeconds(length);
			unitUM.Animator.AnimateIdleQueued(0.4f, QueueMode.PlayNow);
            unitUM.ConfigurePerceptionIndicator(unit.PerceptionRange);
        }
		
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, objectUnitEvent);
    }
}
