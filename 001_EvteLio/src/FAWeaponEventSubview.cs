/*
 * Animates a melee attack. A non-unit or dormant main target gets the object-fight animation, and
 * any other unit gets the full melee fight followed by the melee-finish step. Either way,
 * EventProcessingFinished is then sent for the event.
 */
using System.Collections;
using EvteLio.Helpers;
using GarroTix.Core;

public class FAWeaponEventSubview : ActivateItemEventSubview {
    public override IEnumerator AnimateAttack(GarroTix.NetworkedCombatSystem.AttackEvent attackEvent) {
        if (!attackEvent.MainTarget.IsUnit() || (attackEvent.MainTarget.IsUnit() && attackEvent.MainTarget.Unit.Dormant))
            yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeObjectFight(attackEvent));
        else {
            yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeFightFull(attackEvent));

            yield return EventManager.Instance.StartCoroutine(AttackEventView.AttackMeleeFinished(attackEvent));
        }
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
    }
}
