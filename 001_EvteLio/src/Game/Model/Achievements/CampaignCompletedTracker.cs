/*
 * Counts campaign-wide achievement progress and binds per-mission achievement trackers to fixed
 * mission path literals. CampaignCompletedTracker adds one to the inherited currentValue for every
 * message it receives until the achievement reads as complete. It then pushes the value to Steam
 * through AchievementsHelper.SetAchievementValue and persists it, in that order. The three
 * campaign-wide subclasses reuse this counting and differ only in the single numeric message type
 * they declare. The numbered mission trackers instead extend MissionCompletedTracker, and each
 * passes one mission path plus an AchievementActionMessages value to CompletedMission.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
    /// <summary>
    /// Abstract base for trackers whose progress is a plain count of received messages; subclasses
    /// supply GetProcessableMessageTypes. The constructor forwards the level requirements and
    /// tracker data to AchievementTracker without inspecting them.
    /// </summary>
    public abstract class CampaignCompletedTracker : AchievementTracker
    {
        public CampaignCompletedTracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {

        }

        /// <summary>
        /// Builds the progress text from the localized NAME_ACHIEVEMENT_PROGRESS_VALUE format. The
        /// clamped current count is the first format argument and the goal is the second.
        /// </summary>
        public override string GetCurrentScore()
        {
            // The result of GetNextLevel is taken as a magnitude, so a return of -15 and a return
            // of 15 both give a goal of 15.
            int finalGoal = Math.Abs( GetNextLevel() );
            // Clamping keeps the shown count from passing the goal. With currentValue 17 and a
            // goal of 15, the text receives 15 and 15.
            return string.Format( Localizer.GetText( "NAME_ACHIEVEMENT_PROGRESS_VALUE" ), Math.Min( currentValue, finalGoal ), finalGoal );
        }

        /// <summary>
        /// The message contents are never read. Each message delivered to this tracker counts as
        /// exactly one step, and the caller receives the level recomputed afterwards.
        /// </summary>
        public override AchievementLevel ProcessMessage( Message msg )
        {
            // Once the achievement reads as complete, further messages return the current level
            // without raising the count, calling Steam or persisting. The stored value therefore
            // cannot climb past completion.
            if ( GetPercentageComplete() >= 1.0f )
            {
                return CalculateCurrentLevel();
            }

            // The increment comes before both writes, so Steam and the persisted data see the new
            // value. If Steam is unavailable, SetAchievementValue returns early but
            // PersistTrackerData still runs, so the local count advances anyway.
            currentValue++;
            AchievementsHelper.SetAchievementValue( this );
            PersistTrackerData();

            // The level is recomputed after the increment, so the returned level includes the
            // message just counted.
            return CalculateCurrentLevel();
        }
    }

    /// <summary>
    /// Counting tracker that declares 14 as its only processable message type. All other behavior
    /// is inherited from CampaignCompletedTracker.
    /// </summary>
    class SODAllTracker : CampaignCompletedTracker
    {
        public SODAllTracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {

        }

        public override List<int> GetProcessableMessageTypes()
        {
            // A new list is built on every call, so a caller that modifies the returned list does
            // not affect later calls.
            return new List<int>() { 14 };
        }
    }

    /// <summary>
    /// Per-mission tracker: its only behavior is the CompletedMission call in ProcessAchievement,
    /// with the rest inherited from MissionCompletedTracker.
    /// </summary>
    class SOD1Tracker : MissionCompletedTracker
    {
        public SOD1Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        /// <summary>
        /// Overrides the hook MissionCompletedTracker exposes and returns whatever level
        /// CompletedMission reports.
        /// </summary>
        protected override AchievementLevel ProcessAchievement()
        {
            // The path literal and SODAchievement are the only inputs. SOD2Tracker through
            // SOD15Tracker repeat this pattern, with the number after Mission running from 2 to
            // 15.
            return CompletedMission( "SinOfDamnation_SE/Mission 1", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD2Tracker : MissionCompletedTracker
    {
        public SOD2Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 2", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD3Tracker : MissionCompletedTracker
    {
        public SOD3Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 3", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD4Tracker : MissionCompletedTracker
    {
        public SOD4Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 4", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD5Tracker : MissionCompletedTracker
    {
        public SOD5Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 5", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD6Tracker : MissionCompletedTracker
    {
        public SOD6Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 6", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD7Tracker : MissionCompletedTracker
    {
        public SOD7Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 7", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD8Tracker : MissionCompletedTracker
    {
        public SOD8Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 8", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD9Tracker : MissionCompletedTracker
    {
        public SOD9Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 9", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD10Tracker : MissionCompletedTracker
    {
        public SOD10Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            // From here on the literal carries a two-digit mission number. The string is passed
            // whole, so its exact spelling is what CompletedMission receives.
            return CompletedMission( "SinOfDamnation_SE/Mission 10", AchievementActionMessages.SODAchievement );
        }
    }


    class SOD11Tracker : MissionCompletedTracker
    {
        public SOD11Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 11", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD12Tracker : MissionCompletedTracker
    {
        public SOD12Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 12", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD13Tracker : MissionCompletedTracker
    {
        public SOD13Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 13", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD14Tracker : MissionCompletedTracker
    {
        public SOD14Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "SinOfDamnation_SE/Mission 14", AchievementActionMessages.SODAchievement );
        }
    }

    class SOD15Tracker : MissionCompletedTracker
    {
        public SOD15Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            // Last of the fifteen numbered SOD mission trackers. SODAllTracker counts separately
            // and does not reference these classes.
            return CompletedMission( "SinOfDamnation_SE/Mission 15", AchievementActionMessages.SODAchievement );
        }
    }

    /// <summary>
    /// Same counting tracker as SODAllTracker, but it declares message type 15 instead of 14.
    /// </summary>
    class FOJAllTracker : CampaignCompletedTracker
    {
        public FOJAllTracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {

        }

        public override List<int> GetProcessableMessageTypes()
        {
            // This number is the only thing that distinguishes the three campaign-wide trackers. A
            // tracker declaring another tracker's type would count that set's messages.
            return new List<int>() { 15 };
        }
    }

    /// <summary>
    /// The FOJ mission trackers mirror the SOD set mission for mission. They differ only in the
    /// FallOfJotunheim_SE path prefix and in passing FOJAchievement as the second argument.
    /// </summary>
    class FOJ1Tracker : MissionCompletedTracker
    {
        public FOJ1Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            // CompletedMission receives the same two arguments on every call, since both are
            // literals, and this tracker holds no state that could vary them.
            return CompletedMission( "FallOfJotunheim_SE/Mission 1", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ2Tracker : MissionCompletedTracker
    {
        public FOJ2Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }


        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 2", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ3Tracker : MissionCompletedTracker
    {
        public FOJ3Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 3", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ4Tracker : MissionCompletedTracker
    {
        public FOJ4Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 4", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ5Tracker : MissionCompletedTracker
    {
        public FOJ5Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 5", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ6Tracker : MissionCompletedTracker
    {
        public FOJ6Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 6", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ7Tracker : MissionCompletedTracker
    {
        public FOJ7Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 7", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ8Tracker : MissionCompletedTracker
    {
        public FOJ8Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 8", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ9Tracker : MissionCompletedTracker
    {
        public FOJ9Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 9", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ10Tracker : MissionCompletedTracker
    {
        public FOJ10Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 10", AchievementActionMessages.FOJAchievement );
        }
    }


    class FOJ11Tracker : MissionCompletedTracker
    {
        public FOJ11Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 11", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ12Tracker : MissionCompletedTracker
    {
        public FOJ12Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 12", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ13Tracker : MissionCompletedTracker
    {
        public FOJ13Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 13", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ14Tracker : MissionCompletedTracker
    {
        public FOJ14Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            return CompletedMission( "FallOfJotunheim_SE/Mission 14", AchievementActionMessages.FOJAchievement );
        }
    }

    class FOJ15Tracker : MissionCompletedTracker
    {
        public FOJ15Tracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        protected override AchievementLevel ProcessAchievement()
        {
            // Final FOJ mission path. FOJ1Tracker through FOJ15Tracker cover Mission 1 to Mission
            // 15 with no gaps or repeats.
            return CompletedMission( "FallOfJotunheim_SE/Mission 15", AchievementActionMessages.FOJAchievement );
        }
    }

    /// <summary>
    /// Third campaign-wide counter, declaring message type 16. It uses the same
    /// one-step-per-message counting and stops counting once complete.
    /// </summary>
    class OMAHAllTracker : CampaignCompletedTracker
    {
        public OMAHAllTracker( Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData )
            : base( requirements, trackerData )
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            // Returns a new single-element list on each call, like the other two campaign-wide
            // trackers.
            return new List<int>() { 16 };
        }
    }
}
