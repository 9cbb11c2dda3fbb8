/*
 * An event recording a unit's turn: the kind of turn and the facing before and after it, exposed
 * through read-only properties. The unit itself is passed on to DirectionChangedEvent.
 */
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem {

    /// <summary>
    /// This event is fired when unit changes looking direction.
    /// </summary>
    [System.Serializable]
    public class TurnUnitEvent : DirectionChangedEvent, IResultEvent {
        protected UnitDirections directionBefore;
        protected UnitDirections directionAfter;
        /// <summary>
        /// Field initializers run for both constructors, so turnType starts as TurnType.None before
        /// either constructor body runs.
        /// </summary>
        protected TurnType turnType = TurnType.None;

        /// <summary>
        /// Deserialize constructor.
        /// </summary>        
        protected TurnUnitEvent ( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
        }

        /// <summary>
        /// TurnUnitEvent
        /// </summary>        
        public TurnUnitEvent ( SHUnit unit, TurnType turnType, UnitDirections directionBefore, UnitDirections directionAfter )
            : base( unit )
        {
            this.turnType = turnType;
            this.directionBefore = directionBefore;
            this.directionAfter = directionAfter;
        }

        public TurnType TurnType { get { return turnType; } }

        public UnitDirections DirectionBefore { get { return directionBefore; } }
        public UnitDirections DirectionAfter { get { return directionAfter; } }
    }

}
