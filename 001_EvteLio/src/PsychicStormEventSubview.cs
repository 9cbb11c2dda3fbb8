/*
 * Animates a psychic storm over an area. The caster plays its Psi clip, and 1.1 s in, every unit
 * target except a Broodlord starts its own ProcessTarget coroutine while the rest of the clip
 * plays out. targetsSync counts the running coroutines, and AttackFinished is called only when the
 * count is back to zero. ConfirmationTileChanged previews the storm area, or nothing when there
 * are no usable tiles.
 */
using UnityEngine;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using System.Collections.Generic;

public class PsychicStormEventSubview : ActivateItemEventSubview {
	
	/// <summary>
	/// Number of ProcessTarget coroutines still running, reset just before the target loop.
	/// </summary>
	private int targetsSync = 0;
	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		var unitManager = UnitManager.GetInstance(attackEvent.Attacker);
		// Fire animation
		float length = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f).length;
		
		if (AudioHandler.Instance != null)
		{
            AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);
        }
		
		yield return new WaitForSeconds(1.1f);
		
		targetsSync = 0;
		var targetsKilled = 0;
		foreach (var target in attackEvent.Targets)
		{
			if (!target.IsUnit())
				continue;

			if (target.Unit.ClassID == UnitClassID.Broodlord)
				continue;

			targetsSync++;

			if (target.Killed)
				targetsKilled++;

			EventManager.Instance.StartCoroutine(ProcessTarget(target));
		}

		// The rest of the Psi clip after the 1.1 s already waited, kept between 0 and 10 s. A 3.5
		// s clip leaves 2.4 s, a 0.8 s clip leaves none, and a 12 s clip leaves 10 s.
		length = Mathf.Clamp(length - 1.1f, 0, 10);
		yield return new WaitForSeconds(length);

		// The voice-over plays only after that remaining time.
		if (targetsKilled > 0)
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);

        while (targetsSync > 0)
        {
            yield return 1;
        }
		
		AttackEventView.AttackFinished(attackEvent);
	}
	
	private IEnumerator ProcessTarget(AttackTarget target){
		
		var targetUM = UnitManager.GetInstance(target.Unit);
		GameObject fx = (GameObject)Instantiate(ViewManager.Instance.psychicStormPrefab);
		fx.transform.position = targetUM.transform.position;

        var killedByAcidMaw = !target.Killed && target.Unit.IsDead();
        var faction1 = targetUM.Unit.Faction == UnitFaction.Faction1;
		
		// A random 0 to 0.5 s delay, so the targets react at different moments.
		var wait = Random.value * 0.5f;
		yield return new WaitForSeconds(wait);

		targetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);
        if (target.Unit.ClassID == UnitClassID.Blip)
		{
			Object.Destroy(fx, 3);
		}
		else if (target.Killed || killedByAcidMaw)
		{
			// A unit that is already dead without being marked killed drops the effect at once. A
			// unit killed by the storm keeps it for 3 s.
			if (killedByAcidMaw)
				Object.Destroy(fx);
			else
				Object.Destroy(fx, 3);

            var length = targetUM.Animator.CrossFade(faction1 ? AnimationActions.DeathByPSI : AnimationActions.DeathByPSI, 0, 0.2f).length;
			targetUM.Animator.Animate = false;
			targetUM.OnDeathAnimation();
            if (target.Unit.ClassID == UnitClassID.GenestealerAcidMaw) {
                targetUM.Hit(null, null);
            }
            targetUM.StopEffects();
			
			yield return new WaitForSeconds(length);
		}
		else if (faction1)
		{
            Object.Destroy(fx);
		}
		else
		{	
			// Dormant survivors play no reaction, but their effect is still removed after 3 s.
			if (!targetUM.Unit.Dormant) {
				var length = 0f;
				var animation = target.Wounded ?
					AnimationActions.WoundBySB : AnimationActions.Dodge;
				length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
				targetUM.Animator.AnimateIdleQueued();
				targetUM.Animator.SkipDefaultIdle();
				
				yield return new WaitForSeconds(length);
			}

            Object.Destroy(fx, 3);
		}
		
		targetsSync--;
	}

    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        // With no usable tiles, an empty list and the None template are sent, so no storm area is
        // shown.
        var tiles = usableTiles.Count > 0 ? PsychicStormAction.GetAreaTiles(targetTile) : new ArrayList();
		var templateId = usableTiles.Count > 0 ? FireTemplateId.PsychichStormArea : FireTemplateId.None;
        ViewManager.Instance.SelectPsiAreaRange(targetTile, tiles, templateId);
    }
}
