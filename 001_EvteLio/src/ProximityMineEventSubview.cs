/*
 * Animates a proximity mine going off. The mine unit itself is hit with a frag or flame flag and
 * the flamed tiles, and a flame mine also lights those tiles. Each eligible unit target reacts in
 * its own ProcessTarget coroutine, and targetsSync counts those coroutines. AnimateAttack waits at
 * least 1.5 s, then until the count is zero, before calling AttackFinished.
 */
using UnityEngine;
using System.Collections;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.GameActions;

public class ProximityMineEventSubview : ActivateItemEventSubview {
	
	private int targetsSync = 0;
	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		var mineLogicObject = attackEvent.Attacker.LogicObject as ProximityMineLogicObject;
		// A flame mine needs both a ProximityMineLogicObject and the flamer SHID. Anything else is
		// treated as frag.
		bool flameMine = mineLogicObject != null && attackEvent.Attacker.SHID == UnitSHID.ProximityMineFlamer;
		
		var um = UnitManager.GetInstance(attackEvent.Attacker);
		um.Hit(attackEvent.Attacker, null, new Hashtable
		{
		    {ProximityMineHitHandler.ProximityMineFrag, !flameMine},
		    {ProximityMineHitHandler.ProximityMineTiles, attackEvent.FlamedTiles}
		});

		if (flameMine)
		{
            // Lights the flamed tiles with the given 0 and 0.1 values, without waiting for that
            // coroutine.
            EventManager.Instance.StartCoroutine(FlamedTilesProcessor.TurnOnFlames(0, attackEvent.FlamedTiles, 0.1f));
		}
		
		targetsSync = 0;
		var targetsKilled = 0;
		foreach (var target in attackEvent.Targets)
		{
			if (!target.IsUnit())
				continue;

			// Blips and really dormant units get no reaction and are not counted.
			if (target.Unit.ClassID == UnitClassID.Blip || target.Unit.ReallyDormant)
				continue;

			targetsSync++;

			if (target.Killed && target.IsUnit() && target.Unit.Faction == UnitFaction.Faction2)
				targetsKilled++;

			EventManager.Instance.StartCoroutine(ProcessTarget(target, flameMine));
		}

		if (targetsKilled > 0)
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
		
		yield return new WaitForSeconds(1.5f);
		
        while (targetsSync > 0)
        {
            yield return 1;
        }
		AttackEventView.AttackFinished(attackEvent);
	}
	
	private IEnumerator ProcessTarget(AttackTarget target, bool flameAttack)
	{
		var targetUM = UnitManager.GetInstance(target.Unit);
		
		if (target.Killed)
		{
			var playDeathAnimation = true;
			if (target.Unit.Faction == UnitFaction.Faction2)
			{
                var data = new Hashtable();
                // Faction2 deaths from a flame mine also play the death clip after the flame hit.
                // Frag deaths rely on the explosion hit alone.
                if (flameAttack) {
                    data[GenestealerHitHandler.FlameAttack] = true;
                } else {
                    data[GenestealerHitHandler.ExplosionAttack] = true;
                    playDeathAnimation = false;
                }
                targetUM.Hit(null, null, data);
			}
			
			if (playDeathAnimation)
			{
                // The death clip runs to its end before the animator is stopped and
                // OnDeathAnimation is called.
                var length = targetUM.Animator.CrossFade(AnimationActions.DeathByHF, 0, 0f, 1).length;
                yield return new WaitForSeconds(length);
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
			}
		}
		else if (target.Unit.Faction == UnitFaction.Faction2 && target.Unit.Visibility == UnitVisibility.Visible)
		{
			var animation = target.Wounded ? 
				AnimationActions.WoundBySB : AnimationActions.Dodge;
            float length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
            
            targetUM.Animator.AnimateIdleQueued();
            targetUM.Animator.SkipDefaultIdle();

			// Survivors of the other faction have their burn effect turned off while the wound or
			// dodge clip plays.
			targetUM.DeactivateBurn();
			
			yield return new WaitForSeconds(length);
		}
		targetsSync--;
	}
}
