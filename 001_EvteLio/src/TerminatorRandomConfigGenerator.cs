/*
 * Cycles a preview rig through random looks. Awake loads weapon kit data, turns on weapon VFX in
 * the view and starts GenerateConfig. Each round of GenerateConfig builds a fresh configuration,
 * fills its weapons through GenerateWeaponConfig, applies it with Configure, waits shiftTimer
 * seconds and starts itself again. Because the configuration object is new each round, any field a
 * branch leaves unset, such as TopWeapon, stays null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;

using GarroTix.NetworkedCombatSystem;


// Used to generate a random terminator customizer configuration.
public class TerminatorRandomConfigGenerator : MonoBehaviour
{	
	[SerializeField]
	private TerminatorCustomizerView view;

	[SerializeField]
	private Animation unitAnimator;

	[SerializeField]
	private UnitChapter chapter;

	TerminatorCustomizerView.TerminatorViewConfiguration config;

	// Time to generate a new configuration (seconds);
	float shiftTimer = 1.0f;
	
	private void Awake()
	{
		//Load weapon kits xml
		WeaponKitsLoader.Instance.LoadXML();

		view.ShowVfx = true;

		PlayIdleAnim();

		StartCoroutine(GenerateConfig());
	}

	private void PlayIdleAnim()
	{
		unitAnimator.Play("Idle01");
	}

	private IEnumerator GenerateConfig()
	{
		config = new TerminatorCustomizerView.TerminatorViewConfiguration();
		config.Name = string.Empty;
		// Random.Range with int arguments excludes the maximum, so rank is 1 to 3 and class 0 to
		// 2.
		config.Rank = UnityEngine.Random.Range(1, 4);

		int randomClass = UnityEngine.Random.Range(0, 3);

		if (randomClass == 0)
		{	
			// Body is 0 to 3, so BodiesTerminator needs at least four entries; Adornment runs from
			// -1 (none) to the AdornCombos count minus one.
			config.Body  = UnityEngine.Random.Range(0, 4);
			config.Adornment  = UnityEngine.Random.Range(-1, view.NumAdornmentsForBody(config.Body));
			
			config.ClassID = UnitClassID.RangedMarine;
			config.Head  = UnityEngine.Random.Range(0, view.Heads.Count);
		}
		else if (randomClass == 1)
		{
			config.Body  = UnityEngine.Random.Range(0, 4);
			config.Adornment  = UnityEngine.Random.Range(-1, view.NumAdornmentsForBody(config.Body));
			
			config.ClassID = UnitClassID.Sergeant; 
			config.Head  = UnityEngine.Random.Range(0, view.Heads.Count);
		}
		else if (randomClass == 2)
		{				
			// Body, Head and Adornment keep their default 0 here; the view does not read them for
			// Librarians.
			config.ClassID = UnitClassID.Librarian; 
		}

		GenerateWeaponConfig(config.ClassID);

		view.Configure(config);

		// Each round starts the next coroutine and then ends, so only one chain runs at a time,
		// producing one configuration per second by default.
		yield return new WaitForSeconds(shiftTimer);

		StartCoroutine(GenerateConfig());
	}
	
	private void GenerateWeaponConfig(UnitClassID classID)
	{
		
		if(classID == UnitClassID.Librarian)
		{
			//Random weapon config for Librarians
			int weaponSet = UnityEngine.Random.Range(0, chapter == UnitChapter.SpaceWolves ? 2 : 1 );	

			if (weaponSet == 0)
			{
				config.LeftWeapon = WeaponKitID.PowerSword.ToString();
				config.RightWeapon = WeaponKitID.StormBolter.ToString();
				
				return;
			}
			else if (weaponSet == 1)
			{
				config.LeftWeapon = WeaponKitID.ForceAxe.ToString();
				config.RightWeapon =WeaponKitID.StormBolter.ToString();
				
				return;
			}
		}
		else if (classID == UnitClassID.Sergeant)
		{
				//Random weapon config for Commanders
			int weaponSet = UnityEngine.Random.Range(0, chapter == UnitChapter.Ultramarines ? 2 : 3 );	

			if (weaponSet == 0)
			{
				config.LeftWeapon = WeaponKitID.PowerSword.ToString();
				config.RightWeapon = WeaponKitID.StormBolter.ToString();
				
				return;
			}
			else if (weaponSet == 1)
			{
				config.LeftWeapon = WeaponKitID.PowerFist.ToString();
				config.RightWeapon = WeaponKitID.StormBolter.ToString();
				
				return;
			}
			else if (weaponSet == 2)
			{
				config.LeftWeapon = WeaponKitID.StormShield.ToString();
				config.RightWeapon = WeaponKitID.ThunderHammer.ToString();
				
				return;
			}
		}
		else
		{
			//Random weapon config for terminators
			int weaponSet = UnityEngine.Random.Range(0, 5 );	

			if (weaponSet == 0)
			{
				config.LeftWeapon = WeaponKitID.PowerFist.ToString();
				config.RightWeapon = WeaponKitID.StormBolter.ToString();
				
				return;
			}
			else if (weaponSet == 1)
			{
				config.LeftWeapon = WeaponKitID.ChainFist.ToString();
				config.RightWeapon = WeaponKitID.StormBolter.ToString();
				
				return;
			}
			else if (weaponSet == 2)
			{
				config.LeftWeapon = WeaponKitID.PowerFist.ToString();
				config.RightWeapon = WeaponKitID.HeavyFlamer.ToString();
				
				return;
			}
			else if (weaponSet == 3)
			{
				config.LeftWeapon = WeaponKitID.PowerFist.ToString();
				config.RightWeapon = WeaponKitID.AssaultCannon.ToString();
				
				return;
			}
			else if (weaponSet == 4)
			{				
				// Set 4 depends on the serialized chapter: Ultramarines add a top-mounted cyclone
				// launcher, and others get claws in both hands.
				if (chapter == UnitChapter.Ultramarines)
				{
					config.LeftWeapon = WeaponKitID.PowerFist.ToString();
					config.RightWeapon = WeaponKitID.StormBolter.ToString();
					config.TopWeapon = WeaponKitID.CycloneMissileLauncherFrag.ToString();
				}
				else
				{
					config.LeftWeapon = WeaponKitID.LightningClaws.ToString();
					config.RightWeapon = WeaponKitID.LightningClaws.ToString();
				}
			}
		}
	}
	
}
