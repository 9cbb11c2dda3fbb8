/*
 * Sets a genestealer model's scale and turns its child objects on and off to match a
 * configuration. Configure applies the size first, then the armor, then the weapons. SetWeapons
 * first hides every weapon object it holds, then shows only those for the class, so reconfiguring
 * leaves no earlier class's weapon visible. EnableFleshHook and DisableDynamicFleshHooks then swap
 * the static flesh hook for one of the range-indexed hit or miss variants, and back again.
 */
using System.Collections.Generic;

using UnityEngine;

using GarroTix;
using GarroTix.NetworkedCombatSystem.Model;

public class GenestealerCustomizerView : MonoBehaviour
{

    #region Public Engine References

    public GameObject Body;

    public GameObject CarapaceBack;
    public GameObject CarapaceHead;
        
    //Special weapon renders
    public GameObject WeaponClaws;
    public GameObject WeaponScythes;
    public GameObject FeederTendrils;
    public GameObject Tongue;
    public GameObject BackFleshHook;
    public GameObject FleshHook;
    /// <summary>
    /// EnableFleshHook indexes this list by range minus 2, so element 0 is the range-2 hook;
    /// DynamicMissFleshHooks uses the same indexing.
    /// </summary>
    public List<GameObject> DynamicHitFleshHooks;
    public List<GameObject> DynamicMissFleshHooks;
    public List<GameObject> ToxinSacks;
    public List<GameObject> AcidMaws;

    #endregion

    #region Public Methods

    public void Configure(GenestealerViewConfiguration config)
    {
        SetBodySize(config);
        SetArmor(config);
        SetWeapons(config);
    }//Configure

    /// <summary>
    /// Plain data read by Configure: Size picks the body scale, IsArmored the carapace pieces and
    /// ClassID the weapon set.
    /// </summary>
    public class GenestealerViewConfiguration
    {
        public UnitSize Size;
        public bool IsArmored;

        public UnitClassID ClassID { get; set; }
    }//GenestealerViewConfiguration  

    void SetBodySize(GenestealerViewConfiguration config)
    {
        // Sizes other than these three cases leave the current scale as it is. Small narrows X and
        // Y to 0.6 but stretches Z to 1.1, so it is not a uniform shrink.
        switch (config.Size)
        {
            case UnitSize.Small:
                Body.transform.localScale = new Vector3(0.6f, 0.6f, 1.1f);
                break;
            case UnitSize.Standard:
                Body.transform.localScale = new Vector3(1f, 1f, 1f);
                break;
            case UnitSize.Large:
                Body.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                break;
        }//switch
    }//SetBodySize

    void SetArmor(GenestealerViewConfiguration config)
    {
        // Both carapace pieces follow the same flag, so they are always shown or hidden together.
        CarapaceBack.SetActive(config.IsArmored);
        CarapaceHead.SetActive(config.IsArmored);
    }//SetArmor

    public void SetWeapons(GenestealerViewConfiguration config)
    {
        WeaponClaws.SetActive(false);
        WeaponScythes.SetActive(false);
        FeederTendrils.SetActive(false);
        Tongue.SetActive(false);
        BackFleshHook.SetActive(false);
        FleshHook.SetActive(false);

        foreach (GameObject hook in DynamicHitFleshHooks)
        {
            hook.SetActive(false);
        }//foreach

        foreach (GameObject hook in DynamicMissFleshHooks)
        {
            hook.SetActive(false);
        }//foreach

        foreach (GameObject sack in ToxinSacks)
        {
            sack.SetActive(false);
        }//foreach
        foreach (GameObject maw in AcidMaws)
        {
            maw.SetActive(false);
        }//foreach

        // A class ID not listed here ends with every weapon object hidden, because the loops above
        // already switched them all off.
        switch (config.ClassID)
        {
            //Talons
            case UnitClassID.Genestealer:
                WeaponClaws.SetActive(true);
                break;

            case UnitClassID.GenestealerAcidMaw:
                WeaponClaws.SetActive(true);
                
                foreach (GameObject sack in ToxinSacks)
                {
                    sack.SetActive(true);
                }//foreach
                foreach (GameObject maw in AcidMaws)
                {
                    maw.SetActive(true);
                }//foreach

                break;
            case UnitClassID.GenestealerFeederTendrils:
                WeaponClaws.SetActive(true);
                FeederTendrils.SetActive(true);
                break;
            case UnitClassID.GenestealerFleshHooks:
                WeaponClaws.SetActive(true);
                // FleshHook is the static hook that EnableFleshHook hides while a dynamic hook is
                // shown.
                BackFleshHook.SetActive(true);
                FleshHook.SetActive(true);
                break;
            case UnitClassID.GenestealerScythingTalons:
                WeaponScythes.SetActive(true);
                break;
        }//switch
    }//SetWeapons

    /// <summary>
    /// range must be at least 2, and range - 2 must be a valid index into the chosen list, or the
    /// list indexer throws. For example, range 4 with hit true shows DynamicHitFleshHooks[2]. Hooks
    /// shown by an earlier call stay active until DisableDynamicFleshHooks runs.
    /// </summary>
    public void EnableFleshHook(int range, bool hit)
    {
        FleshHook.SetActive(false);
        if (hit)
        {
            DynamicHitFleshHooks[range - 2].SetActive(true);
        }
        else
        {
            DynamicMissFleshHooks[range - 2].SetActive(true);
        }//if
    }//EnableFleshHook

    public void DisableDynamicFleshHooks()
    {
        // Shows FleshHook whatever the ClassID is, then hides every hook in both dynamic lists.
        FleshHook.SetActive(true);
        foreach (GameObject hook in DynamicHitFleshHooks)
        {
            hook.SetActive(false);
        }//foreach
        foreach (GameObject hook in DynamicMissFleshHooks)
        {
            hook.SetActive(false);
        }//foreach
    }//DisableDynamicFleshHooks

    #endregion

}//GenestealerCustomizerView
