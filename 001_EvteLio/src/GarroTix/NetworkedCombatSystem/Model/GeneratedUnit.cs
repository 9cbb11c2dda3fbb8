#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

using UnityEngine;

#endregion

namespace GarroTix.NetworkedCombatSystem.Model
{
    [Serializable]
    public class GeneratedUnit : ISerializable
    {
        #region Nested Types

        public enum ItemType
        {
            Skill,
            Equipment,
            Psi
        }

        public enum WeaponSlot
        {
            RightHand,
            LeftHand,
            Shoulders
        }

        #endregion

        #region Constructors

        public GeneratedUnit(PlayerUnit playerUnit, UnitChapter chapter)
        {
            this.playerUnit = playerUnit;
            this.shId = playerUnit.SHID;
            this.statsModifier = new UnitStatsModifier();

            // A static unit copies name, weapons and look from its PlayerUnit; any other unit gets
            // random stats and default kits for its chapter.
            var isStatic = playerUnit.Stats.GetBoolValue(UnitStatsBase.StaticUnit);

            // Every unit has three slots per category. All set and get methods index into these
            // arrays, so indices 0 to 2 are the only valid ones.
            int amount = 3;
            this.selectedSkills = new string[amount];
            this.selectedPsiAbs = new string[amount];
            this.selectedEquipment = new string[amount];

            // Slots start as empty strings, not null. The NotEmpty properties treat an empty
            // string as the end of the selection.
            for (int i = 0; i < amount; i++)
            {
                this.selectedSkills[i] = string.Empty;
                this.selectedPsiAbs[i] = string.Empty;
                this.selectedEquipment[i] = string.Empty;
            }

            if (!isStatic)
            {
                // Six values with a fixed sum of 14 (four 2s and two 3s) are shuffled, so each
                // random unit gets the same total spread across different stats.
                var stats = new List<int> { 2, 2, 2, 2, 3, 3 };
                stats.Shuffle(Combat.Random);

                this.statsModifier.SetValue(UnitStatsBase.WeaponSkill, stats[0]);
                this.statsModifier.SetValue(UnitStatsBase.BallisticSkill, stats[1]);
                this.statsModifier.SetValue(UnitStatsBase.Toughness, stats[2]);
                this.statsModifier.SetValue(UnitStatsBase.Perception, stats[3]);
                this.statsModifier.SetValue(UnitStatsBase.Willpower, stats[4]);

                int agility = stats[5];

                // Reads the chapter from WorldModel instead of the chapter parameter, so this
                // bonus follows the current world chapter even when a different one is passed in.
                // With the bonus, agility ranges from 3 to 4.
                if (WorldModel.Instance.Chapter == UnitChapter.DarkAngels ||
                    WorldModel.Instance.Chapter == UnitChapter.AngelsOfRedemption)
                {
                    agility++;
                }

                this.statsModifier.SetValue(UnitStatsBase.Agility, agility);
                // The integer overload of Random.Range excludes its upper bound, so starting XP is
                // 10 to 33.
                this.statsModifier.SetValue(UnitStatsBase.XP, (int)UnityEngine.Random.Range(10, 34));

                // Set before the weapon lookups so that the error logs below can include this
                // name.
                name = "GeneratedUnit";

                // The dictionary indexer throws when shId has no level data; loaded data is
                // assumed to cover every generated unit.
                UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];

                // right hand
                var pickedRangeWeaponKits = ul.GetAccumulativeWeaponKits(1, chapter, WeaponSlot.RightHand);


                if (pickedRangeWeaponKits.Count > 0)
                {
                    var weaponKit = pickedRangeWeaponKits[0];
                    weaponKitId1 = weaponKit.Id;
                }
                else
                {
                    Debug.LogError("GeneratedUnit does not have any weapon in right hand: " + name + " - " + playerUnit.NameKey);
                }

                // left hand
                var pickedMeleeWeaponKits = ul.GetAccumulativeWeaponKits(1, chapter, WeaponSlot.LeftHand);

                if (pickedMeleeWeaponKits.Count > 0)
                {
                    var weaponKit = pickedMeleeWeaponKits[0];
                    weaponKitId2 = weaponKit.Id;
                }
                else
                {
                    Debug.LogError("GeneratedUnit does not have any weapon in left hand: " + name + " - " + playerUnit.NameKey);
                }


                // shoulders
                var pickedshoulderWeaponKits = ul.GetAccumulativeWeaponKits(1, chapter, WeaponSlot.Shoulders);

                // A missing shoulder kit is normal here, so no error is logged and weaponKitId3
                // stays null.
                if (pickedshoulderWeaponKits.Count > 0)
                {
                    var weaponKit = pickedshoulderWeaponKits[0];
                    WeaponKitId3 = weaponKit.Id;
                }
            }
            else
            {
                name = playerUnit.LocalizedName;
                // A static unit copies only the hand kits; the shoulder kit stays null and the
                // stats modifier stays empty.
                this.weaponKitId1 = playerUnit.WeaponKitId1;
                this.weaponKitId2 = playerUnit.WeaponKitId2;

                head = playerUnit.Stats.GetIntValue(UnitStatsBase.Head);
                body = playerUnit.Stats.GetIntValue(UnitStatsBase.Body);
                adornment = playerUnit.Stats.GetIntValue(UnitStatsBase.Adornment);
            }
        }

