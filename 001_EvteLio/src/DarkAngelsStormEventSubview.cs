/*
 * Plays the attacker's psychic storm animation and sound, then after a fixed 1.1 second delay
 * starts one coroutine per unit target to show effects, hits, deaths or dodges, and waits for all
 * of them before reporting the attack finished. The per-target coroutines run on the EventManager
 * and share the targetsSync counter with AnimateAttack. The counter rises once for each coroutine
 * started and each coroutine lowers it as its last step, so AnimateAttack polls it back to zero.
 * ConfirmationTileChanged separately drives the area preview while a target tile is being chosen.
 */
using System.Collections;
using UnityEngine;
using EvteLio.Helpers;
using GarroTix.NetworkedCombatSystem;
using Model = GarroTix.NetworkedCombatSystem.Model;
using GameActions = GarroTix.NetworkedCombatSystem.GameActions;

public class DarkAngelsStormEventSubview : ActivateItemEventSubview {
    /// <summary>
    /// Number of ProcessTarget coroutines still running; it is reset at the start of each
    /// AnimateAttack call and shared by every attack this instance animates.
    /// </summary>
    private int targetsSync;
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        UnitManager attackerUM = UnitManager.GetInstance(attackEvent.Attacker);
        // The Psi clip length sets the total wait, and the 1.1 second pause below is taken out of
        // it later.
        float length = attackerUM.Animator.CrossFade(AnimationActions.Psi).length;
        AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, attackerUM.transform.position);
        // Targets start reacting only after this fixed delay into the incantation.
        yield return new WaitForSeconds(1.1f);
        targetsSync = 0;
        int targetsKilled = 0;

        // Broodlord units and non-unit targets get no coroutine and are not counted. Every other
        // unit raises targetsSync before its coroutine starts.
        foreach (AttackTarget target in attackEvent.Targets) {
            if (!target.IsUnit()) continue;
            switch (target.Unit.ClassID){
                case (Model.UnitClassID.Broodlord):
                    continue;
                default:
                    targetsSync++;
                    if (target.Killed) targetsKilled++;
                    EventManager.Instance.StartCoroutine(ProcessTarget(attackEvent, target));
                    break;
            }
        }

        // Waits out the rest of the Psi clip, clamped to 0–10 seconds: a 2.5 s clip leaves 1.4 s,
        // and a clip shorter than 1.1 s leaves 0.
        length = UnityEngine.Mathf.Clamp(length - 1.1f, 0, 10);
        yield return new WaitForSeconds(length);
        // One voice line plays for the whole attack, however many targets died.
        if (targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        // Polls once per frame until every ProcessTarget has lowered the counter; only then is the
        // attack reported finished.
        while (targetsSync > 0) {
            yield return 1;
        }
        AttackEventView.AttackFinished(attackEvent);
    }

    /// <summary>
    /// Spawns the effect on the target, waits a random delay, refreshes the tile and reveals the
    /// unit. It then plays one outcome: an effect only for a blip, a death, nothing for a surviving
    /// Faction1 unit, or a wound or dodge for a surviving non-dormant unit. It ends by lowering
    /// targetsSync.
    /// </summary>
    private IEnumerator ProcessTarget(AttackEvent evt, AttackTarget target){
        UnitManager targetUM = UnitManager.GetInstance(target.Unit);
        UnityEngine.GameObject fx = Instantiate(evt.PsychicType == GameActions.PsychicAttackType.Target ? ViewManager.Instance.mindWormPrefab : ViewManager.Instance.hellFirePrefab) as UnityEngine.GameObject;
        fx.transform.position = targetUM.transform.position;

        // A unit that is dead though this attack did not kill it counts as killedByAcidMaw, and
        // its effect is removed at once instead of after 3 seconds.
        bool killedByAcidMaw = !target.Killed && target.Unit.IsDead();
        bool faction1 = targetUM.Unit.Faction == UnitFaction.Faction1;
        float wait = 0;
        // Target attacks wait 2.0–2.5 s and other types 1.0–1.6 s, so targets react out of step.
        if(evt.PsychicType == GameActions.PsychicAttackType.Target){
            wait = 2f + UnityEngine.Random.value * 0.5f;
        }else{
            wait = 1f + UnityEngine.Random.value * 0.6f;
        }
        yield return new WaitForSeconds(wait);
        GameManager.Instance.UpdateTileState(target.Unit.SafeTile);
        targetUM.SetGenestealerVisibility(Model.UnitVisibility.Visible, true);
        if(target.Unit.ClassID == Model.UnitClassID.Blip)
            Destroy(fx, 3);
        else if (target.Killed || killedByAcidMaw) {
            if(killedByAcidMaw){
                Destroy(fx);
            }else{
                Destroy(fx, 3);
            }
            float l = 0.2f;
            // Non-Faction1 units hit by a Target psychic attack die through Hit with the
            // ExplosionAttack override and keep l at 0.2 s. Other kills play the death clip and
            // wait its length.
            if(evt.PsychicType == GameActions.PsychicAttackType.Target && !faction1){
                var overrideData = new Hashtable(){ { GenestealerHitHandler.ExplosionAttack, true } };
                targetUM.Hit(null, null, overrideData);
            }else{
                l = targetUM.Animator.CrossFade(faction1 ? AnimationActions.DeathByHF : AnimationActions.DeathByHF).length;
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
            }
            // GenestealerAcidMaw units receive an extra plain Hit after the death handling.
            if(target.Unit.ClassID == Model.UnitClassID.GenestealerAcidMaw)
                targetUM.Hit(null, null);
                
            targetUM.StopEffects();
            yield return new WaitForSeconds(l);
        } else if (faction1) {
            Destroy(fx);
        } else {
            // Dormant units get no reaction animation, only the delayed effect removal.
            if (!targetUM.Unit.Dormant) {
                float length = 0;
                AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
                // The wound or dodge clip plays at once and idle is queued after it; the wait
                // covers only the clip.
                length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, UnityEngine.QueueMode.PlayNow).length;
                targetUM.Animator.AnimateIdleQueued(0.4f, UnityEngine.QueueMode.CompleteOthers);
                targetUM.Animator.SkipDefaultIdle();
                yield return new WaitForSeconds(length);
            }
            Destroy(fx, 3);
        }

        targetsSync--;
    }

    /// <summary>
    /// Previews the storm area. When usableTiles is empty, an empty tile list and
    /// FireTemplateId.None are sent instead of the area.
    /// </summary>
    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, System.Collections.ArrayList usableTiles, SHTileModel targetTile) {
        System.Collections.ArrayList affectedTiles = usableTiles.Count > 0 ? GameActions.PsychicStormAction.GetAreaTiles(targetTile) : new System.Collections.ArrayList();
        FireTemplateId templateId = usableTiles.Count > 0 ? FireTemplateId.PsychichStormArea : FireTemplateId.None;
        ViewManager.Instance.SelectPsiAreaRange(targetTile, affectedTiles, templateId);
    }
}
