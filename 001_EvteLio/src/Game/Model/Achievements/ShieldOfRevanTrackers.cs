/*
 * Defines the trackers whose messages are tagged SORAchievement: one campaign tracker and fifteen
 * mission trackers. Their mission paths use the "BorrowedShield_DLC" folder prefix. SORAllTracker
 * reports SORAchievement as its only processable message type. Each numbered tracker passes
 * "BorrowedShield_DLC/Mission N", for N from 1 to 15, and that same message to the inherited
 * CompletedMission, and returns the level it produces. No class adds fields: constructors forward
 * the requirement table and tracker data to the base as given.
 */
using System.Collections.Generic;

using GarroTix.Achievements;

using GarroTix.Core;

namespace Game.Model.Achievements
{
    // team SOR 1-15 trackers
    internal class SORAllTracker : CampaignCompletedTracker
    {
        /// <summary>
        /// Forwards the caller's requirement table and tracker data to CampaignCompletedTracker
        /// without changes.
        /// </summary>
        public SORAllTracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Returns a new list on each call, so callers never share or mutate one stored instance.
        /// </summary>
        public override List<int> GetProcessableMessageTypes()
        {
            // Holds only SORAchievement, cast to int. This is the same message passed by every
            // mission tracker in this file, including those whose paths use the BorrowedShield_DLC
            // folder.
            return new List<int>() { (int) AchievementActionMessages.SORAchievement };
        }
    }

    /// <summary>
    /// Mission 1 tracker. The class names use SOR, but the path it passes begins with
    /// "BorrowedShield_DLC", so search for that prefix to find the mission.
    /// </summary>
    internal class SOR1Tracker : MissionCompletedTracker
    {
        public SOR1Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Keeps no state between calls. Each call re-runs CompletedMission with the same fixed
        /// path and message.
        /// </summary>
        protected override AchievementLevel ProcessAchievement()
        {
            // The literal is the folder, a slash and "Mission 1". The space before the number is
            // part of the text.
            return CompletedMission("BorrowedShield_DLC/Mission 1", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR2Tracker : MissionCompletedTracker
    {
        public SOR2Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 2", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR3Tracker : MissionCompletedTracker
    {
        public SOR3Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 3", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR4Tracker : MissionCompletedTracker
    {
        public SOR4Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 4", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR5Tracker : MissionCompletedTracker
    {
        public SOR5Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 5", AchievementActionMessages.SORAchievement);
        }
    }

    /// <summary>
    /// Mission 6 tracker. Like every SOR mission tracker, it reports through SORAchievement and
    /// differs from its siblings only in the mission number in its path.
    /// </summary>
    internal class SOR6Tracker : MissionCompletedTracker
    {
        public SOR6Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 6", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR7Tracker : MissionCompletedTracker
    {
        public SOR7Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 7", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR8Tracker : MissionCompletedTracker
    {
        public SOR8Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 8", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR9Tracker : MissionCompletedTracker
    {
        public SOR9Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 9", AchievementActionMessages.SORAchievement);
        }
    }

    /// <summary>
    /// Mission 10 begins the two-digit numbers, written without leading zeros.
    /// </summary>
    internal class SOR10Tracker : MissionCompletedTracker
    {
        public SOR10Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 10", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR11Tracker : MissionCompletedTracker
    {
        public SOR11Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 11", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR12Tracker : MissionCompletedTracker
    {
        public SOR12Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 12", AchievementActionMessages.SORAchievement);
        }
    }

    /// <summary>
    /// Mission 13 tracker. It passes CompletedMission's result back unchanged.
    /// </summary>
    internal class SOR13Tracker : MissionCompletedTracker
    {
        public SOR13Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 13", AchievementActionMessages.SORAchievement);
        }
    }

    internal class SOR14Tracker : MissionCompletedTracker
    {
        public SOR14Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BorrowedShield_DLC/Mission 14", AchievementActionMessages.SORAchievement);
        }
    }

    /// <summary>
    /// The last SOR tracker in this file. It covers mission 15, so the numbered trackers here run
    /// from 1 to 15.
    /// </summary>
    internal class SOR15Tracker : MissionCompletedTracker
    {
        public SOR15Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            // "BorrowedShield_DLC/Mission 15" is the highest path this file maps to
            // SORAchievement.
            return CompletedMission("BorrowedShield_DLC/Mission 15", AchievementActionMessages.SORAchievement);
        }
    }
}