        protected GeneratedUnit(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            // playerUnit is not serialized, so it is looked up again by shId after loading. An
            // shId missing from PlayerUnits throws during deserialization.
            this.playerUnit = UnitsLoader.Instance.PlayerUnits[shId];
        }

        #endregion

        #region Fields

        /// <summary>
        /// Adornment vlaue.
        /// </summary>
        public int adornment = -1;

        /// <summary>
        /// Body value.
        /// </summary>
        public int body;

        /// <summary>
        /// Head value.
        /// </summary>
        public int head;

        /// <summary>
        /// Player unit object.
        /// </summary>
        [NonSerialized]
        private PlayerUnit playerUnit;

        /// <summary>
        /// Si id. Space Hulk ID from original XML files.
        /// </summary>
        private UnitSHID shId = UnitSHID.None;

        /// <summary>
        /// Local name of the unit.
        /// </summary>
        private string name = "Terminator";

        /// <summary>
        /// Modifier for unit's stats.
        /// </summary>
        private UnitStatsModifier statsModifier;

        /// <summary>
        /// Accessible stats for unit.
        /// </summary>
        private StatsHolder statsHolder;

        /// <summary>
        /// If true then unit is able to level up now.
        /// </summary>
        private bool hasLevelUp = false;

        /// <summary>
        /// Available freedom skill points.
        /// </summary>
        private int skillPoints = 0;

        /// <summary>
        /// Hand weapon id.
        /// </summary>
        private string weaponKitId1;

        /// <summary>
        /// Fist weapon id.
        /// </summary>
        private string weaponKitId2;

        /// <summary>
        /// Shoulder weapon id.
        /// </summary>
        private string weaponKitId3;

        /// <summary>
        /// Skill selected for each level up.
        /// </summary>
        private string[] selectedSkills;

        /// <summary>
        /// Equipment selected for each level up.
        /// </summary>
        private string[] selectedEquipment;

        /// <summary>
        /// Psi ability selected for each level up.
        /// </summary>
        private string[] selectedPsiAbs;

        #endregion

        #region Properties

        /// <summary>
        /// Returns modifier for unit's stats.
        /// </summary>
        public UnitStatsModifier StatsModifier
        {
            get
            {
                return statsModifier;
            }
        }

        /// <summary>
        /// Hand weapon id.
        /// </summary>
        public string WeaponKitId1
        {
            get
            {
                return weaponKitId1;
            }

            set
            {
                weaponKitId1 = value;
            }
        }

        /// <summary>
        /// Fist weapon id.
        /// </summary>
        public string WeaponKitId2
        {
            get
            {
                return weaponKitId2;
            }

            set
            {
                weaponKitId2 = value;
            }
        }

        /// <summary>
        /// Shoulder weapon id.
        /// </summary>
        public string WeaponKitId3
        {
            get
            {
                return weaponKitId3;
            }

            set
            {
                weaponKitId3 = value;
            }
        }

        /// <summary>
        /// Local name of the unit.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Local full name of the unit.
        /// </summary>
        public string NameFull
        {
            get
            {
                // playerUnit is set in both constructors, so the class prefix is always available
                // here.
                return PlayerUnit.GetTerminatorPrefixLocalizedText(playerUnit.ClassID) + " " + Name;
            }
        }

        /// <summary>
        /// Unit's rank amount.
        /// </summary>
        public int Rank
        {
            get
            {
                int lvl = GetStatValue(UnitStatsBase.Level);
                // Uses the current world chapter, not a chapter parameter, like the other slot and
                // unlock queries.
                return UnitLevelsLoader.Instance.Units[shId].GetRankAmount(lvl, WorldModel.Instance.Chapter);
            }
        }

        /// <summary>
        /// Player unit.
        /// </summary>
        public PlayerUnit PlayerUnit
        {
            get { return playerUnit; }
        }

        /// <summary>
        /// If true then unit is able to level up now.
        /// </summary>
        public bool HasLevelUp
        {
            get { return hasLevelUp; }
            set { hasLevelUp = value; }
        }

        /// <summary>
        /// Available freedom skill points.
        /// </summary>
        public int SkillPoints
        {
            get { return skillPoints; }
            set { skillPoints = value; }
        }

        /// <summary>
        /// Unit's current level.
        /// </summary>
        public int Level
        {
            get
            {
                return GetStatValue(UnitStatsBase.Level);
            }
        }

