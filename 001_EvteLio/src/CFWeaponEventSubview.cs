/*
 * Animates a melee attack in one of two ways. A non-unit target or a dormant unit gets an object
 * fight at a random scale. Any other unit gets a full melee fight followed by the melee-finished
 * step. In both cases the processing-finished message is sent to the default combat view queue at
 * the end.
 */
using System.Collections;
using EvteLio.Helpers;
using GarroTix.Core;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class CFWeaponEventSubview : ActivateItemEventSubview {
           
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        if (!attackEvent.MainTarget.IsUnit() || (attackEvent.MainTarget.IsUnit() && attackEvent.MainTarget.Unit.Dormant)) {            
                        
            // A random value from 1.17 to 3.26 divided by 6 gives a scale of about 0.195 to 0.543,
            // which is passed to the object fight.
            float time = UnityEngine.Random.Range(1.17f, 3.26f);
            float scale = time / 6f;
            
            yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeObjectFight(attackEvent, scale));
        } else {
            yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeFightFull(attackEvent));
            yield return EventManager.Instance.StartCoroutine(AttackEventView.AttackMeleeFinished(attackEvent));
        }
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
    }
}
