using System;
using System.Collections.Generic;

namespace GarroTix.Core
{
    /// <summary>
    /// Named message queues. A subscriber registers on a queue for a list of message type
    /// numbers and gets each matching message as soon as it is sent.
    /// </summary>
    public class MessageBroker
    {
        private class Subscription
        {
            public IMessageSubscriber Subscriber;
            public List<int> MessageTypes;
        }

        private static readonly MessageBroker instance = new MessageBroker();

        private readonly Dictionary<string, List<Subscription>> queues = new Dictionary<string, List<Subscription>>();

        public static MessageBroker Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Subscribing again on the same queue adds the new types to the ones already listed.
        /// </summary>
        public void AddSubscriber(string queueName, IMessageSubscriber subscriber, List<int> messageTypes)
        {
            List<Subscription> subscriptions;
            if (!queues.TryGetValue(queueName, out subscriptions))
            {
                subscriptions = new List<Subscription>();
                queues[queueName] = subscriptions;
            }
            foreach (Subscription s in subscriptions)
            {
                if (s.Subscriber == subscriber)
                {
                    foreach (int type in messageTypes)
                    {
                        if (!s.MessageTypes.Contains(type))
                        {
                            s.MessageTypes.Add(type);
                        }
                    }
                    return;
                }
            }
            subscriptions.Add(new Subscription { Subscriber = subscriber, MessageTypes = new List<int>(messageTypes) });
        }

        /// <summary>
        /// Removes the subscriber from every queue.
        /// </summary>
        public void RemoveSubscriber(IMessageSubscriber subscriber)
        {
            foreach (List<Subscription> subscriptions in queues.Values)
            {
                subscriptions.RemoveAll(s => s.Subscriber == subscriber);
            }
        }

        /// <summary>
        /// Delivers the message to the queue's subscribers of its type, in subscription order.
        /// A subscriber removed by an earlier one during delivery is skipped.
        /// </summary>
        public void SendMessage(string queueName, object sender, Enum messageType, object messageObject = null)
        {
            List<Subscription> subscriptions;
            if (!queues.TryGetValue(queueName, out subscriptions))
            {
                return;
            }
            Message message = new Message(sender, messageType, messageObject);
            foreach (Subscription s in subscriptions.ToArray())
            {
                if (s.MessageTypes.Contains(message.MessageType) && subscriptions.Contains(s))
                {
                    s.Subscriber.OnMessage(queueName, message);
                }
            }
        }
    }
}
