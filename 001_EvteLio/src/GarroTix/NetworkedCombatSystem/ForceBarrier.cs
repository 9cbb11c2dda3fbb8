/*
 * A level object that blocks sight and movement and can never be used; its constructor sets both
 * flags, then has its tile recompute object blocks unless IsFree reports it free.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Full block level object that blocks line of sight and movement.
    /// </summary>
	[Serializable]
    public class ForceBarrier : LevelObject
    {
        protected ForceBarrier(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        
        }

        public ForceBarrier()
		{
			blockLOS = true;
			blockMovement = true;

            UpdateBlockages();
		}

        private void UpdateBlockages()
        {
            if (!IsFree())
            {
                Tile.RecalculateObjectBlocks();
            }
        }

		public SHTileModel Tile
		{
            // Yields null when the base tile is not an SHTileModel.
            get { return base.Tile as SHTileModel; }
		}

		public override bool CanBeUsed (GameUnit gameUnit, UnitDirections dir)
		{
			return false;
		}
	}
}
