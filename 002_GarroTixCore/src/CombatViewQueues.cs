namespace GarroTix.Core
{
    /// <summary>
    /// Names of the message queues between the combat model, the network code and the views.
    /// </summary>
    public static class CombatViewQueues
    {
        public static readonly string Default = "CombatViewQueueDefault";
        public static readonly string MultiplayerQueue = "CombatViewQueueMultiplayer";
        public static readonly string NetworkViewQueue = "CombatViewQueueNetworkView";
        public static readonly string PurchaseQueue = "CombatViewQueuePurchase";
    }
}
