/*
 * Animates an attack from a weapon that can be volatile and can explode. The attacker plays its
 * animation and effect, with a 1 s lead-in, only when VolatileStart is set. Otherwise both lengths
 * stay at zero and the target is handled at once. ProcessTarget and Idle are started on the event
 * manager and not awaited, so AttackFinished does not wait for them. When the event says the
 * weapon exploded, ProcessMalfunction plays the explosion and kills ExplodedTargets, and a 4 s
 * wait is added before AttackFinished.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class CPWeaponEventSubview : ActivateItemEventSubview {
    
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        AttackTarget target = attackEvent.MainTarget;
        UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
        bool volatileStart = attackEvent.VolatileStart;
        bool volatileEnd = attackEvent.VolatileEnd;
        
        float length = 0;
        float beforeLength = 0;        
        
        CPWeaponFX fx = um.WeaponManager.GetWeaponFX<CPWeaponFX>(attackEvent.Weapon);

        if (volatileStart) {
            length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon).length;
            beforeLength = 1f;
            
            if (fx) {
                fx.Activate(0.6f, 1.6f, attackEvent.VolatileTargets);
            }
        }
     
        // For example, a 2.0 s attack animation gives 1.0 s. Without VolatileStart the value is 0.
        float afterLength = length - beforeLength;
        
        yield return new WaitForSeconds(beforeLength);
        
        // ProcessTarget has no waits, and Unity runs a coroutine until its first yield, so every
        // reaction is applied during this call.
        EventManager.Instance.StartCoroutine(ProcessTarget(target, attackEvent, volatileEnd));

        if (volatileStart) {
            // Idle is scheduled only when the attacker animated.
            EventManager.Instance.StartCoroutine(Idle(um, attackEvent, fx, afterLength));
        }
        
        if (attackEvent.Exploded) {
            ProcessMalfunction(um, fx, attackEvent);
            yield return new WaitForSeconds(4f);
        }
        AttackEventView.AttackFinished(attackEvent);
    }

    private static IEnumerator Idle(UnitManager um, AttackEvent attackEvent, CPWeaponFX fx, float waitTime) {
        
        // Returns to idle 0.5 s before the attack animation ends. For example, 1.0 s of remaining
        // time waits 0.5 s.
        yield return new WaitForSeconds(waitTime - 0.5f);
        um.Animator.AnimateIdle(0.4f, true);
        um.Animator.SkipDefaultIdle();
        if (fx) {
            fx.ClearTarget();
        }
    }
    
    private static IEnumerator ProcessTarget(AttackTarget target, AttackEvent attackEvent, bool volatileEnd)
    {
        if (target.IsUnit()) {
            UnitManager targetUM = UnitManager.GetInstance(target.Unit);

            if (target.Killed) {
                if (target.Unit.Faction == UnitFaction.Faction2){
                    // Killed blips get no animation or hit.
                    if(target.Unit.ClassID != UnitClassID.Blip) {
                        targetUM.Animator.CrossFade(AnimationActions.DeathBySB);
                        targetUM.Animator.Animate = false;
                        targetUM.OnDeathAnimation();
                        System.Collections.Hashtable hitData = new System.Collections.Hashtable();
                        // Death variant 2 sets the head-explosion flag in the hit data.
                        if(targetUM.Animator.ChoosenVariant == 2) {
                            hitData[GenestealerHitHandler.HeadExplodes] = true;
                        }                       
                        targetUM.Hit(attackEvent.Attacker, attackEvent.Weapon, hitData);
                    }
                } else {
                    targetUM.Animator.CrossFade(AnimationActions.Death);
                    targetUM.Animator.Animate = false;
                    targetUM.OnDeathAnimation();   
                }
            } else {
                if(target.Unit.Faction == UnitFaction.Faction2) {
                    if(target.Unit.ClassID != UnitClassID.Blip) {
                        if(!target.Unit.Dormant) {
                            // Survivors react only when VolatileEnd is set, and only if they are
                            // Faction2, not blips and not dormant.
                            if(volatileEnd) {
                                AnimationActions animation = (target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge);
                                targetUM.Animator.CrossFade(animation);
                                targetUM.Animator.CrossFadeQueued(AnimationActions.Los_Idle, 0.4f, QueueMode.CompleteOthers);
                                targetUM.Animator.SkipDefaultIdle();
                            }
                        }
                    }
                }
            }
             
        } else {
            // Doors are destroyed at once, with no delay.
            if(target.Killed) {
                DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
                doorView.PlayDestroy();
            }
        }
        yield break;
    }

    /// <summary>
    /// Runs synchronously; the caller adds the 4 s wait after it.
    /// </summary>
    private static void ProcessMalfunction(UnitManager unitManager, CPWeaponFX fx, AttackEvent attackEvent) {

        if (fx) {
            fx.Explode();
        }
        
        // Each exploded unit target plays the plain Death animation, whatever its faction. Any
        // target that is not a unit is treated as a door.
        foreach (AttackTarget target in attackEvent.ExplodedTargets) {
            if (target.IsUnit()) {
                UnitManager targetUM = UnitManager.GetInstance(target.Unit);
                targetUM.Animator.CrossFade(AnimationActions.Death);
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
            } else {
                DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
                doorView.PlayDestroy();
            }
        }
    }
}
