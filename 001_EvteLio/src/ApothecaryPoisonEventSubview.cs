/*
 * Plays the poison ability. The attacker plays its Psi animation, and two seconds before the clip
 * ends one ProcessTarget coroutine is launched per unit target except Broodlords, counted in
 * targetsSync. After all of them finish, AttackFinished is reported. Each target spawns the damage
 * prefab, is made visible after a short random delay, then plays death or a wound or dodge.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class ApothecaryPoisonEventSubview : ActivateItemEventSubview
{
	private int targetsSync;

	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		UnitManager unitManager = UnitManager.GetInstance(attackEvent.Attacker);
		float length = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f, 1f).length;

		// For example, a 3.5 s Psi clip starts target reactions after 1.5 s.
		yield return new WaitForSeconds(length - 2.0f);
		targetsSync = 0;
		int targetsKilled = 0;

		foreach (AttackTarget target in attackEvent.Targets)
		{
			if (!target.IsUnit())
				continue;

			if (target.Unit.ClassID == UnitClassID.Broodlord)
				continue;

			targetsSync++;

			// Kills are counted here for any faction, not only Faction2.
			if (target.Killed)
				targetsKilled++;

			EventManager.Instance.StartCoroutine(ProcessTarget(target));
		}

		if (targetsKilled > 0)
		{
			VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
		}

		while (targetsSync > 0)
		{
			yield return 1;
		}
		AttackEventView.AttackFinished(attackEvent);
	}

	private IEnumerator ProcessTarget(AttackTarget target)
	{
		UnitManager targetUM = UnitManager.GetInstance(target.Unit);
		InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.apothecaryDamageReceiverPrefab, 7.0f,
			target.Unit.SafeTile);

		// Gives each target a random delay of 0 to 0.5 s before it becomes visible and reacts.
		float wait = UnityEngine.Random.value*0.5f;

		yield return new WaitForSeconds(wait);
		targetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);

		if (target.Killed)
		{
			float l = targetUM.Animator.CrossFade(AnimationActions.DeathByHF, 0, 0.2f, 1f).length;
			targetUM.Animator.Animate = false;
			targetUM.OnDeathAnimation();
			targetUM.StopEffects();
			yield return new WaitForSeconds(l);
		}
		else
		{
			float length = 0f;
			AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
			length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;

			yield return new WaitForSeconds(length);
		}

		// Decremented only after the death or reaction clip has waited out, so the attack finishes
		// after the slowest target.
		targetsSync--;

		yield break;
	}
}
