using Sfs2X.Protocol.Serialization;

namespace dk.evtelio.sh.data
{
    /// <summary>
    /// One line of the in-game chat, with the participant who wrote it.
    /// </summary>
    [System.Serializable]
    public class ChatMessage : SerializableSFSType
    {
        #region member
        private string message = string.Empty;
        private int senderId = -1;
        private PlayerData sender = new PlayerData();
        #endregion

        #region accessors
        public string Message
        {
            get { return message; }
        }

        public int SenderId
        {
            get { return senderId; }
        }

        public PlayerData Sender
        {
            get { return sender; }
        }
        #endregion
    }
}
