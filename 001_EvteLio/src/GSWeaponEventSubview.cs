/*
 * Animates a melee attack by this weapon's user. A missing event or main target is logged and
 * reported finished straight away, and a non-unit target gets the object-fight animation. A unit
 * target points the POV camera at the target, or at the attacker's killer when set, hides the
 * weapon widget and plays flesh hook, feeder tendrils or the full melee fight.
 */
using System.Collections;
using EvteLio.Helpers;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

public class GSWeaponEventSubview : ActivateItemEventSubview {
    public override IEnumerator AnimateAttack(GarroTix.NetworkedCombatSystem.AttackEvent attackEvent) {
		if (attackEvent == null || attackEvent.MainTarget == null) {
			// Any exception raised while logging is swallowed, so AttackFinished below is still
			// reached.
			try {
				Debug.LW("Error in attackEvent + maintarget: " + attackEvent + " - " + attackEvent.MainTarget);
				if (attackEvent != null) {
					Debug.LW("Unit: " + attackEvent.Attacker + " - " + attackEvent.Weapon);
				}

				if (attackEvent != null && attackEvent.Attacker != null && attackEvent.Weapon != null) {
					Debug.LW("Unit: " + attackEvent.Attacker.Id + " - " + attackEvent.Weapon.Name);
				}
			} catch { }

			AttackEventView.AttackFinished(attackEvent);
			yield break;
		}

		if (!attackEvent.MainTarget.IsUnit())
			yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeObjectFight(attackEvent));
		else {
            SHUnit povTarget = attackEvent.MainTarget.Unit;
            // When the attacker has a killer, the camera follows that unit instead of the main
            // target.
            if(attackEvent.Attacker.Killer != null){
                povTarget = attackEvent.Attacker.Killer;
            }
            EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.TargetUnit = povTarget;
            EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.HideWeaponWidget();

            if(attackEvent.SpecialType == GarroTix.NetworkedCombatSystem.AttackEvent.SpecialAttackType.FleshHook){
                yield return EventManager.Instance.StartCoroutine(AnimationHelper.FleshHookAttack(attackEvent));
            }else if(attackEvent.SpecialType == GarroTix.NetworkedCombatSystem.AttackEvent.SpecialAttackType.FeederTendrils){
                yield return EventManager.Instance.StartCoroutine(AnimationHelper.FeederTendrilsAttack(attackEvent));
            }else{
                // A plain melee fight ends with the melee-finish step and EventProcessingFinished.
                // It then returns without calling AttackFinished or disabling the camera.
                yield return EventManager.Instance.StartCoroutine(AnimationHelper.MeleeFightFull(attackEvent));

                yield return EventManager.Instance.StartCoroutine(AttackEventView.AttackMeleeFinished(attackEvent));
                MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
                yield break;
            }

            // After a special attack, the POV camera is disabled only if it still targets the unit
            // set above.
            if(EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.TargetUnit != null && EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.TargetUnit == povTarget)
                EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.enabled = false;
        }
        AttackEventView.AttackFinished(attackEvent);
    }
}