        /// <summary>
        /// Unit's current XP.
        /// </summary>
        public int Experience
        {
            get
            {
                return GetStatValue(UnitStatsBase.XP);
            }

            set
            {
                // Once Level equals MaxLevel, every XP write is dropped, so XP stays frozen at max
                // level. The check uses equality, so a level set above MaxLevel by other means is
                // not treated as capped.
                if (AtMaxLevel)
                {
                    return;
                }

                int newExperience = value;
                // Each pass moves the overflow into the next level: e.g. MaxExperience 100 and
                // value 250 leave 150, then 50 if the next level's maximum is also 100.
                // MaxExperience is read again on every pass, so each level's own threshold
                // applies.
                while (newExperience >= MaxExperience)
                {
                    newExperience -= MaxExperience;
                    hasLevelUp = true;
                    // Writes Level back unchanged; nothing in this loop raises Level, so the loop
                    // ends only through the XP check or the AtMaxLevel break, and whether Level
                    // rises depends on how GetModifiedStatValue and SetValue treat the Level stat.
                    SetStatValue(UnitStatsBase.Level, Level);
                    SetStatValue(UnitStatsBase.XP, newExperience);
                    SkillPoints += GameConstants.StatPointsPerLevelUp;

                    Game.Model.Achievements.AchievementsHelper.SendUnitRankIncreaseMessage(this);

                    // The break keeps leftover XP from rolling past the final level; the XP left
                    // at that point is stored by the assignment after the loop.
                    if (AtMaxLevel)
                    {
                        break;
                    }
                }

                // Runs on every write, with or without a level-up, and stores the remainder that
                // stayed below MaxExperience.
                SetStatValue(UnitStatsBase.XP, newExperience);
            }
        }

        /// <summary>
        /// Max XP amount for the current level.
        /// </summary>
        public int MaxExperience
        {
            get
            {
                return PlayerUnit.GetMaxXpAmount(Level);
            }
        }

        /// <summary>
        /// Maximum possibel level.
        /// </summary>
        public int MaxLevel
        {
            get
            {
                return GameConstants.MaxUnitLevel;
            }
        }

        /// <summary>
        /// Returns true then unit has reached max level.
        /// </summary>
        public bool AtMaxLevel
        {
            get
            {
                return Level == MaxLevel;
            }
        }

        /// <summary>
        /// Unit's XP percent of the current level.
        /// </summary>
        public float ExperiencePercent
        {
            get
            {
                // Divides by MaxExperience for the current level; a zero maximum yields infinity
                // or NaN instead of an exception, because this is float division.
                return (float)Experience / (float)MaxExperience;
            }
        }

        /// <summary>
        /// Returns max amount of equipmen slots.
        /// </summary>
        public int EquipmentAmount
        {
            get
            {
                return UnitLevelsLoader.Instance.Units[shId].GetEquipmentAmount(GetStatValue(UnitStatsBase.Level), WorldModel.Instance.Chapter);
            }
        }

        /// <summary>
        /// Returns max amount of skill slots.
        /// </summary>
        public int SkillAmount
        {
            get
            {
                return UnitLevelsLoader.Instance.Units[shId].GetSkillAmount(GetStatValue(UnitStatsBase.Level), WorldModel.Instance.Chapter);
            }
        }

        /// <summary>
        /// Returns max amount of psi slots.
        /// </summary>
        public int PsiAmount
        {
            get
            {
                return UnitLevelsLoader.Instance.Units[shId].GetPsiAmount(GetStatValue(UnitStatsBase.Level), WorldModel.Instance.Chapter);
            }
        }

        /// <summary>
        /// Returns psi abilities selected for each level up.
        /// </summary>
        public string[] SelectedPsiAbilities
        {
            get
            {
                return selectedPsiAbs;
            }
        }

        /// <summary>
        /// Returns skill selected for each level up.
        /// </summary>
        public string[] SelectedSkills
        {
            get
            {
                return selectedSkills;
            }
        }

        /// <summary>
        /// Returns equipment selected for each level up.
        /// </summary>
        public string[] SelectedEquipment
        {
            get
            {
                return selectedEquipment;
            }
        }

        /// <summary>
        /// Returns not empty psi abilities selected for each level up.
        /// </summary>
        public string[] SelectedPsiAbilitiesNotEmpty
        {
            get
            {
                // TakeWhile stops at the first empty entry, so anything after a gap is dropped.
                // "Prayer" is always appended last, even when no psi ability is selected.
                IEnumerable<string> par = this.selectedPsiAbs.TakeWhile(s => !string.IsNullOrEmpty(s));
                return par.Concat(new[] { "Prayer" }).ToArray();
            }
        }

        /// <summary>
        /// Returns not empty skill selected for each level up.
        /// </summary>
        public string[] SelectedSkillsNotEmpty
        {
            get
            {
                // Reads only up to the first empty or null slot; slots filled after a gap are
                // ignored.
                return this.selectedSkills.TakeWhile(s => !string.IsNullOrEmpty(s)).ToArray();
            }
        }

