/*
 * Base item for combat units, built from a loaded WeaponKit. It keeps only the kit's Id and
 * localized name and finds the full kit again through WeaponKitsLoader on demand. It also offers
 * type checks for kits and weapons, and a default AP cost of zero that subclasses override.
 */
using System;

using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class SHUnitItem : UnitItem
  {
    protected SHUnitItem(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public SHUnitItem(WeaponKit kit)
    {
      this.Id = kit.Id;
      this.Name = kit.LocalizedName;
    }

    public SHUnit GetUnit()
    {
      // Returns null when the owning unit is not an SHUnit.
      return base.GetUnit() as SHUnit;
    }

    public WeaponKit GetWeaponKit()
    {
      // An Id missing from the loaded kits is logged as an error and gives null, so callers must
      // handle null.
      if (WeaponKitsLoader.Instance.WeaponKits.ContainsKey(this.Id)) return WeaponKitsLoader.Instance.WeaponKits[this.Id];

      UnityEngine.Debug.LogError("Cannot find weaponKit or grenade with id: " + this.Id);
      return null;
    }

    public virtual void InitValues()
    {

    }

    public bool IsGrenade
    {
      get
      {
        // This always returns false, whatever the subclass.
        return false;
      }
    }

    public bool IsKit
    {
      get
      {
        return (this is SHKit);
      }
    }

    public bool IsWeapon
    {
      get
      {
        return (this is SHWeapon);
      }
    }

    public virtual int ApCost
    {
      get
      {
        return 0;
      }
    }
  }
}
