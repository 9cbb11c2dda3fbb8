namespace GarroTix.Core
{
    /// <summary>
    /// Names of the message queues the game systems listen on.
    /// </summary>
    public static class SystemQueues
    {
        public static readonly string StatMessages = "SystemQueueStatMessages";
    }
}
