using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Protocol.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.Multiplayer;

namespace dk.evtelio.sh.data
{
    /// <summary>
    /// One multiplayer game as the match server keeps it: its ids, mission, mode, the
    /// participants and whose turn it is. Sent and received as an SFS class.
    /// </summary>
    [System.Serializable]
    public class GameData : SerializableSFSType
    {
        #region member
        private int id = -1;
        private string uuid = string.Empty;
        private int state;
        private string mission = string.Empty;
        private int chapter;
        private bool coop;
        private bool ai;
        private bool online;
        private int autoRevokeMinutes;
        /// <summary>
        /// Java timestamp (milliseconds since 1970) of the last activity.
        /// </summary>
        private long timestamp;
        private int currentTurnId = -1;
        /// <summary>
        /// PlayerData entries, one per participant.
        /// </summary>
        private ArrayList participants = new ArrayList();
        #endregion

        #region accessors
        public int Id
        {
            get { return id; }
        }

        public string UUID
        {
            get { return uuid; }
        }

        public MultiplayerGameState State
        {
            get { return (MultiplayerGameState)state; }
        }

        public string Mission
        {
            get { return mission; }
        }

        public UnitChapter Chapter
        {
            get { return (UnitChapter)chapter; }
        }

        public bool Coop
        {
            get { return coop; }
        }

        /// <summary>
        /// True when the genestealers are played by the AI.
        /// </summary>
        public bool AI
        {
            get { return ai; }
        }

        public bool Online
        {
            get { return online; }
        }

        public int AutoRevokeMinutes
        {
            get { return autoRevokeMinutes; }
        }

        public DateTime Timestamp
        {
            get { return MultiplayerManager.DateFromJavaTimestamp(timestamp); }
        }

        public List<PlayerData> Participants
        {
            get
            {
                List<PlayerData> result = new List<PlayerData>();
                foreach (PlayerData participant in participants)
                {
                    result.Add(participant);
                }
                return result;
            }
        }

        /// <summary>
        /// The participant whose turn it is, the same object the participant list holds; null
        /// while no player holds the turn.
        /// </summary>
        public PlayerData CurrentTurnPlayer
        {
            get { return GetParticipantById(currentTurnId); }
        }
        #endregion

        /// <summary>
        /// The participant of the logged-in account.
        /// </summary>
        public PlayerData GetMyParticipant()
        {
            return GetParticipantById(PlayerProfile.Instance.NetworkData.AccountId);
        }

        /// <summary>
        /// The first participant that is not the logged-in account.
        /// </summary>
        public PlayerData GetOtherParticipant()
        {
            int myId = PlayerProfile.Instance.NetworkData.AccountId;
            foreach (PlayerData participant in participants)
            {
                if (participant.Id != myId)
                {
                    return participant;
                }
            }
            return null;
        }

        /// <summary>
        /// The first participant playing this faction, or null.
        /// </summary>
        public PlayerData GetParticipant(UnitFaction faction)
        {
            foreach (PlayerData participant in participants)
            {
                if (participant.Faction == faction)
                {
                    return participant;
                }
            }
            return null;
        }

        private PlayerData GetParticipantById(int participantId)
        {
            foreach (PlayerData participant in participants)
            {
                if (participant.Id == participantId)
                {
                    return participant;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("[GameData: Id={0}, UUID={1}, State={2}, Mission={3}, Participants={4}]", Id, UUID, State, Mission, participants.Count);
        }
    }
}
