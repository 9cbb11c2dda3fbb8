/*
 * Sets up five customizer views as a squad. Awake loads weapon kits and turns on effects for every
 * view. Start uses the chapter field to pick a class and a weapon preset index for each of the
 * five slots, then starts one coroutine per slot. Each coroutine waits a random delay and starts
 * its unit's Idle01 clip. It then builds a random look for its class into the shared config field,
 * fills in weapons through GenerateWeaponConfig, and hands the result to its view.
 */
using UnityEngine;
using System.Collections;
using System;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class TerminatorSquadVideoConfigGenerator : MonoBehaviour
{
    [SerializeField]
    private TerminatorCustomizerView view1;

    [SerializeField]
    private TerminatorCustomizerView view2;

    [SerializeField]
    private TerminatorCustomizerView view3;

    [SerializeField]
    private TerminatorCustomizerView view4;

    [SerializeField]
    private TerminatorCustomizerView view5;

    [SerializeField]
    private Animation unit1Animator;

    [SerializeField]
    private Animation unit2Animator;

    [SerializeField]
    private Animation unit3Animator;

    [SerializeField]
    private Animation unit4Animator;

    [SerializeField]
    private Animation unit5Animator;

    [SerializeField]
    private UnitChapter chapter;


    /// <summary>
    /// Shared by all five coroutines and by GenerateWeaponConfig. A coroutine does not yield
    /// between creating this config and calling Configure, so each one finishes its own config
    /// before another replaces the field.
    /// </summary>
    TerminatorCustomizerView.TerminatorViewConfiguration config;

    void Awake()
    {
        // Awake runs before any Start, so the loader has run before any coroutine calls Configure.
        WeaponKitsLoader.Instance.LoadXML();
        view1.ShowVfx = true;
        view2.ShowVfx = true;
        view3.ShowVfx = true;
        view4.ShowVfx = true;
        view5.ShowVfx = true;
    }


    void PlayIdleAnim()
    {
    }

    void Start()
    {
        // Only three chapter values are handled; for any other value no coroutine starts and no
        // view is configured here.
        if(chapter == UnitChapter.Ultramarines)
        {
            StartCoroutine(GenerateConfig(view1, unit1Animator, UnitClassID.Sergeant, 0));
            // Example: in this branch, preset 2 for a heavy marine gives a power fist, a storm
            // bolter and a cyclone top weapon. The same preset under another chapter gives two
            // lightning claws.
            StartCoroutine(GenerateConfig(view2, unit2Animator, UnitClassID.HeavyMarine, 2));
            StartCoroutine(GenerateConfig(view3, unit3Animator, UnitClassID.RangedMarine, 0));
            StartCoroutine(GenerateConfig(view4, unit4Animator, UnitClassID.RangedMarine, 0));
            StartCoroutine(GenerateConfig(view5, unit5Animator, UnitClassID.RangedMarine, 1));
        }
        else if (chapter == UnitChapter.ImperialFists)
        {
            StartCoroutine(GenerateConfig(view1, unit1Animator, UnitClassID.Sergeant, 2));
            StartCoroutine(GenerateConfig(view2, unit2Animator, UnitClassID.HeavyMarine, 0));
            StartCoroutine(GenerateConfig(view3, unit3Animator, UnitClassID.HeavyMarine, 2));
            StartCoroutine(GenerateConfig(view4, unit4Animator, UnitClassID.RangedMarine, 0));
            StartCoroutine(GenerateConfig(view5, unit5Animator, UnitClassID.RangedMarine, 1));
        }
        else if (chapter == UnitChapter.SpaceWolves)
        {
            StartCoroutine(GenerateConfig(view1, unit1Animator, UnitClassID.Librarian, 1));
            StartCoroutine(GenerateConfig(view2, unit2Animator, UnitClassID.HeavyMarine, 0));
            StartCoroutine(GenerateConfig(view3, unit3Animator, UnitClassID.HeavyMarine, 2));
            StartCoroutine(GenerateConfig(view4, unit4Animator, UnitClassID.RangedMarine, 0));
            StartCoroutine(GenerateConfig(view5, unit5Animator, UnitClassID.RangedMarine, 1));
        }
        
  
    }

    IEnumerator GenerateConfig(TerminatorCustomizerView view, Animation animator, UnitClassID classID, int weaponConfig)
    {
        // The float Range includes both ends, so each unit waits 0.5 to 3 seconds and the five
        // slots start their idles at different times.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 3f));
        animator.Play("Idle01");
    
        
        config = new TerminatorCustomizerView.TerminatorViewConfiguration();
        config.Name = string.Empty;
        // The int Range excludes its upper bound, so Rank is 1, 2 or 3.
        config.Rank = UnityEngine.Random.Range(1, 4);

        if (classID == UnitClassID.Sergeant)
        {
            config.Body = UnityEngine.Random.Range(0, 4);
            // Body is 0 to 3. Adornment runs from -1 up to one below that body's adornment count,
            // so a count of 3 yields -1, 0, 1 or 2. Body must be set first because the count
            // depends on it.
            config.Adornment = UnityEngine.Random.Range(-1, view.NumAdornmentsForBody(config.Body));
            config.ClassID = UnitClassID.Sergeant;
            // Head is an index from 0 to view.Heads.Count - 1.
            config.Head  = UnityEngine.Random.Range(0, view.Heads.Count);
        }
        else if (classID == UnitClassID.HeavyMarine)
        {
            config.Body = UnityEngine.Random.Range(0, 4);
            config.Adornment = UnityEngine.Random.Range(-1, view.NumAdornmentsForBody(config.Body));
            config.ClassID = UnitClassID.HeavyMarine;
            config.Head = UnityEngine.Random.Range(0, view.Heads.Count);
        }
        else if (classID == UnitClassID.RangedMarine)
        {
            config.Body = UnityEngine.Random.Range(0, 4);
            config.Adornment = UnityEngine.Random.Range(-1, view.NumAdornmentsForBody(config.Body));
            config.ClassID = UnitClassID.RangedMarine;
            config.Head = UnityEngine.Random.Range(0, view.Heads.Count);
        }
        else if (classID == UnitClassID.Librarian)
        {    
            // Only the class is set here; Body, Adornment and Head keep the values a new
            // configuration starts with.
            config.ClassID = UnitClassID.Librarian;
        }


        GenerateWeaponConfig(config.ClassID, weaponConfig);
        view.ShowVfx = true;        
        view.Configure(config);
    }




    /// <summary>
    /// Writes weapon names, as enum member strings, into the shared config. The preset index
    /// chooses the loadout for each class: Librarian takes 0 or 1, Sergeant and HeavyMarine take 0
    /// to 2, and every other class takes 0 or 1. An index with no matching branch leaves the weapon
    /// fields as they were on the new config.
    /// </summary>
    void GenerateWeaponConfig(UnitClassID classID, int weaponConfig)
    {
        if (classID == UnitClassID.Librarian)
        {
            if (weaponConfig == 0)
            {
                config.LeftWeapon = WeaponKitID.PowerSword.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
            else if (weaponConfig == 1)
            {
                config.LeftWeapon = WeaponKitID.ForceAxe.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
        }
        else if (classID == UnitClassID.Sergeant)
        {
            if (weaponConfig == 0)
            {
                config.LeftWeapon = WeaponKitID.PowerSword.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
            else if (weaponConfig == 1)
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
            else if (weaponConfig == 2)
            {
                config.LeftWeapon = WeaponKitID.StormShield.ToString();
                config.RightWeapon = WeaponKitID.ThunderHammer.ToString();
            }
        }
        else if (classID == UnitClassID.HeavyMarine)
        {
            if (weaponConfig == 0)
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.HeavyFlamer.ToString();
            }
            else if (weaponConfig == 1)
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.AssaultCannon.ToString();
            }
            else if (weaponConfig == 2)
            {
                // For heavy marines, preset 2 also depends on the chapter field, so the same index
                // gives either a three-weapon loadout or twin claws.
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
        else
        {
            if (weaponConfig == 0)
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
            else if (weaponConfig == 1)
            {
                config.LeftWeapon = WeaponKitID.ChainFist.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
            }
        }
    }
}
