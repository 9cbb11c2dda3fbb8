/*
 * Declares a queue-and-message callback signature and a message-type enumeration.
 */
namespace GarroTix.Core
{
    public delegate void MessageDelegate( string queue, Message message );

    public enum GAMessages
    {
        WeaponsSwitched
    }
}
