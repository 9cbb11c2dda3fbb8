/*
 * Defines the trackers for missions 1 to 15 under the "OfMenAndHonour_SE" path prefix. Unlike the
 * other tracker files, this one defines no campaign tracker: every class here derives from
 * MissionCompletedTracker and none overrides GetProcessableMessageTypes. Each tracker's
 * ProcessAchievement passes a fixed "OfMenAndHonour_SE/Mission N" path and the OMAHAchievement
 * message to the inherited CompletedMission, and returns the level it yields. Constructors pass
 * their requirement table and tracker data through unchanged, and no class keeps state of its own.
 */
using System.Collections.Generic;

using GarroTix.Achievements;

using GarroTix.Core;

namespace Game.Model.Achievements
{
    // OMAH 1-15 trackers
    internal class OMAH1Tracker : MissionCompletedTracker
    {
        /// <summary>
        /// Passes both arguments to MissionCompletedTracker unchanged. The requirement levels and
        /// counts used for this mission come entirely from the caller.
        /// </summary>
        public OMAH1Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Overrides only the achievement step. Message handling and level bookkeeping stay in the
        /// base class.
        /// </summary>
        protected override AchievementLevel ProcessAchievement()
        {
            // This prefix ends in "_SE", not "_DLC" as in the other tracker files. Reuse the exact
            // prefix text when adding a mission.
            return CompletedMission("OfMenAndHonour_SE/Mission 1", AchievementActionMessages.OMAHAchievement);
        }
    }

    /// <summary>
    /// Mission 2 tracker. Each OMAH class differs from the others only in the number in its path.
    /// </summary>
    internal class OMAH2Tracker : MissionCompletedTracker
    {
        public OMAH2Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 2", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH3Tracker : MissionCompletedTracker
    {
        public OMAH3Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 3", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH4Tracker : MissionCompletedTracker
    {
        public OMAH4Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 4", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH5Tracker : MissionCompletedTracker
    {
        public OMAH5Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 5", AchievementActionMessages.OMAHAchievement);
        }
    }

    /// <summary>
    /// Mission 6 tracker. It passes OMAHAchievement like every other tracker here; the mission is
    /// identified by the path alone.
    /// </summary>
    internal class OMAH6Tracker : MissionCompletedTracker
    {
        public OMAH6Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 6", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH7Tracker : MissionCompletedTracker
    {
        public OMAH7Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 7", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH8Tracker : MissionCompletedTracker
    {
        public OMAH8Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 8", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH9Tracker : MissionCompletedTracker
    {
        public OMAH9Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 9", AchievementActionMessages.OMAHAchievement);
        }
    }

    /// <summary>
    /// Mission 10 is the first two-digit mission. Its number is written as plain text, with no
    /// padding.
    /// </summary>
    internal class OMAH10Tracker : MissionCompletedTracker
    {
        public OMAH10Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 10", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH11Tracker : MissionCompletedTracker
    {
        public OMAH11Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 11", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH12Tracker : MissionCompletedTracker
    {
        public OMAH12Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 12", AchievementActionMessages.OMAHAchievement);
        }
    }

    /// <summary>
    /// Mission 13 tracker. It returns CompletedMission's level directly, with no extra conditions.
    /// </summary>
    internal class OMAH13Tracker : MissionCompletedTracker
    {
        public OMAH13Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 13", AchievementActionMessages.OMAHAchievement);
        }
    }

    internal class OMAH14Tracker : MissionCompletedTracker
    {
        public OMAH14Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("OfMenAndHonour_SE/Mission 14", AchievementActionMessages.OMAHAchievement);
        }
    }

    /// <summary>
    /// The last OMAH tracker. It covers mission 15, so this file maps missions 1 to 15.
    /// </summary>
    internal class OMAH15Tracker : MissionCompletedTracker
    {
        public OMAH15Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            // "OfMenAndHonour_SE/Mission 15" is the highest path in this file. A mission 16 would
            // need a new class following the same pattern.
            return CompletedMission("OfMenAndHonour_SE/Mission 15", AchievementActionMessages.OMAHAchievement);
        }
    }
}
