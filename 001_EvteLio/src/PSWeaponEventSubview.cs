/*
 * Animates a melee weapon attack. A non-unit or dormant main target gets the object fight with a
 * 0.2 value. Any other unit gets the full melee fight and then AttackMeleeFinished. Completion is
 * sent as EventProcessingFinished through MessageBroker.
 */
using UnityEngine;
using System.Collections;
using EvteLio.Helpers;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using System.Collections.Generic;


public class PSWeaponEventSubview : ActivateItemEventSubview
{	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		if (!attackEvent.MainTarget.IsUnit() || (attackEvent.MainTarget.IsUnit() && attackEvent.MainTarget.Unit.Dormant)) {
			yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeObjectFight(attackEvent, 0.2f));
		}
		else {
			yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeFightFull(attackEvent));
			yield return EventManager.Instance.StartCoroutine(AttackEventView.AttackMeleeFinished(attackEvent));
		}

		// Sent after either branch, once the fight coroutines have ended.
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
	}
}
