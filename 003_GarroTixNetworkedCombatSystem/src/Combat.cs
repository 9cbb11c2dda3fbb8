using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Entry point to the running combat: the model the program holds and the resolver, turn
    /// controller and player manager it owns, plus the shared random source.
    /// </summary>
    public static class Combat
    {
        private static readonly object actionLocker = new object();

        private static readonly System.Random random = new System.Random();

        private static string nodeId = "";

        public static GameModel Model { get; set; }

        public static ActionResolver ActionResolver
        {
            get { return Model.ActionResolverInstance; }
        }

        public static TurnController TurnController
        {
            get { return Model.TurnControllerInstance; }
        }

        public static PlayerManager PlayerManager
        {
            get { return Model.PlayerManagerInstance; }
        }

        public static CombatTypes CombatType
        {
            get { return Model.CombatType; }
        }

        /// <summary>
        /// With no model loaded no combat has started, which reads as Challenge.
        /// </summary>
        public static CombatState State
        {
            get { return Model == null ? CombatState.Challenge : Model.State; }
        }

        /// <summary>
        /// Network id of this client; players with the same NetworkId are played here.
        /// </summary>
        public static string NodeId
        {
            get { return nodeId; }
            set { nodeId = value; }
        }

        public static System.Random Random
        {
            get { return random; }
        }

        /// <summary>
        /// Held while an action is resolved, so two actions never run at once.
        /// </summary>
        public static object ActionLocker
        {
            get { return actionLocker; }
        }
    }
}
