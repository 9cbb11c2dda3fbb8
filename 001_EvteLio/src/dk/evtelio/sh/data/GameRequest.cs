using System;
using System.Collections;
using Sfs2X.Protocol.Serialization;
using EvteLio.SpaceHulk.Multiplayer;

namespace dk.evtelio.sh.data
{
    /// <summary>
    /// A request for a game: sent by the client to look for an opponent or to invite a friend,
    /// and listed back by the server as a pending request or an invitation. Sent and received as
    /// an SFS class.
    /// </summary>
    [System.Serializable]
    public class GameRequest : SerializableSFSType
    {
        #region member
        private int id = -1;
        private PlayerData player = new PlayerData();
        private bool friend;
        private PlayerData friendData = new PlayerData();
        /// <summary>
        /// Empty for a random mission.
        /// </summary>
        private string desiredMission = string.Empty;
        /// <summary>
        /// Keys of the multiplayer missions the requesting client has unlocked.
        /// </summary>
        private ArrayList allMissions = new ArrayList();
        private bool online;
        private int autoRevokeMinutes;
        /// <summary>
        /// Java timestamp (milliseconds since 1970) of the request.
        /// </summary>
        private long timestamp;
        /// <summary>
        /// Lobby match room the invitation points to; -1 for requests made outside the lobby.
        /// </summary>
        private int roomId = -1;
        #endregion

        #region accessors
        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// The requesting player.
        /// </summary>
        public PlayerData Player
        {
            get { return player; }
        }

        /// <summary>
        /// True when the request is addressed to the friend in FriendData.
        /// </summary>
        public bool Friend
        {
            get { return friend; }
            set { friend = value; }
        }

        public PlayerData FriendData
        {
            get { return friendData; }
        }

        public string DesiredMission
        {
            get { return desiredMission; }
            set { desiredMission = value; }
        }

        public ArrayList AllMissions
        {
            get { return allMissions; }
            set { allMissions = value; }
        }

        public bool Online
        {
            get { return online; }
            set { online = value; }
        }

        public int AutoRevokeMinutes
        {
            get { return autoRevokeMinutes; }
            set { autoRevokeMinutes = value; }
        }

        public DateTime Timestamp
        {
            get { return MultiplayerManager.DateFromJavaTimestamp(timestamp); }
        }

        public int RoomId
        {
            get { return roomId; }
        }
        #endregion

        public override string ToString()
        {
            return string.Format("[GameRequest: Id={0}, Player={1}, Friend={2}, DesiredMission={3}, RoomId={4}]", Id, Player, Friend, DesiredMission, RoomId);
        }
    }
}
