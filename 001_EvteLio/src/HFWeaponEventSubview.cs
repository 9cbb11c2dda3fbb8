/*
 * Animates flamer attacks and several burn cases. AnimateAttack sends zone-flamed events to
 * ProcessZoneFlamed and move or fire-wall burns to ProcessMoveBurn. A normal shot activates the
 * flame effect by distance, waits half the attack clip, starts ProcessTarget for each eligible
 * unit, then waits for the rest of the clip and all targets. ProcessAcidMaw is public and reuses
 * the same per-target routine with acid settings. Every path uses the targetsSync counter, set or
 * raised before each ProcessTarget starts and lowered as its last step, and polls it down to zero
 * once per frame.
 */
using System.Collections;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

public class HFWeaponEventSubview : ActivateItemEventSubview {
    /// <summary>
    /// Number of ProcessTarget coroutines still running; it is shared by all methods of this
    /// instance.
    /// </summary>
    private int targetsSync;
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        
        // Zone-flamed events and move or fire-wall burns take their own paths and skip the
        // attacker animation.
        if (attackEvent.SpecialType == AttackEvent.SpecialAttackType.ZoneFlamed) {
            yield return EventManager.Instance.StartCoroutine(ProcessZoneFlamed(attackEvent));
            yield break;
        }
        
        if(attackEvent.MoveBurn || attackEvent.FireWallBurn) {
            yield return EventManager.Instance.StartCoroutine(ProcessMoveBurn(attackEvent));
            yield break;
        }

        int dist = attackEvent.TargetTile.GetBoxDistance(attackEvent.Attacker.SafeTile);

        UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
        HFWeaponFX fx = um.WeaponManager.GetWeaponFX<HFWeaponFX>(attackEvent.Weapon);
        if (fx == null) {
            Debug.LogError("Effect HFWeaponFX is missing on weapon: " + attackEvent.Weapon.Name);
        }

        if (fx) {
            // Box distance 0–4 plays SHORT, 5–8 MEDIUM, and 9 or more LONG, so a distance of 9 is
            // LONG.
            if (dist < 5)
                fx.Activate(HFWeaponFX.FlameDistance.SHORT, attackEvent.FlamedTiles);
            else if (dist >= 5 && dist < 9)
                fx.Activate(HFWeaponFX.FlameDistance.MEDIUM, attackEvent.FlamedTiles);
            else
                fx.Activate(HFWeaponFX.FlameDistance.LONG, attackEvent.FlamedTiles);
        }