        /// <summary>
        /// Returns not empty equipment selected for each level up.
        /// </summary>
        public string[] SelectedEquipmentNotEmpty
        {
            get
            {
                // Same gap rule as SelectedSkillsNotEmpty: the result ends at the first empty or
                // null slot.
                return this.selectedEquipment.TakeWhile(s => !string.IsNullOrEmpty(s)).ToArray();
            }
        }

        #endregion


        #region Debug

        /// <summary>
        /// Print Unit info.
        /// </summary>
        public void PrintDebug()
        {
            Debug.LW(
                "Name: " + this.name +
                " WK1: " + this.weaponKitId1 +
                " WK2: " + this.weaponKitId2 +
                " WK3: " + this.weaponKitId3 +
                " WS: " + this.GetStatValue(UnitStatsBase.WeaponSkill) +
                " BS: " + this.GetStatValue(UnitStatsBase.BallisticSkill) +
                " T: " + this.GetStatValue(UnitStatsBase.Toughness) +
                " A: " + this.GetStatValue(UnitStatsBase.Agility) +
                " P: " + this.GetStatValue(UnitStatsBase.Perception) +
                " WP: " + this.GetStatValue(UnitStatsBase.Willpower));
        }

        #endregion


        #region Methods

        /// <summary>
        /// Set level for the unit.
        /// </summary>
        /// <param name="level">Required level.</param>
        public void SetLevel(int level)
        {
            // Each pass gives exactly one level's worth of XP, so dif passes request dif
            // level-ups. A zero or negative dif skips the loop and still resets XP and the
            // level-up flag.
            int dif = level - Level;
            for (int i = 0; i < dif; i++)
            {
                Experience = MaxExperience;
            }

            // Sets XP to 10 after the forced levels and clears hasLevelUp, so a level set this way
            // never shows a pending level-up.
            Experience = 10;
            hasLevelUp = false;
        }

        /// <summary>
        /// Reset lvl up after equipment selected.
        /// </summary>
        public void ResetLvlUp()
        {
            hasLevelUp = false;
        }

        /// <summary>
        /// Set max XP to test level up scene.
        /// </summary>
        public void ForceLvlUp()
        {
            // Adds a full level's XP on top of the current XP, so the Experience setter always
            // crosses at least one threshold unless the unit is at max level.
            Experience += MaxExperience;
        }
        
        /// <summary>
        /// Retrun weapon id by hand number.
        /// </summary>
        /// <param name="handNum">0 - right hand, 1 - left hand and 2 - shoulders.</param>
        /// <returns>Weapon id.</returns>
        public string GetWeaponKitId(int handNum)
        {
            if (handNum == 0)
            {
                return WeaponKitId1;
            }

            if (handNum == 1)
            {
                return WeaponKitId2;
            }

            if (handNum == 2)
            {
                return WeaponKitId3;
            }

            // Only indices 0 (right hand), 1 (left hand) and 2 (shoulders) exist.
            throw new ArgumentException("Wrong hand number passed: " + handNum + ". But if you are adding that cool 4-handed GS just now, then remove this exception :)");
        }

        /// <summary>
        /// Getter for unit's stat value.
        /// </summary>
        /// <param name="stat">Required stat id.</param>
        /// <returns>Modified stat value.</returns>
        public int GetStatValue(string stat)
        {
            // Returns the PlayerUnit's base value combined with this unit's modifier, so writes
            // through SetStatValue change the modifier, not the base.
            return playerUnit.GetModifiedStatValue(stat, statsModifier);
        }

        /// <summary>
        /// Sets value to the unit's stat.
        /// </summary>
        /// <param name="stat">Required stat id.</param>
        /// <param name="amount">Stat amount.</param>
        public void SetStatValue(string stat, int amount)
        {
            statsModifier.SetValue(stat, amount);
        }

        /// <summary>
        /// Adds value to the unit's stat. Resulting statsModifier.GetIntValue(stat) + amount.
        /// </summary>
        /// <param name="stat">Required stat id.</param>
        /// <param name="amount">Amount to add to the existing value.</param>
        public void AddStatValue(string stat, int amount)
        {
            // Adds to the modifier value alone, not to the combined value GetStatValue returns.
            SetStatValue(stat, statsModifier.GetIntValue(stat) + amount);
        }

        /// <summary>
        /// Returns configuration to create a view for the unit's parameters.
        /// </summary>
        /// <returns>View configuration.</returns>
        public TerminatorCustomizerView.TerminatorViewConfiguration GetViewConfiguration()
        {
            return new TerminatorCustomizerView.TerminatorViewConfiguration()
            {
                Name = name,
                Adornment = adornment,
                Body = body,
                Head = head,
                Rank = Rank,
                ClassID = playerUnit.ClassID,
                RightWeapon = weaponKitId1,
                LeftWeapon = weaponKitId2,
                TopWeapon = weaponKitId3,
            };
        }

