/*
 * Tracks, for each banner category, whether it is unlocked and how many items are unlocked. The
 * data is loaded from and saved back to PlayerProfile.PersonalBannerUnlocks. The Instance getter
 * creates the single object and runs Init, which parses the profile string into unlocks and
 * unlockedItemCount and fills fixed caps into maxItemCount. Unlock raises a count up to its cap,
 * rebuilds the string with GenerateUnlockString, stores it in the profile and saves, so the string
 * and the dictionaries agree after each unlock. NONE gets a fixed answer in every query and is
 * never read from the dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GarroTix.SaveGameSystem;

    public class PersonalBannerUnlocks
    {
		public enum BannerUnlockCategory {
            NONE,
            COLOR,
            POLE,
            BACKGROUND,
            TOP,
            MAIN_PATTERN,
            MAIN,
            BORDER,
            LOWER_LEFT,
            LOWER_CENTER,
            LOWER_RIGHT
        }
		/// <summary>
		/// Created lazily by Instance, and Init runs only on creation, so later profile changes
		/// need an explicit Init call to be picked up.
		/// </summary>
		private static PersonalBannerUnlocks instance;

        /// <summary>
        /// Init sets each entry true exactly when the parsed count is zero or more.
        /// unlockedItemCount keeps the parsed value, so a locked category usually holds −1.
        /// </summary>
        private Dictionary<BannerUnlockCategory, bool> unlocks = new Dictionary<BannerUnlockCategory, bool>();
        private Dictionary<BannerUnlockCategory, int> unlockedItemCount = new Dictionary<BannerUnlockCategory, int>();
        /// <summary>
        /// Fixed caps written by Init; HasUnlocksLeft compares each count against them.
        /// </summary>
        private Dictionary<BannerUnlockCategory, int> maxItemCount = new Dictionary<BannerUnlockCategory, int>();


		public static PersonalBannerUnlocks Instance {
			get {
				if (instance == null) {
                    instance = new PersonalBannerUnlocks();
                    instance.Init();
                }
				return instance;
			}
		}

        /// <summary>
        /// Throws KeyNotFoundException if Init has not filled the dictionary; Instance runs Init
        /// when it creates the object.
        /// </summary>
        public bool IsUnlocked(BannerUnlockCategory category) {
            if (category == BannerUnlockCategory.NONE) {
                return true;
            }

            return unlocks[category];
        }


        /// <summary>
        /// Returns the stored count, which is negative, usually −1, for a locked category; NONE
        /// also gives −1.
        /// </summary>
        public int UnlockItemCount(BannerUnlockCategory category) {
            if (category == BannerUnlockCategory.NONE) {
                return -1;
            }

            return unlockedItemCount[category];
        }

        /// <summary>
        /// A locked count of −1 is below every positive cap, so a locked category reports unlocks
        /// left. Example for POLE with cap 7: counts −1 through 6 return true, and 7 returns false.
        /// </summary>
        public bool HasUnlocksLeft(BannerUnlockCategory category)
        {
            if (category == BannerUnlockCategory.NONE)
            {
                return false;
            }

            return unlockedItemCount[category] < maxItemCount[category];
        }

        /// <summary>
        /// Only a count of exactly −1 switches the category to unlocked with count 1; any other
        /// value is incremented. Once the cap is reached the call does nothing, and nothing is
        /// saved.
        /// </summary>
        public void Unlock(BannerUnlockCategory category)
        {
            if (category == BannerUnlockCategory.NONE)
            {
                return;
            }

            if (HasUnlocksLeft(category))
            {
                if (unlockedItemCount[category] == -1)
                {
                    unlocks[category] = true;
                    unlockedItemCount[category] = 1;
                }
                else
                {
                    unlockedItemCount[category]++;
                }

                // Writes the rebuilt string to the profile and saves on every successful unlock,
                // so each increment is stored at once.
                PlayerProfile.Instance.PersonalBannerUnlocks = GenerateUnlockString();
                SaveGameSystem.Instance.Save();
            }
        }

        /// <summary>
        /// Clearing first lets Init run again to reload from the profile without duplicate-key
        /// exceptions from Add.
        /// </summary>
        public void Init() {
            unlocks.Clear();
            unlockedItemCount.Clear();
            maxItemCount.Clear();

            maxItemCount.Add(BannerUnlockCategory.COLOR, 13);
            maxItemCount.Add(BannerUnlockCategory.POLE, 7);
            maxItemCount.Add(BannerUnlockCategory.BACKGROUND, 4);
            maxItemCount.Add(BannerUnlockCategory.TOP, 1);
            maxItemCount.Add(BannerUnlockCategory.MAIN_PATTERN, 3);
            maxItemCount.Add(BannerUnlockCategory.MAIN, 16);
            maxItemCount.Add(BannerUnlockCategory.BORDER, 1);
            maxItemCount.Add(BannerUnlockCategory.LOWER_LEFT, 2);
            maxItemCount.Add(BannerUnlockCategory.LOWER_CENTER, 2);
            maxItemCount.Add(BannerUnlockCategory.LOWER_RIGHT, 2);
            maxItemCount.Add(BannerUnlockCategory.NONE, 0);

            // Expected format is ten '_'-separated integers in the order COLOR, POLE, BACKGROUND,
            // TOP, MAIN_PATTERN, MAIN, BORDER, LOWER_LEFT, LOWER_CENTER, LOWER_RIGHT. For example,
            // "2_1_-1_0_0_5_0_1_1_1" gives COLOR 2 and leaves BACKGROUND locked at −1.
            string[] unlockConfigParts = PlayerProfile.Instance.PersonalBannerUnlocks.Split('_');
            // A wrong count is only logged and parsing goes on, so fewer than ten parts throws
            // IndexOutOfRangeException at the first missing index, and extra parts are ignored.
            if (unlockConfigParts.Length != 10) {
                Debug.LogError("Personal Banner Unlocks - data format corrupt. Wrong length 10 != " + unlockConfigParts.Length);
            }

            // Every category block follows the same pattern: a negative value marks the category
            // locked, and the value is stored as its count either way.
            int color = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[0]);
            if (color >= 0)
            {
                unlocks.Add(BannerUnlockCategory.COLOR, true);
            }
            else {
                unlocks.Add(BannerUnlockCategory.COLOR, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.COLOR, color);

            int pole = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[1]);
            if (pole >= 0)
            {
                unlocks.Add(BannerUnlockCategory.POLE, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.POLE, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.POLE, pole);

            int background = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[2]);
            if (background >= 0)
            {
                unlocks.Add(BannerUnlockCategory.BACKGROUND, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.BACKGROUND, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.BACKGROUND, background);

            int top = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[3]);
            if (top >= 0)
            {
                unlocks.Add(BannerUnlockCategory.TOP, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.TOP, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.TOP, top);

            int mainPattern = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[4]);
            if (mainPattern >= 0)
            {
                unlocks.Add(BannerUnlockCategory.MAIN_PATTERN, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.MAIN_PATTERN, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.MAIN_PATTERN, mainPattern);

            int main = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[5]);
            if (main >= 0)
            {
                unlocks.Add(BannerUnlockCategory.MAIN, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.MAIN, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.MAIN, main);

            int border = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[6]);
            if (border >= 0)
            {
                unlocks.Add(BannerUnlockCategory.BORDER, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.BORDER, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.BORDER, border);

            int lowerLeft = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[7]);
            if (lowerLeft >= 0)
            {
                unlocks.Add(BannerUnlockCategory.LOWER_LEFT, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.LOWER_LEFT, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.LOWER_LEFT, lowerLeft);

            int lowerCenter = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[8]);
            if (lowerCenter >= 0)
            {
                unlocks.Add(BannerUnlockCategory.LOWER_CENTER, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.LOWER_CENTER, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.LOWER_CENTER, lowerCenter);

            int lowerRight = GarroTix.Core.DataHelper.ParseInt(unlockConfigParts[9]);
            if (lowerRight >= 0)
            {
                unlocks.Add(BannerUnlockCategory.LOWER_RIGHT, true);
            }
            else
            {
                unlocks.Add(BannerUnlockCategory.LOWER_RIGHT, false);
            }
            unlockedItemCount.Add(BannerUnlockCategory.LOWER_RIGHT, lowerRight);

        }

        /// <summary>
        /// Writes the same ten-field order Init reads, so the result loads back the same way. COLOR
        /// is always written as its stored count; other categories write "-1" when locked, whatever
        /// value they store. Example: COLOR 2, POLE unlocked at 3, BACKGROUND locked and the rest
        /// unlocked at 1 gives "2_3_-1_1_1_1_1_1_1_1".
        /// </summary>
        public string GenerateUnlockString()
        {
            string config = string.Empty;

            config += unlockedItemCount[BannerUnlockCategory.COLOR] + "_";

            if (IsUnlocked(BannerUnlockCategory.POLE)) {
                config += unlockedItemCount[BannerUnlockCategory.POLE] + "_";
            } else {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.BACKGROUND)) {
                config += unlockedItemCount[BannerUnlockCategory.BACKGROUND] + "_";
            }
            else {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.TOP)) {
                config += unlockedItemCount[BannerUnlockCategory.TOP] + "_";
            }
            else {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.MAIN_PATTERN)) {
                config += unlockedItemCount[BannerUnlockCategory.MAIN_PATTERN] + "_";
            }
            else
            {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.MAIN)) {
                config += unlockedItemCount[BannerUnlockCategory.MAIN] + "_";
            }
            else
            {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.BORDER)) {
                config += unlockedItemCount[BannerUnlockCategory.BORDER] + "_";
            }
            else
            {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.LOWER_LEFT)) {
                config += unlockedItemCount[BannerUnlockCategory.LOWER_LEFT] + "_";
            }
            else
            {
                config += "-1_";
            }

            if (IsUnlocked(BannerUnlockCategory.LOWER_CENTER)) {
                config += unlockedItemCount[BannerUnlockCategory.LOWER_CENTER] + "_";
            }
            else
            {
                config += "-1_";
            }

            // The last field has no trailing separator, so Split('_') yields exactly ten parts.
            if (IsUnlocked(BannerUnlockCategory.LOWER_RIGHT)) {
                config += unlockedItemCount[BannerUnlockCategory.LOWER_RIGHT];
            }
            else
            {
                config += "-1";
            }




            return config;
        }

    }
