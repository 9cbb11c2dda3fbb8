/*
 * Animates an area psychic attack. After the caster's Psi animation, every unit target except a
 * Broodlord gets its own ProcessTarget coroutine on EventManager, and all of them run at once. The
 * targetsSync field counts those coroutines, and each one decrements it when done. AnimateAttack
 * polls every frame until the count reaches zero, then reports AttackFinished.
 * ConfirmationTileChanged previews the area tiles around the chosen tile.
 */
using UnityEngine;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

public class MurderousHurricaneEventSubview : ActivateItemEventSubview {
	
	/// <summary>
	/// Number of ProcessTarget coroutines still running for the current attack. It is reset just
	/// before the target loop.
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
		
		yield return new WaitForSeconds(length - 2); // wait until animation finishes in loop
		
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

		if (targetsKilled > 0)
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);

        // Waits one frame per pass until every started target has finished its reaction.
        while (targetsSync > 0)
        {
            yield return 1;
        }
		
		AttackEventView.AttackFinished(attackEvent);
	}
	
	private IEnumerator ProcessTarget(AttackTarget target){
		
		var targetUM = UnitManager.GetInstance(target.Unit);
		GameObject fx = (GameObject)Instantiate(ViewManager.Instance.murderousHurricane);
		fx.transform.position = targetUM.transform.position;

        var killedByAcidMaw = !target.Killed && target.Unit.IsDead();
        var faction1 = targetUM.Unit.Faction == UnitFaction.Faction1;
		
		// A random delay of 0 to 0.5 s, so the targets do not all react in the same frame.
		var wait = Random.value * 0.5f;
		yield return new WaitForSeconds(wait);

		targetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);
		// Blips get only the effect, which is removed after 3 s, and no animation.
		if (target.Unit.ClassID == UnitClassID.Blip)
		{
			Object.Destroy(fx, 3);
		}
		else if (target.Killed || killedByAcidMaw)
		{
			// A unit that is already dead without being marked killed loses the effect at once. A
			// unit killed by this attack keeps it for 3 s.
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
			var length = 0f;
			var animation = target.Wounded ?
				AnimationActions.WoundBySB : AnimationActions.Dodge;
			length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
			yield return new WaitForSeconds(length);

            // For surviving units of the other faction, the effect lasts 3 s past the end of the
            // wound or dodge clip.
            Object.Destroy(fx, 3);
		}

		targetsSync--;
	}
	

    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        var tiles = MurderousHurricaneAction.GetAreaTiles(targetTile);
        var templateId = FireTemplateId.MurderousHurricane;
        ViewManager.Instance.SelectPsiAreaRange(targetTile, tiles, templateId);
    }
}
