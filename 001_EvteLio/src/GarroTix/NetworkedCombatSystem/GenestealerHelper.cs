/*
 * Rolls a random genestealer type for a blip from the state of the running game.
 * GenerateBlipGSType adds up four terms: the average level of the alive Faction1 units, the
 * mission's difficulty, an offset for the game difficulty, and a count of listed weapons carried.
 * GetChanceIndex turns that total into one of six bands, and the band picks the row of three
 * percentage tables. Those tables give the capacity, the unit SHID and the armor. The other
 * methods test unit classes, roll a broodlord's armor and choose a display name.
 */
namespace GarroTix.NetworkedCombatSystem
{
  public static class GenestealerHelper
  {
    /// <summary>
    /// Each band matches one row of the tables in GenerateBlipGSType: below 6 is 0, 6–10 is 1,
    /// 11–14 is 2, 15–20 is 3, 21–24 is 4, and 25 or more is 5. A negative total, possible with the
    /// Easy offset, falls into row 0. For example, 17 gives index 3.
    /// </summary>
    private static int GetChanceIndex(int levelRating)
    {
      int index;

      if (levelRating < 6)
      {
        index = 0;
      }
      else if (levelRating <= 10)
      {
        index = 1;
      }
      else if (levelRating <= 14)
      {
        index = 2;
      }
      else if (levelRating <= 20)
      {
        index = 3;
      }
      else if (levelRating <= 24)
      {
        index = 4;
      }
      else
      {
        index = 5;
      }

      return index;
    }

    /// <summary>
    /// This is a cumulative weighted draw. A roll from 1 to 100 is compared with a running sum of
    /// the row's percentages, and the first column whose sum reaches the roll is returned. For
    /// example, with row {70,20,10,0} and a roll of 85, the sums are 70 and then 90, so index 1
    /// comes back. A zero-weight column adds nothing to the sum, so it is never picked. Every row
    /// of the three tables below adds up to 100.
    /// </summary>
    private static int GetChanceValueIndex(int[,] chances, int chanceIndex)
    {
      int percent = UnityEngine.Random.Range(1, 101);
      int maxChanceValueIndex = chances.GetLength(1);

      int currentTotal = 0;
      for (int index = 0; index < maxChanceValueIndex; index++)
      {
        currentTotal += chances[chanceIndex, index];
        if (percent <= currentTotal)
        {
          return index;
        }
      }

      // This is reached only when the row's percentages add up to less than the roll.
      Debug.LogError("GetChanceValueIndex should not reach the end!");
      return 0;
    }

    /// <summary>
    /// Each index is a column of shidChances, so the case order must follow that table's column
    /// order, 0 through 8.
    /// </summary>
    private static Model.UnitSHID GetSHID(int shidIndex)
    {
      switch (shidIndex)
      {
        case 0:
          return Model.UnitSHID.Genestealer_Small;
        case 1:
          return Model.UnitSHID.Genestealer_Small_ScythingTalons;
        case 2:
          return Model.UnitSHID.Genestealer_Normal;
        case 3:
          return Model.UnitSHID.Genestealer_Normal_ScythingTalons;
        case 4:
          return Model.UnitSHID.Genestealer_Large_FeederTendrils;
        case 5:
          return Model.UnitSHID.Genestealer_Large_FleshHooks;
        case 6:
          return Model.UnitSHID.Genestealer_Large_AcidMaw;
        case 7:
          return Model.UnitSHID.Broodlord;
        case 8:
          return Model.UnitSHID.Broodlord_ScythingTalons;
        default:
          Debug.LogError("GetChanceValueIndex should not reach the end!");
          return Model.UnitSHID.Genestealer_Small;
      }
    }
    
    /// <summary>
    /// Armor takes its own 1–100 roll, separate from the SHID draw. The table column follows the
    /// size class: normal units use 0, large units use 1 and broodlords use 2. Small genestealers
    /// fall to the default case and never get armor.
    /// </summary>
    private static bool GetArmor(int[,] armorChances, int chanceIndex, Model.UnitSHID shid)
    {
      int percent = UnityEngine.Random.Range(1, 101);

      switch (shid)
      {
        case Model.UnitSHID.Genestealer_Normal:
        case Model.UnitSHID.Genestealer_Normal_ScythingTalons:
          return percent <= armorChances[chanceIndex, 0];
        case Model.UnitSHID.Genestealer_Large_FeederTendrils:
        case Model.UnitSHID.Genestealer_Large_FleshHooks:
        case Model.UnitSHID.Genestealer_Large_AcidMaw:
          return percent <= armorChances[chanceIndex, 1];
        case Model.UnitSHID.Broodlord:
        case Model.UnitSHID.Broodlord_ScythingTalons:
          return percent <= armorChances[chanceIndex, 2];
        default:
          return false;
      }
    }