        /// <summary>
        /// Sets view values to the model to use this model to create the camera.
        /// </summary>
        /// <param name="config">Config with visual presentation values.</param>
        public void SetValuesToCustomizerView(TerminatorCustomizerView.TerminatorViewConfiguration config)
        {
            this.head = config.Head;
            this.body = config.Body;
            this.adornment = config.Adornment;
        }

        /// <summary>
        /// Sets weapon kit for the required slot.
        /// </summary>
        /// <param name="slot">Slot weapon kit id will be assigned to.</param>
        /// <param name="id">Weapon kit id to set.</param>
        public void SetSelectedWeapon(WeaponSlot slot, string id)
        {
            string stormBolter = WeaponKitID.StormBolter.ToString();
            string powerFist = WeaponKitID.PowerFist.ToString();

            switch (slot)
            {
                case WeaponSlot.RightHand:

                    // The cyclone launcher needs a storm bolter variant in the right hand;
                    // choosing any other right-hand weapon clears the shoulder slot.
                    if (WeaponKitHelper.IsCycloneMissileLauncher(weaponKitId3))
                    {
                        if (id != WeaponKitID.StormBolter.ToString() &&
                            id != WeaponKitID.StormBolterMod1.ToString() &&
                            id != WeaponKitID.StormBolterMod2.ToString())
                        {
                            // Wouldnt equip if other weapons besides storm bolter
                            weaponKitId3 = string.Empty;
                        }
                    }

                    this.weaponKitId1 = id;

                    // Claws are kept as a matched pair. Replacing the right hand breaks the pair,
                    // so the left hand falls back to a power fist.
                    if (this.weaponKitId2 == WeaponKitID.LightningClaws.ToString() ||
                        this.weaponKitId2 == WeaponKitID.LightningClawsMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.LightningClawsMod2.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClaws.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClawsMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClawsMod2.ToString())
                    {
                        this.weaponKitId2 = powerFist;
                    }

                    // A thunder hammer is paired with a shield in the right hand. Replacing the
                    // right hand also drops the hammer, leaving a power fist.
                    if (this.weaponKitId2 == WeaponKitID.ThunderHammer.ToString() ||
                        this.weaponKitId2 == WeaponKitID.ThunderHammerMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.ThunderHammerMod2.ToString())
                    {
                        this.weaponKitId2 = powerFist;
                    }

                    break;

                case WeaponSlot.LeftHand:

                    // The cyclone launcher allows only a base power fist or chain fist in the left
                    // hand; any other choice clears the shoulder slot.
                    if (WeaponKitHelper.IsCycloneMissileLauncher(weaponKitId3))
                    {
                        if (id != WeaponKitID.PowerFist.ToString() && id != WeaponKitID.ChainFist.ToString())
                        {
                            // Wouldnt equip if other weapons besides power fist or chain fist
                            weaponKitId3 = string.Empty;
                        }
                    }

                    // These clean-up checks run before the new id is stored, so they look at the
                    // old pairing. Leaving a hammer or claw setup resets the right hand to a storm
                    // bolter, and the checks below may then overwrite it again.
                    if (this.weaponKitId2 == WeaponKitID.ThunderHammer.ToString() ||
                        this.weaponKitId2 == WeaponKitID.ThunderHammerMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.ThunderHammerMod2.ToString())
                    {
                        this.weaponKitId1 = stormBolter;
                    }

                    if (this.weaponKitId1 == WeaponKitID.LightningClaws.ToString() ||
                        this.weaponKitId1 == WeaponKitID.LightningClawsMod1.ToString() ||
                        this.weaponKitId1 == WeaponKitID.LightningClawsMod2.ToString() ||
                        this.weaponKitId1 == WeaponKitID.WolfClaws.ToString() ||
                        this.weaponKitId1 == WeaponKitID.WolfClawsMod1.ToString() ||
                        this.weaponKitId1 == WeaponKitID.WolfClawsMod2.ToString())
                    {
                        this.weaponKitId1 = stormBolter;
                    }

                    this.weaponKitId2 = id;

                    // Choosing claws puts the same claw kit in the right hand, which keeps the
                    // pair matched.
                    if (this.weaponKitId2 == WeaponKitID.LightningClaws.ToString() ||
                        this.weaponKitId2 == WeaponKitID.LightningClawsMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.LightningClawsMod2.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClaws.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClawsMod1.ToString() ||
                        this.weaponKitId2 == WeaponKitID.WolfClawsMod2.ToString())
                    {
                        this.weaponKitId1 = this.weaponKitId2;
                    }

                    // Each hammer tier forces the storm shield of the same tier into the right
                    // hand.
                    if (this.weaponKitId2 == WeaponKitID.ThunderHammer.ToString())
                    {
                        this.weaponKitId1 = WeaponKitID.StormShield.ToString();
                    }

                    if (this.weaponKitId2 == WeaponKitID.ThunderHammerMod1.ToString())
                    {
                        this.weaponKitId1 = WeaponKitID.StormShieldMod1.ToString();
                    }

                    if (this.weaponKitId2 == WeaponKitID.ThunderHammerMod2.ToString())
                    {
                        this.weaponKitId1 = WeaponKitID.StormShieldMod2.ToString();
                    }

                    break;

                case WeaponSlot.Shoulders:

                    this.weaponKitId3 = id;

                    // Fitting the cyclone launcher forces the base storm bolter in the right hand,
                    // even when a modded bolter was there, and a base power fist unless a power
                    // fist or chain fist is already equipped.
                    if (WeaponKitHelper.IsCycloneMissileLauncher(weaponKitId3))
                    {
                        if (this.weaponKitId1 != WeaponKitID.StormBolter.ToString())
                        {
                            this.weaponKitId1 = WeaponKitID.StormBolter.ToString();
                        }

                        if (this.weaponKitId2 != WeaponKitID.PowerFist.ToString() &&
                            this.weaponKitId2 != WeaponKitID.ChainFist.ToString())
                        {
                            this.weaponKitId2 = WeaponKitID.PowerFist.ToString();
                        }
                    }

                    break;

                default:
                    Debug.LW(string.Format("Weapon slot {0} not defined.", slot));
                    break;
            }
        }

