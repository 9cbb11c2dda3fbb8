/*
 * Animates a ranged weapon attack. It starts the attack animation and the weapon effect for
 * OverwatchAttackLength seconds, then resolves the targets after 0.55 s through
 * AttackTargetsProcessor. A surviving unit target shows a hit or a miss. After the remaining 1.05
 * s it returns to idle and waits for all target processing.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

public class HBWeaponEventSubview : ActivateItemEventSubview {
    /// <summary>
    /// Total attack time in seconds; 0.55 s of it passes before targets are processed and 1.05 s
    /// after.
    /// </summary>
    public const float OverwatchAttackLength = 1.6f;
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
        um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon);
        float beforeLength = 0.55f;        
        HBWeaponFX fx = um.WeaponManager.GetWeaponFX<HBWeaponFX>(attackEvent.Weapon);

        // A missing effect is logged, but the attack still runs without weapon visuals.
        if (fx == null) {
            Debug.LogError("Effect HBWeaponFX is missing on this weapon: " + attackEvent.Weapon.Id);
        }

        if (fx) {
            AttackTarget mainTarget = attackEvent.MainTarget;            
            fx.SetTarget(mainTarget);
            fx.Activate(0.05f, OverwatchAttackLength, attackEvent.Jammed);            
        }        
        
        float afterLength = OverwatchAttackLength - beforeLength;
		yield return new WaitForSeconds(beforeLength);
        AttackTargetsProcessor targetsProcessor = new AttackTargetsProcessor(attackEvent);
        targetsProcessor.Process(true);

        // Wounded surviving units show a hit, and unwounded ones a miss.
        if (fx && attackEvent.MainTarget.IsUnit() && !attackEvent.MainTarget.Killed) {
            if (attackEvent.MainTarget.Wounded) {
                fx.Hit(attackEvent.TargetTile);
            } else {
                fx.Miss(attackEvent.TargetTile);
            }
        }
		
        yield return new WaitForSeconds(afterLength);
        um.Animator.AnimateIdleQueued(0.4f, QueueMode.PlayNow);
        yield return EventManager.Instance.StartCoroutine(targetsProcessor.WaitForAll());        
        
        if (fx) {
            fx.ClearTarget();
        }
        
        // Overwatch attacks do not report AttackFinished here.
        if(!attackEvent.Overwatch) AttackEventView.AttackFinished(attackEvent);
    }
}
