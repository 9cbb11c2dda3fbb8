/*
 * Keeps one unit's parsed levels in level order and answers what a unit at a given level and
 * chapter has. Slot and rank counts are the maximum over all levels reached. Item lists merge the
 * ids of those levels, looked up through the weapon kit and skill loaders. The unlock queries give
 * the first level that grants a slot count or an item. CreateFromXml is the only way to build an
 * instance, and it sorts the levels. Every query relies on that order; the ones about levels
 * reached go through UpTo, which stops at the first level above the one asked for.
 */
using System.Collections.Generic;
using System.Xml;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// The levels of one unit. Items become available at a level and stay available at the levels
    /// above ("accumulative"); ranks and slot counts are those of the highest level reached that
    /// gives one.
    /// </summary>
    public class UnitLevels
    {
        /// <summary>
        /// Sorted by level.
        /// </summary>
        private List<UnitLevel> levels = new List<UnitLevel>();

        /// <summary>
        /// Private so that instances come only from CreateFromXml, which guarantees the list is
        /// sorted.
        /// </summary>
        private UnitLevels()
        {
        }

        public static UnitLevels CreateFromXml(XmlNode node)
        {
            UnitLevels result = new UnitLevels();
            // Reads only UnitLevel elements directly under the given node.
            foreach (XmlNode levelNode in node.SelectNodes("./UnitLevel"))
            {
                result.levels.Add(UnitLevel.CreateFromXml(levelNode));
            }
            // Sorting here means the XML may list levels in any order; UpTo and the unlock
            // searches depend on ascending order.
            result.levels.Sort((a, b) => a.Level.CompareTo(b.Level));
            return result;
        }

        /// <summary>
        /// The level at the index, the levels being numbered from 1: index 0 is level 1.
        /// </summary>
        public UnitLevel GetUnitLevel(int index)
        {
            return levels[index];
        }

        /// <summary>
        /// Yields every level whose number is at most the given one. Because the list is sorted, it
        /// can stop at the first larger level. With levels 1, 3 and 5 and level 4, it yields 1 and
        /// 3. A level below the first yields nothing.
        /// </summary>
        private IEnumerable<UnitLevel> UpTo(int level)
        {
            foreach (UnitLevel unitLevel in levels)
            {
                if (unitLevel.Level > level)
                {
                    yield break;
                }
                yield return unitLevel;
            }
        }

        public int GetRankAmount(int level, UnitChapter chapter)
        {
            int result = 0;
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                // Taking the maximum, not the last value, means a higher level that gives 0 does
                // not lower the result. With rank 2 at level 1 and 0 at level 3, level 4 gives 2.
                // If no level is reached, the result is 0.
                result = System.Math.Max(result, unitLevel.GetRank(chapter));
            }
            return result;
        }

        public int GetEquipmentAmount(int level, UnitChapter chapter)
        {
            int result = 0;
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                result = System.Math.Max(result, unitLevel.GetEquipmentSlots(chapter));
            }
            return result;
        }

        public int GetSkillAmount(int level, UnitChapter chapter)
        {
            int result = 0;
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                result = System.Math.Max(result, unitLevel.GetSkillSlots(chapter));
            }
            return result;
        }

        public int GetPsiAmount(int level, UnitChapter chapter)
        {
            int result = 0;
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                result = System.Math.Max(result, unitLevel.GetPsiSlots(chapter));
            }
            return result;
        }

        /// <summary>
        /// The weapon kits for the slot available up to the level, each once, in level order.
        /// </summary>
        public List<WeaponKit> GetAccumulativeWeaponKits(int level, UnitChapter chapter, GeneratedUnit.WeaponSlot slot)
        {
            List<WeaponKit> result = new List<WeaponKit>();
            // A kit is added once, at the first level that offers it. This keeps level order and
            // skips later repeats.
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                foreach (string id in unitLevel.GetAvailableWeapons(chapter))
                {
                    // The slot test works on the id alone, so ids for other slots are dropped
                    // before any kit lookup.
                    if (!IsInSlot(id, slot))
                    {
                        continue;
                    }
                    WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(id);
                    // Ids that the loader does not resolve to a kit are left out rather than added
                    // as null.
                    if (kit != null && !result.Contains(kit))
                    {
                        result.Add(kit);
                    }
                }
            }
            return result;
        }

        private static bool IsInSlot(string weaponKitId, GeneratedUnit.WeaponSlot slot)
        {
            switch (slot)
            {
                case GeneratedUnit.WeaponSlot.RightHand:
                    return WeaponKitHelper.IsRightHandWeapon(weaponKitId);
                case GeneratedUnit.WeaponSlot.LeftHand:
                    return WeaponKitHelper.IsLeftHandWeapon(weaponKitId);
                // Every slot value other than RightHand and LeftHand is treated as a shoulder
                // slot.
                default:
                    return WeaponKitHelper.IsShoulderWeapon(weaponKitId);
            }
        }

        public List<WeaponKit> GetAccumulativeEquipment(int level, UnitChapter chapter)
        {
            List<WeaponKit> result = new List<WeaponKit>();
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                // Unlike weapons, equipment ids are not filtered by slot.
                foreach (string id in unitLevel.GetAvailableEquipment(chapter))
                {
                    WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(id);
                    if (kit != null && !result.Contains(kit))
                    {
                        result.Add(kit);
                    }
                }
            }
            return result;
        }

        public List<SkillData> GetAccumulativeSkills(int level, UnitChapter chapter)
        {
            List<SkillData> result = new List<SkillData>();
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                AddSkills(result, unitLevel.GetAvailableSkills(chapter));
            }
            return result;
        }

        public List<SkillData> GetAccumulativePsiAbs(int level, UnitChapter chapter)
        {
            List<SkillData> result = new List<SkillData>();
            foreach (UnitLevel unitLevel in UpTo(level))
            {
                AddSkills(result, unitLevel.GetAvailablePsiAbilities(chapter));
            }
            return result;
        }

        /// <summary>
        /// Shared by skills and psychic powers. Ids that do not resolve to a skill, and skills
        /// already in the list, are skipped, so each appears once in the order first met.
        /// </summary>
        private static void AddSkills(List<SkillData> result, List<string> ids)
        {
            foreach (string id in ids)
            {
                SkillData skill = SkillDataLoader.Instance.GetSkill(id);
                if (skill != null && !result.Contains(skill))
                {
                    result.Add(skill);
                }
            }
        }

        /// <summary>
        /// The first level with more than amount skill slots (amount 0 is the first slot); -1 when
        /// no level has that many.
        /// </summary>
        public int GetUnlockLevelSkillSlots(int amount, UnitChapter chapter)
        {
            // Scans every level, not only those reached, and returns the first in ascending order.
            // With 0 slots at level 1 and 2 slots at level 3, amount 1 returns 3.
            foreach (UnitLevel unitLevel in levels)
            {
                if (unitLevel.GetSkillSlots(chapter) > amount)
                {
                    return unitLevel.Level;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as for skill slots, applied to equipment slots: the first level with more
        /// than amount slots, or -1 if there is none.
        /// </summary>
        public int GetUnlockLevelEquipmentSlots(int amount, UnitChapter chapter)
        {
            foreach (UnitLevel unitLevel in levels)
            {
                if (unitLevel.GetEquipmentSlots(chapter) > amount)
                {
                    return unitLevel.Level;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search again for psychic power slots: the first level with more than amount slots,
        /// or -1 if there is none.
        /// </summary>
        public int GetUnlockLevelPsiSlots(int amount, UnitChapter chapter)
        {
            foreach (UnitLevel unitLevel in levels)
            {
                if (unitLevel.GetPsiSlots(chapter) > amount)
                {
                    return unitLevel.Level;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first level at which the item (weapon kit, equipment, skill or psychic power)
        /// becomes available; -1 when it never does.
        /// </summary>
        public int GetUnlockLevelItem(string itemId, UnitChapter chapter)
        {
            foreach (UnitLevel unitLevel in levels)
            {
                // The id is checked against all four lists of each level in turn. The first level
                // where any list contains it wins, whatever kind of item it is.
                if (unitLevel.GetAvailableWeapons(chapter).Contains(itemId) ||
                    unitLevel.GetAvailableEquipment(chapter).Contains(itemId) ||
                    unitLevel.GetAvailableSkills(chapter).Contains(itemId) ||
                    unitLevel.GetAvailablePsiAbilities(chapter).Contains(itemId))
                {
                    return unitLevel.Level;
                }
            }
            return -1;
        }
    }
}
