/*
 * Drives a model rig from a TerminatorViewConfiguration. Configure runs the body, head, rank
 * badge, extra adornment and weapon steps in that order. Each step first deactivates every part it
 * owns and then enables the chosen ones, so a rig can be reconfigured repeatedly with nothing left
 * over. Body, head and adornment choices are indices into GameObjects assigned in the inspector.
 * Weapons are prefabs instantiated at mount nodes and kept in three private fields so the next
 * call can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

public class TerminatorCustomizerView : MonoBehaviour
{
	/// <summary>
	/// Plain data for one look: Body, Head and Adornment index BodiesTerminator, Heads and
	/// AdornCombos, Adornment -1 means none, Rank picks badge tier 1 to 3, and the weapon strings
	/// are compared against WeaponKitID names.
	/// </summary>
	public class TerminatorViewConfiguration
	{
		public string Name;
		
		public UnitClassID ClassID { get; set; }
		public int Body { get; set; }
		public int Head { get; set; }
		public int Adornment { get; set; }
		public int Rank { get; set; }
		
		public string LeftWeapon;
		public string RightWeapon;
		public string TopWeapon;
	}
	
	public GameObject BodyLibrarian;
		
	public List<GameObject> BodiesTerminator = new List<GameObject>();
	public List<GameObject> Heads = new List<GameObject>();
	
	public GameObject AdornCmdrRank1;
	public GameObject AdornCmdrRank2;
	public GameObject AdornCmdrRank3;
	
	public GameObject AdornLibRank1;
	public GameObject AdornLibRank2;
	public GameObject AdornLibRank3;
	
	public GameObject AdornTermRank1;
	public GameObject AdornTermRank2;
	public GameObject AdornTermRank3;
	
	public List<GameObject> AdornCombos = new List<GameObject>();
	
	public GameObject ApothecaryLamp;
	
	public GameObject LeftHand;
	public GameObject LeftApothecaryHand;
	public GameObject RightHand;
		
	public GameObject WeaponChainFist;
	public GameObject WeaponPowerFist;
	public GameObject WeaponThunderHammer;
	public GameObject WeaponClaws;
	public GameObject WeaponCyclone;
	
	public Transform LeftHandMountNode;
	public Transform RightHandMountNode;
	public Transform TopMountNode;
	
	public bool ShowVfx { get; set; }
	
	/// <summary>
	/// Prefab instances created by the public SetWeapons; kept so the next call can destroy them
	/// before spawning replacements, and null when that slot got nothing.
	/// </summary>
	private GameObject spawnedLeftWeapon;
	private GameObject spawnedRightWeapon;
	private GameObject spawnedTopWeapon;
	
	private void Awake()
	{
		ShowVfx = false;
	}
		
	/// <summary>
	/// The result is the size of AdornCombos for every body, because the body argument is not read;
	/// the random generator uses it as the exclusive upper bound of Adornment.
	/// </summary>
	public int NumAdornmentsForBody(int body)
	{
		return AdornCombos.Count;
	}
		
	/// <summary>
	/// SetWeapons must stay last: it hides both hands and recomputes them from the weapons,
	/// overriding the class-only hand state SetBody just set.
	/// </summary>
	public void Configure(TerminatorViewConfiguration config)
	{		
		SetBody(config);
		SetHead(config);
		SetRankAdornment(config);
		SetAdditionalAdornment(config);
		SetWeapons(config);
	}
		
	private void SetBody(TerminatorViewConfiguration config)
	{
		BodyLibrarian.SetActive(false);
		
		foreach (GameObject go in BodiesTerminator)
		{
			go.SetActive(false);
		}
		
		if (config.ClassID == UnitClassID.Librarian)
		{
			BodyLibrarian.SetActive(true);
		}
		else
		{
			// Body must be a valid index into BodiesTerminator or the list indexer throws;
			// Librarians ignore Body and show BodyLibrarian instead.
			BodiesTerminator[config.Body].SetActive(true);
		}
		
		ActivateLeftHand(config.ClassID, true);
		ActivateRightHand(config.ClassID, true);
		
		if (config.ClassID == UnitClassID.Apothecary)
		{
			// The lamp is optional; Unity's bool conversion is false for an unassigned or
			// destroyed object, so rigs without one skip it.
			if (ApothecaryLamp)
			{
				ApothecaryLamp.SetActive(true);
			}
		}
		else
		{
			if (ApothecaryLamp)
			{
				ApothecaryLamp.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The active flag only applies to classes other than Librarian and Apothecary: Librarians get
	/// no left hand, and Apothecaries always get the apothecary hand instead of the normal one.
	/// </summary>
	private void ActivateLeftHand(UnitClassID classID, bool active)
	{
		if (classID == UnitClassID.Librarian)
		{
			LeftHand.SetActive(false);
			
			if (LeftApothecaryHand)
			{
				LeftApothecaryHand.SetActive(false);
			}
		}
		else if (classID == UnitClassID.Apothecary)
		{
			LeftHand.SetActive(false);
			LeftApothecaryHand.SetActive(true);
		}
		else
		{
			LeftHand.SetActive(active);
			
			if (LeftApothecaryHand)
			{
				LeftApothecaryHand.SetActive(false);
			}
		}
	}
	
	private void ActivateRightHand(UnitClassID classID, bool active)
	{
		if (classID == UnitClassID.Librarian)
		{
			RightHand.SetActive(false);
		}
		else if (classID == UnitClassID.Apothecary)
		{
			RightHand.SetActive(true);
		}
		else
		{
			RightHand.SetActive(active);
		}
	}
	
	private void SetHead(TerminatorViewConfiguration config)
	{
		foreach (GameObject go in Heads)
		{
			go.SetActive(false);
		}
		
		// Librarians show no head from this list, so their Head value is not read and need not be
		// in range.
		if (config.ClassID != UnitClassID.Librarian)
		{
			Heads[config.Head].SetActive(true);
		}
	}
	
	private void SetRankAdornment(TerminatorViewConfiguration config)
	{
		// All nine rank objects are optional and are cleared first so a previous badge never
		// lingers when class or rank changes.
		if (AdornCmdrRank1)
		{
			AdornCmdrRank1.SetActive(false);
		}
		
		if (AdornCmdrRank2)
		{
			AdornCmdrRank2.SetActive(false);
		}
		
		if (AdornCmdrRank3)
		{
			AdornCmdrRank3.SetActive(false);
		}
		
		if (AdornLibRank1)
		{
			AdornLibRank1.SetActive(false);
		}
		
		if (AdornLibRank2)
		{
			AdornLibRank2.SetActive(false);
		}
		
		if (AdornLibRank3)
		{
			AdornLibRank3.SetActive(false);
		}
		
		if (AdornTermRank1)
		{
			AdornTermRank1.SetActive(false);
		}
		
		if (AdornTermRank2)
		{
			AdornTermRank2.SetActive(false);
		}
		
		if (AdornTermRank3)
		{
			AdornTermRank3.SetActive(false);
		}

		//Test ranked adornments for terminators and librarians
		if (config.ClassID == UnitClassID.Librarian)
		{
			if (config.Rank == 1)
			{
				if (AdornLibRank1)
				{				
					AdornLibRank1.SetActive(true);
				}
			}
			else if (config.Rank == 2)
			{
				if (AdornLibRank2)
				{
					AdornLibRank2.SetActive(true);
				}
			}
			else if (config.Rank == 3)
			{
				if (AdornLibRank3)
				{
					AdornLibRank3.SetActive(true);
				}
			}
		}
		//Commander
		else if (config.ClassID == UnitClassID.Sergeant)
		{
			if (config.Rank == 1)
			{
				if (AdornCmdrRank1)
				{
					AdornCmdrRank1.SetActive(true);
				}
			}
			else if (config.Rank == 2)
			{
				if (AdornCmdrRank2)
				{
					AdornCmdrRank2.SetActive(true);
				}
			}
			else if (config.Rank == 3)
			{
				if (AdornCmdrRank3)
				{
					AdornCmdrRank3.SetActive(true);
				}
			}
		}
		//Terminator
		else if (config.ClassID == UnitClassID.HeavyMarine
			|| config.ClassID == UnitClassID.RangedMarine
			|| config.ClassID == UnitClassID.MeleeMarine
			|| config.ClassID == UnitClassID.Apothecary)
		{
			if (config.Rank == 1)
			{
				if (AdornTermRank1)
				{
					AdornTermRank1.SetActive(true);
				}
			}
			else if (config.Rank == 2)
			{
				if (AdornTermRank2)
				{
					AdornTermRank2.SetActive(true);
				}
			}
			else if (config.Rank == 3)
			{
				if (AdornTermRank3)
				{
					AdornTermRank3.SetActive(true);
				}
			}
		}
	}
	
	private void SetAdditionalAdornment(TerminatorViewConfiguration config)
	{
		//Turn off all adornments
		foreach (GameObject go in AdornCombos)
		{
			go.SetActive(false);
		}
		
		// Librarians and classes not listed get no extra adornment even with a non-negative value.
		if (config.Adornment != -1)
		{
			// Minis have adornments
            if (config.ClassID == UnitClassID.HeavyMarine
				|| config.ClassID == UnitClassID.RangedMarine
				|| config.ClassID == UnitClassID.MeleeMarine
				|| config.ClassID == UnitClassID.Sergeant
				|| config.ClassID == UnitClassID.Apothecary)
            {
				//Terminator and Cmdr/Lieutenant
				ActivateAdornmentBody(config, AdornCombos);
            }
		}
    }
	
	/// <summary>
	/// Rebuilds weapon visuals from kit id strings: weaponId1 goes to the right mount, weaponId2 to
	/// the left and weaponId3 to the top. Each call resets hands, built-in weapons and spawned
	/// prefabs first, so an out value is null for any slot that spawned nothing.
	/// </summary>
	public void SetWeapons(UnitClassID classID, UnitChapter chapter, string weaponId1, string weaponId2, string weaponId3, out GameObject rightWeapon, out GameObject leftWeapon, out GameObject topWeapon)
	{
		LeftHand.SetActive(false);
		RightHand.SetActive(false);
		
		if (WeaponChainFist)
		{
			WeaponChainFist.SetActive(false);
		}
		
		if (WeaponPowerFist)
		{
			WeaponPowerFist.SetActive(false);
		}
		
		if (WeaponThunderHammer)
		{
			WeaponThunderHammer.SetActive(false);
		}
		
		if (WeaponClaws)
		{
			WeaponClaws.SetActive(false);
		}
		
		if (WeaponCyclone)
		{
			WeaponCyclone.SetActive(false);
		}
			
		if (spawnedLeftWeapon)
		{
			// DestroyImmediate removes the old instance at once rather than at frame end, so it is
			// gone before the replacement appears on the same mount node.
			DestroyImmediate(spawnedLeftWeapon);
			spawnedLeftWeapon = null;
		}
		
		if (spawnedRightWeapon)
		{
			DestroyImmediate(spawnedRightWeapon);
			spawnedRightWeapon = null;
		}
		
		if (spawnedTopWeapon)
		{
			DestroyImmediate(spawnedTopWeapon);
			spawnedTopWeapon = null;
		}

		if (classID != UnitClassID.Librarian)
		{
			bool showRightHand = true;

			//special case: lightning claws prefab shows hand
			if(weaponId1 == WeaponKitID.LightningClaws.ToString()
			   || weaponId1 == WeaponKitID.LightningClawsMod1.ToString()
			   || weaponId1 == WeaponKitID.LightningClawsMod2.ToString()
			   || weaponId1 == WeaponKitID.WolfClaws.ToString()
			   || weaponId1 == WeaponKitID.WolfClawsMod1.ToString()
			   || weaponId1 == WeaponKitID.WolfClawsMod2.ToString())
			{
				showRightHand = false;
			}

			spawnedRightWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId1, RightHandMountNode, chapter);
			
			// The right hand is re-shown only when a prefab was spawned; if none was, it stays
			// hidden from the reset above.
			if (spawnedRightWeapon != null)
			{
				ActivateRightHand(classID, showRightHand);

				if (ShowVfx)
				{
					// DontRequireReceiver lets prefabs without an ActivateField handler ignore the
					// message without an error.
					spawnedRightWeapon.SendMessage("ActivateField", SendMessageOptions.DontRequireReceiver);
				}
			}

			bool showLeftHand = true;

			// Left fists and claws use objects already on the rig and hide the left hand, while
			// the id is still passed to InstantiateWeaponPrefab below. Example: PowerFist shows
			// WeaponPowerFist and hides LeftHand.
			if (weaponId2 == WeaponKitID.PowerFist.ToString())
			{
				WeaponPowerFist.SetActive(true);
				showLeftHand = false;
			}
			else if (weaponId2 == WeaponKitID.ChainFist.ToString ())
			{
				WeaponChainFist.SetActive(true);
				
				showLeftHand = false;
			}
			else if (weaponId2 == WeaponKitID.LightningClaws.ToString()
				     || weaponId2 == WeaponKitID.LightningClawsMod1.ToString()
				   	 || weaponId2 == WeaponKitID.LightningClawsMod2.ToString()
				   	 || weaponId2 == WeaponKitID.WolfClaws.ToString()
				   	 || weaponId2 == WeaponKitID.WolfClawsMod1.ToString()
				   	 || weaponId2 == WeaponKitID.WolfClawsMod2.ToString())
			{
				WeaponClaws.SetActive(true);
				
				showLeftHand = false;
			}
					
			spawnedLeftWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId2, LeftHandMountNode, chapter);
			
			// The left hand is set from the class and left weapon; left VFX needs a spawned left
			// weapon.
			ActivateLeftHand(classID, showLeftHand);
			
			if (spawnedLeftWeapon != null)
			{
				if (ShowVfx)
				{
					spawnedLeftWeapon.SendMessage("ActivateField", SendMessageOptions.DontRequireReceiver);
				}
			}
			
			// Only ids that WeaponKitHelper reports as shoulder weapons spawn on TopMountNode;
			// otherwise spawnedTopWeapon stays null.
			if (WeaponKitHelper.IsShoulderWeapon(weaponId3))
			{
				spawnedTopWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId3, TopMountNode, chapter);
			}
		}
		else
		{
			// Librarians spawn only force axes or swords on the left and storm bolters on the
			// right; any other id spawns nothing in that slot.
			RightHand.SetActive(false);

			if (weaponId2 == WeaponKitID.ForceAxe.ToString()
			    || weaponId2 == WeaponKitID.ForceAxeMod1.ToString()
			    || weaponId2 == WeaponKitID.ForceAxeMod2.ToString())
			{
				spawnedLeftWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId2, LeftHandMountNode, chapter);

				if (ShowVfx)
				{
					spawnedLeftWeapon.SendMessage("ActivateField");
				}
			}
			else if (weaponId2 == WeaponKitID.ForceSword.ToString()
			         || weaponId2 == WeaponKitID.ForceSwordMod1.ToString()
			         || weaponId2 == WeaponKitID.ForceSwordMod2.ToString())
			{
				spawnedLeftWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId2, LeftHandMountNode, chapter);

				if (ShowVfx)
				{
					spawnedLeftWeapon.SendMessage("ActivateField");
				}
			}
			else
			{
				ActivateLeftHand(classID, true);
			}

			if (weaponId1 == WeaponKitID.StormBolter.ToString()
			    || weaponId1 == WeaponKitID.StormBolterMod1.ToString()
			    || weaponId1 == WeaponKitID.StormBolterMod2.ToString())
			{
				spawnedRightWeapon = UnitWeaponManager.InstantiateWeaponPrefab(weaponId1, RightHandMountNode, chapter);
			}
		}

		leftWeapon = spawnedLeftWeapon;
		rightWeapon = spawnedRightWeapon;
		topWeapon = spawnedTopWeapon;
	}
	
	private void SetWeapons(TerminatorViewConfiguration config)
	{
		GameObject rightWeapon;
		GameObject leftWeapon;
		GameObject topWeapon;
		
		// The chapter comes from WorldModel, so prefab variants follow the world's chapter rather
		// than any chapter the caller used to pick kits.
		UnitChapter chapter = WorldModel.Instance.Chapter;
		
		// RightWeapon feeds weaponId1 (right mount) and LeftWeapon feeds weaponId2 (left mount);
		// the out values are discarded.
		SetWeapons(config.ClassID, chapter, config.RightWeapon, config.LeftWeapon, config.TopWeapon, out rightWeapon, out leftWeapon, out topWeapon);
	}
	
	private void ActivateAdornmentBody(TerminatorViewConfiguration config, List<GameObject> adornmentBodies)
	{
		// An empty list would give Clamp an upper bound of -1, so it returns early.
		if (adornmentBodies.Count == 0)
		{
			return;
		}
		
		// Out-of-range values are clamped rather than rejected: with 4 combos, Adornment 7 shows
		// index 3 and -2 shows index 0.
		int adornmentIndex = Mathf.Clamp(config.Adornment, 0, adornmentBodies.Count - 1);
		adornmentBodies[adornmentIndex].SetActive(true);
	}
}
