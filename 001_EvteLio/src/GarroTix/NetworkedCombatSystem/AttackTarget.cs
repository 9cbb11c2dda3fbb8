using System;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// One unit or door an attack was aimed at, and what happened to it. Killed and Defended are
    /// never both set: Defended means the target won a close fight against the attacker.
    /// </summary>
    [Serializable]
    public class AttackTarget
    {
        public AttackTarget()
        {
            TurnType = TurnType.None;
            StartDirection = UnitDirections.None;
        }

        public SHUnit Unit { get; set; }
        public SHDoor Door { get; set; }
        public bool Killed { get; set; }
        public bool Defended { get; set; }
        public bool Wounded { get; set; }

        /// <summary>
        /// The turn the target made to face its attacker, None when it did not turn.
        /// </summary>
        public TurnType TurnType { get; set; }

        /// <summary>
        /// The target's facing before that turn.
        /// </summary>
        public UnitDirections StartDirection { get; set; }

        public bool IsUnit()
        {
            return Unit != null;
        }

        public bool IsDoor()
        {
            return Door != null;
        }

        public bool IsObjectUnit()
        {
            return Unit != null && Unit.ObjectUnit;
        }

        /// <summary>
        /// A unit standing on a ladder tile.
        /// </summary>
        public bool IsOnLadder()
        {
            return Unit != null && !Unit.IsFree() && Unit.SafeTile.IsLadder();
        }
    }
}
