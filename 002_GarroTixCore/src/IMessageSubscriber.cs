/*
 * Receives a Message together with the name of the queue it came through.
 */
namespace GarroTix.Core
{
    public interface IMessageSubscriber
    {
        void OnMessage(string queueName, Message message);
    }
}
