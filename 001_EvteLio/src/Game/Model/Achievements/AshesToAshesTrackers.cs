/*
 * Defines the achievement trackers for the AshesToAshes_DLC campaign: one tracker for each of
 * missions 1 to 20, plus one for the campaign as a whole. Each class is a thin subclass of a base
 * from GarroTix.Achievements and holds no fields of its own. Every mission tracker overrides
 * ProcessAchievement and passes two fixed values to the inherited CompletedMission helper: the
 * path "AshesToAshes_DLC/Mission N" and the ATAAchievement message. It returns the level that
 * helper yields. ATAAllTracker instead overrides GetProcessableMessageTypes to report that same
 * ATAAchievement message, which links the campaign tracker to all twenty mission trackers. Every
 * constructor forwards its requirement table and tracker data to the base unchanged, so any
 * thresholds and stored progress are held by the base.
 */
using System.Collections.Generic;

using GarroTix.Achievements;

using GarroTix.Core;

namespace Game.Model.Achievements
{
    // team ATA 1-20 trackers
    internal class ATAAllTracker : CampaignCompletedTracker
    {
        /// <summary>
        /// Forwards both arguments to CampaignCompletedTracker without reading or copying them, so
        /// the achievement levels and their int thresholds are exactly those the caller built.
        /// </summary>
        public ATAAllTracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Builds a new list on every call, so changing the returned list cannot affect a later
        /// call.
        /// </summary>
        public override List<int> GetProcessableMessageTypes()
        {
            // The list holds one element: the ATAAchievement enum member cast to its int code.
            // This is the same member that every mission tracker below passes to CompletedMission.
            return new List<int>() { (int) AchievementActionMessages.ATAAchievement };
        }
    }

    /// <summary>
    /// Tracks mission 1 of the campaign. The mission trackers in this file differ from one another
    /// only in the mission number inside the path they pass on.
    /// </summary>
    internal class ATA1Tracker : MissionCompletedTracker
    {
        public ATA1Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        /// <summary>
        /// Keeps nothing between calls: each call delegates to CompletedMission again and returns
        /// its AchievementLevel unchanged.
        /// </summary>
        protected override AchievementLevel ProcessAchievement()
        {
            // The literal joins the campaign folder to a mission name, with a slash between them
            // and a space before the number. Editing either part changes which mission this
            // tracker refers to.
            return CompletedMission("AshesToAshes_DLC/Mission 1", AchievementActionMessages.ATAAchievement);
        }
    }

    /// <summary>
    /// Mission 2 tracker. Apart from its name and its path, "AshesToAshes_DLC/Mission 2", it is
    /// identical to the mission 1 tracker.
    /// </summary>
    internal class ATA2Tracker : MissionCompletedTracker
    {
        public ATA2Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 2", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA3Tracker : MissionCompletedTracker
    {
        public ATA3Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 3", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA4Tracker : MissionCompletedTracker
    {
        public ATA4Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 4", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA5Tracker : MissionCompletedTracker
    {
        public ATA5Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 5", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA6Tracker : MissionCompletedTracker
    {
        public ATA6Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 6", AchievementActionMessages.ATAAchievement);
        }
    }

    /// <summary>
    /// Mission 7 tracker. It uses the same ATAAchievement message as every other tracker in this
    /// file, so the message alone does not identify the mission; only the path does.
    /// </summary>
    internal class ATA7Tracker : MissionCompletedTracker
    {
        public ATA7Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 7", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA8Tracker : MissionCompletedTracker
    {
        public ATA8Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 8", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA9Tracker : MissionCompletedTracker
    {
        public ATA9Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 9", AchievementActionMessages.ATAAchievement);
        }
    }

    /// <summary>
    /// Mission 10 is the first two-digit mission. The number is written without zero padding, as
    /// "Mission 10", so the paths follow plain numeric text.
    /// </summary>
    internal class ATA10Tracker : MissionCompletedTracker
    {
        public ATA10Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 10", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA11Tracker : MissionCompletedTracker
    {
        public ATA11Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 11", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA12Tracker : MissionCompletedTracker
    {
        public ATA12Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 12", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA13Tracker : MissionCompletedTracker
    {
        public ATA13Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 13", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA14Tracker : MissionCompletedTracker
    {
        public ATA14Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 14", AchievementActionMessages.ATAAchievement);
        }
    }

    /// <summary>
    /// Mission 15 tracker. Like its siblings, it delegates to the base helper and adds no checks of
    /// its own.
    /// </summary>
    internal class ATA15Tracker : MissionCompletedTracker
    {
        public ATA15Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 15", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA16Tracker : MissionCompletedTracker
    {
        public ATA16Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 16", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA17Tracker : MissionCompletedTracker
    {
        public ATA17Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 17", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA18Tracker : MissionCompletedTracker
    {
        public ATA18Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 18", AchievementActionMessages.ATAAchievement);
        }
    }

    internal class ATA19Tracker : MissionCompletedTracker
    {
        public ATA19Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission("AshesToAshes_DLC/Mission 19", AchievementActionMessages.ATAAchievement);
        }
    }

    /// <summary>
    /// The last numbered tracker in this file. Missions 1 to 20 each have exactly one tracker here.
    /// </summary>
    internal class ATA20Tracker : MissionCompletedTracker
    {
        public ATA20Tracker(Dictionary<AchievementLevel, int> requirements,
            ITrackerData trackerData) : base(requirements, trackerData) { }

        protected override AchievementLevel ProcessAchievement()
        {
            // "AshesToAshes_DLC/Mission 20" is the highest mission path in this file.
            return CompletedMission("AshesToAshes_DLC/Mission 20", AchievementActionMessages.ATAAchievement);
        }
    }
}
