/*
 * Animates a single-shot weapon in the same pattern. The attacker plays its attack animation and
 * the weapon effect starts, aimed at the main target. After a 1 s lead-in, one ProcessTarget
 * coroutine is started for each target that is not really dormant. The targetsSync field counts
 * these coroutines. AnimateAttack waits out the rest of the animation, then waits until that count
 * reaches zero before it calls AttackFinished. Unlike the launcher subview,
 * ConfirmationTileChanged shows the affected tiles for any weapon.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class CMWeaponEventSubview : ActivateItemEventSubview {

    /// <summary>
    /// Number of target coroutines still running. ProcessTarget decrements it once, at its end.
    /// </summary>
    private int targetsSync = 0;
    
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        AttackTarget mainTarget = attackEvent.MainTarget;
        UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
        
        float length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon).length;
        float beforeLength = 1f;
        
        CMWeaponFX fx = um.WeaponManager.GetWeaponFX<CMWeaponFX>(attackEvent.Weapon);
        if (fx) {
            // The effect gets beforeLength, so its timing lines up with the 1 s wait that follows.
            fx.Activate(mainTarget, beforeLength, 1.6f);
        }
        
        // For example, a 2.4 s attack animation leaves 1.4 s after impact.
        float afterLength = length - beforeLength;

        yield return new WaitForSeconds(beforeLength);

        targetsSync = 0;
        int targetsKilled = 0;
        foreach (AttackTarget target in attackEvent.Targets){
            // Really dormant units are skipped: they are not counted and get no coroutine.
            if (target.IsUnit() && target.Unit.ReallyDormant){
                continue;
            }

            targetsSync++;
            if(target.Killed && target.IsUnit() && target.Unit.Faction == UnitFaction.Faction2) {
                targetsKilled++;
            }
            EventManager.Instance.StartCoroutine(ProcessTarget(target));
        }
        // The voice-over plays at impact, as soon as the target coroutines have started.
        if(targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        
        yield return new WaitForSeconds(afterLength);

        // Checks once per frame until every target coroutine has finished.
        while (targetsSync > 0) {
            yield return 1;
        }

        AttackEventView.AttackFinished(attackEvent);
    }
    
    private IEnumerator ProcessTarget(AttackTarget target) {
        if(target.IsUnit()) {
            UnitManager targetUM = UnitManager.GetInstance(target.Unit);
        
            if (target.Killed) {
                // A killed Faction2 unit gets an explosion hit at once.
                if(target.Unit.Faction == UnitFaction.Faction2) {
                    Hashtable data = new Hashtable();
                    data[GenestealerHitHandler.ExplosionAttack] = true;
                    targetUM.Hit(null, null, data);
                } else {
                    // Other deaths start their animation and wait for its full length.
                    float length = targetUM.Animator.CrossFade(AnimationActions.DeathByHF).length;
                    targetUM.Animator.Animate = false;
                    targetUM.OnDeathAnimation();
                    yield return new WaitForSeconds(length);
                }
            } else {
                // Only visible Faction2 survivors react. They wound or dodge, then idle is queued
                // and their burn is turned off.
                if(target.Unit.Faction == UnitFaction.Faction2 &&  target.Unit.Visibility == UnitVisibility.Visible) {
                    float length = 0;
                    AnimationActions animation = (target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge);
                    length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
                    targetUM.Animator.AnimateIdleQueued(0.4f, QueueMode.CompleteOthers);
                    targetUM.Animator.SkipDefaultIdle();
                    targetUM.DeactivateBurn();
                    yield return new WaitForSeconds(length);
                }
            }
        } else {
            if(target.Killed) {
                // A destroyed door plays its destruction after a 0.4 s delay.
                yield return new WaitForSeconds(0.4f);
                DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
                doorView.PlayDestroy();
            }
        }
        targetsSync--;
        yield break;
    }
    
    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, System.Collections.ArrayList usableTiles, SHTileModel targetTile){
        SHWeapon weapon = selectedUnitItem as SHWeapon;
        
        // There is no weapon-kit check here, so every weapon shows its affected tiles.
        System.Collections.ArrayList affectedTiles = weapon.GetAffectedTiles(targetTile);
        ViewManager.Instance.SelectFlameRange(weapon.GetUnit().SafeTile, affectedTiles, weapon.GetTemplateId(), weapon.GetUnit().Angle);
    }
}
