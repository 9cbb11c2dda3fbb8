using Sfs2X.Protocol.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace dk.evtelio.sh.data
{
    /// <summary>
    /// One player as the servers know it: the account (id, user name, nick name), the squad it
    /// plays (faction, chapter, banner) and, inside a game, its participant state. Sent and
    /// received as an SFS class, so the state lives in the fields below.
    /// </summary>
    [System.Serializable]
    public class PlayerData : SerializableSFSType
    {
        /// <summary>
        /// Server logins carry this three-character prefix in front of the account's user name;
        /// LobbyManagerUtils.GetUserName strips it again.
        /// </summary>
        public static readonly string UserNamePrefix = "sh_";

        #region member
        private int id = -1;
        private string userName = string.Empty;
        private string nickName = string.Empty;
        private bool anonymous;
        private int faction;
        private int chapter;
        private string banner = string.Empty;
        private int state;
        private bool touched;
        #endregion

        public static string CombineUserName(string userName)
        {
            return UserNamePrefix + userName;
        }

        #region accessors
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// The name the player logs in with on the game servers, e.g. "sh_" + user name.
        /// </summary>
        public string CombinedUserName
        {
            get { return CombineUserName(userName); }
        }

        public string NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }

        public bool Anonymous
        {
            get { return anonymous; }
            set { anonymous = value; }
        }

        public UnitFaction Faction
        {
            get { return (UnitFaction)faction; }
            set { faction = (int)value; }
        }

        public UnitChapter Chapter
        {
            get { return (UnitChapter)chapter; }
            set { chapter = (int)value; }
        }

        public string Banner
        {
            get { return banner; }
            set { banner = value; }
        }

        public ParticipantState State
        {
            get { return (ParticipantState)state; }
            set { state = (int)value; }
        }

        /// <summary>
        /// False until the player has opened the game once; an untouched game starts with the
        /// briefing.
        /// </summary>
        public bool Touched
        {
            get { return touched; }
            set { touched = value; }
        }
        #endregion

        public override string ToString()
        {
            return string.Format("[PlayerData: Id={0}, UserName={1}, NickName={2}, Faction={3}, State={4}]", Id, UserName, NickName, Faction, State);
        }
    }
}
