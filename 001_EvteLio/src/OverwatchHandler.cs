/*
 * Plays the on-screen side of one unit's overwatch shot as coroutines. AnimateOverwatchAttack
 * picks a kill, explosion, jam, hit or miss branch from the attack event. It then waits until the
 * playing flags clear and posts EventProcessingFinished to the combat view queue. Each branch
 * points the POV camera at the unit, starts the overwatch pose and weapon FX, and waits fixed
 * delays, while AutoDisableOverwatch counts currentOverwatchTime down and ends the pose at zero.
 * Init must run first, since every method reads unitManager.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

/// <summary>
/// Operations related to 'Overwatch' feature.
/// </summary>		
public class OverwatchHandler : MonoBehaviour{

	/// <summary>
	/// Set by Init; the source of the unit, its animator and its weapon FX.
	/// </summary>
	private UnitManager unitManager;
	
	// __private:
	private bool playingKill;   
	/// <summary>
	/// Re-entry guards for the branch coroutines; Interrupt resets them if a coroutine is stopped
	/// midway.
	/// </summary>
	private bool playingJam;   
	private bool playingExplosion;
    private bool playingAnimation;
   	/// <summary>
   	/// Seconds left before AutoDisableOverwatch ends the pose; restarting the pose refills it
   	/// instead of starting a second countdown.
   	/// </summary>
   	private float currentOverwatchTime;		
	
	/// <summary>
	/// Bolter pose length; GetOverwatchAnimationTime also uses the assault-cannon value below for
	/// every other weapon except the Tarantula heavy bolters, which get 2.3 s.
	/// </summary>
	private readonly float overwatchAnimationTimeSB = 1.5f;
	private readonly float overwatchAnimationTimeAC = 1.5f;
	private readonly float beforeJamTime = 1.0f;
	private readonly float beforeExplosionTime = 3.0f;
	private readonly float beforeKillTime = 0.8f;
	
	/// <summary>
    /// Is this unit in a middle of overwatch attack animation  
    /// </summary>	
    public bool PlayingAnimation {
		get { 
			// playingExplosion is not part of this check; ExecuteExplosion is awaited directly by
			// AnimateOverwatchAttack.
			return playingAnimation || playingKill || playingJam; 
		}
	}
	/// <summary>
    /// Called when attacking unit is created.
    /// </summary>	    
	public void Init() {		
		unitManager = GetComponent<UnitManager>();
	}		
			
	/// <summary>
    /// Executes Overwatch KILL attack animation coroutine.
    /// </summary>		
	public IEnumerator ExecuteKill(AttackEvent attackEvent) {	
		// A second kill on a unit still playing one logs an error and plays nothing.
		if (playingKill) { 
			Debug.LogError("Kill is called twice on the same unit. Check the code ! Unit: " + unitManager.Unit.Dump());
			yield break;
		}
		
		ShowPOVCamera();		
		playingKill = true; 	
		
		StartOverwatchAnimation(attackEvent.TargetTile);     		
		// The pose runs for 0.8 s before the kill is resolved.
		yield return new WaitForSeconds(beforeKillTime);
		
		// Object units have no character animation, so the attack is handed to the
		// HBWeaponEventSubview coroutine.
		if (unitManager.Unit.ObjectUnit) {
			ActivateItemEventSubview subview = EventManager.Instance.GetSubview<HBWeaponEventSubview>();			
			yield return StartCoroutine(subview.AnimateAttack(attackEvent));						
		} else {
			var targetProcessor = new AttackTargetsProcessor(attackEvent);
			targetProcessor.Process(true);
			// After the targets are processed, a kill can still play jam or explosion effects on
			// top.
			targetProcessor.WaitForAll();		
			
			if (attackEvent.Jammed) {           
				yield return StartCoroutine(ProcessJam());
			} else if (attackEvent.Exploded) {           			
				yield return StartCoroutine(ProcessExplosion(attackEvent));
			}			
		}
		// Only reached when the coroutine runs to the end; Interrupt clears the flag otherwise.
		playingKill = false; 		
	}
	
	/// <summary>
    /// Executes Overwatch MISS attack animation coroutine.
    /// </summary>	
	public IEnumerator ExecuteMiss(AttackEvent attackEvent) {	
		ShowPOVCamera();		
		StartOverwatchAnimation(attackEvent.TargetTile);     			
		
		// 0.7 s before the miss FX plus 1.5 s after gives a 2.2 s branch.
		yield return new WaitForSeconds(0.7f);
		
		MissFX(attackEvent.TargetTile);		
			
		yield return new WaitForSeconds(1.5f);										
	}		
	
	/// <summary>
    /// Executes Overwatch HIT attack animation coroutine.
    /// </summary>	
	public IEnumerator ExecuteHit(AttackEvent attackEvent) {	
		ShowPOVCamera();		
		StartOverwatchAnimation(attackEvent.TargetTile);     			
		
		yield return new WaitForSeconds(0.7f);			
		
		HitFX(attackEvent.TargetTile);

		yield return new WaitForSeconds(1.5f);					
	}		
		
	/// <summary>
    /// Executes Overwatch JAM attack animation coroutine.
    /// </summary>	    
	public IEnumerator ExecuteJam(AttackEvent attackEvent) {		
		// Unlike kill and explosion, a repeated jam is ignored without logging.
		if (playingJam) {
			yield break; 				
		}
		
		ShowPOVCamera();
		playingJam = true; 				
		StartOverwatchAnimation(attackEvent.TargetTile);     	
		
		yield return new WaitForSeconds(beforeJamTime);		
		// The pose is cut after 1 s so the jam voice-over plays with the unit back at idle.
		StopOverwatchAnimation();		
		
		yield return StartCoroutine(ProcessJam());
		playingJam = false; 
	}
	
	/// <summary>
    /// Executes Overwatch EXPLOSION attack animation coroutine.
    /// </summary>	    
	public IEnumerator ExecuteExplosion(AttackEvent attackEvent) {	
		if (playingExplosion) { 
			Debug.LogError("Explosion is called twice on the same unit. Check the code ! Unit: " + unitManager.Unit.Dump());
			yield break;
		}		
		
		ShowPOVCamera();		
		playingExplosion = true; 				
		StartOverwatchAnimation(attackEvent.TargetTile);     					
		// ProcessExplosion takes 6 s in all; the pose's own timer ends it well before that.
		yield return StartCoroutine(ProcessExplosion(attackEvent));        

		playingExplosion = false; 
	}			
	
	/// <summary>
    /// Executes Overwatch attack animation coroutine.
    /// </summary>	        
	public IEnumerator AnimateOverwatchAttack(AttackEvent attackEvent) {	 
		
		// Order matters: a kill wins even if the shot also jammed or exploded, since ExecuteKill
		// plays those itself, and an explosion is checked before a jam.
		if (attackEvent.MainTarget != null && attackEvent.MainTarget.Killed) { 			
			yield return StartCoroutine(ExecuteKill(attackEvent));             
        } else if (attackEvent.Exploded) {			
			yield return StartCoroutine(ExecuteExplosion(attackEvent));             
        } else if (attackEvent.Jammed) {			
			yield return StartCoroutine(ExecuteJam(attackEvent));             
		// When no kill, explosion or jam happened, the attack plays a hit or a miss.
        } else if (attackEvent.MainTarget != null && attackEvent.MainTarget.Wounded) { 			
			yield return StartCoroutine(ExecuteHit(attackEvent));                      
		} else {
			yield return StartCoroutine(ExecuteMiss(attackEvent));                      
		}
		
		// The pose timer can outlast the branch, for example a miss with a Tarantula heavy bolter:
		// the branch ends at 2.2 s but the pose runs 2.3 s. Yielding 1 waits one frame.
		while (PlayingAnimation) {
			yield return 1;  
		}
					
        // Tells the combat view that this attack event has been fully shown.
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
    }

    /// <summary>
    /// Interrupts overwatch attack.
    /// </summary>	
    public void Interrupt() {
        // Stopping the pose first turns the FX off and restores idle before StopAllCoroutines
        // kills AutoDisableOverwatch and the branch coroutines.
        StopOverwatchAnimation();
        StopAllCoroutines();
        playingKill = false;
        playingJam = false;
        playingExplosion = false;
    }

	void ShowPOVCamera() {
		// The weapon widget is shown only for non-object units.
		EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.TargetUnit = unitManager.Unit;
        if (!unitManager.Unit.ObjectUnit)
            EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.ShowWeaponWidget(unitManager.Unit);
    }

    private IEnumerator ProcessJam() {
        // A random bolter-jam voice line, then 1.5 s for it to play.
        VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.BolterJam);
		yield return new WaitForSeconds(1.5f);
    }

	private IEnumerator ProcessExplosion(AttackEvent attackEvent) {	
		yield return new WaitForSeconds(beforeExplosionTime);
		// Waits 3 s, runs the malfunction effect, then waits 3 s more.
		ACWeaponEventSubview.ProcessMalfunction(attackEvent);
        yield return new WaitForSeconds(3f);      
	}
	
	/// <summary>
    /// Starts Overwatch attack animations.
    /// </summary>		
    void StartOverwatchAnimation(SHTileModel targetTile) {		
		var animator = unitManager.Animator;		
		// If the pose is already playing, only the timer is refilled; no new crossfade, FX start
		// or countdown coroutine.
		if (!playingAnimation) {        
			if (!unitManager.Unit.ObjectUnit)
				animator.CrossFade(AnimationActions.OverwatchAttack, 0, 0.2f, 1.0f);
			unitManager.StartCoroutine(unitManager.SmoothUpperbodyTurnBeforeAttack(targetTile));
						
			StartWeaponFX(unitManager);
            playingAnimation = true;

            currentOverwatchTime = GetOverwatchAnimationTime();

			// Started by name so StopOverwatchAnimation can stop it with StopCoroutine.
			StartCoroutine("AutoDisableOverwatch");            
        } else {       
            currentOverwatchTime = GetOverwatchAnimationTime();			
		}	
	}	
	
	float GetOverwatchAnimationTime() {
		var weaponId = unitManager.Unit.GetOverwatchWeapon().Id;
		
		if (WeaponKitHelper.IsBolter(weaponId)) {
            return overwatchAnimationTimeSB;
        } else if (weaponId == WeaponKitID.TarantulaHeavyBolter.ToString() || weaponId == WeaponKitID.TarantulaHeavyBolterHigh.ToString()) {
            return 2.3f;
		} else {
            return overwatchAnimationTimeAC;
        }		
	}

	/// <summary>
    /// Stops Overwatch animation coroutine.
    /// </summary>		
	void StopOverwatchAnimation() {		
        // A second call, or a call with no pose playing, does nothing.
        if (!playingAnimation)
            return;

		StopCoroutine("AutoDisableOverwatch");        
		StopWeaponFX(unitManager);			
		
		// Dead units are left as they are instead of turning their upper body back.
		if (!unitManager.Unit.IsDead()) {            
			unitManager.StartCoroutine(unitManager.SmoothUpperbodyTurnAfterAttack());			
		}
	
		// The overwatch indicator and idle animation exist only for non-object units.
		if (!unitManager.Unit.ObjectUnit) {            			
			unitManager.StopOverwatchIndicator();
			unitManager.Animator.AnimateIdle();
			unitManager.Animator.SkipDefaultIdle();	
		}	
			    
        playingAnimation = false;       		
	}    	

	// Weapon FX:
	
	SBWeaponFX sbFX;
	/// <summary>
	/// At most one of sbFX and acFX is looked up, chosen by the overwatch weapon; both stay null
	/// for Tarantula heavy bolters.
	/// </summary>
	ACWeaponFX acFX;
	
	void InitFX() {		
		// The cache is used once either FX is found; while both are null, the weapon lookup runs
		// again on each call.
		if (sbFX != null || acFX != null)
			return;
		
		var weapon = unitManager.Unit.GetOverwatchWeapon();
		
		if (WeaponKitHelper.IsBolter(weapon.Id)) {
            sbFX = unitManager.WeaponManager.GetWeaponFX<SBWeaponFX>(weapon);
		} else if (WeaponKitHelper.IsAssaultCannon(weapon.Id)) {
            acFX = unitManager.WeaponManager.GetWeaponFX<ACWeaponFX>(weapon);
		} else if (weapon.Id == WeaponKitID.TarantulaHeavyBolter.ToString() || weapon.Id == WeaponKitID.TarantulaHeavyBolterHigh.ToString()) {
            // No overwatch FX for this weapon.
		} else {
            Debug.LogError("This weapon cannot be used with overwatch mode: " + weapon.Id);
        }					
	}
	
	void StartWeaponFX(UnitManager unitManager) {
		InitFX();
		
		if (sbFX != null) 
			sbFX.ActivateOverwatch();
			
		if (acFX != null) 
			acFX.ActivateOverwatch();					
	}
	
	/// <summary>
	/// Plays the impact at the target tile on whichever FX is cached; with none cached nothing is
	/// shown.
	/// </summary>
	void HitFX(SHTileModel tile) {
		InitFX();
		
		if (sbFX != null) 
			sbFX.Hit(tile);

		if (acFX != null) 
			acFX.Hit(tile);
	}		

	void MissFX(SHTileModel tile) {
		InitFX();
		
		if (sbFX != null) 
			sbFX.Miss(tile);

		if (acFX != null) 
			acFX.Miss(tile);
	}						
	
    /// <summary>
    /// Stops Overwatch weapon FX.
    /// </summary>	                	
	void StopWeaponFX(UnitManager unitManager) {		
		InitFX();
		
		if (sbFX != null)
			sbFX.DeactivateOverwatch();
		
		if (acFX != null)
			acFX.DeactivateOverwatch();
	}
		
	/// <summary>
	/// Subtracts each frame's deltaTime until the time runs out; 1.5 s at 60 fps takes about 90
	/// frames. StopOverwatchAnimation then ends the pose.
	/// </summary>
	IEnumerator AutoDisableOverwatch() {
		while (currentOverwatchTime > 0) {
            currentOverwatchTime -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		StopOverwatchAnimation();		
    }
}
