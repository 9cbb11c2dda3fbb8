using System;

namespace GarroTix.Core
{
    /// <summary>
    /// One message passed through MessageBroker: who sent it, its type (an enum member) and an
    /// optional payload.
    /// </summary>
    public class Message
    {
        private readonly object sender;
        private readonly Enum type;
        private readonly object messageObject;

        public Message(object sender, Enum type, object messageObject)
        {
            this.sender = sender;
            this.type = type;
            this.messageObject = messageObject;
        }

        public object Sender
        {
            get { return sender; }
        }

        /// <summary>
        /// The number of the enum member, as subscribers list it in AddSubscriber.
        /// </summary>
        public int MessageType
        {
            get { return Convert.ToInt32(type); }
        }

        public object MessageObject
        {
            get { return messageObject; }
        }

        /// <summary>
        /// True for the same enum member; members of two enums with the same number differ.
        /// </summary>
        public bool Is(Enum messageType)
        {
            return type.Equals(messageType);
        }
    }
}