        /// <summary>
        /// Setter for equipment selected for each level up.
        /// </summary>
        /// <param name="i">Level up index.</param>
        /// <param name="id">Skill id.</param>
        public void SetSelectedEquipment(int i, string id)
        {
            this.selectedEquipment[i] = id;
        }

        /// <summary>
        /// Setter for skill selected for each level up.
        /// </summary>
        /// <param name="i">Level up index.</param>
        /// <param name="id">Skill id.</param>
        public void SetSelectedSkill(int i, string id)
        {
            this.selectedSkills[i] = id;
        }

        /// <summary>
        /// Setter for psi ability selected for each level up.
        /// </summary>
        /// <param name="i">Level up index.</param>
        /// <param name="id">Skill id.</param>
        public void SetSelectedPsiAbility(int i, string id)
        {
            this.selectedPsiAbs[i] = id;
        }

        /// <summary>
        /// Returns equipment selected for each level up.
        /// </summary>
        /// <param name="i">Level up index.</param>
        public WeaponKit GetSelectedEquipment(int i)
        {
            return WeaponKitsLoader.Instance.GetWeaponKit(selectedEquipment[i]);
        }

        /// <summary>
        /// Returns skill selected for each level up.
        /// </summary>
        /// <param name="i">Level up index.</param>
        public SkillData GetSelectedSkill(int i)
        {
            return SkillDataLoader.Instance.GetSkill(selectedSkills[i]);
        }

        /// <summary>
        /// Returns psi or apothecary ability selected for each level up. Ignores equipment.
        /// </summary>
        /// <param name="i">Level up index.</param>
        public SkillData GetSelectedPsiOrAptAbility(int i)
        {
            if (playerUnit.ClassID == UnitClassID.Librarian)
            {
                // For a Librarian, index 0 is the fixed "Prayer" skill and selected psi slots
                // start at index 1, so stored slot i - 1 is read.
                if (i == 0)
                {
                    return SkillDataLoader.Instance.GetSkill("Prayer");
                }
                else if (i > SelectedPsiAbilities.Length)
                {
                    return null;
                }

                return SkillDataLoader.Instance.GetSkill(selectedPsiAbs[i - 1]);
            }
            else if (playerUnit.ClassID == UnitClassID.Apothecary)
            {
                // For an Apothecary, indices map straight onto stored slots with no Prayer offset.
                // Any other class always gets null.
                if (i >= SelectedPsiAbilities.Length)
                {
                    return null;
                }

                return SkillDataLoader.Instance.GetSkill(selectedPsiAbs[i]);
            }

            return null;
        }

        /// <summary>
        /// Returns available weapon kits accumulated up to the unit's level for the required slot.
        /// </summary>
        /// <param name="slot">Returned list's weapon slot.</param>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Weapon kit list.</returns>
        public List<WeaponKit> GetAvailableWeapons(WeaponSlot slot, UnitChapter chapter)
        {
            return GetWeaponKits(Level, slot, chapter);
        }

        /// <summary>
        /// Returns available equipment accumulated up to the unit's level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Equipment list.</returns>
        public List<WeaponKit> GetAvailableEquipment(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativeEquipment(Level, chapter);
        }

        /// <summary>
        /// Returns available skills accumulated up to the unit's level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Skill data list.</returns>
        public List<SkillData> GetAvailableSkills(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativeSkills(Level, chapter);
        }

