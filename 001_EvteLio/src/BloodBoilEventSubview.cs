/*
 * Plays the casting side of an area psychic attack and each target's reaction to it. The attacker
 * starts its cast animation, sound and caster effect, and after a fixed 1.1 s lead-in the area
 * effect is spawned. One ProcessTarget coroutine is then started for each eligible unit, and they
 * all run in parallel. The targetsSync field counts the coroutines still running. AnimateAttack
 * waits out the rest of the cast, then waits until that count reaches zero before it calls
 * AttackFinished.
 */
using System.Collections;
using System.Collections.Generic;
using EvteLio.Helpers;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

public class BloodBoilEventSubview : ActivateItemEventSubview {
    
    /// <summary>
    /// Number of target coroutines still running. Every ProcessTarget decrements it exactly once,
    /// on either exit path; a missed decrement would leave AnimateAttack waiting forever.
    /// </summary>
    private int targetsSync = 0;
    
    public override IEnumerator AnimateAttack(AttackEvent attackEvent){
        UnitManager unitManager = UnitManager.GetInstance(attackEvent.Attacker);
        // The full cast length. The 1.1 s lead-in is subtracted from it further down.
        float actionLength = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f).length;

        if (AudioHandler.Instance != null) {
            AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);
        }
        
        InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.bloodBoilCasterPrefab, 6, attackEvent.Attacker.SafeTile);

        yield return new WaitForSeconds(1.1f);
        InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.bloodBoilAreaPrefab, 2.5f, attackEvent.TargetTile);

        // Reset for each attack, because the field is kept on the subview from one attack to the
        // next.
        targetsSync = 0;
        int targetsKilled = 0;
        foreach (AttackTarget target in attackEvent.Targets){
            // Non-unit targets and Broodlords are skipped completely: they are not counted and get
            // no coroutine.
            if (!target.IsUnit()) {
                continue;
            }

            if (target.Unit.ClassID == UnitClassID.Broodlord) {
                continue;
            }

            targetsSync++;
            if (target.Killed) {
                targetsKilled++;
            }
            // Started on the event manager and not awaited, so all targets react at the same time.
            EventManager.Instance.StartCoroutine(ProcessTarget(target));
            
        }

        // Cast time left after the lead-in. For example, a 3.0 s animation leaves 1.9 s, and a 0.8
        // s animation is clamped to 0.
        actionLength = Mathf.Clamp(actionLength - 1.1f, 0, 10);
        
        yield return new WaitForSeconds(actionLength);
        
        if(targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        // Checks once per frame until every target coroutine has finished.
        while (targetsSync > 0) {
            yield return 1;
        }

        AttackEventView.AttackFinished(attackEvent);
    }

    private IEnumerator ProcessTarget(AttackTarget target) {
        UnitManager targetUM = UnitManager.GetInstance(target.Unit);
        // True when this attack did not kill the unit but the unit is already dead. Such a unit
        // gets no boil effect, but it still plays a death below.
        bool killedByAcidMaw = !target.Killed && target.Unit.IsDead();
        bool faction1 = targetUM.Unit.Faction == UnitFaction.Faction1;
        
        if (!killedByAcidMaw) {
            InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.bloodBoilGSPrefab, 2.7f, target.Unit.SafeTile);
        }
        
        // A random delay of 0 to 0.5 s, so that the targets do not react in lockstep.
        float wait = UnityEngine.Random.value * 0.5f;
        yield return new WaitForSeconds(wait);
        targetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);

        // Blips are only revealed. They still decrement the counter before they leave.
        if (target.Unit.ClassID == UnitClassID.Blip) {
            targetsSync--;
            yield break;
        }

        if (target.Killed || killedByAcidMaw) {
            targetUM.StopEffects();

            if (target.Unit.Faction == UnitFaction.Faction1) {
                float length = targetUM.Animator.CrossFade(faction1 ? AnimationActions.DeathByPSI : AnimationActions.DeathByPSI, 0, 0.2f).length;
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
                yield return new WaitForSeconds(length);
            
            } else {
                // Deaths of units outside Faction1 play the boil effect, a second random delay and
                // the psychic death animation, then an explosion hit after 2 s.
                targetUM.ActivateBoilGenestealer(3.5f);
            
                float randomWaitTime = UnityEngine.Random.value * 0.5f;
                yield return new WaitForSeconds(randomWaitTime);
                targetUM.Animator.CrossFade(AnimationActions.DeathByPSI, 0, 0.2f);
                
                yield return new WaitForSeconds(2f);
                Hashtable data = new Hashtable();
                data[GenestealerHitHandler.ExplosionAttack] = true;
                targetUM.Hit(null, null, data);    
            }
        } else {
            // A survivor reacts only if it is neither Faction1 nor dormant. A wounded unit plays
            // the wound animation and any other unit dodges; idle is queued afterwards.
            if (!faction1 && !targetUM.Unit.Dormant) {
                float length = 0;
                AnimationActions animation = (target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge);
                length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
                targetUM.Animator.AnimateIdleQueued(0.4f, QueueMode.CompleteOthers);
                targetUM.Animator.SkipDefaultIdle();

                yield return new WaitForSeconds(length);
            }
        }
        targetsSync--;
        yield break;
    }
    
    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        // Previews the psychic area around the newly chosen target tile.
        ArrayList area = BloodBoilAction.GetAreaTiles(targetTile);
        ViewManager.Instance.SelectPsiAreaRange(targetTile, area, FireTemplateId.BloodBoil);
    }
}
