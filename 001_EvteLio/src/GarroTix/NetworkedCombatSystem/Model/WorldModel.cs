/*
 * Holds the game's persistent world state in one lazily created shared instance: the unit roster,
 * squad layout, gains, difficulty settings, tutorial progress, the selected campaign and a model
 * per campaign. The first call to Instance runs Init, which builds a CampaignModel for every
 * campaign that MissionController reports, so MissionController must be ready by then. Saving goes
 * through GetObjectData and loading through the private deserializing constructor, and the result
 * is installed with SetInstanceAfterLoad. Unit helpers give new recruits unique names and random
 * looks, and fill empty gear slots from what each unit may use.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model
{
    /// <summary>
    /// Binary-serializable through ISerializable, and also implements the ISHSerializable contract
    /// through PrepareSerialization.
    /// </summary>
    [Serializable]
    public sealed class WorldModel : ISerializable, EvteLio.SpaceHulk.Serialization.ISHSerializable
    {
        /// <summary>
        /// Backing field for Instance; it is null until first use, replaced by Reset and by
        /// SetInstanceAfterLoad.
        /// </summary>
        private static WorldModel instance = null;

        public const string CampaignKeySOD = "SinOfDamnation";
        public const string CampaignKeyFOJ = "FallOfJotunheim";
        public const string CampaignKeyOMAH = "OfMenAndHonour";
        public const string CampaignKeyBS = "BorrowedShield";
        public const string CampaignKeyATA = "AshesToAshes";
        public const string CampaignKeyBOS = "BringerOfSorrow";
        public const string CampaignKeyTUTORIAL = "Tutorial";

        /// <summary>
        /// Set to null by Init; PrepareSerialization skips it while it is null.
        /// </summary>
        private SHModel shModel;
        private bool tutorialOn;
        private int tutorialPhase;
        private int tutorialMenuIndex;
        private int endlessModeSquadIndex;
        /// <summary>
        /// The empty string means no campaign is chosen, as CurrentCampaignHasBeenSelected and
        /// ResetCurrentCampaign use it.
        /// </summary>
        private string currentCampaignKey;
        private UnitChapter chapter;
        private GameDifficultyApBonus gameDifficultyApBonus;
        private GameDifficultyReinforcementsType gameDifficultyReinforcementsType;
        private GameDifficultyCTHBonus gameDifficultyCTHBonus;
        private GameDifficultySpawnRateBonus gameDifficultySpawnRateBonus;
        private bool gameDifficultySavingDisabled;
        [CustomSerialized]
        private Dictionary<string, float> worldVariables = new Dictionary<string, float>();
        [CustomSerialized]
        private Dictionary<string, CampaignModel> campaignModels = new Dictionary<string, CampaignModel>();
        private GameDifficulty gameDifficulty = GameDifficulty.Normal;
        [CustomSerialized]
        private List<GeneratedUnit> units = new List<GeneratedUnit>();
        private SquadLayout squadLayout;
        [CustomSerialized]
        private List<Gain> gains;

        /// <summary>
        /// Builds a fresh world by running Init.
        /// </summary>
        public WorldModel()
        {
            Init();
        }

        /// <summary>
        /// Used by the formatter on load; the four collections are read back under the same keys
        /// that GetObjectData writes, so a renamed key on one side loses that data.
        /// </summary>
        private WorldModel(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            units = SerializationHelper.DeserializeList<GeneratedUnit>(info, "units");
            gains = SerializationHelper.DeserializeList<Gain>(info, "gains");
            campaignModels = SerializationHelper.DeserializeDictionary<string, CampaignModel>(info, "campaignModels");
            worldVariables = SerializationHelper.DeserializeDictionary<string, float>(info, "worldVariables");
        }

        /// <summary>
        /// Writes the plain state through SerializationHelper, then each collection under its own
        /// name key.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeList<GeneratedUnit>(info, "units", units);
            SerializationHelper.SerializeList<Gain>(info, "gains", gains);
            SerializationHelper.SerializeDictionary<string, CampaignModel>(info, "campaignModels", campaignModels);
            SerializationHelper.SerializeDictionary<string, float>(info, "worldVariables", worldVariables);
        }

        /// <summary>
        /// Forwards the flag to the SH model, if one is attached, so that it can get ready before
        /// the world is written.
        /// </summary>
        public void PrepareSerialization(bool innocent)
        {
            if (shModel != null)
            {
                shModel.PrepareSerialization(innocent);
            }
        }

        /// <summary>
        /// Starts from a blank campaign and a default Ultramarines chapter, with one CampaignModel
        /// for each campaign MissionController lists, keyed by its CampaignKey.
        /// </summary>
        private void Init()
        {
            shModel = null;
            squadLayout = new SquadLayout();
            worldVariables.Clear();
            gains = new List<Gain>();
            currentCampaignKey = string.Empty;
            chapter = UnitChapter.Ultramarines;
            campaignModels.Clear();
            foreach (CampaignData campaign in MissionController.Instance.Campaigns.Values)
            {
                campaignModels.Add(campaign.CampaignKey, new CampaignModel(campaign));
            }
            units.Clear();
            tutorialPhase = 0;
        }

        /// <summary>
        /// Fills the unit's empty slots of one item type from items it may use but has not selected
        /// yet. The loop is capped by the slot count and by how many such items remain.
        /// </summary>
        private
        void SetDefaultItems(GeneratedUnit unit, GeneratedUnit.ItemType itemType)
        {
            int count = 0;

            List<ItemBaseData> unitAvailableItems = unit.GetAvailableItems(itemType, chapter);
            // Already selected ids are dropped from the available list so that a filled slot's
            // item is not offered again.
            string[] selectedItems = unit.SelectedItems(itemType);

            //remove selected
            unitAvailableItems.RemoveAll(item => Array.Exists(selectedItems, selectedItem => selectedItem == item.Id));

            // count moves on with every slot visited, not just filled ones. For example, with two
            // empty slots and available items b, c and d, slot 0 gets b, slot 1 gets c, and the
            // loop ends at the slot limit.
            for (int i = 0; i < selectedItems.Length; i++)
            {
                if (count == unit.GetItemSlotsAmount(itemType))
                {
                    break;
                }
                if (count == unitAvailableItems.Count)
                {
                    break;
                }

                string unitSelectedItem = selectedItems[i];
                // Only null or empty slots are filled; the player's existing choices are kept.
                if (string.IsNullOrEmpty(unitSelectedItem))
                {
                    unit.SetSelectedItem(itemType, i, unitAvailableItems[count].Id);
                }

                count++;
            }
        }

        #region Properties

        /// <summary>
        /// Creates the world on first access, which runs Init and so queries MissionController.
        /// </summary>
        public static WorldModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WorldModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Reports whether an instance exists, without creating one as Instance would.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                return instance != null;
            }
        }

        public SquadLayout SquadLayout {
            get { return squadLayout; }
            set { squadLayout = value; }
        }

        public List<GeneratedUnit> Units
        {
            get { return units; }
            set { units = value; }
        }

        /// <summary>
        /// Builds a new list on each call of the units the squad layout does not contain, in roster
        /// order; changing it does not change the roster.
        /// </summary>
        public List<GeneratedUnit> ReserveUnits
        {
            get
            {
                List<GeneratedUnit> reserveUnits = new List<GeneratedUnit>();
                foreach (var unit in units)
                {
                    if (squadLayout.Contains(unit))
                        continue;

                    reserveUnits.Add(unit);
                }
                return reserveUnits;
            }
        }

        public List<Gain> Gains
        {
            get { return gains; }
            set { gains = value; }
        }

        public SHModel SHModel
        {
            get { return shModel; }
            set { shModel = value; }
        }

        public GameDifficulty GameDifficulty
        {
            get { return gameDifficulty; }
            set { gameDifficulty = value; }
        }

        public GameDifficultyApBonus GameDifficultyApBonus
        {
            get { return gameDifficultyApBonus; }
            set { gameDifficultyApBonus = value; }
        }

        public GameDifficultyReinforcementsType GameDifficultyReinforcementsType
        {
            get { return gameDifficultyReinforcementsType; }
            set { gameDifficultyReinforcementsType = value; }
        }

        public GameDifficultyCTHBonus GameDifficultyCTHBonus
        {
            get { return gameDifficultyCTHBonus; }
            set { gameDifficultyCTHBonus = value; }
        }

        public GameDifficultySpawnRateBonus GameDifficultySpawnRateBonus
        {
            get { return gameDifficultySpawnRateBonus; }
            set { gameDifficultySpawnRateBonus = value; }
        }

        public bool GameDifficultySavingDisabled
        {
            get { return gameDifficultySavingDisabled; }
            set { gameDifficultySavingDisabled = value; }
        }

        /// <summary>
        /// Getter only: callers may edit entries, but the dictionary that gets serialized cannot be
        /// swapped out.
        /// </summary>
        public Dictionary<string, float> WorldVariables
        {
            get { return worldVariables; }
        }

        public string CurrentCampaignKey
        {
            get { return currentCampaignKey; }
            set { currentCampaignKey = value; }
        }

        /// <summary>
        /// Goes through GetCampaign, so reading it may add a model for a key seen for the first
        /// time.
        /// </summary>
        public CampaignModel CurrentCampaign
        {
            get { return GetCampaign(currentCampaignKey); }
        }

        public UnitChapter Chapter
        {
            get { return chapter; }
            set { chapter = value; }
        }

        public bool TutorialOn
        {
            get { return tutorialOn; }
            set { tutorialOn = value; }
        }

        public int TutorialPhase
        {
            get { return tutorialPhase; }
            set { tutorialPhase = value; }
        }

        public int TutorialMenuIndex
        {
            get { return tutorialMenuIndex; }
            set { tutorialMenuIndex = value; }
        }

        public int EndlessModeSquadIndex
        {
            get { return endlessModeSquadIndex; }
            set { endlessModeSquadIndex = value; }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Installs a loaded world as the shared instance in place of the current one.
        /// </summary>
        public static void SetInstanceAfterLoad(WorldModel newInstance)
        {
            instance = newInstance;
        }

        public void PrintDebug()
        {
            foreach (GeneratedUnit u in units)
            {
                u.PrintDebug();
            }
        }

        /// <summary>
        /// Replaces the shared instance with a fresh one and leaves this object untouched, so code
        /// holding the old reference keeps the old state.
        /// </summary>
        public void Reset()
        {
            instance = new WorldModel();
        }

        /// <summary>
        /// Creates models on demand for keys missing from the dictionary, such as campaigns added
        /// after a save. The new entry is stored under the CampaignKey that MissionController
        /// returns.
        /// </summary>
        public CampaignModel GetCampaign(string key)
        {
            if (!campaignModels.ContainsKey(key))
            {
                CampaignData campaignData = MissionController.Instance.GetCampaign(key);
                campaignModels.Add(campaignData.CampaignKey, new CampaignModel(campaignData));
            }
            return campaignModels[key];
        }

        public void ResetCurrentCampaignModel()
        {
            // The indexer assignment adds or overwrites the entry, dropping that campaign's
            // progress for a new model.
            campaignModels[CurrentCampaignKey] = new CampaignModel(MissionController.Instance.GetCampaign(CurrentCampaignKey));
        }

        public bool CurrentCampaignHasBeenSelected()
        {
            return currentCampaignKey != string.Empty;
        }

        public void ResetCurrentCampaign()
        {
            currentCampaignKey = string.Empty;
        }

        /// <summary>
        /// Fills empty Skill, Psi and Equipment slots, in that order, for every unit in the roster.
        /// </summary>
        public void SetDefaultGearForUnits()
        {
            foreach (var unit in Units)
            {
                SetDefaultItems(unit, GeneratedUnit.ItemType.Skill);
                SetDefaultItems(unit, GeneratedUnit.ItemType.Psi);
                SetDefaultItems(unit, GeneratedUnit.ItemType.Equipment);
            }
        }

        public void GenerateUnits()
        {
            ChapterUnitsGenerator.GenerateUnits();
        }

        public void GenerateUnitsTutorial()
        {
            ChapterUnitsGenerator.GenerateUnitsTutorial();
        }

        public void ResetLevelUps()
        {
            foreach (var unit in units)
            {
                unit.ResetLvlUp();
            }
        }

        public void ForceLvlUpOnUnit()
        {
            Units[0].ForceLvlUp();
        }

        /// <summary>
        /// Names the unit, gives Space Marine classes a random look, then adds it to the roster.
        /// </summary>
        public void AddUnit(GeneratedUnit generatedUnit)
        {
            // The names already in use, used below to reject duplicates.
            List<string> names = new List<string>();
            foreach(var item in units)
            {
                names.Add(item.Name);
            }

            string tempName;

            // Leading whitespace is trimmed before the duplicate check, and generation repeats
            // until the name matches no existing unit's name.
            do
            {
                tempName = UnitGenerator.Instance.GenerateUnit(chapter.ToString(), Gender.Male, names);
                tempName = tempName.TrimStart();
            }
            while (names.Contains(tempName));

            generatedUnit.Name = tempName;
            
            // Only these four classes get random body, adornment and head values; other classes
            // keep what they already have.
            if ((generatedUnit.PlayerUnit.ClassID == UnitClassID.Sergeant)           ||
                 generatedUnit.PlayerUnit.ClassID == UnitClassID.HeavyMarine         ||
                 generatedUnit.PlayerUnit.ClassID == UnitClassID.MeleeMarine         ||
                 generatedUnit.PlayerUnit.ClassID == UnitClassID.RangedMarine)
            {
                // Unity's integer Random.Range excludes its upper bound, so body is 0 to 3 and
                // adornment is -1 to 8.
                generatedUnit.body = UnityEngine.Random.Range(0, 4);
                generatedUnit.adornment = UnityEngine.Random.Range(-1, 9);

                // Space Wolves draw heads from 0 to 7 and every other chapter from 0 to 4.
                if (chapter == UnitChapter.SpaceWolves)
                {
                    generatedUnit.head = UnityEngine.Random.Range(0, 8);
                }
                else
                {
                    generatedUnit.head = UnityEngine.Random.Range(0, 5);
                }
            }

            units.Add(generatedUnit);
        }

        /// <summary>
        /// Picks a random UnitChapter value from 0 to 9, as the integer Random.Range excludes 10.
        /// </summary>
        public static UnitChapter GetRandomChapter()
        {
            int chapterIndex = UnityEngine.Random.Range(0, 10);
            return (UnitChapter)chapterIndex;
        }
        #endregion
    }
}
