/*
 * Plays this weapon family's attack and previews its area when a target tile is confirmed.
 * AnimateAttack hands off to either the template coroutine or the attacker's overwatch handler.
 * The template coroutine starts the weapon animation and effect, processes targets after a fixed
 * delay, and plays hit or miss effects and jam voice-over. It then waits for target reactions and
 * reports the attack finished.
 */
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SBWeaponEventSubview : ActivateItemEventSubview
{

	/// <summary>
	/// Returns immediately after starting the real coroutine on another object, so a caller
	/// yielding on this does not wait for the animation.
	/// </summary>
	public override IEnumerator AnimateAttack( AttackEvent attackEvent )
	{
		if( !attackEvent.Overwatch )
			EventManager.Instance.StartCoroutine( AnimateTemplateAttack( attackEvent ) );
		else
		{
			var overwatchHandler = UnitManager.GetInstance( attackEvent.Attacker ).OverwatchHandler;
			
			overwatchHandler.StartCoroutine( overwatchHandler.AnimateOverwatchAttack( attackEvent ) );
		}

		yield break;
	}
	
	public IEnumerator AnimateTemplateAttack( AttackEvent attackEvent )
	{
		UnitManager um = UnitManager.GetInstance( attackEvent.Attacker );			
		
		float length = um.Animator.CrossFadeWeapon( AnimationActions.Attack, 0, 0.2f, 1.0f, attackEvent.Weapon ).length;
		// For a 3.0 s clip: length 2.7 and afterLength 2.15, giving waits of 0.55, 1.15 and 0.3,
		// which total 2.0 s.
		length -= 0.3f;
		
		float beforeLength = 0.55f;

		float jammedLength = 1.0f;
		
		SBWeaponFX fx = um.WeaponManager.GetWeaponFX<SBWeaponFX>( attackEvent.Weapon );
		if( fx == null )
		{
			Debug.LogError( "Effect SBWeaponFX is missing on this weapon: " + attackEvent.Weapon.Name );
		}
		if( fx )
		{
			AttackTarget mainTarget = attackEvent.MainTarget;
			fx.SetTarget( mainTarget ); 
			fx.Activate( 0.6f, 1.6f, attackEvent.ExtendedSoundMode, attackEvent.Jammed );
		}

		float afterLength = length - beforeLength;
		
		yield return new WaitForSeconds( beforeLength );
		//- Wait for weapon shooting animation

		AttackTargetsProcessor targetsProcessor = new AttackTargetsProcessor( attackEvent );
		// Runs only after the first wait so that damage lines up with the shot.
		targetsProcessor.Process( true );
		targetsProcessor.PlayVO();


		// Hit or miss effects play only for a unit target that survived.
		if( fx && attackEvent.MainTarget.IsUnit() )
		{
			if( !attackEvent.MainTarget.Killed )
			{
				if( attackEvent.MainTarget.Wounded )
				{
					fx.Hit( attackEvent.TargetTile );
				}
				else
				{
					fx.Miss( attackEvent.TargetTile );
				}
			}
		}
		
		
		yield return new WaitForSeconds( afterLength - jammedLength );

		if( attackEvent.Jammed && !attackEvent.Attacker.IsDead() )
		{
			VoiceOverAudioManager.Instance.PlayRandomVoiceOver( VoiceOverAudioManager.VoiceOverType.BolterJam );
		}

		yield return new WaitForSeconds( jammedLength - 0.7f );
		
		//wait for target recoiling here
		yield return EventManager.Instance.StartCoroutine( targetsProcessor.WaitForAll() );

		if( fx )
			fx.ClearTarget();
		
		AttackEventView.AttackFinished( attackEvent );
	}

	public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
    {
        var weapon = selectedUnitItem as SHWeapon;
        // Only the SBSup template draws the flame-range preview; other templates return without
        // changing the selection.
        var Condition = weapon.GetTemplateId() == FireTemplateId.SBSup;
        if (Condition == false)
        {
            return;
        }

        var affectedTiles = weapon.GetAffectedTiles(targetTile);
        ViewManager.Instance.SelectFlameRange(weapon.GetUnit().SafeTile, affectedTiles, weapon.GetTemplateId(), weapon.GetUnit().Angle);
    }
}
