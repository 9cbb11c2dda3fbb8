/*
 * Animates the Fury of Salamanders psychic attack. For that action type it attaches a flame-jet
 * effect to the attacker and runs the flamer effect coroutine over the flamed tiles, then plays
 * the Psi animation and sound. After 1.1 seconds it refreshes tile objects and starts one
 * ProcessTarget coroutine per eligible unit target, counting them in targetsSync. Each coroutine
 * lowers the counter when done. AnimateAttack waits for the rest of the clip and for the counter
 * to reach zero, then reports the attack finished.
 */
using System.Collections;
using UnityEngine;
using EvteLio.Helpers;
using GarroTix.NetworkedCombatSystem;
using Model = GarroTix.NetworkedCombatSystem.Model;
using GameActions = GarroTix.NetworkedCombatSystem.GameActions;

public class FuryOfSalamandersEventSubview : ActivateItemEventSubview {
    /// <summary>
    /// Local offset of the flame jet on the attacker; a 270 degree yaw is applied alongside it.
    /// </summary>
    private static readonly Vector3 salamandersFirePosition = new Vector3(0, 1.8f, 0.8f);
    private int targetsSync;
    public override IEnumerator AnimateAttack(AttackEvent attackEvent) {
        UnitManager attackerUM = UnitManager.GetInstance(attackEvent.Attacker);
        // The jet and flame effect run only when the event's special action type name matches
        // FuryOfSalamandersAction; otherwise only the Psi animation and sound play.
        if (attackEvent.SpecialAttackActionTypeName == typeof(GameActions.FuryOfSalamandersAction).Name) {
            int dist = attackEvent.TargetTile.GetBoxDistance(attackEvent.Attacker.SafeTile);
            UnityEngine.GameObject jetFX = Instantiate(ViewManager.Instance.salamandersFlameJetPrefab) as UnityEngine.GameObject;
            jetFX.transform.parent = attackerUM.transform;
            jetFX.transform.localPosition = salamandersFirePosition;
            jetFX.transform.localEulerAngles = new Vector3(0, 270, 0);
            UnityEngine.Animator vfx = jetFX.GetComponent<UnityEngine.Animator>();
            EvteLio.SpaceHulk.Audio.AudioProperties audioSettings = new EvteLio.SpaceHulk.Audio.AudioProperties() {
                MinMaxPitch = new Vector2(0.8f, 1.2f),
                Volume = 1f
            };
            audioSettings.AttachAudioToObject = jetFX;

            // Flame distance comes from box distance: 0–4 is short, 5–8 medium, and 9 or more
            // long. A target 6 tiles away plays MEDIUM.
            if (dist < 5)
                GameManager.Instance.StartCoroutine(HFWeaponFX.FXCoroutine(HFWeaponFX.FlameDistance.SHORT, attackEvent.FlamedTiles, audioSettings, vfx, true));
            else if (dist >= 5 && dist < 9)
                GameManager.Instance.StartCoroutine(HFWeaponFX.FXCoroutine(HFWeaponFX.FlameDistance.MEDIUM, attackEvent.FlamedTiles, audioSettings, vfx, true));
            else
                GameManager.Instance.StartCoroutine(HFWeaponFX.FXCoroutine(HFWeaponFX.FlameDistance.LONG, attackEvent.FlamedTiles, audioSettings, vfx, true));
        }

        float length = attackerUM.Animator.CrossFade(AnimationActions.Psi).length;
        if (AudioHandler.Instance != null) {
            AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, attackerUM.transform.position);
        }
        yield return new WaitForSeconds(1.1f);
        GameManager.Instance.UpdateTileStateObjects();
        targetsSync = 0;
        int targetsKilled = 0;

        // Non-units, blips and units whose ReallyDormant is true are skipped and not counted.
        foreach (AttackTarget target in attackEvent.Targets) {
            if (!target.IsUnit()) continue;
            switch (target.Unit.ClassID){
                case (Model.UnitClassID.Blip):
                continue;
                default:break;
            }
            if (target.Unit.ReallyDormant == true) continue;
            targetsSync++;
            if (target.Killed) targetsKilled++;
            EventManager.Instance.StartCoroutine(ProcessTarget(target));
        }

        // Remaining Psi clip time after the 1.1 s already waited, clamped to 0–10 s.
        length = UnityEngine.Mathf.Clamp(length - 1.1f, 0, 10);
        yield return new WaitForSeconds(length);
        if (targetsKilled > 0) {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
        }

        // Polls once per frame until every target coroutine has finished.
        while (targetsSync > 0) {
            yield return 1;
        }
        AttackEventView.AttackFinished(attackEvent);
    }

    /// <summary>
    /// Faction1 targets just wait 0.3–1.3 s, while others are hit with the FlameAttack override and
    /// wait 0.2–0.7 s. Killed targets then play the death clip. Surviving visible Faction2 units
    /// play a wound or dodge, return to idle and have their burn turned off. The counter is lowered
    /// last.
    /// </summary>
    private IEnumerator ProcessTarget(AttackTarget target) {
        UnitManager targetUM = UnitManager.GetInstance(target.Unit);

        if (targetUM.Unit.Faction == UnitFaction.Faction1){
            yield return new WaitForSeconds(UnityEngine.Random.value * 1f + 0.3f);
        }else{
            var overrideData = new Hashtable(){ { GenestealerHitHandler.FlameAttack, true } };
            targetUM.Hit(null, null, overrideData);
            yield return new WaitForSeconds(UnityEngine.Random.value * 0.5f + 0.2f);
        }        

        if (target.Killed) {
            float l = targetUM.Animator.CrossFade(AnimationActions.DeathByHF).length;
            targetUM.Animator.Animate = false;
            targetUM.OnDeathAnimation();
            yield return new WaitForSeconds(l);
        } else if (targetUM.Unit.Faction == UnitFaction.Faction2 && targetUM.Unit.Visibility == Model.UnitVisibility.Visible) {
            float length = 0;
            AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
            length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, UnityEngine.QueueMode.PlayNow).length;
            targetUM.Animator.AnimateIdleQueued(0.4f, UnityEngine.QueueMode.CompleteOthers);
            targetUM.Animator.SkipDefaultIdle();
            targetUM.DeactivateBurn();
            yield return new WaitForSeconds(length);
        }

        targetsSync--;
    }
}
