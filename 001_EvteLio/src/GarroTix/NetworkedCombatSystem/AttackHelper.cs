/*
 * Resolves combat against units and doors: hit chances for one or many shots, dice rolls, area
 * blasts and flames, burns from entering flames, chained volatile attacks and checks on whether a
 * shot is allowed. Area attacks run from DoBlastAttack or DoFlameAttack through GetHitChanceBlast
 * and one roll per tile. A failed roll leads into KillUnit or DestroyDoor, which record the
 * outcome on the AttackEvent the caller passes in and update counters on SHModel.Instance.
 * KillUnit can start AddExplosion for a dying AcidMaw unit, and AddExplosion calls KillUnit again,
 * so one kill may cascade into more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    public static class AttackHelper
    {
        /// <summary>
        /// Tests the unit against the FlameType of the tile it currently stands on.
        /// </summary>
        public static bool IsInvulnerable(SHUnit unit)
        {
            return IsInvulnerable(unit, unit.SafeTile.FlameType);
        }

        /// <summary>
        /// Returns true for a Broodlord whatever the flame type, for a FireProof unit against
        /// Normal or NormalSalamaders, and for an AcidProof unit against AcidMaw. Any other pairing
        /// gives false.
        /// </summary>
        public static bool IsInvulnerable(SHUnit unit, FlameType flameType)
        {
            // Hack: Instead of returning 100% for flame chance, we say the broodlord is invulnerable to all attack types.
            // That way he's unaffected by fire door, ogryn overrun or other attacks not considered in this method.
            if (unit.ClassID == UnitClassID.Broodlord)
            {
                return true;
            }
            if ((flameType == FlameType.Normal || flameType == FlameType.NormalSalamaders) && unit.FireProof)
            {
                return true;
            }

            if (flameType == FlameType.AcidMaw && unit.AcidProof)
            {
                return true;
            }
            return false;
        }
    
        /// <summary>
        /// Treats the burn as a move burn, so the invulnerability check and the roll both apply.
        /// </summary>
        public static bool BurnUnit(SHUnit unit, out AttackEvent attackEvent)
        {
            return BurnUnit(unit, false, out attackEvent);
        }

        /// <summary>
        /// Returns true only when the unit is killed. In every case attackEvent is built for the
        /// unit on its own tile and marked as either a move burn or a fire-wall burn.
        /// </summary>
        public static bool BurnUnit(SHUnit unit, bool fireWallBurn, out AttackEvent attackEvent)
        {
            attackEvent = new AttackEvent(unit, null, unit.SafeTile, false, -1);
            if (!fireWallBurn)
            {
                attackEvent.SetMoveBurn();
            }
            else
            {
                attackEvent.SetFireWallBurn();
            }

            string calcString = string.Empty;
            // Origin and target are the same tile, so the distance is 0 and the blast malus is at
            // its largest. For example, with a penalty constant of 2 and Toughness 4 the chance is
            // 100 - (4 - 2) * 10 = 80. For a fire-wall burn the value is computed but never read.
            int HitChance = GetHitChanceBlast(unit.SafeTile, unit.SafeTile, WeaponKitStatsBase.DestroyDoorsMode.Never, ref calcString);

            SHModel.Instance.GameLogMessage("[ffffff]" + Localizer.GetText("GAME_TEXT_SHFLAMER_MOVEINFLAMES") + "[-]\n  " + Localizer.GetText("GAME_TEXT_SHFLAMER_PLUSTWOUNIT"));
            // Invulnerability is consulted only for move burns. A fire-wall burn skips it, so even
            // a Broodlord is killed by one.
            var immuneToBurn = !fireWallBurn && IsInvulnerable(unit);

            if (immuneToBurn)
            {
                SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHFLAMER_INVULNERABLE"), unit.LocalizedName));
                attackEvent.AddTarget(unit, false);
                return false;
            }

            // A fire-wall burn always kills. A move burn kills when GetRollTestOld fails against
            // the blast chance.
            if (fireWallBurn || !SHModel.GetRollTestOld(HitChance, out _))
            {
                // Kill credit goes to the unit whose id the tile stores as its flamer, not to the
                // burning unit.
                var killer = SHModel.Instance.GetUnit(unit.SafeTile.FlamedById);
                KillUnit(attackEvent, killer, unit, false);
                return true;
            }

            attackEvent.AddTarget(unit, false);
            return false;
        }

        /// <summary>
        /// Returns without effect for a null tile or a blast area of zero or less. Otherwise the
        /// target tile comes first, followed by the surrounding explosion tiles, which never
        /// include the target. All of them are resolved as Normal flames.
        /// </summary>
        public static void DoBlastAttack(AttackEvent attackEvent, SHUnit thisUnit, SHTileModel targetTile, bool flamer, int blastArea, int damage, WeaponKitStatsBase.DestroyDoorsMode destroyDoorsMode)
        {
            if (targetTile == null)
            {
                return;
            }
            if (blastArea <= 0)
            {
                return;
            }
            var tiles = new List<SHTileModel> { targetTile };
            tiles.AddRange(GetExplosionTiles(targetTile, blastArea));

            DoFlameAttack(attackEvent, tiles, thisUnit, targetTile, flamer, FlameType.Normal, damage, destroyDoorsMode);
        }

        /// <summary>
        /// Handles tiles in list order. A live unit on a tile takes priority over a door there. The
        /// tile is then recorded as flamed and, for a flamer, set burning.
        /// </summary>
        public static void DoFlameAttack(AttackEvent attackEvent, List<SHTileModel> tiles, SHUnit thisUnit, SHTileModel targetTile, bool flamer, FlameType flameType, int damage, WeaponKitStatsBase.DestroyDoorsMode destroyDoorsMode)
        {
            // Tiles set burning by an attack with no attacker are tagged with id 0.
            var attackerId = thisUnit is null ? 0 : thisUnit.Id;

            var killer = thisUnit;
            foreach (var tile in tiles)
            {
                // A flamer treats every tile as its own blast origin, giving distance 0 and the
                // same malus everywhere. A blast measures from the target tile, so farther tiles
                // get a smaller malus and a lower chance.
                var blastOrigin = flamer ? tile : targetTile;

                string calcString = string.Empty;

                int hitChance = GetHitChanceBlast(blastOrigin, tile, destroyDoorsMode, ref calcString);

                SHDoor thisDoor = tile.GetLevelObject<SHDoor>();
                SHUnit unitOnTarget = tile.Unit;

                if (unitOnTarget != null)
                {
                    if (unitOnTarget.IsDead())
                    {
                        // Skipping here, and for invulnerable units below, also bypasses
                        // AddFlamedTile and SetTileFlamed for that tile.
                        continue;
                    }

                    if (thisUnit == null)
                    {
                        // With no attacker, the unit on the tile is credited. killer is not reset
                        // per tile, so that unit stays the killer for later tiles in this call.
                        killer = unitOnTarget;
                    }

                    // Invulnerability applies only to flamer attacks, so a blast still rolls
                    // against a FireProof unit.
                    if (flamer && IsInvulnerable(unitOnTarget, flameType))
                    {
                        continue;
                    }

                    bool isBroodlord = unitOnTarget.ClassID == UnitClassID.Broodlord;

                    // A non-Broodlord goes to KillUnit when GetRollTestOld fails against its
                    // chance. A Broodlord is never rolled for and goes to KillUnit only when the
                    // weapon kit id is PlasmaCannon, which needs attackEvent.Weapon to be set.
                    // KillUnit then scales the damage.
                    if ((!isBroodlord && !SHModel.GetRollTestOld(hitChance, out _))
                        || (isBroodlord && attackEvent.Weapon.GetWeaponKit().Id == WeaponKitID.PlasmaCannon.ToString()))
                    {
                        KillUnit(attackEvent, killer, unitOnTarget, false, false, false, damage);
                    }
                    else
                    {
                        // A survivor that is dormant and not frozen is woken by the attack, then
                        // recorded as an unharmed target.
                        if (unitOnTarget.Dormant && !unitOnTarget.Frozen)
                        {
                            unitOnTarget.SetAttackWake();
                        }
                        attackEvent.AddTarget(unitOnTarget, false);
                    }
                }
                else if (thisDoor != null)
                {
                    // Only closed, intact doors are rolled for; opened or crashed doors are left
                    // as they are.
                    if (!thisDoor.Opened && !thisDoor.Crashed && !SHModel.GetRollTestOld(hitChance, out _))
                    {
                        DestroyDoor(attackEvent, killer, thisDoor, false);
                    }
                }

                attackEvent.AddFlamedTile(tile);

                if (flamer)
                {
                    tile.SetTileFlamed(flameType, attackerId);
                    // Doors next to a tile set burning by a flamer are jammed.
                    List<SHDoor> doorList = tile.GetAdjoiningDoors();
                    foreach (var door in doorList)
                    {
                        door.JamFlame();
                    }
                }
            }
        }

        /// <summary>
        /// dist is the rounded point distance between the tiles, and malusFactor = max(BlastPenalty
        /// - dist, 0), so closer tiles get a bigger malus that offsets toughness. A unit gets 100 -
        /// (Toughness - malus) * 10; with a penalty of 2, dist 1 and Toughness 5 that is 100 - 4 *
        /// 10 = 60. The result is not clamped, so it can exceed 100 or fall below 0. An empty tile,
        /// or one with an opened or crashed door, gives 0.
        /// </summary>
        public static int GetHitChanceBlast(SHTileModel blastOrigin, SHTileModel tile, WeaponKitStatsBase.DestroyDoorsMode destroyDoors, ref string calculationText)
        {
            int HitChance = 0;
            int dist = Mathf.RoundToInt((float)blastOrigin.PointDistance(tile));
            int malusFactor = Math.Max(GameConstants.BlastPenalty - dist, 0);

            SHDoor thisDoor = tile.GetLevelObject<SHDoor>();

            SHUnit unitOnTarget = tile.Unit;

            if (unitOnTarget!=null)
            {
                HitChance = 100 - (unitOnTarget.GetStatValue(UnitStatsBase.Toughness) - malusFactor) * 10;
            }
            else if (thisDoor != null)
            {
                if (!thisDoor.Opened && !thisDoor.Crashed)
                {
                    // With DestroyDoorsMode.Always a closed, intact door gets a fixed 100. Every
                    // other mode uses the same toughness formula as units, with DoorToughness in
                    // place of Toughness.
                    if (destroyDoors == WeaponKitStatsBase.DestroyDoorsMode.Always)
                    {
                        HitChance = 100;
                    }
                    else
                    {
                        HitChance = 100 - (GameConstants.DoorToughness - malusFactor) * 10;
                    }
                }
            }
            calculationText += string.Empty;
            return HitChance;
        }

        /// <summary>
        /// Passes the target's full Life as damage and records the result as a plain kill, neither
        /// defended nor exploded.
        /// </summary>
        public static void KillUnit(AttackEvent evt, SHUnit thisUnit, SHUnit targetUnit, bool autoFire)
        {
            KillUnit(evt, thisUnit, targetUnit, false, false, autoFire, targetUnit.Life);
        }

        /// <summary>
        /// Applies life as damage, then does either the death bookkeeping or the wound bookkeeping.
        /// When thisUnit is null, the now flag skips the kill credit and gives an AttackAngle of 0.
        /// </summary>
        public static void KillUnit(AttackEvent evt, SHUnit thisUnit, SHUnit targetUnit, bool defenderWins, bool exploded, bool autoFire, int life)
        {
            if (targetUnit.Life <= 0)
            {
                Debug.LogError("Target is already dead: " + targetUnit.Dump() + " by " + thisUnit.Dump());
            }

            if (targetUnit.ClassID == UnitClassID.Broodlord)
            {
                // Damage to a Broodlord is scaled by the attacker's percent and truncated. For
                // example, life 3 at 0.5 gives (int)1.5 = 1.
                life = (int)(life * thisUnit.BroodlordDamagePercent);
            }

            targetUnit.Hit(life, thisUnit);

            var now = thisUnit != null;
            // The angle runs from the target's tile to the attacker's tile.
            targetUnit.AttackAngle = now ? targetUnit.SafeTile.GetAngleTo(thisUnit.SafeTile) : 0d;

            // ProcessDeath decides whether the hit was fatal: true leads to the death bookkeeping,
            // false to the wounded branch.
            if (targetUnit.ProcessDeath(true))
            {
                if (targetUnit.ClassID == UnitClassID.Blip)
                {
                    // A blip counts as BlipCapacity kills at once; a blip of capacity 3 adds 3 to
                    // KilledGSCount.
                    SHModel.Instance.KilledGSCount += targetUnit.BlipCapacity;
                    // no killed units for blips
                    if (now && thisUnit.Squad != null)
                    {
                        thisUnit.Squad.Kills++;
                    }
                }
                else if (targetUnit.Faction == UnitFaction.Faction2)
                {
                    // Credit for a Faction2 kill goes to the attacker's ObjectOwner when it has
                    // one, so kills by an owned object count for its owner.
                    SHUnit unit = thisUnit;
                    if (now && unit.ObjectOwner != null)
                    {
                        unit = unit.ObjectOwner;
                    }

                    if (autoFire)
                    {
                        // Killer is recorded only for autofire kills.
                        targetUnit.Killer = unit;
                    }

                    SHModel.Instance.KilledGSCount++;
                    if (now)
                    {
                        unit.KillCount++;
                        unit.AddKillCountByType(targetUnit.ClassID, targetUnit.Armor);
                        if (unit.Squad != null)
                        {
                            unit.Squad.Kills++;
                        }
                    }
                }
                else if (targetUnit.Faction == UnitFaction.Faction1 && !targetUnit.ObjectUnit)
                {
                    if (now)
                    {
                        thisUnit.KillCount++;
                    }
                    // Faction1 object units are not counted in KilledSMCount or in the attacker's
                    // KillCount.
                    SHModel.Instance.KilledSMCount++;
                }
                SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();

                // exploded takes precedence over defenderWins when both are set. A normal kill is
                // added as a killed target.
                if (exploded)
                {
                    evt.AddExplodedTarget(targetUnit, null);
                }
                else if (!defenderWins)
                {
                    evt.AddTarget(targetUnit, true);
                }
                else
                {
                    evt.AddDefendedTarget(thisUnit);
                }
                // A dying unit with the AcidMaw stat explodes through AddExplosion, which can kill
                // further units and so re-enter this method.
                if (targetUnit.GetBoolStatValue(UnitStatsBase.AcidMaw))
                {
                    AddExplosion(evt, targetUnit, true, FlameType.AcidMaw, GameConstants.AcidMawRange);
                }

                // Ends sustained fire when the unit it was locked on has just died.
                if (evt.Weapon != null
                    && evt.Weapon.SustainedFireObject == targetUnit)
                {
                    evt.Weapon.ResetSustainedFire();
                }
            }
            // targetunit was only wounded
            else
            {
                // A wound is recorded as a defended attacker when defenderWins is set, and
                // otherwise as a wounded target.
                if (defenderWins)
                {
                    evt.AddDefendedTarget(thisUnit);
                }
                else
                {
                    evt.AddWoundedTarget(targetUnit);
                }
                return;
            }
        }

        /// <summary>
        /// Returns true for any target that is not a unit, including null. For a unit it returns
        /// true only when the attacker's facing tile is the target's tile.
        /// </summary>
        public static bool IsFrontAssault(SHUnit unit, object targetObject)
        {
            var target = targetObject as SHUnit;

            if (target == null)
            {
                // this means, that we can disregard front assault... eg; Ogryn attacking Door
                return true;
            }

            var tile = unit.GetFacingTile();

            return tile != null && tile.Id == target.SafeTileId;
        }

        /// <summary>
        /// Combines repeated shots as 1 - (1 - p)^n, where p is the single-shot chance clamped to
        /// 0..1 and n is the attack count. For example, p = 0.5 and n = 2 give 1 - 0.25 = 0.75,
        /// returned as 75.
        /// </summary>
        public static int GetTotalChanceToHit(SHWeapon weapon, object target, SHTileModel tile, ref string calculationText)
        {
            var singleShotChance = Mathf.Clamp01(weapon.GetHitChance(target, tile, ref calculationText) / 100f);
            var attackCount = weapon.ExtendedModeActive >= 0 ? weapon.GetExtendedModeAttacks(weapon.ExtendedModeActive) : weapon.Attacks;
            // LoadedAmmo is used as a temporary limit to the max chance of the successful attacks.
            // This was added for Overwatch. Don't want to change the attack count temporarily...
            attackCount = Math.Min(weapon.LoadedAmmo, attackCount);
            // At least one attack is always counted, so LoadedAmmo 0 returns the single-shot
            // chance.
            attackCount = Math.Max(1, attackCount);
            // Avoid precision loss by caclulating hit chance first in decimal, and then trunc to integer (not round)
            var chanceOfHit = Mathf.Clamp01(1 - Mathf.Pow((1 - singleShotChance), attackCount));
            // Truncation means 0.999 becomes 99, not 100.
            return (int)(chanceOfHit * 100);
        }

        /// <summary>
        /// Returns true when the tile holds a unit or a closed, intact door. Both outputs start
        /// null, and a tile with a unit never checks its door. An opened or crashed door returns
        /// false with targetDoor still set to it.
        /// </summary>
        public static bool GetTileAttackableUnitDoor(SHTileModel targetTile, out SHUnit targetUnit, out SHDoor targetDoor)
        {
            targetUnit = null;
            targetDoor = null;
            if (!targetTile.IsEmpty())
            {
                targetUnit = targetTile.Unit;
            }
            else
            {
                targetDoor = targetTile.GetDoor();
                if (targetDoor != null)
                {
                    if (targetDoor.Opened || targetDoor.Crashed)
                    {
                        return false;
                    }
                }
            }

            if (targetUnit == null && targetDoor == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chains volatile attacks. Each call may fire the weapon again, either at the same target
        /// or at the next target along the first attack's direction, and adds the resulting events
        /// to attackEvents.
        /// </summary>
        public static void ProcessVolatile(SHWeapon weapon, AttackEvent attackEvent, SHUnit thisUnit, SHUnit targetUnit, SHDoor targetDoor, List<AttackEvent> attackEvents, bool overwatchMode, bool autoFireMode, int extendedMode, bool volatileAttack, VolatileInfo volatileInfo)
        {
            if (!weapon.Volatile)
            {
                return;
            }

            // The event is marked as the chain's end by default and is unmarked below only once
            // another attack is actually fired.
            attackEvent.SetVolatileEnd(true);
            // On the first link the direction from the attacker to the main target is stored in
            // eight-way form and reused for every later link.
            if (volatileInfo.VolatileAttacks == 0)
            {
                attackEvent.SetVolatileStart();
                attackEvent.AddVolatileTarget(attackEvent.MainTarget);
                if (targetUnit != null)
                {
                    volatileInfo.TargetDirections8 = thisUnit.SafeTile.GetStrictDirection8(targetUnit.SafeTile);
                }
                else if (targetDoor != null)
                {
                    volatileInfo.TargetDirections8 = thisUnit.SafeTile.GetStrictDirection8(targetDoor.Tile);
                }
            }

            // The chain stops when no volatile attack is requested, once VolatileAttacks reaches
            // MaxVolatileAttacks, or when the attacker has died.
            if (!volatileAttack || volatileInfo.VolatileAttacks >= GameConstants.MaxVolatileAttacks || thisUnit.IsDead())
            {
                return;
            }

            attackEvent.SetVolatile();

            SHTileModel nextTile = null;
            SHTileModel lastTile = null;
            // A surviving unit or an intact door is attacked again on the same tile. A dead unit
            // or a crashed door instead makes its tile the start of a search for the next target.
            if (targetUnit != null)
            {
                if (!targetUnit.IsDead())
                {
                    nextTile = targetUnit.SafeTile;
                }
                else
                {
                    lastTile = targetUnit.SafeTile;
                }
            }
            else if (targetDoor != null)
            {
                if (!targetDoor.Crashed)
                {
                    nextTile = targetDoor.Tile;
                }
                else
                {
                    lastTile = targetDoor.Tile;
                }
            }

            if (lastTile != null)
            {
                // Searches along the stored direction, with no range limit, for the next live unit
                // or attackable door.
                nextTile = GetClosestTarget(weapon, lastTile, thisUnit, volatileInfo.TargetDirections8, int.MaxValue, out _);
            }

            if (nextTile == null)
            {
                return;
            }

            attackEvent.SetVolatileEnd(false);

            object obj = null;
            // The counter is raised before Activate, which receives volatileInfo along with the
            // modes.
            volatileInfo.VolatileAttacks++;
            if (weapon.Activate(nextTile, out obj, overwatchMode, autoFireMode, extendedMode, volatileInfo))
            {
                var list = obj as List<AttackEvent>;
                if (list != null)
                {
                    attackEvents.AddRange(list);
                }
            }
            // Only the starting event gathers the main targets of the other events in
            // attackEvents, skipping any event that is itself a start.
            if (attackEvent.VolatileStart)
            {
                foreach (AttackEvent evt in attackEvents)
                {
                    if (evt.VolatileStart)
                    {
                        continue;
                    }
                    attackEvent.AddVolatileTarget(evt.MainTarget);
                }
            }
        }

        /// <summary>
        /// Explodes around the unit's tile. With burnFloor, the centre and each surrounding tile
        /// are set burning with flameType, credited to attackEvent.Attacker, which must be set.
        /// Units in range make a Toughness stat roll and doors a DoorToughness roll; those that
        /// fail are killed or destroyed, with the exploding unit credited.
        /// </summary>
        public static void AddExplosion(AttackEvent attackEvent, SHUnit unit, bool burnFloor, FlameType flameType, int range)
        {
            var at = unit.SafeTile;
            if (burnFloor)
            {
                // don't want seeder or dark emanator-h acid maw to override spewer's flaming floor
                if (attackEvent.SpecialType == AttackEvent.SpecialAttackType.Normal)
                {
                    attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.AcidMaw);
                }

                attackEvent.SetFlameType(flameType);
                at.SetTileFlamed(flameType, attackEvent.Attacker.Id);
            }

            List<SHTileModel> tiles = GetExplosionTiles(at, range);
            foreach (var tile in tiles)
            {
                if (burnFloor)
                {
                    tile.SetTileFlamed(flameType, attackEvent.Attacker.Id);
                }
                SHDoor thisDoor = tile.GetLevelObject<SHDoor>();
                if (!tile.IsEmpty())
                {
                    SHUnit unitOnTarget = tile.Unit;
                    if (unitOnTarget.IsDead())
                    {
                        continue;
                    }

                    int toughnessRoll = 0;
                    // Invulnerability is tested against the explosion's flameType even when
                    // burnFloor is false.
                    bool doesNotBurn = IsInvulnerable(unitOnTarget, flameType);
                    if (!doesNotBurn && !unitOnTarget.GetStatRollTest(UnitStatsBase.Toughness, out toughnessRoll, out _))
                    {
                        SHModel.Instance.GameLogMessage("  " + string.Format(Localizer.GetText("GAME_TEXT_SHWEAPON_MALFUNCTION_ROLLSDEATH"), unitOnTarget.Class, toughnessRoll));
                        // Burning explosions record kills as normal targets; non-burning ones pass
                        // exploded = true and record them as exploded targets.
                        KillUnit(attackEvent, unit, unitOnTarget, false, !burnFloor, false, unitOnTarget.Life);
                    }
                    else
                    {
                        if (unitOnTarget.Dormant && !unitOnTarget.Frozen)
                        {
                            unitOnTarget.SetAttackWake();
                        }
                        SHModel.Instance.GameLogMessage("  " + string.Format(Localizer.GetText("GAME_TEXT_SHWEAPON_MALFUNCTION_ROLLSSURVIVES"), unitOnTarget.Class, toughnessRoll));
                        attackEvent.AddTarget(unitOnTarget, false);
                    }
                }
                else if (thisDoor != null)
                {
                    if (!thisDoor.Opened && !thisDoor.Crashed)
                    {
                        // The door is destroyed when GetRollTestOld fails against DoorToughness,
                        // and the roll is logged in both outcomes.
                        if (!SHModel.GetRollTestOld(GameConstants.DoorToughness, out int roll))
                        {
                            SHModel.Instance.GameLogMessage("  " + string.Format(
                                Localizer.GetText("GAME_TEXT_SHWEAPON_MALFUNCTION_DOORDESTROYED"), roll));
                            DestroyDoor(attackEvent, unit, thisDoor, true);
                        }
                        else
                        {
                            SHModel.Instance.GameLogMessage("  " + string.Format(Localizer.GetText("GAME_TEXT_SHWEAPON_MALFUNCTION_DOORUNHARMED"), roll));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A successful destruction is recorded as a killed target, or as an exploded target when
        /// exploded is set, and then both involuntary reveal checks run on the model. A failed
        /// Destroy only logs an error and records nothing.
        /// </summary>
        public static void DestroyDoor(AttackEvent attackEvent, SHUnit thisUnit, SHDoor door, bool exploded)
        {
            if (door.Destroy(thisUnit, attackEvent.Weapon))
            {
                if (!exploded)
                {
                    attackEvent.AddTarget(door, true);
                }
                else
                {
                    attackEvent.AddExplodedTarget(null, door);
                }
                SHModel.Instance.CheckInvoluntaryRevealing();
                SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();
            }
            else
            {
                Debug.LogError("Door destroying failed ! Check the code.");
            }
        }

        /// <summary>
        /// Rolls an integer from 1 to 100 inclusive, because Random.Range excludes the upper int
        /// bound, and hits when roll &lt;= chanceToHit. Chance 65 hits on 1 to 65, 0 never hits,
        /// and 100 or more always hits. Every roll is logged.
        /// </summary>
        public static bool GetAttackRoll(int chanceToHit, SHWeapon weapon, out int roll)
        {
            int r = UnityEngine.Random.Range(1, 101);
            roll = r;
            SHModel.Instance.GameLogMessage("  " + string.Format(weapon.Name + ": Rolled {0}, needed at most {1}", r, chanceToHit));
            return r <= chanceToHit;
        }

        public static int GetAttackRolls(int chanceToHit, SHWeapon weapon)
        {
            int[] rolls;
            return GetAttackRolls(chanceToHit, weapon, out rolls);
        }

        /// <summary>
        /// Rolls once per attack and returns the number of hits, with rolls holding each roll in
        /// order. The extended mode's attack count is used when ExtendedModeActive is 0 or more.
        /// Zero attacks give an empty array and 0 hits.
        /// </summary>
        public static int GetAttackRolls(int chanceToHit, SHWeapon weapon, out int[] rolls)
        {
            int attacks = weapon.ExtendedModeActive >= 0 ? weapon.GetExtendedModeAttacks(weapon.ExtendedModeActive) : weapon.Attacks;

            rolls = new int[attacks];

            int hits = 0;
            for (int i = 0; i < attacks; i++)
            {
                if (GetAttackRoll(chanceToHit, weapon, out rolls[i]))
                {
                    hits++;
                }
            }
            return hits;
        }

        /// <summary>
        /// Returns no tiles while the attacker's own tile is burning. Otherwise it takes the tiles
        /// in line of sight within range, plus the facing air duct, and keeps those that
        /// ShotAllowed accepts with air ducts permitted and that are not blocked by an object or by
        /// a closed, intact door.
        /// </summary>
        public static ArrayList GetAvailableFlamerTiles(SHUnit unit, SHTileModel attackerTile, int minRange, int range, SHWeapon weapon = null)
        {
            var arrayList = new ArrayList();
            if (attackerTile != null && attackerTile.Flamed)
            {
                return arrayList;
            }
            var availableTiles = SHUnit.GetLoSTiles(unit, attackerTile, range, null);

            // even if unit cannot see facing tile, for special weapons it's allowed to show attack path to airducts
            var facingTile = unit.GetFacingTile();
            if (facingTile != null && facingTile.IsAirDuct && !availableTiles.Contains(facingTile))
            {
                availableTiles.Add(facingTile);
            }

            foreach (SHTileModel arrayTile in availableTiles)
            {
                if (!ShotAllowed(unit, arrayTile, minRange, range, true, weapon))
                {
                    continue;
                }

                if (arrayTile.LosBlockedByObject)
                {
                    continue;
                }

                SHDoor shdoor = arrayTile.GetLevelObject<SHDoor>();
                if (shdoor != null && !shdoor.Opened && !shdoor.Crashed)
                {
                    continue;
                }

                arrayList.Add(arrayTile);
            }

            return arrayList;
        }

        /// <summary>
        /// Rejects a zero range, tiles barred for this weapon inbound or outbound, air ducts unless
        /// attackAirDucts is set, and non-duct tiles closer than minRange. range is tested only
        /// against zero, and a minRange of 0 or 1 never rejects by distance.
        /// </summary>
        public static bool ShotAllowed(SHUnit unit, SHTileModel targetTile, int minRange, int range, bool attackAirDucts, SHWeapon weapon = null)
        {
            // check range
            if (range == 0)
            {
                return false;
            }

            if (weapon != null)
            {
                if (targetTile.IsRestrictedForShotsIn(weapon))
                {
                    return false;
                }

                if (unit.SafeTile.IsRestrictedForShotsOut(weapon))
                {
                    return false;
                }
            }

            if (!attackAirDucts && targetTile.IsAirDuct)
            {
                return false;
            }

            if (!targetTile.IsAirDuct && minRange > 1 && WithinTilesDistance(unit.SafeTile, targetTile, minRange))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// target must be an SHUnit or an SHDoor; its tile is used for the weapon and minRange
        /// tests. Unlike the tile overload, this one has no range or air-duct checks.
        /// </summary>
        public static bool ShotAllowed(SHUnit unit, object target, int minRange, int range, SHWeapon weapon = null)
        {
            var targetUnit = target as SHUnit;
            var door = target as SHDoor;

            if (weapon != null)
            {
                if (targetUnit != null && targetUnit.SafeTile.IsRestrictedForShotsIn(weapon))
                {
                    return false;
                }
                if (door != null && door.Tile.IsRestrictedForShotsIn(weapon))
                {
                    return false;
                }
                if (unit.SafeTile.IsRestrictedForShotsOut(weapon))
                {
                    return false;
                }
            }

            var tile = targetUnit != null ? targetUnit.SafeTile : door.Tile;
            if (minRange > 1 && WithinTilesDistance(unit.SafeTile, tile, minRange))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the fire template's tiles for the direction plus the target tile, has
        /// FireTemplateHelper reduce them to the flamed set keyed by tile id, and turns each id
        /// back into a tile through SHModel.
        /// </summary>
        public static ArrayList GetAffectedFlamerTiles(SHUnit thisUnit, UnitDirections dir, SHTileModel targetTile, FireTemplateId template)
        {
            var arrayList = FireTemplateHelper.GetTemplate(template, targetTile, dir);
            // also add the target tile...
            arrayList.Add(targetTile);

            var list = FireTemplateHelper.GetFlamedTiles(targetTile, arrayList);

            var result = new ArrayList();
            foreach (int key in list.Keys)
            {
                result.Add(SHModel.Instance.GetTile(key));
            }
            return result;
        }

        /// <summary>
        /// Walks from tile toward targetTile, moving up to one tile on each axis per step, so the
        /// step count equals the larger of the two axis differences. Returns true when that count
        /// is below range. For example, (0,0) to (3,1) takes 3 steps, giving true for range 4 and
        /// false for range 3; the same tile gives 0 steps.
        /// </summary>
        private static bool WithinTilesDistance(SHTileModel tile, SHTileModel targetTile, int range)
        {
            int a = targetTile.IPos;
            int b = targetTile.JPos;

            int x = tile.IPos;
            int y = tile.JPos;

            int index = 0;
            while (x != a || y != b)
            {
                float dx = a - x;
                float dy = b - y;

                // Positions are whole numbers, so Approximately here only separates a zero
                // difference from a nonzero one.
                x += (Mathf.Approximately(dx, 0f) ? 0 : (int)Mathf.Sign(dx));
                y += (Mathf.Approximately(dy, 0f) ? 0 : (int)Mathf.Sign(dy));

                index++;

                if (index >= range)
                {
                    break;
                }
            }

            return index < range;
        }

        /// <summary>
        /// Steps from tile along dir for at most range tiles and returns the first tile holding a
        /// live unit (or, on an empty tile, a live attackable object unit) or a door this unit can
        /// attack with weapon. Each step checks the tile for a target first, then returns null on a
        /// wall from the previous tile or a tile that blocks line of sight. dist counts the steps
        /// to the returned tile, starting at 1.
        /// </summary>
        private static SHTileModel GetClosestTarget(SHWeapon weapon, SHTileModel tile, SHUnit thisUnit, UnitDirections8 dir, int range, out int dist)
        {
            dist = 1;
            if (dir == UnitDirections8.None)
            {
                return null;
            }

            var nextTile = tile.GetTileInDirection8(dir);
            SHTileModel lastTile = tile;

            while (range > 0 && nextTile != null)
            {
                var u = !nextTile.IsEmpty() ? nextTile.Unit : nextTile.AttackableObjectUnit;
                if (u != null && !u.IsDead())
                {
                    return nextTile;
                }

                var door = nextTile.GetDoor();
                if (door != null && door.CanBeAttacked(thisUnit, weapon))
                {
                    return nextTile;
                }

                var wallNumber = lastTile.GetWallNumber(nextTile);
                if (lastTile.TestWall(wallNumber))
                {
                    return null;
                }

                if (nextTile.IsBlockedForLoS(TileAccessFlags.TestUnits, thisUnit))
                {
                    return null;
                }

                lastTile = nextTile;
                nextTile = nextTile.GetTileInDirection8(dir);
                range--;
                dist++;
            }

            return null;
        }

        /// <summary>
        /// Collects every tile PathHelper finds within range of tile, leaving tile itself out, so
        /// callers that want the centre must add it themselves.
        /// </summary>
        private static List<SHTileModel> GetExplosionTiles(SHTileModel tile, int range)
        {
            var arrayList = new List<SHTileModel>();
            PathHelper.Instance.SearchForTiles(tile, null, range, UnitDirections.None, false, null, out var dictionary);
            foreach (var node in dictionary.Values)
            {
                if (node.Tile.Id == tile.Id)
                {
                    continue;
                }

                arrayList.Add(node.Tile);
            }

            return arrayList;
        }
    }
}
