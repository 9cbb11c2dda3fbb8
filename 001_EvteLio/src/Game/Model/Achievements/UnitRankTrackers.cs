/*
 * Twelve concrete rank trackers, pairing each of six unit classes with rank thresholds 2 and 3.
 * Each only supplies its class and threshold to RankIncreased, so message handling, the
 * minimum-rank test and persistence all come from UnitRankTracker. A message reporting a rank 3
 * unit satisfies both the rank-2 and the rank-3 tracker of that class, if both are still
 * incomplete.
 */
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
    /// <summary>
    /// Sergeant class at rank 2 or above: a message for a rank 2 or rank 3 Sergeant completes it.
    /// </summary>
    class SergeantRank2Tracker : UnitRankTracker
    {
        public SergeantRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Sergeant, 2);
        }
    }

    /// <summary>
    /// Sergeant class at rank 3 or above; a rank 2 Sergeant leaves the value unchanged.
    /// </summary>
    class SergeantRank3Tracker : UnitRankTracker
    {
        public SergeantRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Sergeant, 3);
        }
    }

    /// <summary>
    /// RangedMarine class at rank 2 or above; units of other classes are ignored at any rank.
    /// </summary>
    class RangedRank2Tracker : UnitRankTracker
    {
        public RangedRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.RangedMarine, 2);
        }
    }

    /// <summary>
    /// RangedMarine class at rank 3 or above; a rank 2 RangedMarine satisfies only the rank-2
    /// tracker.
    /// </summary>
    class RangedRank3Tracker : UnitRankTracker
    {
        public RangedRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.RangedMarine, 3);
        }
    }

    /// <summary>
    /// MeleeMarine class at rank 2 or above.
    /// </summary>
    class MeleeRank2Tracker : UnitRankTracker
    {
        public MeleeRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.MeleeMarine, 2);
        }
    }

    /// <summary>
    /// MeleeMarine class at rank 3 or above; the same rank 3 message also completes
    /// MeleeRank2Tracker if it is still incomplete.
    /// </summary>
    class MeleeRank3Tracker : UnitRankTracker
    {
        public MeleeRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.MeleeMarine, 3);
        }
    }

    /// <summary>
    /// HeavyMarine class at rank 2 or above.
    /// </summary>
    class HeavyRank2Tracker : UnitRankTracker
    {
        public HeavyRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.HeavyMarine, 2);
        }
    }

    /// <summary>
    /// HeavyMarine class at rank 3 or above; a rank 2 HeavyMarine only recalculates the level here.
    /// </summary>
    class HeavyRank3Tracker : UnitRankTracker
    {
        public HeavyRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.HeavyMarine, 3);
        }
    }

    /// <summary>
    /// Librarian class at rank 2 or above.
    /// </summary>
    class LibrarianRank2Tracker : UnitRankTracker
    {
        public LibrarianRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Librarian, 2);
        }
    }

    /// <summary>
    /// Librarian class at rank 3 or above; a rank 2 Librarian leaves the value unchanged.
    /// </summary>
    class LibrarianRank3Tracker : UnitRankTracker
    {
        public LibrarianRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Librarian, 3);
        }
    }

    /// <summary>
    /// Apothecary class at rank 2 or above.
    /// </summary>
    class ApothecaryRank2Tracker : UnitRankTracker
    {
        public ApothecaryRank2Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Apothecary, 2);
        }
    }

    /// <summary>
    /// Apothecary class at rank 3 or above; after completion the base class stops inspecting
    /// further rank messages.
    /// </summary>
    class ApothecaryRank3Tracker : UnitRankTracker
    {
        public ApothecaryRank3Tracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        protected override AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit)
        {
            return RankIncreased(generatedUnit, UnitClassID.Apothecary, 3);
        }
    }
}
