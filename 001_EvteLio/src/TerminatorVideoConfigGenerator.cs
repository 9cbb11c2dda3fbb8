/*
 * Cycles one customizer view through its adornments. Awake loads weapon kits, turns on effects and
 * starts Idle01. Each Space release starts a coroutine that builds a random rank, body and head
 * with the next adornment index and sets a fixed weapon set. It then configures the view, waits
 * shiftTimer seconds and starts itself again, until the index reaches the adornment count for the
 * body it drew.
 */
using UnityEngine;
using System.Collections;
using System;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class TerminatorVideoConfigGenerator : MonoBehaviour
{
    [SerializeField]
    private TerminatorCustomizerView view;

    [SerializeField]
    private Animation unitAnimator;

    [SerializeField]
    private UnitChapter chapter;


    TerminatorCustomizerView.TerminatorViewConfiguration config;

    float shiftTimer = 1f;
    int currentAdornment = -1;

    void Awake()
    {
        WeaponKitsLoader.Instance.LoadXML();
        view.ShowVfx = true;
        PlayIdleAnim();
     }


    void PlayIdleAnim()
    {
        unitAnimator.Play("Idle01"); 
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            StartCoroutine(GenerateConfig());
        }
    }

    IEnumerator GenerateConfig()
    {
        config = new TerminatorCustomizerView.TerminatorViewConfiguration();
        config.Name = string.Empty;
        config.Rank = UnityEngine.Random.Range(1, 4);
        config.Body = UnityEngine.Random.Range(0, 4);

        // currentAdornment starts at -1 and is never reset. With a body of 4 adornments,
        // successive runs show 0, 1, 2 and 3, then stop. Body is drawn again on each run, so the
        // bound can change between steps, and a later Space press continues from the stored index.
        if (currentAdornment + 1 < view.NumAdornmentsForBody(config.Body))
        {
            currentAdornment++;
        }
        else
        {
            yield break;
        }       
        
        config.Adornment = currentAdornment;
        config.ClassID = UnitClassID.RangedMarine;
        config.Head = UnityEngine.Random.Range(0, view.Heads.Count);

        GenerateWeaponConfig(config.ClassID);
        view.ShowVfx = true;
        view.Configure(config);

        yield return new WaitForSeconds(shiftTimer);
        StartCoroutine(GenerateConfig());
    }

    void GenerateWeaponConfig(UnitClassID classID)
    {
        // rand is 3, so every config gets a power fist, a storm bolter and the cyclone top weapon.
        int rand = 3;

        if (rand == 0)
        {
            config.LeftWeapon = WeaponKitID.PowerFist.ToString();
            config.RightWeapon = WeaponKitID.StormBolter.ToString();
        }
        else if (rand == 1)
        {
            config.LeftWeapon = WeaponKitID.ChainFist.ToString();
            config.RightWeapon = WeaponKitID.StormBolter.ToString();
        }
        else if (rand == 2)
        {
            config.LeftWeapon = WeaponKitID.PowerFist.ToString();
            config.RightWeapon = WeaponKitID.HeavyFlamer.ToString();
        }
        else if (rand == 3)
        {
            config.LeftWeapon = WeaponKitID.PowerFist.ToString();
            config.RightWeapon = WeaponKitID.StormBolter.ToString();
            config.TopWeapon = WeaponKitID.CycloneMissileLauncherFrag.ToString();
        }
    }
}