        /// <summary>
        /// Returns available psi abilities accumulated up to the unit's level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Skill data list.</returns>
        public List<SkillData> GetAvailablePsiAbs(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativePsiAbs(Level, chapter);
        }

        /// <summary>
        /// Returns all weapon kits accumulated up to max level for the required slot.
        /// </summary>
        /// <param name="slot">Returned list's weapon slot.</param>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Weapon kit list.</returns>
        public List<WeaponKit> GetAllWeapons(WeaponSlot slot, UnitChapter chapter)
        {
            return GetWeaponKits(MaxLevel, slot, chapter);
        }
        
        /// <summary>
        /// Returns all equipment accumulated up to the max level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Equipment list.</returns>
        public List<WeaponKit> GetAllEquipment(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativeEquipment(MaxLevel, chapter);
        }

        /// <summary>
        /// Returns all skills accumulated up to the max level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Skill data list.</returns>
        public List<SkillData> GetAllSkills(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativeSkills(MaxLevel, chapter);
        }

        /// <summary>
        /// Returns all psi abilities accumulated up to the max level.
        /// </summary>
        /// <param name="chapter">Returned list's unit chapter.</param>
        /// <returns>Skill data list.</returns>
        public List<SkillData> GetAllPsiAbs(UnitChapter chapter)
        {
            UnitLevels ul = UnitLevelsLoader.Instance.Units[shId];
            return ul.GetAccumulativePsiAbs(MaxLevel, chapter);
        }

        /// <summary>
        /// Returns level for the requried item slot.
        /// </summary>
        /// <param name="itemType">required slot item type.</param>
        /// <param name="amount">Amount to find the level for. 0 is first slot, 1 is second, etc.</param>
        /// <returns>Unlock level.</returns>
        public int GetUnlockLevelItemSlot(ItemType itemType, int amount)
        {
            if (itemType == ItemType.Skill)
            {
                return UnitLevelsLoader.Instance.Units[shId].GetUnlockLevelSkillSlots(amount, WorldModel.Instance.Chapter);
            }
            else if (itemType == ItemType.Equipment)
            {
                return UnitLevelsLoader.Instance.Units[shId].GetUnlockLevelEquipmentSlots(amount, WorldModel.Instance.Chapter);
            }
            else if (itemType == ItemType.Psi)
            {
                return UnitLevelsLoader.Instance.Units[shId].GetUnlockLevelPsiSlots(amount, WorldModel.Instance.Chapter);
            }

            // The -1 is a sentinel value for an item type with no handler.
            Debug.LW("Item type not implemented: " + itemType);
            return -1;
        }

        /// <summary>
        /// Returns meta data for the required item.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <param name="item">Required item ID.</param>
        /// <returns>Item meta data.</returns>
        public ItemBaseData GetItemData(ItemType itemType, string item)
        {
            if (itemType == ItemType.Equipment)
            {
                return WeaponKitsLoader.Instance.GetWeaponKit(item);
            }
            else if (itemType == ItemType.Skill)
            {
                return SkillDataLoader.Instance.GetSkill(item);
            }
            else if (itemType == ItemType.Psi)
            {
                return SkillDataLoader.Instance.GetSkill(item);
            }

            Debug.LW("Item type not implemented: " + itemType);
            return null;
        }

        /// <summary>
        /// Returns all items for the required type up to the max level.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <param name="chapter">Required unit chapter.</param>
        /// <returns>Item list.</returns>
        public List<ItemBaseData> GetAllItems(ItemType itemType, UnitChapter chapter)
        {
            if (itemType == ItemType.Equipment)
            {
                return GetAllEquipment(chapter).Cast<ItemBaseData>().ToList();
            }
            else if (itemType == ItemType.Skill)
            {
                return GetAllSkills(chapter).Cast<ItemBaseData>().ToList();
            }
            else if (itemType == ItemType.Psi)
            {
                return GetAllPsiAbs(chapter).Cast<ItemBaseData>().ToList();
            }

            Debug.LW("Item type not implemented: " + itemType);
            return null;
        }

        /// <summary>
        /// Returns items for the required type up to the unit's level.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <param name="chapter">Required unit chapter.</param>
        /// <returns>Item list.</returns>
        public List<ItemBaseData> GetAvailableItems(ItemType itemType, UnitChapter chapter)
        {
            if (itemType == ItemType.Equipment)
            {
                return GetAvailableEquipment(chapter).Cast<ItemBaseData>().ToList();
            }
            else if (itemType == ItemType.Skill)
            {
                return GetAvailableSkills(chapter).Cast<ItemBaseData>().ToList();
            }
            else if (itemType == ItemType.Psi)
            {
                return GetAvailablePsiAbs(chapter).Cast<ItemBaseData>().ToList();
            }

            Debug.LW("Item type not implemented: " + itemType);
            return null;
        }

