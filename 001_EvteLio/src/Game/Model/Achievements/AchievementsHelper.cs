/*
 * Turns gameplay events into achievement messages and pushes tracker values to Steam. Each Send
 * method builds a fresh Hashtable payload under fixed string keys and posts it through
 * MessageBroker to AchievementManager.Instance on the AchievementQueues.Events queue. Most senders
 * drop the event unless the game is single player, the difficulty is neither Easy nor Custom, and
 * the current mission is outside the Tutorial campaign. The two customization senders skip these
 * checks, and the rank-increase sender takes its own path when no SHModel exists. Every sender
 * catches and logs exceptions, so a failure inside one is logged instead of reaching its caller.
 */
using System;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
    public static class AchievementsHelper
    {
        /// <summary>
        /// Called by a tracker after its count changes. It writes the tracker's CurrentValue to the
        /// Steam stat named by the achievement code plus _STAT, so an achievement coded ABC writes
        /// the stat ABC_STAT.
        /// </summary>
        public static void SetAchievementValue( IAchievementTracker tracker )
        {
            // Without a Steam interface the value is dropped silently. Nothing here retries it, so
            // Steam only receives the count on a later call made once the interface exists.
            if ( Steamworks.SteamInterface == null ) { return; }

            int intValue = tracker.CurrentValue;
            // The bool result of SetStat decides whether StoreStats is called. A failed set logs
            // an error and stores nothing.
            bool result = Steamworks.SteamInterface.Stats.SetStat( tracker.Achievement.Code + "_STAT", intValue );
            if ( result )
            {
                Debug.Log( Debug.Type.Steam, "Successfully saved achievement to steam: " + tracker.Achievement.Code + "; Value: " + intValue );
                Steamworks.SteamInterface.Stats.StoreStats();
            }
            else
            {
                Debug.LogError( "Failed to update achievement value on Steam: " + tracker.Achievement.Code + "; Value: " + intValue );
            }
        }

        /// <summary>
        /// Looks up the mission for the current level name and reports whether its campaign key is
        /// exactly Tutorial, compared case-sensitively. If the lookup yields no mission, or the
        /// mission has no campaign, the member access throws. The calling sender's catch then logs
        /// it and sends nothing.
        /// </summary>
        private static bool IsIntroCampaign()
        {
            MissionData mission = MissionController.Instance.GetMission( SHModel.Instance.LevelName );
            return mission.Campaign.CampaignKey == "Tutorial";
        }
        
        // sending a message to the achievement manager so that it can forward it to the trackers
        public static void SendAttackMessage( AttackEvent evt )
        {
            // The try block also covers the gate checks. A null SHModel.Instance or a failed
            // mission lookup therefore ends as a logged AchievementError rather than an exception
            // in the caller.
            try
            {
                // The gates run from cheapest to costliest, so the mission lookup in
                // IsIntroCampaign only happens after the game type and difficulty checks pass.
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                // The AttackEvent travels under the key event. Whatever handles Attack messages
                // must read that exact key.
                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["event"] = evt;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.Attack, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        public static void SendCPUsedMessage()
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                // CPUsed carries no data, but an empty Hashtable is still passed rather than null.
                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.CPUsed, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        public static void SendMissionFinishedMessage()
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                // Once the gates above have passed, both messages go out for a single finished
                // mission: MissionFinishedAnyDifficulty first, then MissionFinished, each with its
                // own empty Hashtable.
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.MissionFinishedAnyDifficulty, new System.Collections.Hashtable() );
                if ( GetDifficultyDisablesAchievements() == false )
                {
                    MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.MissionFinished, new System.Collections.Hashtable() );
                }
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        public static void SendReinforcementMessage()
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.Reinforcement, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        public static void SendTurnEndedMessage()
        {
            try
            {

                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.TurnEnded, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// The weapon reference itself goes into the payload under the key weapon. No fields are
        /// read from it here.
        /// </summary>
        public static void SendUnjamMessage( SHWeapon weapon )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["weapon"] = weapon;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.Unjam, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// The payload has three keys: object, fromUnit and toUnit. None of the arguments is
        /// checked before being stored, so a null unit or kit reaches the handlers as null.
        /// </summary>
        public static void SendPassObjectMessage( SHKit obj, SHUnit fromUnit, SHUnit toUnit )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["object"] = obj;
                messageData["fromUnit"] = fromUnit;
                messageData["toUnit"] = toUnit;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.PassObject, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// Parameters arrive in unit-then-object order, the reverse of SendPassObjectMessage. The
        /// payload keys are still object and unit.
        /// </summary>
        public static void SendPickObjectMessage( SHUnit unit, SHUnitItem obj )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["object"] = obj;
                messageData["unit"] = unit;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.PickObject, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }


        /// <summary>
        /// This sender has no gates. Banner customization is reported in any game type and
        /// difficulty, and because SHModel is never read, it also works when SHModel.Instance is
        /// null.
        /// </summary>
        public static void SendCustomizeBannerMessage()
        {
            try
            {
                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.CustomizeBanner, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// Same ungated form as SendCustomizeBannerMessage, posting CustomizeTerminator with an
        /// empty payload.
        /// </summary>
        public static void SendCustomizeTerminatorMessage()
        {
            try
            {
                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.CustomizeTerminator, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// The unit goes under the key unit, which SendMarineAwokenMessage and
        /// SendPickObjectMessage also use. Handlers can read the unit the same way for all three.
        /// </summary>
        public static void SendMarineExitMessage( SHUnit unit )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["unit"] = unit;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.MarineExit, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        public static void SendMarineAwokenMessage( SHUnit unit )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["unit"] = unit;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.MarineAwoken, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// The room is identified only by its string ID. The value is stored as given, with no
        /// check for null or empty.
        /// </summary>
        public static void SendRoomCleansedMessage( string roomID )
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["roomID"] = roomID;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.RoomCleansed, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// The payload is empty; the message type alone identifies the event.
        /// </summary>
        public static void SendGenestealerEnteredControlRoomMessage()
        {
            try
            {
                if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                if ( GetDifficultyDisablesAchievements() ) { return; }
                if ( IsIntroCampaign() ) { return; }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.GenestealerEnteredControlRoom, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// This is the only sender that can run without SHModel. It needs WorldModel, and it
        /// applies a reduced gate when SHModel.Instance is null.
        /// </summary>
        public static void SendUnitRankIncreaseMessage( GeneratedUnit generatedUnit )
        {
            try
            {
                // Checked first because WorldModel.Instance is read below. Before WorldModel is
                // initialized, the rank change is dropped without logging.
                if ( WorldModel.IsInitialized == false ) { return; }

                // With no SHModel, only WorldModel's Easy difficulty blocks the message. Game
                // type, Custom difficulty and the Tutorial campaign are not checked on this path.
                if ( SHModel.Instance == null )
                {
                    if ( WorldModel.Instance.GameDifficulty == GameDifficulty.Easy )
                    {
                        return;
                    }
                }
                else
                {
                    // When SHModel exists, the same three gates as the other senders apply, and
                    // SHModel's difficulty decides rather than WorldModel's.
                    if ( SHModel.Instance.CurrentGameType != GameType.Single ) { return; }
                    if ( GetDifficultyDisablesAchievements() ) { return; }
                    if ( IsIntroCampaign() ) { return; }
                }

                System.Collections.Hashtable messageData = new System.Collections.Hashtable();
                messageData["generatedUnit"] = generatedUnit;
                MessageBroker.Instance.SendMessage( AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.UnitRankIncrease, messageData );
            }
            catch ( Exception e )
            {
                Debug.LogError( "AchievementError: " + e.Message + " " + e.StackTrace );
            }
        }

        /// <summary>
        /// Returns true for Easy and Custom, so achievements only count on the remaining
        /// difficulties. It reads SHModel.Instance directly and throws if that is null; the
        /// callers' catch blocks log the exception.
        /// </summary>
        private static bool GetDifficultyDisablesAchievements()
        {
            return SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Easy || SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Custom;
        }
    }
}