        float length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon).length;
        // Targets react halfway through the attack clip: a 1.6 s clip waits 0.8 s before and 0.8 s
        // after.
        float beforeLength = length * 0.5f;
        float afterLength = length - beforeLength;
        yield return new WaitForSeconds(beforeLength);
        targetsSync = 0;
        int targetsKilled = 0;

        // Non-units, blips and ReallyDormant units get no coroutine and are not counted.
        foreach (AttackTarget target in attackEvent.Targets) {
            if (!target.IsUnit()) continue;
            switch (target.Unit.ClassID){
                case (UnitClassID.Blip):
                continue;
                default:break;
            }
            if (target.Unit.ReallyDormant == true) continue;
            targetsSync++;
            if (target.Killed) targetsKilled++;
            // Normal flamer hits skip neither the kill nor the dodge animation, burn with flame,
            // and are not move burns.
            EventManager.Instance.StartCoroutine(ProcessTarget(target, fx, false, false, true, false));
        }

        if (targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        yield return new WaitForSeconds(afterLength);
        while (targetsSync > 0) {
            yield return 1;
        }
        AttackEventView.AttackFinished(attackEvent);
    }

    private IEnumerator ProcessMoveBurn(AttackEvent attackEvent) {
        // Only the main target is processed, as a flame move burn in which a Faction1 unit skips
        // the random wait. A missing or blip main target finishes at once.
        if(attackEvent.MainTarget != null && attackEvent.MainTarget.Unit.ClassID != UnitClassID.Blip){
            targetsSync = 1;
            EventManager.Instance.StartCoroutine(ProcessTarget(attackEvent.MainTarget, null, false, false, true, true));
            while (targetsSync > 0) {
                yield return 1;
            }
        }

        AttackEventView.AttackFinished(attackEvent);
    }

    /// <summary>
    /// Unlike AnimateAttack, this path ends with EventProcessingFinished instead of AttackFinished
    /// and plays no attacker animation or flame effect.
    /// </summary>
    private IEnumerator ProcessZoneFlamed(AttackEvent attackEvent) {
        GameManager.Instance.UpdateTileStateObjects();
        targetsSync = 0;
        int targetsKilled = 0;

        foreach (AttackTarget target in attackEvent.Targets) {
            if (!target.IsUnit()) continue;
            switch (target.Unit.ClassID){
                case (UnitClassID.Blip):
                continue;
                default:break;
            }
            if (target.Unit.ReallyDormant == true) continue;
            targetsSync++;
            if (target.Killed) targetsKilled++;
            EventManager.Instance.StartCoroutine(ProcessTarget(target, null, false, false, true, false));
        }

        if (targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        while (targetsSync > 0) {
            yield return 1;
        }
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
    }

    /// <summary>
    /// Applies acid damage to all eligible targets and returns once all are done, without reporting
    /// the attack finished. The main target only gets an acid burn and has its animation stopped
    /// instead of a hit or death clip. A Volatile weapon suppresses dodge animations and the
    /// Faction1 wait.
    /// </summary>
    public IEnumerator ProcessAcidMaw(AttackEvent attackEvent) {
        targetsSync = 0;
        int targetsKilled = 0;
        AttackTarget mainTarget = attackEvent.MainTarget;
        SHWeapon weapon = attackEvent.Weapon;
        bool skipDodgeAnimation = weapon != null && weapon.Volatile;

        foreach (AttackTarget target in attackEvent.Targets) {
            if (!target.IsUnit()) continue;
            switch (target.Unit.ClassID){
                case (UnitClassID.Blip):
                continue;
                default:break;
            }
            if (target.Unit.ReallyDormant == true) continue;
            targetsSync++;
            if (target.Killed) targetsKilled++;
            // Compared by unit Id, which requires mainTarget to hold a unit.
            bool skipKillAnimation = target.Unit.Id == mainTarget.Unit.Id;

            EventManager.Instance.StartCoroutine(ProcessTarget(target, null, skipKillAnimation, skipDodgeAnimation, false, false));
        }

        while (targetsSync > 0) {
            yield return 1;
        }
    }

    /// <summary>
    /// Shows one target's reaction to flame or acid. Faction1 units wait 0.3–1.3 s unless the dodge
    /// is skipped or it is a move burn. Other units either get only a burn effect
    /// (skipKillAnimation) or a Hit with a FlameAttack or AcidAttack override followed by a 0.2–0.7
    /// s wait.
    /// </summary>
    private IEnumerator ProcessTarget(AttackTarget target, HFWeaponFX fx, bool skipKillAnimation, bool skipDodgeAnimation, bool flameBurning, bool moveBurn) {
        UnitManager targetUM = UnitManager.GetInstance(target.Unit);

        if (target.Unit.Faction == UnitFaction.Faction1){
            if(!skipDodgeAnimation && !moveBurn)
                yield return new WaitForSeconds(UnityEngine.Random.value * 1f + 0.3f);
        }else{
            if(skipKillAnimation){
                if(flameBurning)
                    targetUM.ActivateFlameBurn();
                else
                    targetUM.ActivateAcidBurn();
            }else{
                var overrideData = new Hashtable();
                if (flameBurning) {
                    overrideData[GenestealerHitHandler.FlameAttack] = true;
                } else {
                    overrideData[GenestealerHitHandler.AcidAttack] = true;
                }
                targetUM.Hit(null, null, overrideData);
                yield return new WaitForSeconds(UnityEngine.Random.value * 0.5f + 0.2f);
            }
        }        

        // With skipKillAnimation, animation only stops. A kill plays the death clip and waits its
        // length. A surviving visible Faction2 unit, unless the dodge is skipped, plays a wound or
        // dodge, queues idle and turns its burn off.
        if(skipKillAnimation) {
            targetUM.Animator.Animate = false;
        }
        else if (target.Killed) {
            float l = targetUM.Animator.CrossFade(AnimationActions.DeathByHF).length;
            targetUM.Animator.Animate = false;
            targetUM.OnDeathAnimation();
            yield return new WaitForSeconds(l);
        } else if (!skipDodgeAnimation && targetUM.Unit.Faction == UnitFaction.Faction2 && targetUM.Unit.Visibility == UnitVisibility.Visible) {
            float length = 0;
            AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
            length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, UnityEngine.QueueMode.PlayNow).length;
            targetUM.Animator.AnimateIdleQueued(0.4f, UnityEngine.QueueMode.CompleteOthers);
            targetUM.Animator.SkipDefaultIdle();
            targetUM.DeactivateBurn();
            yield return new WaitForSeconds(length);
        }

        // Reached on every path; callers wait for the counter to reach zero.
        targetsSync--;
    }

    /// <summary>
    /// Previews the flame template from the selected flamer's unit tile, facing and affected tiles;
    /// selectedUnitItem must be an SHFlamerWeapon.
    /// </summary>
    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, System.Collections.ArrayList usableTiles, SHTileModel targetTile) {
        GarroTix.NetworkedCombatSystem.SHFlamerWeapon flamerWeapon = selectedUnitItem as SHFlamerWeapon;
        System.Collections.ArrayList affectedTiles = flamerWeapon.GetAffectedTiles(targetTile);
        ViewManager.Instance.SelectFlameRange(flamerWeapon.GetUnit().SafeTile, affectedTiles, flamerWeapon.GetTemplateId(), flamerWeapon.GetUnit().Angle);
    }
}
