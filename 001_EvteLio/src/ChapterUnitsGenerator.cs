/*
 * Builds the player's starting roster in the shared WorldModel singleton, either for the current
 * chapter or for a tutorial phase, and then places part of it on a two-row squad grid. Both
 * methods follow the same path. They fetch WorldModel.Instance and stop with a logged error if it
 * is null. Otherwise they empty its Units list, append GeneratedUnit objects built from
 * UnitsLoader templates keyed by UnitSHID, and bind Units[0] through Units[9] to grid cells
 * (0,0)-(0,4) and (1,0)-(1,4). The grid step reads units by list index and relies on each AddUnit
 * call appending one entry, so the order of the AddUnit calls decides which role lands in which
 * cell. Each call discards the Units list left by any earlier call of either method.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using System;

/// <summary>
/// Holds no fields of its own. Everything it reads and writes (Chapter, TutorialPhase, Units,
/// SquadLayout) lives on WorldModel.Instance, and the unit templates come from
/// UnitsLoader.Instance.PlayerUnits, so that second singleton must also exist before either method
/// runs.
/// </summary>
public static class ChapterUnitsGenerator
{
    /// <summary>
    /// Generates the starting squad for the current chapter.
    /// </summary>
    public static void GenerateUnits()
    {
        // Reads the singleton once into a local, so every step below works on the same model
        // instance.
        var worldModel = GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance;
        // The guard runs before the Clear, so a missing model leaves the roster untouched and only
        // logs an error.
        if (worldModel == null)
        {
            Debug.LogError("WorldModel is not initialized");
            return;
        }

        // not doint this will repeatedly add duplicate units
        worldModel.Units.Clear();

        // Add units
        if (worldModel.Chapter == GarroTix.NetworkedCombatSystem.Model.UnitChapter.SpaceWolves)
        {
            // Each handled chapter branch makes exactly 17 AddUnit calls, which covers the ten
            // indices the layout step reads. Every call wraps the template in a new GeneratedUnit
            // tagged with the current chapter, so repeated roles become separate units. Here row 0
            // becomes Sergeant, Heavy, Melee, Melee, Melee and row 1 becomes Psyker, Heavy, Melee,
            // Melee, Melee. This is the only chapter list with no Marine_Ranged at all.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
        }
        else if (worldModel.Chapter == UnitChapter.Ultramarines || worldModel.Chapter == UnitChapter.NovaMarines)
        {
            // Both chapters share one list with no Marine_Melee in it. Rows 0 and 1 are each
            // Sergeant, Heavy, Ranged, Ranged, Ranged. The seven units left over at indices 10 to
            // 16 are Heavy, Heavy, three Ranged, Sergeant and Psyker, and this method puts none of
            // them on the grid.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
        }
        else if (worldModel.Chapter == UnitChapter.BloodAngels || worldModel.Chapter == UnitChapter.FleshTearers)
        {
            // Row 0 is Sergeant, Heavy, Ranged, Ranged, Melee. Row 1 is Sergeant, Heavy,
            // Ranged, Melee, Melee.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            // Continuing from the Sergeant at index 0, the entries past the grid, at indices 10 to
            // 16, are Heavy, Heavy, Ranged, Melee, Melee, Sergeant, Psyker.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
        }
        else if (worldModel.Chapter == UnitChapter.ImperialFists || worldModel.Chapter == UnitChapter.CrimsonFists)
        {
            // Matches the BloodAngels list entry for entry except the last, where a
            // Marine_Sergeant takes the Psyker's place. This roster therefore has no Psyker and
            // four Sergeants, at indices 0, 5, 15 and 16, while its grid rows are the same as the
            // BloodAngels ones.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
        }
        else if (worldModel.Chapter == UnitChapter.Salamanders)
        {
            // Row 0 is Sergeant, Heavy, Heavy, Ranged, Melee and row 1 is Psyker, Heavy, Heavy,
            // Ranged, Melee. That makes this the only chapter whose grid holds four Heavy units;
            // the others hold two. Indices 10 to 16 are Heavy, Heavy, Ranged, Melee, Melee,
            // Sergeant, Psyker.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
        }
        else if (worldModel.Chapter == UnitChapter.DarkAngels || worldModel.Chapter == UnitChapter.AngelsOfRedemption)
        {
            // Row 0 is Sergeant, Heavy, Ranged, Ranged, Melee and row 1 is Psyker, Heavy, Ranged,
            // Melee, Melee. Indices 10 to 15 follow the same pattern as the BloodAngels list.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            // The final entry, at index 16, is the only Marine_Apothecary in any branch. Because
            // it sits past index 9, this method does not place it on the grid.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Apothecary], worldModel.Chapter));
        }
        else
        {
            // Any chapter not named in the conditions above ends here. Units was already cleared,
            // so the roster is left empty. The return also skips the layout step, so this call
            // does not touch the grid cells.
            Debug.LogError("Unhandled chapter: " + worldModel.Chapter);
            return;
        }

        // Set squad layout
        worldModel.SquadLayout.Set(0, 0, worldModel.Units[0]);
        // Binds list indices to grid cells row by row, with index = row * 5 + column. For example,
        // Units[7] goes to row 1, column 2. Only the first ten units are placed, and in every
        // handled branch indices 10 to 16 get no cell from this method. Reordering the AddUnit
        // calls above moves units between cells.
        worldModel.SquadLayout.Set(0, 1, worldModel.Units[1]);
        worldModel.SquadLayout.Set(0, 2, worldModel.Units[2]);
        worldModel.SquadLayout.Set(0, 3, worldModel.Units[3]);
        worldModel.SquadLayout.Set(0, 4, worldModel.Units[4]);
        // Row 1 starts at index 5, so the sixth unit added heads the second row. That unit is a
        // Sergeant for the Ultramarines, BloodAngels and ImperialFists groups and a Psyker for
        // SpaceWolves, Salamanders and the DarkAngels group.
        worldModel.SquadLayout.Set(1, 0, worldModel.Units[5]);
        worldModel.SquadLayout.Set(1, 1, worldModel.Units[6]);
        worldModel.SquadLayout.Set(1, 2, worldModel.Units[7]);
        worldModel.SquadLayout.Set(1, 3, worldModel.Units[8]);
        worldModel.SquadLayout.Set(1, 4, worldModel.Units[9]);
    }

    /// <summary>
    /// Handles generating the tutorial squad.
    /// </summary>
    public static void GenerateUnitsTutorial()
    {
        // Unlike GenerateUnits, this path never branches on Chapter. Every unit is tagged with
        // whatever worldModel.Chapter holds, and there is no unhandled-chapter exit, so the layout
        // step runs whenever the model exists.
        var worldModel = GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance;
        if (worldModel == null)
        {
            Debug.LogError("WorldModel is not initialized");
            return;
        }

        // not doint this will repeatedly add duplicate units
        worldModel.Units.Clear();

        // Add units
        if (worldModel.TutorialPhase == 1)
        {
            // In phase 1 only, a Marine_Ranged goes in first at index 0 and shifts every base unit
            // below down by one. Traced through the layout, row 0 becomes Ranged, Sergeant, Heavy,
            // Ranged, Ranged and row 1 becomes Melee, Sergeant, Heavy, Ranged, Melee. The last
            // base Melee lands at index 10, outside the grid.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
        }

        // Right after the Clear the count is zero, or one in phase 1, so in this flow the guard
        // admits the ten base units. The layout step below needs at least ten entries, and these
        // ten calls are what supply them.
        if (worldModel.Units.Count < 10)
        {
            // The base ten, in call order, are Sergeant, Heavy, Ranged, Ranged, Melee, Sergeant,
            // Heavy, Ranged, Melee, Melee. Without the phase-1 unit they fill row 0 and then row 1
            // in exactly that order, which gives the same grid as the BloodAngels and
            // ImperialFists lists.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Sergeant], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
        }

        // Phase 4 appends seven more units after the base ten, at indices 10 to 16, bringing the
        // roster to 17 like the chapter rosters. This check and the phase-1 check compare the same
        // property, so for a given value at most one of them applies.
        if (worldModel.TutorialPhase == 4)
        {
            // These seven are Psyker, Heavy, two Ranged and three Melee. None of them reaches the
            // grid, because the layout step reads only indices 0 to 9, so the phase-4 grid is
            // identical to the grid for any phase other than 1.
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Psyker], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Heavy], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Ranged], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
            worldModel.AddUnit(new GeneratedUnit(GarroTix.NetworkedCombatSystem.UnitsLoader.Instance.PlayerUnits[UnitSHID.Marine_Melee], worldModel.Chapter));
        }

        // Set squad layout
        worldModel.SquadLayout.Set(0, 0, worldModel.Units[0]);
        // Uses the same fixed mapping as GenerateUnits, index = row * 5 + column. The tutorial
        // grid therefore differs between phases only through the one-index shift that the phase-1
        // Ranged unit causes.
        worldModel.SquadLayout.Set(0, 1, worldModel.Units[1]);
        worldModel.SquadLayout.Set(0, 2, worldModel.Units[2]);
        worldModel.SquadLayout.Set(0, 3, worldModel.Units[3]);
        worldModel.SquadLayout.Set(0, 4, worldModel.Units[4]);
        worldModel.SquadLayout.Set(1, 0, worldModel.Units[5]);
        worldModel.SquadLayout.Set(1, 1, worldModel.Units[6]);
        worldModel.SquadLayout.Set(1, 2, worldModel.Units[7]);
        worldModel.SquadLayout.Set(1, 3, worldModel.Units[8]);
        worldModel.SquadLayout.Set(1, 4, worldModel.Units[9]);
    }
}
