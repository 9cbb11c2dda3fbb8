/*
 * Shows the latest news line in a label. At Start it displays a localized fetching text. While
 * enabled, it listens for NewsLineReceived messages on the multiplayer queue and replaces the
 * label text with each received line.
 */
using UnityEngine;
using GarroTix.Core;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
    public class NewsTicker : MonoBehaviour,IMessageSubscriber
    {
       

        #region Serialized fields

        [SerializeField]
        private UILabel textLabel = null;
        #endregion

		void Start()
		{
            textLabel.text = Localizer.GetText("MENU_TEXT_FETCHINGNEWS");
		}

        /// <summary>
        /// The subscription follows the enabled state, so while MainMenuScreen keeps the ticker's
        /// GameObject inactive, no lines reach it.
        /// </summary>
        void OnEnable()
        {
            SubscribeMessages();
        }

        void OnDisable()
        {
            UnsubscribeMessages();
        }

        private void SubscribeMessages()
        {
            List<int> messages = new List<int>();
            messages.Add((int)MultiplayerMessages.NewsLineReceived);
            MessageBroker.Instance.AddSubscriber(CombatViewQueues.MultiplayerQueue, this, messages);
        }

        private void UnsubscribeMessages()
        {
            MessageBroker.Instance.RemoveSubscriber(this);
        }

        public void OnMessage(string queueName, Message message)
        {
            if (queueName != CombatViewQueues.MultiplayerQueue)
            {
                return;
            }

            if (message.Is(MultiplayerMessages.NewsLineReceived))
            {
                // The message object is cast to string, so the message must carry a string.
                this.textLabel.text =  (string)message.MessageObject;
            }        
        }
    }
}
