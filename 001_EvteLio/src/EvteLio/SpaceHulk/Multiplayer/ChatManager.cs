/*
 * Bridges in-game multiplayer chat between the game server and the battle log panel. Outgoing text
 * and friend requests are packed into SFSObjects carrying the current game's UUID and sent through
 * SFSManager, and incoming messages or whole histories are drawn as chat lines. Most entry points
 * first check that MPGameManager and its GameData exist, and log an error and return (or return
 * false) if not. Incoming lines are colored Me or Opponent by comparing the sender id with the
 * local account id, and the buddy list is refreshed when the server confirms an in-game friend
 * add.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.GUI;
using System;

namespace EvteLio.SpaceHulk.Multiplayer
{
    public class ChatManager
    {
        public ChatManager()
        {
        }

        /// <summary>
        /// Rebuilds the chat from the server's history array. Each element is read with GetClass
        /// and cast to ChatMessage in array order, and the panel is cleared first so that a resent
        /// history does not repeat lines already shown.
        /// </summary>
        public void UpdateChatHistory(ISFSArray history)
        {
            // This is checked before clearing because every later step writes to the panel.
            if(BattleLogPanel.Instance == null)
            {
                Debug.LogError("BattleLogPanel.Instance == null");
                return;
            }

            BattleLogPanel.Instance.ClearChat();
            for(int i = 0; i < history.Size(); i++)
            {
                ChatMessage message =  history.GetClass(i) as ChatMessage;
                AddChatMessage(message);
            }
        }

        /// <summary>
        /// An active game is required even though the message is only displayed, so a message that
        /// arrives without GameData is logged and dropped.
        /// </summary>
        public void ReceivedChatMessage(ChatMessage chatMessage)
        {
            if(MPGameManager.Instance == null)
            {
                Debug.LogError("MPGameManager.Instance == null");
                return;
            }
            if(MPGameManager.Instance.GameData == null)
            {
                Debug.LogError("MPGameManager.Instance.GameData == null");
                return;
            }
            AddChatMessage(chatMessage);
        }

        public void SendChatMessage(string message)
        {
            // Whitespace-only text is ignored without logging: for example, "   " trims to empty
            // and nothing is sent.
            if(String.IsNullOrEmpty(message) || message.Trim() == string.Empty  )
            {
                return;
            }

            if(MPGameManager.Instance == null)
            {
                Debug.LogError("MPGameManager.Instance == null");
                return;
            }
            if(MPGameManager.Instance.GameData == null)
            {
                Debug.LogError("MPGameManager.Instance.GameData == null");
                return;
            }
            // The payload has the keys gameUUID and message, and the UUID ties the text to the
            // current game.
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("gameUUID", MPGameManager.Instance.GameData.UUID);
            parameters.PutUtfString("message", message);
            SFSManager.Instance.Send("ChatMessage", parameters);
        }

        /// <summary>
        /// Sends an "AddBuddyIngame" request with the buddy name and the game UUID, and returns
        /// without waiting for a reply.
        /// </summary>
        public void AddAssFriend(string buddyName)
        {
            if(MPGameManager.Instance == null)
            {
                Debug.LogError("MPGameManager.Instance == null");
                return;
            }
            if(MPGameManager.Instance.GameData == null)
            {
                Debug.LogError("MPGameManager.Instance.GameData == null");
                return;
            }

            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("gameUUID", MPGameManager.Instance.GameData.UUID);
            parameters.PutUtfString("buddyName", buddyName);
            SFSManager.Instance.Send("AddBuddyIngame", parameters);
        }

        /// <summary>
        /// Returns false when game state is missing, when either the local profile or the opponent
        /// is anonymous, or when the opponent's Id is already a buddy, and returns true otherwise.
        /// </summary>
        public bool CanAddAsFriend(PlayerData opponentData)
        {
            if(MPGameManager.Instance == null)
            {
                Debug.LogError("MPGameManager.Instance == null");
                return false;
            }
            if(MPGameManager.Instance.GameData == null)
            {
                Debug.LogError("MPGameManager.Instance.GameData == null");
                return false;
            }

            if(PlayerProfile.Instance.NetworkData.Anonymous)
            {
                return false;
            }
            if(opponentData.Anonymous)
            {
                return false;
            }
            return !MultiplayerManager.Instance.Data.HasBuddy(opponentData.Id) ;
        }

        /// <summary>
        /// Replaces the stored buddy list with the server's array, then posts a fixed line from
        /// "Server" in the Me color.
        /// </summary>
        public void AddBuddyIngameConfirmed(ISFSArray buddies)
        {
            MultiplayerManager.Instance.Data.UpdateBuddies(buddies);

            BattleLogPanel.Instance.AddChatLine("The other player added to your friends list", "Server",BattleLogPanel.PlayerColors.Me, false);
        }

        /// <summary>
        /// A sender id equal to the local AccountId gets Me and any other id gets Opponent. The
        /// last argument is always false here.
        /// </summary>
        private void AddChatMessage(ChatMessage message)
        {
            BattleLogPanel.Instance.AddChatLine(message.Message,message.Sender.NickName,
                                                message.SenderId == PlayerProfile.Instance.NetworkData.AccountId ? BattleLogPanel.PlayerColors.Me : BattleLogPanel.PlayerColors.Opponent, false);
        }
    }
}
