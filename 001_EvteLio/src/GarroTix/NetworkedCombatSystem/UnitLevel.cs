/*
 * Builds per-level unit data from an XML element and answers chapter-specific queries about it.
 * CreateFromXml walks the element's children, and ReadNodeValue converts each child's text once
 * and records it into a UnitLevelChapterData bucket for every chapter named in its chapters
 * attribute. When no chapter is named, ReadNodeChapters falls back to UnitChapter.None. Queries go
 * through GetDataForChapter, which merges the None bucket, shared by all chapters, with the
 * requested chapter's bucket. The list queries then drop ids whose loaded skill or weapon kit
 * definition says the chapter cannot use them.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.Core;


namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// An instance of this class represents an element in an XML, that looks like this:
    /// 
    ///	<UnitLevel level="105">	
    ///		<Rank chapters="HunterWolf">200</Rank>
    ///		<Rank chapters="BloodAngels">1</Rank>
    ///		<Rank chapters="Ultramarines">3</Rank>
    ///		<Rank chapters="None">4</Rank>
    ///		ECUIPMENTSLOTS
    ///		SKILLSLOTS
    ///		PSISLOTS
    ///		PSIABILITY
    ///		SKILLS
    ///		EQUIPMENT
    ///		WEAPONKIT
    ///	</UnitLevel>
    /// 
    /// </summary>
    public class UnitLevel
    {
        /// <summary>
        /// Buckets keyed by chapter; the UnitChapter.None entry holds values that apply to every
        /// chapter.
        /// </summary>
        private Dictionary<UnitChapter, UnitLevelChapterData> data;

        #region Creation
        //
        // private construction only
        //
        private UnitLevel()
        {
        }


        /// <summary>
        /// Creates a new instance from an XML data from an XmlNode
        /// </summary>
        /// <returns>The from XML.</returns>
        /// <param name="node">Node.</param>
        public static UnitLevel CreateFromXml(XmlNode node)
        {
            UnitLevel retVal = new UnitLevel();
            retVal.data = new Dictionary<UnitChapter, UnitLevelChapterData>(10);

            retVal.Level = XmlHelper.GetAttribute<int>(node, "level");
            // Children are matched by exact, case-sensitive name, and any other node, including
            // comments and text, is skipped. A repeated Rank or slot element for the same chapter
            // overwrites the earlier value, while repeated list elements append, so duplicate ids
            // are kept.
            foreach (XmlNode child in node)
            {
                if (child.Name == "Rank")
                {
                    retVal.ReadNodeValue<int>(child, (d, v) => d.Rank = v);
                }
                else if (child.Name == "EquipmentSlots")
                {
                    retVal.ReadNodeValue<int>(child, (d, v) => d.EquipmentSlots = v);
                }
                else if (child.Name == "SkillSlots")
                {
                    retVal.ReadNodeValue<int>(child, (d, v) => d.SkillSlots = v);
                }
                else if (child.Name == "PsiSlots")
                {
                    retVal.ReadNodeValue<int>(child, (d, v) => d.PsiSlots = v);
                }
                else if (child.Name == "PsiAbility")
                {
                    retVal.ReadNodeValue<string>(child, (d, v) => d.PsiAbs.Add(v));
                }
                else if (child.Name == "Skill")
                {
                    retVal.ReadNodeValue<string>(child, (d, v) => d.Skills.Add(v));
                }
                else if (child.Name == "Equipment")
                {
                    retVal.ReadNodeValue<string>(child, (d, v) => d.Equipment.Add(v));
                }
                else if (child.Name == "WeaponKit")
                {
                    retVal.ReadNodeValue<string>(child, (d, v) => d.WeaponKits.Add(v));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Stores one converted value into a chapter bucket, which lets one reader serve both the
        /// scalar setters and the list appends.
        /// </summary>
        private delegate void RecordValueDelegate<T>(UnitLevelChapterData data, T val);

        /// <summary>
        /// Converts the node text to T once, then applies the callback to the bucket of each
        /// chapter from ReadNodeChapters, creating any missing bucket. When T is int and the text
        /// is not numeric, Convert.ChangeType throws and nothing here catches it, so CreateFromXml
        /// fails. Example: a Rank with chapters "BloodAngels,Ultramarines" and text 3 sets Rank 3
        /// in both buckets.
        /// </summary>
        private void ReadNodeValue<T>(XmlNode node, RecordValueDelegate<T> recordValue)
        {
            string strVal = node.InnerText;
            T val = (T)Convert.ChangeType(strVal, typeof(T));

            UnitChapter[] nodeChapters = ReadNodeChapters(node);
            foreach (UnitChapter chapter in nodeChapters)
            {
                UnitLevelChapterData chapterData;
                if (!data.TryGetValue(chapter, out chapterData))
                {
                    chapterData = new UnitLevelChapterData();
                    data[chapter] = chapterData;
                }

                recordValue(chapterData, val);
            }
        }

        /// <summary>
        /// Turns the comma-separated chapters attribute into enum values. A missing or empty
        /// attribute, a list naming only None, or any token Enum.Parse rejects each yields the
        /// single-element array { None }. A rejected token logs an error and discards the whole
        /// list, not just that token. Example: "BloodAngels, None, Ultramarines" skips None, ends
        /// with i = 1, and the array is trimmed to length 2.
        /// </summary>
        private UnitChapter[] ReadNodeChapters(XmlNode node)
        {
            string chaptersStr = XmlHelper.GetAttribute<string>(node, "chapters", string.Empty);
            if (chaptersStr == string.Empty)
                return new[] { UnitChapter.None };

            string[] strings = chaptersStr.Trim().Split(',');
            UnitChapter[] retVal = new UnitChapter[strings.Length];

            // i is the index of the last filled slot, so -1 means nothing has been stored yet.
            int i = -1;
            foreach (string chapterStr in strings)
            {
                UnitChapter chapter = UnitChapter.None;
                try
                {
                    chapter = (UnitChapter)Enum.Parse(typeof(UnitChapter), chapterStr.Trim());
                }
                catch
                {
                    Debug.LogError("Incorrect chapter " + chapterStr + " in the UnitLevels node " + node.OuterXml);
                    return new[] { UnitChapter.None };
                }

                if (chapter == UnitChapter.None)
                    continue;

                retVal[++i] = chapter;
            }

            if (i < 0)
                return new[] { UnitChapter.None };

            if (i + 1 < retVal.Length)
                Array.Resize(ref retVal, i + 1);

            return retVal;
        }
        #endregion Creation

        /// <summary>
        /// Returns the None bucket merged with the chapter's bucket, the chapter's bucket alone
        /// when there is no None bucket, or null when neither exists. Asking for None itself logs
        /// an error and returns null, so the public getters then give 0 or an empty list. The merge
        /// path builds a new object on each call, while the chapter-only path returns the stored
        /// bucket itself.
        /// </summary>
        private UnitLevelChapterData GetDataForChapter(UnitChapter chapter)
        {
            if (chapter == UnitChapter.None)
            {
                Debug.LogError("Cannot return unit level data for the chapter " + chapter);
                return null;
            }


            UnitLevelChapterData noneChapterData = null;
            UnitLevelChapterData chapterData = null;
            data.TryGetValue(UnitChapter.None, out noneChapterData);
            data.TryGetValue(chapter, out chapterData);

            if (noneChapterData != null)
            {
                // Scalars take the larger value and lists are concatenated. With None Rank 4 and
                // Ultramarines Rank 3, the merged Rank is 4. MergeIn ignores a null chapterData.
                UnitLevelChapterData mergedData = new UnitLevelChapterData();
                mergedData.MergeIn(noneChapterData);
                mergedData.MergeIn(chapterData);
                return mergedData;
            }
            else if (chapterData != null)
            {
                return chapterData;
            }

            return null;
        }

        #region Available items
        /// <summary>
        /// Keeps ids whose kit allows the chapter, and also ids for which the loader returns no
        /// kit, preserving order and duplicates.
        /// </summary>
        private List<string> GetAvailableWeaponKits(List<string> items, UnitChapter chapter)
        {
            List<string> retVal = new List<string>();
            foreach (string weaponKitId in items)
            {
                WeaponKit weaponKit = WeaponKitsLoader.Instance.GetWeaponKit(weaponKitId);
                if (weaponKit == null || weaponKit.UsableByChapter(chapter))
                    retVal.Add(weaponKitId);
            }

            return retVal;
        }

        /// <summary>
        /// Same filter as GetAvailableWeaponKits, but looked up through SkillDataLoader; it serves
        /// both skills and psi abilities.
        /// </summary>
        private List<string> GetAvailableSkillData(List<string> items, UnitChapter chapter)
        {
            List<string> retVal = new List<string>();
            foreach (string skillDataId in items)
            {
                SkillData skillData = SkillDataLoader.Instance.GetSkill(skillDataId);
                if (skillData == null || skillData.UsableByChapter(chapter))
                    retVal.Add(skillDataId);
            }

            return retVal;
        }


        #endregion Available items

        #region Public properties
        public int Level { get; private set; }

        /// <summary>
        /// Each scalar getter returns 0 when GetDataForChapter finds nothing, so a chapter with no
        /// entries and UnitChapter.None both read as 0.
        /// </summary>
        public int GetRank(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return 0;

            return rec.Rank;
        }

        public int GetPsiSlots(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return 0;

            return rec.PsiSlots;
        }

        public int GetSkillSlots(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return 0;

            return rec.SkillSlots;
        }

        public int GetEquipmentSlots(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return 0;

            return rec.EquipmentSlots;
        }


        /// <summary>
        /// Each list getter returns a new filtered list, or an empty list when no data exists for
        /// the chapter.
        /// </summary>
        public List<string> GetAvailableSkills(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return new List<string>();

            return GetAvailableSkillData(rec.Skills, chapter);
        }

        public List<string> GetAvailablePsiAbilities(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return new List<string>();

            return GetAvailableSkillData(rec.PsiAbs, chapter);
        }

        public List<string> GetAvailableWeapons(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return new List<string>();

            return GetAvailableWeaponKits(rec.WeaponKits, chapter);
        }

        public List<string> GetAvailableEquipment(UnitChapter chapter)
        {
            UnitLevelChapterData rec = GetDataForChapter(chapter);
            if (rec == null)
                return new List<string>();

            // Equipment ids are checked through the weapon kit loader, the same way as weapon
            // kits.
            return GetAvailableWeaponKits(rec.Equipment, chapter);
        }
        #endregion Public properties
    }

    /// <summary>
    /// Holds one chapter's values for one level. Scalars start at 0 and lists start empty, so the
    /// ReadNodeValue callbacks and MergeIn can append without null checks.
    /// </summary>
    public class UnitLevelChapterData
    {
        public UnitLevelChapterData()
        {
            Rank = 0;
            EquipmentSlots = 0;
            SkillSlots = 0;
            PsiSlots = 0;

            PsiAbs = new List<string>();
            Skills = new List<string>();
            WeaponKits = new List<string>();
            Equipment = new List<string>();
        }

        public int Rank { get; set; }
        public int EquipmentSlots { get; set; }
        public int SkillSlots { get; set; }
        public int PsiSlots { get; set; }

        public List<string> PsiAbs { get; set; }
        public List<string> Skills { get; set; }
        public List<string> WeaponKits { get; set; }
        public List<string> Equipment { get; set; }


        /// <summary>
        /// Each scalar keeps the larger of the two values, and each list appends the other's items,
        /// duplicates included; a null argument leaves this bucket unchanged.
        /// </summary>
        public void MergeIn(UnitLevelChapterData otherData)
        {
            if (otherData == null)
                return;

            Rank = Math.Max(Rank, otherData.Rank);
            EquipmentSlots = Math.Max(EquipmentSlots, otherData.EquipmentSlots);
            SkillSlots = Math.Max(SkillSlots, otherData.SkillSlots);
            PsiSlots = Math.Max(PsiSlots, otherData.PsiSlots);

            PsiAbs.AddRange(otherData.PsiAbs);
            Skills.AddRange(otherData.Skills);
            WeaponKits.AddRange(otherData.WeaponKits);
            Equipment.AddRange(otherData.Equipment);
        }
    }
}
