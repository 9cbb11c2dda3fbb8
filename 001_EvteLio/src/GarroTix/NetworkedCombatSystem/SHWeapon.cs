using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A weapon (or shield) a unit carries. Its fixed values come from the weapon kit's stats plus the
  /// gains of a relic weapon; ammo, heat, jams, sustained fire and the free shot are its own state.
  /// Activate resolves one attack and returns the AttackEvents through result.
  /// Hit chances are percentages a roll of 1..100 must not exceed. A ranged attack needs
  /// BallisticSkill * 10, a close attack WeaponSkill * 10 against the defender's, both with the
  /// unit's skill bonuses and the weapon's attack bonus added.
  /// </summary>
  [Serializable]
  public class SHWeapon : SHUnitItem
  {
    /// <summary>
    /// Added for every further shot at the target of sustained fire.
    /// </summary>
    protected const int SustainedFireBonus = 10;

    /// <summary>
    /// Taken off a free shot made while moving, unless the unit has NoAimPenaltyWhenMoving.
    /// </summary>
    protected const int MovingAimPenalty = 10;

    /// <summary>
    /// The chance a close attack has when both units have the same weapon skill.
    /// </summary>
    protected const int CloseCombatBaseChance = 50;

    // State. Fields are protected: the reflection serializer of a subclass does not see private
    // fields of its base classes.
    protected int loadedAmmo;
    protected int remainClips;
    protected int heat;
    protected bool overheated;
    protected bool overwatchShooting;
    protected bool freeShot;
    protected int extendedModeActive = -1;
    protected int sustainedFireUnitId = -1;
    protected int sustainedFireDoorTileId = -1;
    protected bool relicWeapon;
    protected int gainAttacks;
    protected int gainAttackBonus;
    protected int gainAmmo;
    protected int gainRange;
    protected int gainDamage;
    protected int gainOverheat;

    protected SHWeapon(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public SHWeapon(WeaponKit kit)
      : base(kit)
    {
    }

    // ------------------------------------------------------------------ stats

    private StatsHolder KitStats
    {
      get { return GetWeaponKit().Stats; }
    }

    public int Range
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.Range) + gainRange; }
    }

    public int RangeMin
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.RangeMin); }
    }

    public int Attacks
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.Attacks) + gainAttacks; }
    }

    public int AttackBonus
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.AttackBonus) + gainAttackBonus; }
    }

    public int Damage
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.Damage) + gainDamage; }
    }

    public override int ApCost
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.ApCost); }
    }

    public int ReloadCost
    {
      get { return KitStats.GetIntValue(WeaponKitStatsBase.ReloadCost); }
    }

    /// <summary>
    /// Rounds a full load holds; 0 for a weapon without ammo. Heavy flamers get the unit's
    /// HeavyFlamerAmmoBonus.
    /// </summary>
    public int Ammo
    {
      get
      {
        int ammo = KitStats.GetIntValue(WeaponKitStatsBase.Ammo);
        if (ammo <= 0)
        {
          return 0;
        }
        ammo += gainAmmo;
        SHUnit unit = GetUnit();
        if (unit != null && WeaponKitHelper.IsHeavyFlamer(Id))
        {
          ammo += unit.HeavyFlamerAmmoBonus;
        }
        return ammo;
      }
    }

    /// <summary>
    /// The heat at which the weapon overheats; 0 for a weapon that does not heat.
    /// </summary>
    public int Overheat
    {
      get
      {
        int overheat = KitStats.GetIntValue(WeaponKitStatsBase.Overheat);
        return overheat > 0 ? overheat + gainOverheat : 0;
      }
    }

    public bool Volatile
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.Volatile); }
    }

    public bool SustainedFire
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.SustainedFire); }
    }

    public bool Overwatch
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.Overwatch); }
    }

    /// <summary>
    /// The weapon can fire while its unit moves (the free shot).
    /// </summary>
    public bool MoveCombine
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.MoveCombine); }
    }

    public bool Heavy
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.Heavy); }
    }

    public bool Hook
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.Hook); }
    }

    public bool Shield
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.Shield); }
    }

    public bool CombiBolter
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.CombiBolter); }
    }

    /// <summary>
    /// Id of the kit fired as this weapon's second part (combi weapons); empty when none.
    /// </summary>
    public string SecondaryWeaponId
    {
      get { return KitStats.GetStringValue(WeaponKitStatsBase.SecondaryWeaponId); }
    }

    /// <summary>
    /// This weapon is the second part of another one.
    /// </summary>
    public bool SecondaryWeapon
    {
      get { return GetWeaponKit().IsSecondary; }
    }

    public bool AirDuctAttack
    {
      get { return KitStats.GetBoolValue(WeaponKitStatsBase.AirDuctAttack); }
    }

    /// <summary>
    /// A unit with BreachDoors breaks any door it can attack.
    /// </summary>
    public WeaponKitStatsBase.DestroyDoorsMode DestroyDoors
    {
      get
      {
        var mode = (WeaponKitStatsBase.DestroyDoorsMode)KitStats.GetValue(WeaponKitStatsBase.DestroyDoors);
        SHUnit unit = GetUnit();
        if (mode == WeaponKitStatsBase.DestroyDoorsMode.Normal && unit != null && unit.BreachDoors)
        {
          return WeaponKitStatsBase.DestroyDoorsMode.Always;
        }
        return mode;
      }
    }

    public bool IsMeleeWeapon
    {
      get { return Range == 1; }
    }

    /// <summary>
    /// The kit's short code (SB, PS, PF, ...), used in animation clip names.
    /// </summary>
    public string GetShortName()
    {
      return GetWeaponKit().ShortName;
    }

    /// <summary>
    /// The code of the close combat family the weapon belongs to, by which Terminator melee clips
    /// are keyed: swords PS, fists PF, claws LC, axes FA, hammers TH; other weapons their own
    /// short code.
    /// </summary>
    public string GetWeaponGroup()
    {
      if (WeaponKitHelper.IsSword(Id))
      {
        return "PS";
      }
      if (Id == WeaponKitID.PowerFist.ToString() || Id == WeaponKitID.ChainFist.ToString() ||
          Id == WeaponKitID.WolfClaw.ToString() || Id == WeaponKitID.Narthecium.ToString())
      {
        return "PF";
      }
      if (WeaponKitHelper.IsClaws(Id))
      {
        return "LC";
      }
      if (WeaponKitHelper.IsAxe(Id))
      {
        return "FA";
      }
      if (WeaponKitHelper.IsHammer(Id))
      {
        return "TH";
      }
      return GetShortName();
    }

    public bool CanSingleShot()
    {
      return KitStats.GetBoolValue(WeaponKitStatsBase.SingleShot);
    }

    // ------------------------------------------------------------------ state

    public int LoadedAmmo
    {
      get { return loadedAmmo; }
      set { loadedAmmo = value; }
    }

    public int RemainClips
    {
      get { return remainClips; }
      set { remainClips = value; }
    }

    public int Heat
    {
      get { return heat; }
    }

    /// <summary>
    /// A jammed or overheated weapon cannot fire until it is cleared.
    /// </summary>
    public bool Overheated
    {
      get { return overheated; }
      set { overheated = value; }
    }

    /// <summary>
    /// Set when the weapon fired on overwatch; its jam then outlasts the next reset.
    /// </summary>
    public bool OverwatchShooting
    {
      get { return overwatchShooting; }
      set { overwatchShooting = value; }
    }

    public bool FreeShot
    {
      get { return freeShot; }
    }

    /// <summary>
    /// Index of the extended mode of the attack being made; -1 for the normal mode.
    /// </summary>
    public int ExtendedModeActive
    {
      get { return extendedModeActive; }
      set { extendedModeActive = value; }
    }

    public bool RelicWeapon
    {
      get { return relicWeapon; }
      set { relicWeapon = value; }
    }

    public int GainAttacks
    {
      get { return gainAttacks; }
      set { gainAttacks = value; }
    }

    public int GainAttackBonus
    {
      get { return gainAttackBonus; }
      set { gainAttackBonus = value; }
    }

    public int GainAmmo
    {
      get { return gainAmmo; }
      set { gainAmmo = value; }
    }

    public int GainRange
    {
      get { return gainRange; }
      set { gainRange = value; }
    }

    public int GainDamage
    {
      get { return gainDamage; }
      set { gainDamage = value; }
    }

    public int GainOverheat
    {
      get { return gainOverheat; }
      set { gainOverheat = value; }
    }

    /// <summary>
    /// The unit or door sustained fire is locked on; null when none.
    /// </summary>
    public object SustainedFireObject
    {
      get
      {
        if (sustainedFireUnitId != -1)
        {
          return SHModel.Instance.GetUnit(sustainedFireUnitId);
        }
        if (sustainedFireDoorTileId != -1)
        {
          return SHModel.Instance.GetTile(sustainedFireDoorTileId).GetDoor();
        }
        return null;
      }
    }

    /// <summary>
    /// Fills the weapon and its spare clips and clears heat, jams and sustained fire. Run when the
    /// item is given to a unit and again after gains changed the weapon.
    /// </summary>
    public override void InitValues()
    {
      loadedAmmo = Ammo;
      remainClips = KitStats.GetIntValue(WeaponKitStatsBase.Clips);
      heat = 0;
      overheated = false;
      overwatchShooting = false;
      freeShot = false;
      extendedModeActive = -1;
      ResetSustainedFire();
    }

    public void ResetSustainedFire()
    {
      sustainedFireUnitId = -1;
      sustainedFireDoorTileId = -1;
    }

    public void SetFreeShot()
    {
      freeShot = true;
    }

    public void ResetFreeShot()
    {
      freeShot = false;
    }

    // ------------------------------------------------------------------ ammo and heat

    /// <summary>
    /// A weapon without ammo is always loaded.
    /// </summary>
    public bool IsLoaded()
    {
      return Ammo == 0 || loadedAmmo > 0;
    }

    public bool CanReload()
    {
      return Ammo > 0 && remainClips > 0 && loadedAmmo < Ammo;
    }

    /// <summary>
    /// Fills the weapon from a spare clip; a cheat fills it without using one.
    /// </summary>
    public void Reload(bool cheat)
    {
      if (!cheat)
      {
        if (remainClips <= 0)
        {
          return;
        }
        remainClips--;
      }
      loadedAmmo = Ammo;
    }

    /// <summary>
    /// Loaded rounds plus the rounds of the spare clips.
    /// </summary>
    public int GetTotalAmmoLeft()
    {
      return loadedAmmo + remainClips * Ammo;
    }

    /// <summary>
    /// One round for one attack; nothing for a weapon without ammo.
    /// </summary>
    protected void SpendAmmo()
    {
      if (Ammo > 0 && loadedAmmo > 0)
      {
        loadedAmmo--;
      }
    }

    /// <summary>
    /// Cooling below the overheat value clears the overheat.
    /// </summary>
    public void DecreaseHeat(int amount)
    {
      heat = Math.Max(0, heat - amount);
      if (Overheat > 0 && heat < Overheat)
      {
        overheated = false;
      }
    }

    protected void AddHeat(int attacks)
    {
      if (Overheat <= 0)
      {
        return;
      }
      heat += KitStats.GetIntValue(WeaponKitStatsBase.HeatPerAttack) * attacks;
      if (heat >= Overheat)
      {
        overheated = true;
      }
    }

    // ------------------------------------------------------------------ extended modes

    /// <summary>
    /// The kit's extended modes for the chapter being played.
    /// </summary>
    private List<WeaponKit.ExtendedModeClass> GetExtendedModes()
    {
      List<WeaponKit.ExtendedModeClass> modes = new List<WeaponKit.ExtendedModeClass>();
      WeaponKit kit = GetWeaponKit();
      if (kit.ExtendedModes == null)
      {
        return modes;
      }
      foreach (WeaponKit.ExtendedModeClass mode in kit.ExtendedModes)
      {
        if (mode.Chapter == UnitChapter.None || mode.Chapter == SHModel.Instance.Chapter)
        {
          modes.Add(mode);
        }
      }
      return modes;
    }

    public bool HasExtendedMode(int extendedMode)
    {
      return extendedMode >= 0 && extendedMode < GetExtendedModes().Count;
    }

    /// <summary>
    /// Null when the weapon has no such mode.
    /// </summary>
    public WeaponKit.ExtendedModeClass GetExtendedMode(int extendedMode)
    {
      return HasExtendedMode(extendedMode) ? GetExtendedModes()[extendedMode] : null;
    }

    /// <summary>
    /// A mode costing "max" takes all the AP the unit has, at least 1.
    /// </summary>
    public int GetExtendedModeApCost(int extendedMode)
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedMode);
      if (mode == null)
      {
        return ApCost;
      }
      if (mode.ApCost == int.MaxValue)
      {
        SHUnit unit = GetUnit();
        return unit == null ? mode.ApCost : Math.Max(1, unit.AP);
      }
      return mode.ApCost;
    }

    public int GetExtendedModeAttacks(int extendedMode)
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedMode);
      return mode == null ? Attacks : mode.Attacks + gainAttacks;
    }

    public string GetExtendedModeName(int extendedMode)
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedMode);
      return mode == null ? Name : Localizer.GetText(mode.Name);
    }

    private int GetExtendedModeAttackBonus(int extendedMode)
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedMode);
      return mode == null ? 0 : mode.AttackBonus;
    }

    private bool GetExtendedModeSuppression(int extendedMode)
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedMode);
      return mode != null && mode.Suppression;
    }

    /// <summary>
    /// The template of the active extended mode, otherwise the weapon's own; None for a weapon that
    /// hits single targets.
    /// </summary>
    public FireTemplateId GetTemplateId()
    {
      WeaponKit.ExtendedModeClass mode = GetExtendedMode(extendedModeActive);
      if (mode != null)
      {
        return mode.TemplateId;
      }
      return (FireTemplateId)KitStats.GetValue(WeaponKitStatsBase.TemplateId);
    }

    // ------------------------------------------------------------------ targets

    /// <summary>
    /// Loaded, neither jammed nor overheated, and the unit has the AP for the normal mode (extended
    /// modes check their own cost).
    /// </summary>
    public bool CanShoot(int extendedMode)
    {
      SHUnit unit = GetUnit();
      if (unit == null || Range <= 0)
      {
        return false;
      }
      if (!IsLoaded() || overheated)
      {
        return false;
      }
      if (Overheat > 0 && heat >= Overheat)
      {
        return false;
      }
      if (extendedMode < 0 && !freeShot && unit.AP < ApCost)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Weapons with a template may aim at empty tiles.
    /// </summary>
    public virtual bool CanAttackFreeTiles()
    {
      return GetTemplateId() != FireTemplateId.None;
    }

    public virtual bool HasAvailableTiles(int extendedMode)
    {
      SHUnit unit = GetUnit();
      if (unit == null || unit.IsFree())
      {
        return false;
      }
      return GetAvailableTiles(unit.SafeTile, extendedMode).Count > 0;
    }

    public override ArrayList GetAvailableTiles()
    {
      SHUnit unit = GetUnit();
      if (unit == null || unit.IsFree())
      {
        return new ArrayList();
      }
      return GetAvailableTiles(unit.SafeTile, extendedModeActive);
    }

    /// <summary>
    /// A close weapon reaches the tile the unit faces. A ranged weapon reaches the tiles of its
    /// facing sector in line of sight and range where a shot is allowed. The tile must hold a
    /// target: a living enemy, an attackable object or a door the weapon can attack; weapons with
    /// a template may also aim at empty tiles.
    /// </summary>
    public virtual ArrayList GetAvailableTiles(SHTileModel attackerTile, int extendedMode)
    {
      ArrayList result = new ArrayList();
      SHUnit unit = GetUnit();
      if (unit == null || attackerTile == null || Range <= 0)
      {
        return result;
      }

      int oldMode = extendedModeActive;
      extendedModeActive = extendedMode;
      bool freeTiles = CanAttackFreeTiles();
      extendedModeActive = oldMode;

      if (IsMeleeWeapon)
      {
        SHTileModel facingTile = attackerTile.GetTileInDirection(unit.Direction);
        if (facingTile != null && HasTarget(unit, facingTile))
        {
          result.Add(facingTile);
        }
        return result;
      }

      foreach (SHTileModel tile in SHUnit.GetLoSTiles(unit, attackerTile, Range, null))
      {
        if (!AttackHelper.ShotAllowed(unit, tile, RangeMin, Range, AirDuctAttack, this))
        {
          continue;
        }
        if (freeTiles || HasTarget(unit, tile))
        {
          result.Add(tile);
        }
      }
      return result;
    }

    private bool HasTarget(SHUnit unit, SHTileModel tile)
    {
      if (!tile.IsEmpty())
      {
        SHUnit target = tile.Unit;
        return !target.IsDead() && target.IsEnemy(unit);
      }
      SHUnit objectUnit = tile.AttackableObjectUnit;
      if (objectUnit != null && objectUnit.LogicObject.IsAttackable(this))
      {
        return true;
      }
      SHDoor door = tile.GetDoor();
      return door != null && door.CanBeAttacked(unit, this);
    }

    /// <summary>
    /// The tiles an attack on the target tile hits: the template's tiles laid out from the unit's
    /// facing, with the target tile; only the target tile for a weapon without template.
    /// </summary>
    public virtual ArrayList GetAffectedTiles(SHTileModel targetTile)
    {
      FireTemplateId templateId = GetTemplateId();
      if (templateId == FireTemplateId.None)
      {
        return new ArrayList { targetTile };
      }
      ArrayList tiles = FireTemplateHelper.GetTemplate(templateId, targetTile, GetUnit().Direction);
      if (!tiles.Contains(targetTile))
      {
        tiles.Insert(0, targetTile);
      }
      return tiles;
    }

    /// <summary>
    /// Overwatch fires at a living unit or a door in the facing sector, in line of sight and within
    /// the weapon's range (at most OverwatchRange). A unit killed by an earlier overwatch shot is no
    /// target: Activate would refuse the shot and give no events.
    /// </summary>
    public bool CanDoOverwatchAttack(object target)
    {
      SHUnit unit = GetUnit();
      if (unit == null || unit.IsFree() || !Overwatch || !IsLoaded() || overheated)
      {
        return false;
      }
      SHUnit targetUnit = target as SHUnit;
      SHDoor targetDoor = target as SHDoor;
      SHTileModel targetTile = targetUnit != null ? targetUnit.SafeTile : (targetDoor != null ? targetDoor.Tile : null);
      if (targetTile == null || (targetUnit != null && targetUnit.IsDead()))
      {
        return false;
      }
      int range = Math.Min(Range, GameConstants.OverwatchRange);
      if (unit.SafeTile.Distance(targetTile) > range)
      {
        return false;
      }
      if (!unit.SafeTile.IsTileInSector(targetTile, unit.Direction))
      {
        return false;
      }
      if (!AttackHelper.ShotAllowed(unit, target, RangeMin, range, this))
      {
        return false;
      }
      Dictionary<int, bool> cache = new Dictionary<int, bool>();
      return ActionHelper.SHLoSCheck(unit.SafeTile, targetTile, null, ref cache);
    }

    // ------------------------------------------------------------------ hit chances

    /// <summary>
    /// The chance of one attack of the active mode against the target (a unit or a door) on the
    /// tile, in percent from 0 to 100.
    /// </summary>
    public int GetHitChance(object target, SHTileModel tile, ref string calculationText)
    {
      SHUnit unit = GetUnit();
      SHUnit targetUnit = target as SHUnit;
      SHDoor targetDoor = target as SHDoor;
      int chance;

      if (targetDoor != null || (targetUnit == null && tile.GetDoor() != null))
      {
        SHDoor door = targetDoor ?? tile.GetDoor();
        if (door.Opened || door.Crashed)
        {
          return 0;
        }
        chance = DestroyDoors == WeaponKitStatsBase.DestroyDoorsMode.Always ? 100 : 100 - GameConstants.DoorToughness * 10;
        calculationText += "Door: " + chance + "\n";
        return Clamp(chance);
      }

      if (IsMeleeWeapon)
      {
        chance = CloseCombatBaseChance + unit.GetStatValue(UnitStatsBase.WeaponSkill) * 10 + unit.MeleeHitChanceBonus + GetMeleeWeaponBonus(unit);
        calculationText += "Weapon skill: " + unit.GetStatValue(UnitStatsBase.WeaponSkill) * 10 + "\n";
        if (targetUnit != null)
        {
          chance -= targetUnit.GetStatValue(UnitStatsBase.WeaponSkill) * 10;
          calculationText += "Defender weapon skill: -" + targetUnit.GetStatValue(UnitStatsBase.WeaponSkill) * 10 + "\n";
          chance += GetFacingBonus(unit, targetUnit, ref calculationText);
          if (targetUnit.GuardMode)
          {
            chance -= GameConstants.GuardBonus;
            calculationText += "Guard: -" + GameConstants.GuardBonus + "\n";
          }
          SHWeapon shield = targetUnit.GetShield();
          if (shield != null)
          {
            chance -= shield.AttackBonus;
            calculationText += "Shield: -" + shield.AttackBonus + "\n";
          }
        }
      }
      else
      {
        chance = unit.GetStatValue(UnitStatsBase.BallisticSkill) * 10 + unit.RangedHitChanceBonus + GetRangedWeaponBonus(unit);
        calculationText += "Ballistic skill: " + unit.GetStatValue(UnitStatsBase.BallisticSkill) * 10 + "\n";
        if (targetUnit != null && target == SustainedFireObject)
        {
          chance += SustainedFireBonus + unit.SustainedFireHitChanceBonus;
          calculationText += "Sustained fire: +" + (SustainedFireBonus + unit.SustainedFireHitChanceBonus) + "\n";
        }
        if (unit.OverwatchMode)
        {
          chance += unit.OverwatchHitChanceBonus;
        }
        if (freeShot && !unit.NoAimPenaltyWhenMoving)
        {
          chance -= MovingAimPenalty;
          calculationText += "Moving: -" + MovingAimPenalty + "\n";
        }
      }

      chance += AttackBonus + GetExtendedModeAttackBonus(extendedModeActive);
      if (targetUnit != null && targetUnit.Frozen)
      {
        chance += GameConstants.FrozenBonus;
      }
      chance += GetDifficultyBonus(unit);
      calculationText += "Chance: " + Clamp(chance) + "\n";
      return Clamp(chance);
    }

    /// <summary>
    /// The chance shown for the tile: for a unit the chance that at least one attack hits, for a
    /// door or an object the chance of one attack; -1 when the tile holds nothing to attack.
    /// </summary>
    public virtual int GetPercentHit(SHTileModel tile, bool doorCase, bool objectCase, ref string calculationText)
    {
      if (tile == null)
      {
        return -1;
      }
      if (doorCase)
      {
        SHDoor door = tile.GetDoor();
        if (door == null || door.Opened || door.Crashed)
        {
          return -1;
        }
        return AttackHelper.GetTotalChanceToHit(this, door, tile, ref calculationText);
      }
      if (objectCase)
      {
        SHUnit objectUnit = tile.ObjectUnit;
        if (objectUnit == null || objectUnit.LogicObject == null || !objectUnit.LogicObject.IsAttackable(this))
        {
          return -1;
        }
        return GetHitChance(objectUnit, tile, ref calculationText);
      }
      if (tile.IsEmpty())
      {
        return -1;
      }
      SHUnit targetUnit = tile.Unit;
      if (targetUnit.IsDead())
      {
        return -1;
      }
      return AttackHelper.GetTotalChanceToHit(this, targetUnit, tile, ref calculationText);
    }

    private static int Clamp(int chance)
    {
      return Math.Max(0, Math.Min(100, chance));
    }

    private int GetRangedWeaponBonus(SHUnit unit)
    {
      if (WeaponKitHelper.IsAssaultCannon(Id))
      {
        return unit.AssaultCannonHitChanceBonus;
      }
      if (WeaponKitHelper.IsPlasmaCannon(Id))
      {
        return unit.PlasmaCannonHitChanceBonus;
      }
      if (WeaponKitHelper.IsBolter(Id))
      {
        return unit.BolterHitChanceBonus;
      }
      return 0;
    }

    private int GetMeleeWeaponBonus(SHUnit unit)
    {
      if (WeaponKitHelper.IsSword(Id))
      {
        return unit.SwordHitChanceBonus;
      }
      if (WeaponKitHelper.IsAxe(Id))
      {
        return unit.AxeHitChanceBonus;
      }
      if (WeaponKitHelper.IsHammer(Id))
      {
        return unit.HammerHitChanceBonus;
      }
      if (WeaponKitHelper.IsClaws(Id))
      {
        return unit.ClawsHitChanceBonus;
      }
      return 0;
    }

    /// <summary>
    /// Attacking a unit from its side or from behind is easier.
    /// </summary>
    private static int GetFacingBonus(SHUnit unit, SHUnit targetUnit, ref string calculationText)
    {
      SHTileModel targetTile = targetUnit.SafeTile;
      if (targetTile.IsBack(targetUnit.Direction, unit.SafeTile))
      {
        calculationText += "Back: +" + GameConstants.FacingBonusBack + "\n";
        return GameConstants.FacingBonusBack;
      }
      bool right;
      if (targetTile.IsSide(targetUnit.Direction, unit.SafeTile, out right))
      {
        calculationText += "Side: +" + GameConstants.FacingBonusSide + "\n";
        return GameConstants.FacingBonusSide;
      }
      return 0;
    }

    /// <summary>
    /// The marines get a bonus on the easier difficulties.
    /// </summary>
    private static int GetDifficultyBonus(SHUnit unit)
    {
      if (unit.Faction != UnitFaction.Faction1)
      {
        return 0;
      }
      if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Easy)
      {
        return GameConstants.EasyCTHBonus;
      }
      if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Normal)
      {
        return GameConstants.NormalCTHBonus;
      }
      return 0;
    }

    // ------------------------------------------------------------------ attack

    /// <summary>
    /// Attacks the tile. specialArguments are: overwatch mode (bool), free shot mode (bool), the
    /// extended mode (int, -1 for none) and, for the next link of a volatile chain, the chain's
    /// VolatileInfo. Returns false, with no result, when there is nothing to attack. Otherwise
    /// result is the List&lt;AttackEvent&gt; of the attack, the events of objects that were hit
    /// and of the links of a volatile chain included.
    /// </summary>
    public override bool Activate(TileModel target, out object result, params object[] specialArguments)
    {
      result = null;
      SHUnit unit = GetUnit();
      SHTileModel tile = target as SHTileModel;
      if (unit == null || tile == null)
      {
        return false;
      }

      bool overwatchMode = specialArguments.Length > 0 && (bool)specialArguments[0];
      bool autoFireMode = specialArguments.Length > 1 && (bool)specialArguments[1];
      int extendedMode = specialArguments.Length > 2 ? (int)specialArguments[2] : -1;
      VolatileInfo volatileInfo = specialArguments.Length > 3 ? specialArguments[3] as VolatileInfo : null;
      // The links of a volatile chain after the first are paid by the first one.
      bool chainLink = volatileInfo != null && volatileInfo.VolatileAttacks > 0;
      if (volatileInfo == null)
      {
        volatileInfo = new VolatileInfo();
      }

      extendedModeActive = extendedMode;

      SHUnit targetUnit;
      SHDoor targetDoor;
      bool hasTarget = AttackHelper.GetTileAttackableUnitDoor(tile, out targetUnit, out targetDoor);
      SHUnit objectUnit = hasTarget ? null : tile.AttackableObjectUnit;
      if (targetUnit != null && targetUnit.IsDead())
      {
        targetUnit = null;
        hasTarget = false;
      }
      if (!hasTarget && objectUnit == null && !CanAttackFreeTiles())
      {
        extendedModeActive = -1;
        return false;
      }

      if (!chainLink)
      {
        if (!freeShot && !overwatchMode && !autoFireMode)
        {
          unit.RemoveAP(extendedMode >= 0 ? GetExtendedModeApCost(extendedMode) : ApCost);
        }
        if (overwatchMode)
        {
          overwatchShooting = true;
        }
      }

      List<AttackEvent> events = new List<AttackEvent>();
      AttackEvent attackEvent = new AttackEvent(unit, this, tile, overwatchMode, extendedMode);
      events.Add(attackEvent);

      int blastArea = KitStats.GetIntValue(WeaponKitStatsBase.BlastArea);
      if (blastArea > 0)
      {
        PerformBlastAttack(attackEvent, unit, tile, blastArea);
      }
      else if (GetTemplateId() != FireTemplateId.None)
      {
        PerformTemplateAttack(attackEvent, events, unit, tile, extendedMode);
      }
      else if (objectUnit != null)
      {
        PerformObjectAttack(events, unit, tile, objectUnit);
      }
      else if (targetDoor != null)
      {
        PerformDoorAttack(attackEvent, unit, tile, targetDoor);
      }
      else if (IsMeleeWeapon || Hook)
      {
        PerformCloseAttack(attackEvent, unit, targetUnit);
      }
      else
      {
        PerformRangedAttack(attackEvent, unit, tile, targetUnit, overwatchMode, autoFireMode, extendedMode);
      }

      if (Volatile && (targetUnit != null || targetDoor != null))
      {
        bool volatileAttack = SHModel.GetRollTest(GameConstants.VolatileChance + unit.PlasmaVolatileChanceBonus);
        AttackHelper.ProcessVolatile(this, attackEvent, unit, targetUnit, targetDoor, events, overwatchMode, autoFireMode, extendedMode, volatileAttack, volatileInfo);
      }

      extendedModeActive = -1;
      if (autoFireMode)
      {
        freeShot = false;
      }
      result = events;
      return true;
    }

    /// <summary>
    /// Rolls the attacks of the active mode, one round each, until one hits; a weapon with ammo
    /// makes no more attacks than it has rounds. Jamming weapons jam in overwatch when two rolls
    /// come up the same; heating weapons heat by the attacks made.
    /// </summary>
    protected bool RollAttacks(AttackEvent attackEvent, int chance, int extendedMode, bool overwatchMode)
    {
      int attacks = extendedMode >= 0 ? GetExtendedModeAttacks(extendedMode) : Attacks;
      if (Ammo > 0)
      {
        attacks = Math.Min(attacks, loadedAmmo);
      }
      attacks = Math.Max(1, attacks);

      bool hit = false;
      List<int> rolls = new List<int>();
      int made = 0;
      for (int i = 0; i < attacks && !hit; i++)
      {
        int roll;
        SpendAmmo();
        hit = AttackHelper.GetAttackRoll(chance, this, out roll);
        made++;
        if (overwatchMode && KitStats.GetBoolValue(WeaponKitStatsBase.Jam) && rolls.Contains(roll))
        {
          attackEvent.SetJam();
          overheated = true;
        }
        rolls.Add(roll);
      }
      AddHeat(made);
      return hit;
    }

    /// <summary>
    /// A heating weapon fired past its overheat value may blow up: the explosion hits everything
    /// around its unit.
    /// </summary>
    protected void CheckMalfunction(AttackEvent attackEvent, SHUnit unit)
    {
      if (!KitStats.GetBoolValue(WeaponKitStatsBase.Malfunction) || Overheat <= 0 || heat <= Overheat)
      {
        return;
      }
      attackEvent.SetExplosion();
      AttackHelper.AddExplosion(attackEvent, unit, false, FlameType.Normal, GameConstants.MalfunctionRange);
    }

    private void PerformRangedAttack(AttackEvent attackEvent, SHUnit unit, SHTileModel tile, SHUnit targetUnit, bool overwatchMode, bool autoFireMode, int extendedMode)
    {
      SHModel.Instance.TrackShot(this, tile);
      string text = string.Empty;
      int chance = GetHitChance(targetUnit, tile, ref text);
      bool hit = RollAttacks(attackEvent, chance, extendedMode, overwatchMode);
      if (hit)
      {
        AttackHelper.KillUnit(attackEvent, unit, targetUnit, false, false, autoFireMode, Damage);
      }
      else
      {
        if (targetUnit.Dormant && !targetUnit.Frozen)
        {
          targetUnit.SetAttackWake();
        }
        attackEvent.AddTarget(targetUnit, false);
      }

      if (!targetUnit.IsDead())
      {
        if (GetExtendedModeSuppression(extendedMode))
        {
          targetUnit.Suppressed = true;
        }
        if (SustainedFire)
        {
          sustainedFireUnitId = targetUnit.Id;
          sustainedFireDoorTileId = -1;
        }
      }
      CheckMalfunction(attackEvent, unit);
    }

    private void PerformDoorAttack(AttackEvent attackEvent, SHUnit unit, SHTileModel tile, SHDoor door)
    {
      if (!IsMeleeWeapon)
      {
        SHModel.Instance.TrackShot(this, tile);
      }
      string text = string.Empty;
      int chance = GetHitChance(door, tile, ref text);
      if (RollAttacks(attackEvent, chance, extendedModeActive, attackEvent.Overwatch))
      {
        AttackHelper.DestroyDoor(attackEvent, unit, door, false);
        ResetSustainedFire();
      }
      else
      {
        attackEvent.AddTarget(door, false);
        if (SustainedFire)
        {
          sustainedFireUnitId = -1;
          sustainedFireDoorTileId = tile.Id;
        }
      }
      CheckMalfunction(attackEvent, unit);
    }

    /// <summary>
    /// Each hit on an object goes to its logic object, which makes the object's own event.
    /// </summary>
    private void PerformObjectAttack(List<AttackEvent> events, SHUnit unit, SHTileModel tile, SHUnit objectUnit)
    {
      string text = string.Empty;
      int chance = GetHitChance(objectUnit, tile, ref text);
      if (RollAttacks(events[0], chance, extendedModeActive, events[0].Overwatch))
      {
        AttackEvent objectEvent = objectUnit.LogicObject.Attack(unit, this);
        if (objectEvent != null)
        {
          events.Add(objectEvent);
        }
      }
    }

    /// <summary>
    /// A blast hits the target tile and every tile within the blast area, each unit or closed door
    /// rolling against its toughness.
    /// </summary>
    private void PerformBlastAttack(AttackEvent attackEvent, SHUnit unit, SHTileModel tile, int blastArea)
    {
      SHModel.Instance.TrackShot(this, tile);
      SpendAmmo();
      AddHeat(1);
      AttackHelper.DoBlastAttack(attackEvent, unit, tile, false, blastArea, Damage, DestroyDoors);
      CheckMalfunction(attackEvent, unit);
    }

    /// <summary>
    /// Spread fire: the units on the template's tiles are attacked one after the other with the
    /// active mode, the target tile first. Units that survive a suppressing mode are suppressed.
    /// </summary>
    private void PerformTemplateAttack(AttackEvent attackEvent, List<AttackEvent> events, SHUnit unit, SHTileModel tile, int extendedMode)
    {
      bool suppression = GetExtendedModeSuppression(extendedMode);
      foreach (SHTileModel affectedTile in GetAffectedTiles(tile))
      {
        SHModel.Instance.TrackShot(this, affectedTile);
        SHUnit targetUnit;
        SHDoor targetDoor;
        if (!AttackHelper.GetTileAttackableUnitDoor(affectedTile, out targetUnit, out targetDoor))
        {
          continue;
        }
        string text = string.Empty;
        if (targetUnit != null)
        {
          if (targetUnit.IsDead() || !targetUnit.IsEnemy(unit))
          {
            continue;
          }
          int chance = GetHitChance(targetUnit, affectedTile, ref text);
          if (RollAttacks(attackEvent, chance, extendedMode, attackEvent.Overwatch))
          {
            AttackHelper.KillUnit(attackEvent, unit, targetUnit, false, false, false, Damage);
          }
          else
          {
            attackEvent.AddTarget(targetUnit, false);
          }
          if (suppression && !targetUnit.IsDead())
          {
            targetUnit.Suppressed = true;
          }
        }
        else if (targetDoor.CanBeAttacked(unit, this))
        {
          int chance = GetHitChance(targetDoor, affectedTile, ref text);
          if (RollAttacks(attackEvent, chance, extendedMode, attackEvent.Overwatch))
          {
            AttackHelper.DestroyDoor(attackEvent, unit, targetDoor, false);
          }
          else
          {
            attackEvent.AddTarget(targetDoor, false);
          }
        }
      }
      CheckMalfunction(attackEvent, unit);
    }

    /// <summary>
    /// A close fight. The attacker rolls its attacks; a hit kills (or wounds) the defender. If all
    /// miss, a conscious defender facing the attacker strikes back once with its close weapon, and
    /// a hit kills the attacker. A hook (a weapon reaching further than the next tile) pulls a
    /// defender standing further away next to the attacker instead, once per turn, and feeder
    /// tendrils leave the defender tendrilled.
    /// </summary>
    private void PerformCloseAttack(AttackEvent attackEvent, SHUnit unit, SHUnit targetUnit)
    {
      attackEvent.SetAttackDirection(GetAttackDirection(unit, targetUnit));

      if (Hook && unit.SafeTile.Distance(targetUnit.SafeTile) > 1)
      {
        PerformHookAttack(attackEvent, unit, targetUnit);
        return;
      }

      string text = string.Empty;
      int chance = GetHitChance(targetUnit, targetUnit.SafeTile, ref text);
      bool hit = RollAttacks(attackEvent, chance, extendedModeActive, false);

      if (WeaponKitHelper.IsFeederTendrils(Id))
      {
        attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.FeederTendrils);
        if (hit)
        {
          targetUnit.Tendrilled = true;
        }
        attackEvent.AddTarget(targetUnit, false).Wounded = hit;
        return;
      }

      if (hit)
      {
        AttackHelper.KillUnit(attackEvent, unit, targetUnit, false, false, false, Damage);
        return;
      }

      SHWeapon defenderWeapon = targetUnit.GetCloseWeapon();
      bool canStrikeBack = defenderWeapon != null && targetUnit.Conscious && !targetUnit.Frozen && AttackHelper.IsFrontAssault(targetUnit, unit);
      if (canStrikeBack)
      {
        string defenderText = string.Empty;
        int defenderChance = defenderWeapon.GetHitChance(unit, unit.SafeTile, ref defenderText);
        if (targetUnit.GuardMode)
        {
          defenderChance = Clamp(defenderChance + GameConstants.GuardBonus);
        }
        int roll;
        if (AttackHelper.GetAttackRoll(defenderChance, defenderWeapon, out roll))
        {
          AttackHelper.KillUnit(attackEvent, targetUnit, unit, true, false, false, defenderWeapon.Damage);
          return;
        }
      }
      attackEvent.AddTarget(targetUnit, false);
    }

    private void PerformHookAttack(AttackEvent attackEvent, SHUnit unit, SHUnit targetUnit)
    {
      attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.FleshHook);
      bool canHook = unit.CanHook();
      unit.SetHookDone();
      int distance = unit.SafeTile.Distance(targetUnit.SafeTile);
      string text = string.Empty;
      int chance = GetHitChance(targetUnit, targetUnit.SafeTile, ref text);
      SHTileModel hookTile = unit.SafeTile.GetTileInDirection(unit.SafeTile.GetDirection(targetUnit.SafeTile));
      if (canHook && hookTile != null && hookTile.IsEmpty() && RollAttacks(attackEvent, chance, extendedModeActive, false))
      {
        attackEvent.SetDefenderHookTile(hookTile.Id, distance);
        targetUnit.SafeTile.RemoveUnit(targetUnit);
        hookTile.PoseUnit(targetUnit);
      }
      else
      {
        attackEvent.SetDefenderHookTile(-1, distance);
      }
      attackEvent.AddTarget(targetUnit, false);
    }

    private static AttackEvent.AttackEventDirection GetAttackDirection(SHUnit unit, SHUnit targetUnit)
    {
      SHTileModel targetTile = targetUnit.SafeTile;
      if (targetTile.IsBack(targetUnit.Direction, unit.SafeTile))
      {
        return AttackEvent.AttackEventDirection.Back;
      }
      bool right;
      if (targetTile.IsSide(targetUnit.Direction, unit.SafeTile, out right))
      {
        return right ? AttackEvent.AttackEventDirection.Right : AttackEvent.AttackEventDirection.Left;
      }
      return AttackEvent.AttackEventDirection.Front;
    }
  }
}
