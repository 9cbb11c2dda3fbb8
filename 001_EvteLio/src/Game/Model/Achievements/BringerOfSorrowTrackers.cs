/*
 * Defines the achievement trackers for the BringerOfSorrow_DLC campaign: one campaign tracker and
 * thirteen mission trackers, all thin subclasses with no fields. BOSAllTracker reports
 * BOSAchievement as its only processable message type. Each mission tracker passes
 * "BringerOfSorrow_DLC/Mission N", for N from 1 to 13, and the same BOSAchievement message to the
 * inherited CompletedMission, and returns that call's level. Constructors hand their arguments to
 * the base unchanged, so requirement thresholds and tracker data come only from the caller.
 */
using System.Collections.Generic;

using GarroTix.Achievements;

using GarroTix.Core;

namespace Game.Model.Achievements
{
    // team BOS 1-13 trackers
    internal class BOSAllTracker : CampaignCompletedTracker
    {
        /// <summary>
        /// Adds nothing to CampaignCompletedTracker. Both the requirement table and the tracker
        /// data go straight to the base.
        /// </summary>
        public BOSAllTracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Allocates a fresh one-item list on every call instead of sharing one instance.
        /// </summary>
        public override List<int> GetProcessableMessageTypes()
        {
            // The int cast of BOSAchievement must match the message every BOS mission tracker
            // below uses. If either side changes, the campaign tracker and the mission trackers
            // refer to different message types.
            return new List<int>() { (int) AchievementActionMessages.BOSAchievement };
        }
    }

    /// <summary>
    /// Mission 1 tracker. The BOS mission trackers differ only in the number inside their path
    /// string.
    /// </summary>
    internal class BOS1Tracker : MissionCompletedTracker
    {
        public BOS1Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Stateless: the result is whatever CompletedMission returns for this fixed path and
        /// message, so repeated calls go through the base every time.
        /// </summary>
        protected override AchievementLevel ProcessAchievement()
        {
            // The path joins the "BringerOfSorrow_DLC" folder to "Mission 1". Its spelling, the
            // slash and the space before the number are all part of the literal.
            return CompletedMission("BringerOfSorrow_DLC/Mission 1", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS2Tracker : MissionCompletedTracker
    {
        public BOS2Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 2", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS3Tracker : MissionCompletedTracker
    {
        public BOS3Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 3", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS4Tracker : MissionCompletedTracker
    {
        public BOS4Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 4", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS5Tracker : MissionCompletedTracker
    {
        public BOS5Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 5", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS6Tracker : MissionCompletedTracker
    {
        public BOS6Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 6", AchievementActionMessages.BOSAchievement);
        }
    }

    /// <summary>
    /// Mission 7 tracker. It has the same shape as the others; only the number 7 in its path
    /// differs.
    /// </summary>
    internal class BOS7Tracker : MissionCompletedTracker
    {
        public BOS7Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 7", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS8Tracker : MissionCompletedTracker
    {
        public BOS8Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 8", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS9Tracker : MissionCompletedTracker
    {
        public BOS9Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 9", AchievementActionMessages.BOSAchievement);
        }
    }

    /// <summary>
    /// From mission 10 onward, numbers take two digits with no zero padding.
    /// </summary>
    internal class BOS10Tracker : MissionCompletedTracker
    {
        public BOS10Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 10", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS11Tracker : MissionCompletedTracker
    {
        public BOS11Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 11", AchievementActionMessages.BOSAchievement);
        }
    }

    internal class BOS12Tracker : MissionCompletedTracker
    {
        public BOS12Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("BringerOfSorrow_DLC/Mission 12", AchievementActionMessages.BOSAchievement);
        }
    }

    /// <summary>
    /// The last BOS tracker in this file. It covers mission 13, so the numbered trackers here run
    /// from 1 to 13.
    /// </summary>
    internal class BOS13Tracker : MissionCompletedTracker
    {
        public BOS13Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            // "BringerOfSorrow_DLC/Mission 13" is the highest mission path this file maps to
            // BOSAchievement.
            return CompletedMission("BringerOfSorrow_DLC/Mission 13", AchievementActionMessages.BOSAchievement);
        }
    }
}