        /// <summary>
        /// Sets seleted item for the required unfo slot and type.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <param name="i">Required index to assign item to.</param>
        /// <param name="id">Item id.</param>
        public void SetSelectedItem(ItemType itemType, int i, string id)
        {
            if (itemType == ItemType.Equipment)
            {
                SetSelectedEquipment(i, id);
            }
            else if (itemType == ItemType.Skill)
            {
                SetSelectedSkill(i, id);
            }
            else if (itemType == ItemType.Psi)
            {
                SetSelectedPsiAbility(i, id);
            }
            else
            {
                Debug.LW("Item type not implemented: " + itemType);
            }
        }

        /// <summary>
        /// Returns item slots amount for the required type.
        /// </summary>
        /// <param name="itemType">Required item type to get slots amount for.</param>
        /// <returns>Item lsots amount.</returns>
        public int GetItemSlotsAmount(ItemType itemType)
        {
            if (itemType == ItemType.Skill)
            {
                return SkillAmount;
            }
            else if (itemType == ItemType.Equipment)
            {
                return EquipmentAmount;
            }
            else if (itemType == ItemType.Psi)
            {
                return PsiAmount;
            }

            Debug.LW("Item type not implemented: " + itemType);
            return -1;
        }

        /// <summary>
        /// Returns all item slots for the required type.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <returns>Array of item ids.</returns>
        public string[] SelectedItems(ItemType itemType)
        {
            if (itemType == ItemType.Skill)
            {
                return SelectedSkills;
            }
            else if (itemType == ItemType.Equipment)
            {
                return SelectedEquipment;
            }
            else if (itemType == ItemType.Psi)
            {
                return SelectedPsiAbilities;
            }

            Debug.LW("Item type not implemented: " + itemType);
            return null;
        }

        /// <summary>
        /// Returns not empty items for the required type.
        /// </summary>
        /// <param name="itemType">Required slot item type.</param>
        /// <returns>Array of item ids.</returns>
        public string[] SelectedItemsNotEmpty(ItemType itemType)
        {
            // Same first-gap cutoff as the other NotEmpty properties, but "Prayer" is not appended
            // for Psi here. An unknown item type makes SelectedItems return null, and TakeWhile
            // throws on null.
            return SelectedItems(itemType).TakeWhile(s => !string.IsNullOrEmpty(s)).ToArray();
        }

        /// <summary>
        /// Returns unlock level for the required item id.
        /// </summary>
        /// <param name="itemId">Required id to froup the unlock level for.</param>
        /// <returns>Unlock level.</returns>
        public int GetUnlockLevelItem(string itemId)
        {
            return UnitLevelsLoader.Instance.Units[shId].GetUnlockLevelItem(itemId, WorldModel.Instance.Chapter);
        }

        /// <summary>
        /// Returns true if the unit can use shoulder weapons in the required chapter.
        /// </summary>
        /// <param name="chapter">Required unit chapter.</param>
        /// <returns>True if shoulder weapons can be used.</returns>
        public bool CanUseShoulderWeapons(UnitChapter chapter)
        {
            // Shoulder weapons require both one of these two chapters and the heavy class.
            return (chapter == UnitChapter.Ultramarines || 
                chapter == UnitChapter.NovaMarines) && 
            playerUnit.ClassID == UnitClassID.HeavyMarine;
        }

        /// <summary>
        /// Returns true if Ranged, Melee or Sergeant.
        /// </summary>
        /// <returns>True if the unit can use equipment.</returns>
        public bool CanUseEquipment()
        {
            return this.PlayerUnit.ClassID == UnitClassID.RangedMarine ||
                this.PlayerUnit.ClassID == UnitClassID.MeleeMarine ||
                this.PlayerUnit.ClassID == UnitClassID.Sergeant;
        }

        /// <summary>
        /// Returns full name.
        /// </summary>
        /// <returns>Full unit name.</returns>
        public override string ToString()
        {
            return NameFull;
        }

        #endregion


        #region Serialization and Deserialization

        /// <summary>
        /// Fills the serialization info with the unit's data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Returns list of WeaponKit accumulated up to the required level for the required slot and chapter.
        /// </summary>
        /// <param name="level">Max unit level for the list.</param>
        /// <param name="slot">Required unit weapon slot.</param>
        /// <param name="chapter">Required unit chapter.</param>
        /// <returns>WeaponKit list.</returns>
        private List<WeaponKit> GetWeaponKits(int level, WeaponSlot slot, UnitChapter chapter)
        {
            List<WeaponKit> result = UnitLevelsLoader.Instance.Units[shId].GetAccumulativeWeaponKits(level, chapter, slot);
            // Sorted by Id so lists come out in a stable order regardless of source order.
            return result.OrderBy(o => o.Id).ToList();
        }

        #endregion
    }
}