    /// <summary>
    /// All five genestealer variant classes count as genestealers here, but Broodlord does not.
    /// IsBroodlord checks that class on its own.
    /// </summary>
    public static bool IsGenestealer(Model.UnitClassID classID)
    {
      return classID == Model.UnitClassID.Genestealer ||
             classID == Model.UnitClassID.GenestealerScythingTalons ||
             classID == Model.UnitClassID.GenestealerAcidMaw ||
             classID == Model.UnitClassID.GenestealerFeederTendrils ||
             classID == Model.UnitClassID.GenestealerFleshHooks;
    }
 
     public static bool IsBroodlord(Model.UnitClassID classID)
     {
       return classID == Model.UnitClassID.Broodlord;
     }

    public static GenestealerType GenerateBlipGSType()
    {
      int gameAverageLevelRating = 0;
      int unitsCount = 0;
      // This adds up the level of every alive Faction1 unit so the mean can be taken below.
      foreach(Model.SHUnit unit in Model.SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1))
      {
        gameAverageLevelRating += unit.GeneratedUnit.Level;
        unitsCount += 1;
      }

      // Integer division truncates the mean. For example, levels 3, 4 and 4 give 11 / 3 = 3.
      gameAverageLevelRating /= unitsCount;

      MissionData currentMission = MissionController.Instance.GetMission(Model.SHModel.Instance.LevelName);
      int levelRating = currentMission.Difficulty;

      int difficultyRating = 0;
      // Each preset difficulty adds a fixed offset from -5 to +10. Custom uses the world's
      // spawn-rate bonus, and the int cast truncates any fraction.
      switch (Model.SHModel.Instance.CurrentGameDifficulty)
      {
        case GameDifficulty.Easy:
          difficultyRating = -5;
          break;
        case GameDifficulty.Normal:
          difficultyRating = 0;
          break;
        case GameDifficulty.Hard:
          difficultyRating = 5;
          break;
        case GameDifficulty.Impossible:
          difficultyRating = 10;
          break;
        case GameDifficulty.Custom:
          difficultyRating = (int)Model.WorldModel.Instance.GameDifficultySpawnRateBonus;
          break;
      }

      string symbolicWeaponsText = string.Empty;
      int symbolicWeaponsCount = 0;

      // Every matching main weapon counts once, so a unit carrying two listed weapons adds 2.
      foreach (Model.SHUnit unit in Model.SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1))
      {
        foreach (SHWeapon weapon in unit.GetMainWeapons())
        {
          if (weapon.Id == WeaponKitID.HeavyFlamer.ToString() ||
              weapon.Id == WeaponKitID.HeavyFlamerMod1.ToString() ||
              weapon.Id == WeaponKitID.HeavyFlamerMod2.ToString() ||
              weapon.Id == WeaponKitID.AssaultCannon.ToString() ||
              weapon.Id == WeaponKitID.AssaultCannonMod1.ToString() ||
              weapon.Id == WeaponKitID.AssaultCannonMod2.ToString() ||
              weapon.Id == WeaponKitID.PlasmaCannon.ToString() ||
              WeaponKitHelper.IsCycloneMissileLauncher(weapon.Id) ||
              weapon.Id == WeaponKitID.CombiMeltaBolter.ToString() ||
              weapon.Id == WeaponKitID.CombiMeltaBolterMod1.ToString() ||
              weapon.Id == WeaponKitID.CombiMeltaBolterMod2.ToString() ||
              weapon.Id == WeaponKitID.CombiPlasmaBolter.ToString() ||
              weapon.Id == WeaponKitID.CombiPlasmaBolterMod1.ToString() ||
              weapon.Id == WeaponKitID.CombiPlasmaBolterMod2.ToString() ||
              weapon.Id == WeaponKitID.LightningClaws.ToString() ||
              weapon.Id == WeaponKitID.LightningClawsMod1.ToString() ||
              weapon.Id == WeaponKitID.LightningClawsMod2.ToString() ||
              weapon.Id == WeaponKitID.WolfClaws.ToString() ||
              weapon.Id == WeaponKitID.WolfClawsMod1.ToString() ||
              weapon.Id == WeaponKitID.WolfClawsMod2.ToString() ||
              weapon.Id == WeaponKitID.ThunderHammer.ToString() ||
              weapon.Id == WeaponKitID.ThunderHammerMod1.ToString() ||
              weapon.Id == WeaponKitID.ThunderHammerMod2.ToString() ||
              weapon.Id == WeaponKitID.CombiFlamerBolter.ToString() ||
              weapon.Id == WeaponKitID.CombiFlamerBolterMod1.ToString() ||
              weapon.Id == WeaponKitID.CombiFlamerBolterMod2.ToString() ||
              weapon.Id == WeaponKitID.ForceAxe.ToString() ||
              weapon.Id == WeaponKitID.ForceAxeMod1.ToString() ||
              weapon.Id == WeaponKitID.ForceAxeMod2.ToString() ||
              weapon.Id == WeaponKitID.ForceSword.ToString() ||
              weapon.Id == WeaponKitID.ForceSwordMod1.ToString() ||
              weapon.Id == WeaponKitID.ForceSwordMod2.ToString())
          {
            symbolicWeaponsCount += 1;
            // Weapon ids are joined with " - " separators, so there is no leading separator.
            if (symbolicWeaponsText != string.Empty)
            {
              symbolicWeaponsText += " - ";
            }
            symbolicWeaponsText += weapon.Id;
          }
        }
      }

