/*
 * Animates a missile launcher attack. The attacker plays its attack animation, and the weapon
 * effect is launched at the target tile. After a 1.1 s lead-in, one ProcessTarget coroutine is
 * started for each target that is not really dormant, and these handle both units and doors. The
 * targetsSync field counts the coroutines still running. AnimateAttack waits out the rest of the
 * animation, then waits until that count reaches zero before it calls AttackFinished.
 * ConfirmationTileChanged previews the affected tiles only for weapons that can fire frag
 * missiles.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class CMLWeaponEventSubview : ActivateItemEventSubview {
    
    /// <summary>
    /// Number of target coroutines still running. ProcessTarget decrements it once, at its single
    /// end.
    /// </summary>
    private int targetsSync = 0;
    
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
        SHWeapon weapon = attackEvent.Weapon;
        
        float length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, weapon).length;
        
        float beforeLength = 1f;
        
        // True for the frag-only and the frag-plus-krak launcher kits.
        bool frag = weapon.Id == WeaponKitID.CycloneMissileLauncherFrag.ToString() || weapon.Id == WeaponKitID.CycloneMissileLauncherFragKrak.ToString();

        CMLWeaponFX fx = um.WeaponManager.GetWeaponFX<CMLWeaponFX>(attackEvent.Attacker.GetWeapon(2));
        // If there is no effect component, the missiles are not shown, but the timing and the
        // target processing still run.
        if (fx) {

            SHTileModel targetTile = attackEvent.TargetTile;
            Grid grid = GameManager.Instance.Grid;
            Vector3 targetPos = grid.GetTile(targetTile.Id).GetObjectPosition();
            fx.SetTarget(targetTile);
            
            // True only for a single-warhead kit, either frag or krak. The combined frag-plus-krak
            // kit gives false here.
            bool singleType = weapon.Id == WeaponKitID.CycloneMissileLauncherFrag.ToString() || weapon.Id == WeaponKitID.CycloneMissileLauncherKrak.ToString();
            fx.Activate(1f, 1.6f, targetPos, 0.4f, singleType, frag, attackEvent.FlamedTiles);
        }
        
        beforeLength = 1.1f;
        // The time that follows impact. For example, a 2.5 s attack animation leaves 1.4 s.
        float afterLength = length - beforeLength;

        yield return new WaitForSeconds(beforeLength);

        targetsSync = 0;
        int targetsKilled = 0;
        foreach (AttackTarget target in attackEvent.Targets) {
            // Really dormant units are skipped: they are not counted and get no coroutine.
            if (target.IsUnit() && target.Unit.ReallyDormant){
                continue;
            }

            targetsSync++;
            // Only killed Faction2 units count towards the kill voice-over.
            if(target.Killed && target.IsUnit() && target.Unit.Faction == UnitFaction.Faction2) {
                targetsKilled++;
            }
            EventManager.Instance.StartCoroutine(ProcessTarget(target));
        }

            
        // The voice-over plays at impact, before the rest of the animation.
        if(targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        yield return new WaitForSeconds(afterLength);

        // Checks once per frame until every target coroutine has decremented the counter.
        while (targetsSync > 0) {
            yield return 1;
        }
        AttackEventView.AttackFinished(attackEvent);
    }
    
    private IEnumerator ProcessTarget(AttackTarget target) {
        
        if(target.IsUnit()) {
            UnitManager targetUM = UnitManager.GetInstance(target.Unit);
        
            if (target.Killed) {
                // A killed Faction2 unit gets an explosion hit at once, with no wait.
                if(target.Unit.Faction == UnitFaction.Faction2) {
                    Hashtable data = new Hashtable();
                    data[GenestealerHitHandler.ExplosionAttack] = true;
                    targetUM.Hit(null, null, data);
                } else {
                    // Other deaths play their animation to the end before animation is stopped.
                    float length = targetUM.Animator.CrossFade(AnimationActions.DeathByHF).length;
                    targetUM.OnDeathAnimation();
                    yield return new WaitForSeconds(length);
                    targetUM.Animator.Animate = false;
                }
                
            } else {
                // Only visible Faction2 survivors react. They wound or dodge, then idle is queued,
                // their burn is turned off and a hit or miss popup is shown.
                if(target.Unit.Faction == UnitFaction.Faction2 &&  target.Unit.Visibility == UnitVisibility.Visible) {
                    float length = 0;
                    AnimationActions animation = (target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge);
                    length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
                    targetUM.Animator.AnimateIdleQueued(0.4f, QueueMode.CompleteOthers);
                    targetUM.Animator.SkipDefaultIdle();
                    targetUM.DeactivateBurn();
                    if (target.Wounded) {
                        WeaponSubHelper.ShowHitPopup(target.Unit);
                    } else {
                        WeaponSubHelper.ShowMissPopup(target.Unit);
                    }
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

        // Weapons without a frag missile get no preview.
        if(!WeaponKitHelper.HasCycloneFragMissile(weapon.Id)) {
            return;
        }
        
        System.Collections.ArrayList affectedTiles = weapon.GetAffectedTiles(targetTile);
        ViewManager.Instance.SelectFlameRange(weapon.GetUnit().SafeTile, affectedTiles, weapon.GetTemplateId(), weapon.GetUnit().Angle);
    }
}
