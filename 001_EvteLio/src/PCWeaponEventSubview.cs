/*
 * Animates a weapon attack on a set of targets, which may be units or doors. The attacker plays
 * its weapon attack clip and its PCWeaponFX is activated. After 2.2 s, each target that is not
 * really dormant is handed to a ProcessTarget coroutine on EventManager. If the event reports that
 * the weapon exploded, ProcessMalfunction plays the explosion and its casualties. AttackFinished
 * is called only after the rest of the clip, any malfunction delay, and all target coroutines
 * (tracked by targetsSync) have finished. ConfirmationTileChanged previews the affected tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;


public class PCWeaponEventSubview : ActivateItemEventSubview
{
	
	private int targetsSync = 0;
	
	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		var um = UnitManager.GetInstance(attackEvent.Attacker);
		var weapon = attackEvent.Weapon;
		float length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1, weapon).length;
		
		float beforeLength = 1;
		
		var fx = um.WeaponManager.GetWeaponFX<PCWeaponFX>(attackEvent.Attacker.GetWeapon(0));
		if (fx != null)
		{
			fx.Activate(attackEvent);
		}
		
		// Targets react 2.2 s into the attack clip.
		beforeLength = 2.2f;
		
		// The remaining part of the clip, waited only when it is positive. A 3.0 s clip leaves 0.8
		// s, while a 2.0 s clip leaves no wait.
		var afterLength = length - beforeLength;
		
		yield return new WaitForSeconds(beforeLength);
		
		targetsSync = 0;
		var targetsKilled = 0;
		foreach (var target in attackEvent.Targets)
		{
			// Really dormant units are skipped and get no coroutine, but door targets are still
			// processed.
			if (target.IsUnit() && target.Unit.ReallyDormant) {
				continue;
			}
			targetsSync++;

			// Only Faction2 unit kills count toward the voice-over.
			if (target.Killed && target.IsUnit() && target.Unit.Faction == UnitFaction.Faction2)
				targetsKilled++;

			EventManager.Instance.StartCoroutine(ProcessTarget(target));
		}

		if (targetsKilled > 0)
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);

		if (afterLength > 0)
			yield return new WaitForSeconds(afterLength);
		
		if (attackEvent.Exploded)
		{
			ProcessMalfunction(attackEvent);
			
			// A fixed 3 s for the explosion before waiting on the targets.
			yield return new WaitForSeconds(3);
		}
		
        while (targetsSync > 0)
        {
            yield return 1;
        }
		AttackEventView.AttackFinished(attackEvent);
	}
	
	private IEnumerator ProcessTarget(AttackTarget target)
	{
		if (target.IsUnit()){
			var targetUM = UnitManager.GetInstance(target.Unit);
			if (target.Killed)
			{
                // Faction2 deaths go through Hit with the explosion flag instead of a death clip.
                if (target.Unit.Faction == UnitFaction.Faction2)
                {
                    var data = new Hashtable();
                    data[GenestealerHitHandler.ExplosionAttack] = true;
					targetUM.Hit(null, null, data);
				}
				else
				{
					var length = targetUM.Animator.CrossFade(AnimationActions.DeathByHF, 0, 0, 1).length;
					targetUM.OnDeathAnimation();
					yield return new WaitForSeconds(length);
					targetUM.Animator.Animate = false;
				}
			}
			else if (target.Unit.Faction == UnitFaction.Faction2 && target.Unit.Visibility == UnitVisibility.Visible)
			{
				var length = 0f;
				var animation = target.Wounded ? 
					AnimationActions.WoundBySB : AnimationActions.Dodge;
				length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
				
				targetUM.Animator.AnimateIdleQueued();
				targetUM.Animator.SkipDefaultIdle();

				targetUM.DeactivateBurn();

				if (target.Wounded)
					WeaponSubHelper.ShowHitPopup(target.Unit);
				else
					WeaponSubHelper.ShowMissPopup(target.Unit);

				yield return new WaitForSeconds(length);
			}
		}
		else if (target.Killed)
		{
			yield return new WaitForSeconds(0.4f);

			// A destroyed door is found by its ClientID and plays its destroy animation 0.4 s
			// after the hit.
			var doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
			doorView.PlayDestroy();
		}
		targetsSync--;
	}

    public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        var weapon = selectedUnitItem as SHWeapon;
        // Casts the selected item to SHWeapon. The range is drawn from its unit's tile and facing
        // angle.
        var tiles = weapon.GetAffectedTiles(targetTile);
        
        ViewManager.Instance.SelectFlameRange(weapon.GetUnit().SafeTile, tiles, weapon.GetTemplateId(), weapon.GetUnit().Angle);
    }

    private static void ProcessMalfunction(AttackEvent attackEvent)
    {
        var attacker = UnitManager.GetInstance(attackEvent.Attacker);
        var weaponFX = attacker.WeaponManager.GetWeaponFX<PCWeaponFX>(attackEvent.Weapon);
        
        weaponFX.Explode();

        // Exploded targets start their death clip with no wait here, and AnimateAttack covers it
        // with its fixed 3 s delay.
        foreach (var target in attackEvent.ExplodedTargets)
        {
            if (target.IsUnit())
            {
                var targetUM = UnitManager.GetInstance(target.Unit);
                targetUM.Animator.CrossFade(AnimationActions.Death, 0, 0.2f);
                targetUM.Animator.Animate = false;
                targetUM.OnDeathAnimation();
            }
            else
            {
                var doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
                doorView.PlayDestroy();
            }
        }
    }

}
