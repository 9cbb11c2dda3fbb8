/*
 * Plays a chained lightning attack. After the caster's Psi animation, a bolt is drawn from the
 * caster to the first unit target, then from each target to the next, one second per hop. Each hop
 * starts ProcessTarget as a separate coroutine on EventManager, which plays the storm effect and
 * the target's death, wound or dodge reaction while the chain moves on. AttackFinished is reported
 * right after the last bolt is removed, without waiting for those coroutines.
 * ConfirmationTileChanged only highlights the target tile.
 */
using UnityEngine;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.Core;

public class LivingLightningEventSubview : ActivateItemEventSubview{
	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		var unitManager = UnitManager.GetInstance(attackEvent.Attacker);
		// Fire animation
        float length = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f).length;
		
		if (AudioHandler.Instance != null)
		{
            AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);
        }
		
		// Starts the chain two seconds before the Psi clip ends, so with a 3.5 s clip the first
		// bolt appears after 1.5 s.
		yield return new WaitForSeconds(length - 2); // wait until animation finishes in loop
		
		// Holds the origin of the next bolt. It starts at the caster and moves to each target
		// after its bolt, so the hops follow the order of attackEvent.Targets.
		var startUnitManager = unitManager;
		var targetsKilled = 0;
		foreach (var target in attackEvent.Targets)
		{
			if (!target.IsUnit())
				continue;

			if (target.Killed)
				targetsKilled++;
			
			var targetUM = UnitManager.GetInstance(target.Unit);
			
			GameObject boltObject = (GameObject)Instantiate(ViewManager.Instance.lightingBoltPrefab);
			LigthningBolt bolt = boltObject.GetComponent<LigthningBolt>();
			float distance = Vector3.Distance(startUnitManager.transform.position, targetUM.transform.position);
			// The angle is taken from the target's tile toward the current origin tile, then
			// converted to a view angle for the bolt.
			float angle = ViewHelper.GetViewAngle(targetUM.Unit.SafeTile.GetAngleTo(startUnitManager.Unit.SafeTile));
			bolt.Init(startUnitManager.transform.position, distance, angle);
			
			startUnitManager = targetUM;
			EventManager.Instance.StartCoroutine(ProcessTarget(target, targetUM));
			
			
			// Each bolt stays on screen for one second before it is destroyed and the next hop is
			// drawn.
			yield return new WaitForSeconds(1f); // wait until show time to hit the target
			Destroy(boltObject);
		}
		
		if (targetsKilled > 0)
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);

		AttackEventView.AttackFinished(attackEvent);
	}
	
	private IEnumerator ProcessTarget(AttackTarget target, UnitManager targetUM){
		GameObject fx = (GameObject)Instantiate(ViewManager.Instance.psychicStormPrefab);
		fx.transform.position = targetUM.transform.position;

        // True when the event does not mark the target killed but its unit model is already dead.
        var killedByAcidMaw = !target.Killed && target.Unit.IsDead();
        var faction1 = targetUM.Unit.Faction == UnitFaction.Faction1;
		targetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);
		
		if (target.Killed || killedByAcidMaw)
		{
            Object.Destroy(fx, 2);

            if (target.Unit.ClassID != UnitClassID.Blip) {
                var length = targetUM.Animator.CrossFade(faction1 ? AnimationActions.DeathByPSI : AnimationActions.DeathByPSI, 0, 0.2f).length;
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
                yield return new WaitForSeconds(length);
            }
            else {
                // Blips get no death clip and are moved to the far position instead.
                targetUM.transform.position = ViewManager.FarPosition;
            }

            if (target.Unit.ClassID == UnitClassID.GenestealerAcidMaw) {
                targetUM.Hit(null, null);
            }
            targetUM.StopEffects();
		}
		else if (faction1)
		{
            Object.Destroy(fx);
		}
		else
		{
            Object.Destroy(fx, 2);
            if (target.Unit.ClassID != UnitClassID.Blip && !target.Unit.Dormant) {
                var length = 0f;
                var animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
                length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;

                targetUM.Animator.AnimateIdleQueued();
                targetUM.Animator.SkipDefaultIdle();

                yield return new WaitForSeconds(length);
            }
		}
	}
	

    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        var templateId = FireTemplateId.LivingLightning;
        // An empty tile list is passed, so only the target tile is shown, with the Living
        // Lightning template.
        ViewManager.Instance.SelectPsiAreaRange(targetTile, new ArrayList(), templateId);
    }
}
