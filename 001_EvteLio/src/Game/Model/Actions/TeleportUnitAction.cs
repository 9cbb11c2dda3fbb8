/*
 * Moves a unit to a chosen tile for a fixed AP cost, then sets its facing and reruns the model's
 * involuntary reveal checks. The unit and tile are held as ids and looked up through the model
 * singletons whenever Execute runs.
 */
using System;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using System.Runtime.Serialization;

namespace Game.Model.Actions
{
	[Serializable]
	public class TeleportUnitAction : BaseAction, IAction, ISerializable
	{
		private int unitId = -1;
		private int tileId = -1;

		protected TeleportUnitAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public TeleportUnitAction(SHUnit unit, UnitDirections dir, SHTileModel tile)
			: base(unit.OwnerId)
		{
			this.tileId = tile.Id;
			this.unitId = unit.Id;
			this.Direction = dir;
		}

		private UnitDirections Direction
		{
			get;
			set;
		}

		public override GameUnit Unit
		{
			get
			{
				return GameModel.Instance.GetUnit(unitId);
			}
		}
		public SHTileModel Tile
		{
			get { return SHModel.Instance.GetTile(tileId); }
		}

		public override void Execute()
		{
			SHUnit unit = Unit as SHUnit;
			unit.RemoveAP(GameConstants.TeleportUnitAPCost);
			unit.SafeTile.RemoveUnit(unit);

			Tile.PoseUnit(unit);
			// UnitDirections.None means no facing was chosen, so GameUnit.RandomDirection picks
			// one; the event below records whichever facing results.
			unit.Direction = Direction == UnitDirections.None ? GameUnit.RandomDirection : Direction;
			// The reveal checks run after the unit is posed on its new tile, so they see its new
			// position and facing.
			SHModel.Instance.CheckInvoluntaryRevealing();
			SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();
			Combat.ActionResolver.ResultEvents.Add(new TeleportUnitEvent(unit, unit.Direction));
		}
	}
}
