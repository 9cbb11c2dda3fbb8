using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// The AI's estimate of a lurk place where a blip could be placed.
    /// </summary>
    public class LurkZoneData {
        public LurkZoneData(LurkPlace lurkPlace) {
            this.LurkPlace = lurkPlace;
        }

        public LurkPlace LurkPlace { get; private set; }

        /// <summary>
        /// Distance from the entry point to the nearer of the closest marine and attack zone.
        /// </summary>
        public double DistanceToClosestEnemy { get; set; }

        /// <summary>
        /// The mission's interest in the place.
        /// </summary>
        public float Interest { get; set; }

        /// <summary>
        /// 1 for the nearest place down to 0 for the farthest.
        /// </summary>
        public double PlaceFactor { get; set; }
    }
}
