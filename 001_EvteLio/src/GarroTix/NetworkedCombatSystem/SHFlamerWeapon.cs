/*
 * Fires a flamer along a direction-based template of tiles. Activate reads an optional extended
 * mode, spends ammo and AP, reveals a blip hiding in an air duct, and collects the affected tiles
 * from GetAffectedTiles. It then records a shot on each tile and passes them to
 * AttackHelper.DoFlameAttack. The other overrides set the targeting rules: free tiles may be
 * targeted, valid tiles come from AttackHelper, and hit chance uses the blast formula.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections.Generic;
using Game.Model.Actions;
using Game.Model.Achievements;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class SHFlamerWeapon : SHWeapon
  {
    protected SHFlamerWeapon(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public SHFlamerWeapon(WeaponKit kit)
      : base(kit)
    {
    }

    public override bool Activate(TileModel target, out object result, params object[] specialArguments)
    {
      SHUnit unit = GetUnit();
      SHTileModel tile = target as SHTileModel;

      // The mode is reset on every call so an earlier shot's mode never carries over. Only a third
      // special argument sets it, and that argument must be a boxed int or the cast throws.
      ExtendedModeActive = -1;

      if (specialArguments.Length > 2) ExtendedModeActive = (int)specialArguments[2];

      result = null;


      // Ammo is always spent, while AP is skipped for a free shot.
      this.SpendAmmo();

      if (!this.freeShot)
      {
        unit.RemoveAP(ApCost);
      }

      // The unit check only runs when the tile is not empty, so Unit is read only where a unit is
      // present.
      if (tile.IsAirDuct && !tile.IsEmpty() && tile.Unit.ClassID == UnitClassID.Blip)
      {
        SHModel.Instance.GameLogMessage(Localizer.GetText("GAME_TEXT_SHFLAMER_REVEALINGBLIP"));
        BlipRevealAction action = new BlipRevealAction(tile.Unit, false);
        // The reveal runs nested, before the attack, so the flames hit the revealed unit rather
        // than the blip.
        action.ExecuteNested();
      }

      // MUST NOT use tile damage random number stuff usually used for flamers.
      ArrayList affectedTiles = GetAffectedTiles(tile);

      AttackEvent attackEvent = new AttackEvent(unit, this, tile, false, -1);
      // The result is a one-element list holding the same event that DoFlameAttack and the
      // achievements message receive.
      result = new List<AttackEvent> { attackEvent };
      SHModel.Instance.GameLogMessage("[ffffff]"+Localizer.GetText("GAME_TEXT_SHFLAMER_ATTACK")+"[-]\n  "+Localizer.GetText("GAME_TEXT_SHFLAMER_PLUSTWO"));

      List<SHTileModel> affected = new List<SHTileModel>();

      foreach (SHTileModel affectedTile in affectedTiles)
      {
        // Each template tile is logged as a shot before the flame attack resolves.
        SHModel.Instance.TrackShot(this, affectedTile);
        affected.Add(affectedTile);
      }
      
      AttackHelper.DoFlameAttack(attackEvent, affected,
          unit,
          tile,
          true,
          FlameType.Normal,
          Damage,
          DestroyDoors);

      AchievementsHelper.SendAttackMessage(attackEvent);
      return true;
    }

    public override bool CanAttackFreeTiles()
    {
      return true;
    }

    public override bool HasAvailableTiles(int extendedMode)
    {
      // Any extended mode of zero or more counts as having targets, with no tile check.
      if (extendedMode >= 0)
      {
        return true;
      }
      else
      {
        // HAS to use the extended mode check.  Normal, base class check is not good enough.
        return GetAvailableTiles().Count > 0;
      }
    }
    public override ArrayList GetAvailableTiles(SHTileModel attackerTile, int extendedMode)
    {
      // The attacker tile is passed through, but the extended mode is not used.
      return AttackHelper.GetAvailableFlamerTiles(GetUnit(), attackerTile, RangeMin, Range, this);
    }

    public override ArrayList GetAffectedTiles(SHTileModel targetTile)
    {
      SHUnit unit = GetUnit();

      UnitDirections direction = unit.Direction;

      // The affected area depends on the user's facing direction and the weapon's template, not
      // only on the target tile.
      FireTemplateId templateId = GetTemplateId();

      return AttackHelper.GetAffectedFlamerTiles(unit, direction, targetTile, templateId);
    }

    public override int GetPercentHit(SHTileModel tile, bool doorCase, bool objectCase, ref string calculationText)
    {
      // Door and object attacks always report -1.
      if (!doorCase && !objectCase)
      {
        if (!tile.IsEmpty() && tile.Unit.ClassID == UnitClassID.Broodlord)
        {
          // A Broodlord in the tile also gives -1 instead of a percentage.
          return -1;
        }

        // The same tile is passed as both arguments, so the blast chance is computed at the target
        // alone.
        return AttackHelper.GetHitChanceBlast(tile, tile, DestroyDoors, ref calculationText);
      }
      return -1;
    }
  }
}
