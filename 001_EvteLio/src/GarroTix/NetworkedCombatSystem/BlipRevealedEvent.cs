/*
 * Records a revealed blip: the unit, whether it reveals as a broodlord, and the tile it appears
 * on, which is kept only as the tile's id.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class BlipRevealedEvent : BaseEvent, IResultEvent 
	{
		#region Serialization

		protected BlipRevealedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public BlipRevealedEvent(Model.SHUnit unit, SHTileModel tile)
            : this(unit, tile, false)
		{ }

	    public BlipRevealedEvent(Model.SHUnit unit, SHTileModel tile, bool broodlord)
	    {
	        Unit = unit;
            // Only the id is stored, so tile must be non-null here, and RevealTile looks the id up
            // again in the current SHModel instance on every read.
            revealTileId = tile.Id;
	        Broodlord = broodlord;
	    }

        public bool Broodlord { get; private set; }

		public Model.SHUnit Unit { get; private set; }

		private int revealTileId = -1;
		public SHTileModel RevealTile
		{
			get { return Model.SHModel.Instance.GetTile(revealTileId); }
		}
	}
}
