/*
 * Animates a melee weapon attack. A non-unit or dormant main target gets the object fight with a
 * 0.4 value. Any other target gets the full melee fight, followed by AttackMeleeFinished.
 * Completion is sent through MessageBroker.
 */
using UnityEngine;
using System.Collections;
using EvteLio.Helpers;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

public class PFWeaponEventSubview : ActivateItemEventSubview
{	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		if (attackEvent.Weapon != null && attackEvent.Weapon.Id == WeaponKitID.Narthecium.ToString())
			CombatVFXModule.Instance.MeleeFieldVfxEnabled = false;

		if (!attackEvent.MainTarget.IsUnit() || (attackEvent.MainTarget.IsUnit() && attackEvent.MainTarget.Unit.Dormant)) {
			yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeObjectFight(attackEvent, 0.4f));
		}
		else {
			yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeFightFull(attackEvent));
			yield return EventManager.Instance.StartCoroutine(AttackEventView.AttackMeleeFinished(attackEvent));
		}

		// Set back to true after every attack, whether or not the Narthecium check turned it off.
		CombatVFXModule.Instance.MeleeFieldVfxEnabled = true;

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
	}
}