      int historyBonus = 0;

      // Worked example: an average level of 3, mission difficulty 5, Hard (+5) and 2 listed
      // weapons give 15, which selects band 3.
      int totalLevelRating = gameAverageLevelRating + levelRating + difficultyRating + symbolicWeaponsCount + historyBonus;
      int chanceIndex = GetChanceIndex(totalLevelRating);

      int[,] capacityChances = new int[,]
      {
        //              1     2    3    4
        /* 0-5   */  { 100, 0,   0,  0 },
        /* 6-10  */  { 70,  20,  10, 0 },
        /* 11-14 */  { 50,  30,  20, 0 },
        /* 15-20 */  { 30,  40,  30, 0 }, 
        /* 21-24 */  { 10,  50,  30, 10 },
        /* 25+   */  { 0,   40,  50, 10 }
      };

      // Adding 1 turns the column index into a capacity from 1 to 4. A capacity of 4 is possible
      // only in bands 4 and 5, where that column is nonzero.
      int capacity = GetChanceValueIndex(capacityChances, chanceIndex) + 1;

      int[,] shidChances = new int[,]
      {
        /* 0-5   */   {  80, 20, 0,    0,           0,             0,           0,            0,           0 },
        /* 6-10  */   {  50, 30, 15,   5,           0,             0,           0,            0,           0 },
        /* 11-14 */   {  35, 25, 10,   10,          9,             6,           3,            2,           0 },
        /* 15-20 */   {  20, 10, 30,   20,          7,             5,           3,            5,           0 },
        /* 21-24 */   {  0,  0,  40,   30,          11,            8,           6,            3,           2 },
        /* 25+   */   {  0,  0,  20,   30,          19,            12,          9,            6,           4 }
      };
      // In the lower bands the later columns are 0, so broodlords can come from this draw only
      // from band 2 upward. Broodlord_ScythingTalons appears only from band 4 upward.
      int SHIDIndex = GetChanceValueIndex(shidChances, chanceIndex);

      Model.UnitSHID SHID = GetSHID(SHIDIndex);

      int[,] armorChances = new int[,]
      {
        //             normal large broodlord
        /* 0-5   */   {  0, 0, 0 },
        /* 6-10  */   {  5, 0, 0 },
        /* 11-14 */   {  10, 5, 0},
        /* 15-20 */   {  20, 10, 0},
        /* 21-24 */   {  40, 20, 10 },
        /* 25+   */   {  50, 30, 30 },
      };

      // The armor roll depends on the SHID already drawn, so it must come after GetSHID.
      bool armor = GetArmor(armorChances, chanceIndex, SHID);

      GenestealerType GSType;
      GSType.capacity = capacity;
      GSType.shid = SHID;
      GSType.armor = armor;

      return GSType;
    }

    public static Model.UnitSHID GenerateBroodlord(out bool armor)
    {
      // Armor starts false because the out parameter must be assigned on every path.
      armor = false;

      // Range(1, 101) returns an integer from 1 to 100, so a roll of 50 or less gives armor half
      // the time.
      if (UnityEngine.Random.Range(1, 101) <= 50)
      {
        armor = true;
      }

      return Model.UnitSHID.Broodlord;
    }

    /// <summary>
    /// Only the exact Genestealer, Broodlord and Blip classes get localized text. Variant classes
    /// such as GenestealerScythingTalons fall through to the SHID enum name.
    /// </summary>
    public static string GenerateTyranidName(PlayerUnit unit)
    {
      if (unit.ClassID == Model.UnitClassID.Genestealer)
      {
        return Localizer.GetText("GAME_TEXT_SHMODEL_GENESTEALER");
      }

      if (unit.ClassID == Model.UnitClassID.Broodlord)
      {
        return Localizer.GetText("GAME_TEXT_SHMODEL_BROODLORD");
      }

      if (unit.ClassID == Model.UnitClassID.Blip)
      {
        return Localizer.GetText("GAME_TEXT_SHMODEL_BLIP");
      }

      return unit.SHID.ToString();
    }
  }
}
