using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;

/// <summary>
/// Blip reveal action
/// </summary>
namespace Game.Model.Actions
{
	/// <summary>
	/// Action that turns a blip into its real units, either by choice (voluntary) or when spotted
	/// (involuntary).
	/// </summary>
	[Serializable]
	public class BlipRevealAction : BaseAction
	{
		private readonly int unitId; // Id of model unit doing the action
		private readonly bool voluntary; // true if it's a voluntary reveal action and false if it's an involuntary reveal action
		private Boolean broodlord; // at voluntary reveal, this flag signals whether a broodlord or a brood have to be placed!


		/// <summary>
		/// Only tileIds goes through the custom serialization; the deserializing constructor
		/// restores nothing else, so unitId, voluntary and broodlord keep their defaults there.
		/// </summary>
		[CustomSerialized]
		private List<Int32> tileIds; // list of tiles we place when we voluntarily reveal the blip.
									 // Computed by client app, server checks the result against the placement rules and updates the model

		protected BlipRevealAction(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			tileIds = SerializationHelper.DeserializeList<Int32>(info, "tileIds");
		}

		public BlipRevealAction(GameUnit unit, bool voluntary)
			: base(unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.voluntary = voluntary;
		}

		/// <summary>
		/// Voluntary reveal with a client-chosen placement; a null list yields an empty tileIds,
		/// which AreTilesPlaceableVoluntary refuses, as there is no tile to place the units on.
		/// </summary>
		public BlipRevealAction(GameUnit unit, List<SHTileModel> tilesToPlace)
			: base(unit.OwnerId)
		{
			this.unitId = unit.Id;
			tileIds = new List<Int32>();

			if (tilesToPlace != null)
			{
				foreach (SHTileModel tile in tilesToPlace)
				{
					tileIds.Add(tile.Id);
				}
			}

			voluntary = true;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			SerializationHelper.SerializeList<Int32>(info, "tileIds", tileIds);
		}

		public override GameUnit Unit
		{
			get { return GameModel.Instance.GetUnit(this.unitId); }
		}

		public SHUnit SHUnit
		{
			get { return Unit as SHUnit; }
		}

		public bool Voluntary
		{
			get { return voluntary; }
		}

		public bool Broodlord
		{
			get { return broodlord; }
			set { broodlord = value; }
		}

		/// <summary>
		/// The blip tile always comes first; neighbours are added only when more than one unit
		/// remains or the blip tile is occupied. A count of zero returns an empty list.
		/// </summary>
		public static ArrayList GetTilesToPlaceVoluntary(SHTileModel blipTile, int remainToPlaceCount)
		{
			ArrayList freeTiles = new ArrayList();

			if (remainToPlaceCount == 0)
			{
				return freeTiles;
			}

			freeTiles.Add(blipTile); // first the blip tile

			Dictionary<Int32, SHTileModel> marineLosTiles = ActionHelper.Instance.GetMarinesLosTiles();

			if (remainToPlaceCount > 1 || !blipTile.IsEmpty())
			{
				// then tiles around the blip
				foreach (SHTileModel neighbour in blipTile.GetNeighbours())
				{
					if (!neighbour.CanPlaceUnit())
					{
						continue;
					}

					// Units never cross between air ducts and normal floor, in either direction.
					if ((blipTile.IsAirDuct && !neighbour.IsAirDuct) || (!blipTile.IsAirDuct && neighbour.IsAirDuct))
					{
						continue;
					}

					// Voluntary placement may not land in marine line of sight; the involuntary
					// variant has no such check.
					if (marineLosTiles.ContainsKey(neighbour.Id))
					{
						continue;
					}

					if (!neighbour.IsAccessible(blipTile, TileAccessFlags.TestObjects | TileAccessFlags.TestFlame | TileAccessFlags.TestDoors))
					{
						continue;
					}

					freeTiles.Add(neighbour);
				}
			}

			return freeTiles;
		}

		/// <summary>
		/// Same as the voluntary search but without the line-of-sight filter; neighbours are
		/// considered only when capacity is above 1.
		/// </summary>
		private static ArrayList GetTilesToPlaceInvoluntary(SHTileModel blipTile, Int32 capacity)
		{
			ArrayList freeTiles = new ArrayList();

			freeTiles.Add(blipTile); // first the blip tile

			if (capacity > 1)
			{
				// then tiles around the blip
				foreach (SHTileModel neighbour in blipTile.GetNeighbours())
				{
					if (!neighbour.CanPlaceUnit())
					{
						continue;
					}

					if ((blipTile.IsAirDuct && !neighbour.IsAirDuct) || (!blipTile.IsAirDuct && neighbour.IsAirDuct))
					{
						continue;
					}

					if (!neighbour.IsAccessible(blipTile, TileAccessFlags.TestObjects | TileAccessFlags.TestFlame | TileAccessFlags.TestDoors))
					{
						continue;
					}

					freeTiles.Add(neighbour);
				}
			}

			return freeTiles;
		}

		/// <summary>
		/// A free unit reveals through its lurk zone; otherwise the AI path places on client-chosen
		/// tiles and the human path hands placement to a BlipRevealPhase.
		/// </summary>
		public override void Execute()
		{
			SHUnit unit = this.SHUnit;

			if (voluntary)
			{
				if (unit.IsFree())
				{
					this.ExecuteLurkZone();
				}
				else
				{
					if (unit.Controller == UnitControllerType.AI)
					{
						this.ExecuteVoluntaryAI();
					}
					else
					{
						this.ExecuteVoluntary();
					}
				}
			}
			else
			{
				this.ExecuteInvoluntary();
			}
		}

		private void ExecuteVoluntary()
		{
			SHUnit unit = this.SHUnit;

			if (!unit.CanGo())
			{
				Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
				return;
			}

			// A voluntary reveal needs the blip's full AP.
			if (unit.AP < unit.MaxAP)
			{
				Debug.LogError("Blip cannot reveal voluntary when it has not the full AP !");
				Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
				return;
			}

			SHTileModel blipTile = unit.SafeTile;
			// The blip leaves its tile before the phase starts so the revealed units can be placed
			// on that tile.
			blipTile.RemoveUnit(unit);

			List<SHUnit> unitsToPlace = null;

			if (!broodlord)
			{
				unitsToPlace = SHModel.Instance.GetAllUnitsForBlip(unit);
			}
			else
			{
				// we remove all brood summoned by this blip
				SHModel.Instance.DetachUnitsForBlip(unit);

				unitsToPlace = new List<SHUnit>();

				SHUnit broodlord = SHModel.Instance.AddBroodlord(unit);
				unitsToPlace.Add(broodlord);

				// the reveal of the broodlords reveals all the other broodlords
				SHModel.Instance.GenestealerData.BroodlordRevealed = true;
			}

			foreach (SHUnit unitToPlace in unitsToPlace)
			{
				unitToPlace.ResetAP(false);
			}

			unit.SetAP(0);

			// in this order
			Combat.TurnController.UnitRemoveAPQueued(unit);
			unit.KillUnit();
			SHModel.Instance.SetPhase(new BlipRevealPhase(unit, blipTile, broodlord));

			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

		/// <summary>
		/// Every requested id must exist, be allowed for this blip, and appear once; a duplicate id
		/// fails the check.
		/// </summary>
		private bool AreTilesPlaceableVoluntary(SHTileModel blipTile)
		{
			if (tileIds == null || tileIds.Count == 0 || blipTile == null)
			{
				return false;
			}

			// The requested count drives the neighbour search, so asking for a single tile on an
			// empty blip tile allows only the blip tile itself.
			ArrayList allowedTiles = GetTilesToPlaceVoluntary(blipTile, tileIds.Count);
			HashSet<Int32> seenIds = new HashSet<Int32>();
			foreach (Int32 tileId in tileIds)
			{
				SHTileModel tile = SHModel.Instance.GetTile(tileId);
				if (tile == null || !allowedTiles.Contains(tile) || !seenIds.Add(tileId))
				{
					return false;
				}
			}

			return true;
		}

		private void ExecuteVoluntaryAI()
		{
			SHUnit unit = this.SHUnit;

			if (!AreTilesPlaceableVoluntary(unit.SafeTile))
			{
				Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
				return;
			}

			List<SHUnit> placedUnits = new List<SHUnit>();

			List<SHUnit> unitsToPlace = null;
			if (!broodlord)
			{
				unitsToPlace = SHModel.Instance.GetAllUnitsForBlip(unit);
			}
			else
			{
				// we remove all brood summoned by this blip
				SHModel.Instance.DetachUnitsForBlip(unit);

				unitsToPlace = new List<SHUnit>();

				SHUnit broodlord = SHModel.Instance.AddBroodlord(unit);
				unitsToPlace.Add(broodlord);

				// the reveal of the broodlords reveals all the other broodlords
				SHModel.Instance.GenestealerData.BroodlordRevealed = true;
			}

			unit.SetAP(0);

			// in this order
			Combat.TurnController.UnitRemoveAPQueued(unit);
			unit.KillUnit();

			// show the unit hiding - DO IT BEFORE ALL !!!! otherwise the units are already on the map and revealed by marines => crash
			Combat.ActionResolver.ResultEvents.Add(new PoseUnitEvent(unit));
			Combat.ActionResolver.ResultEvents.Add(new BlipRevealedEvent(unit, unit.SafeTile, this.broodlord));

			// put each unit on its tile
			foreach (Int32 tileId in this.tileIds)
			{
				// Surplus tile ids beyond the units available are ignored; surplus units stay
				// unplaced.
				if (unitsToPlace.Count == 0)
				{
					break;
				}

				SHTileModel tile = SHModel.Instance.GetTile(tileId);

				SHUnit unitToPlace = unitsToPlace[0];
				unitsToPlace.RemoveAt(0);

				unitToPlace.ResetAP(false);
				tile.PoseUnit(unitToPlace);

				unitToPlace.Direction = CalculateVoluntaryRevealDirection(unitToPlace);

				unitToPlace.AIData.State = Game.AI.AIUnitState.Enraged;
				unitToPlace.AIData.Group = unit.AIData.Group; // keep same group white the blip

				placedUnits.Add(unitToPlace);

				Combat.ActionResolver.ResultEvents.Add(new PoseUnitEvent(unitToPlace, tile));
			}
		}

		private void ExecuteInvoluntary()
		{
			SHUnit unit = this.SHUnit;
			SHTileModel blipTile = unit.SafeTile;
			// The revealed units keep full AP only when the blip was untouched this turn and the
			// genestealer side is playing; otherwise they get 0 AP.
			Boolean thisAPLeft = unit.AP == unit.MaxAP;
			Boolean localPlayerTurn = Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction2;

			blipTile.RemoveUnit(unit);

			// show the unit hiding - DO IT BEFORE ALL !!!! otherwise the units are already on the map and revealed by marines => crash
			Combat.ActionResolver.ResultEvents.Add(new PoseUnitEvent(unit));
			Combat.ActionResolver.ResultEvents.Add(new BlipRevealedEvent(unit, blipTile));

			ArrayList tilesToPlace = GetTilesToPlaceInvoluntary(blipTile, unit.BlipCapacity);
			ArrayList filteredTilesToPlace = null;
			// With just the blip tile there is nothing to rank, so filtering is skipped.
			if (tilesToPlace.Count > 1)
			{
				filteredTilesToPlace = FilterInvoluntaryTiles(tilesToPlace, blipTile, unit.BlipCapacity);
			}
			else
			{
				filteredTilesToPlace = tilesToPlace;
			}

			List<SHUnit> placedUnits = new List<SHUnit>();

			List<SHUnit> unitsToPlace = SHModel.Instance.GetAllUnitsForBlip(unit);

			foreach (SHTileModel tileToPlace in filteredTilesToPlace)
			{
				// Assumes the blip has at least as many units as filtered tiles; fewer would make
				// this index throw.
				SHUnit unitToPlace = unitsToPlace[0];
				unitsToPlace.RemoveAt(0);

				if (localPlayerTurn && thisAPLeft)
				{
					unitToPlace.ResetAP(false);
				}
				else
				{
					unitToPlace.SetAP(0);
				}

				tileToPlace.PoseUnit(unitToPlace);

				unitToPlace.Direction = GameUnit.RandomDirection;

				if (unitToPlace.AIData != null)
				{
					unitToPlace.AIData.State = Game.AI.AIUnitState.Enraged;
					unitToPlace.AIData.Group = unit.AIData.Group; // keep same group white the blip
				}

				placedUnits.Add(unitToPlace);

				Combat.ActionResolver.ResultEvents.Add(new PoseUnitEvent(unitToPlace, tileToPlace));
			}

			// Only the active unit of the genestealer turn has queued AP to drop.
			if (localPlayerTurn && Combat.TurnController.GetCurrentUnit() == unit)
			{
				// in this order
				unit.SetAP(0);
				Combat.TurnController.UnitRemoveAPQueued(unit);
			}
			unit.KillUnit();

			// Overwatch is checked after every unit is placed and the blip is dead, so each placed
			// unit can be shot at.
			foreach (SHUnit placedUnit in placedUnits)
			{
				List<AttackEvent> attackEvents;
				placedUnit.CheckOverwatchAttacksOnMe(true, out attackEvents);
			}

			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

		/// <summary>
		/// Faces the accessible neighbour closest to a marine; if none is accessible, a random
		/// direction is used.
		/// </summary>
		private UnitDirections CalculateVoluntaryRevealDirection(SHUnit unit)
		{
			SHTileModel tile = unit.SafeTile;

			// we take for direction the tile which is the most near from marines but not occupied
			// we want to not keep directions like 7 or None
			UnitDirections minDirection = UnitDirections.None;
			// Starts above any real distance so the first accessible neighbour always wins.
			Double minDistance = Int32.MaxValue;

			foreach (UnitDirections direction in Enum.GetValues(typeof(UnitDirections)))
			{
				if (direction == UnitDirections.None)
				{
					continue;
				}

				SHTileModel neighbour = tile.GetTileInDirection(direction);

				if (neighbour == null || !neighbour.IsAccessible(tile, TileAccessFlags.TestObjects | TileAccessFlags.TestFlame | TileAccessFlags.TestDoors))
				{
					continue;
				}

				Double distance = ActionHelper.Instance.EstimateDistanceToClosestMarine(neighbour, false);

				if (distance < minDistance)
				{
					minDistance = distance;
					minDirection = direction;
				}
			}

			if (minDirection == UnitDirections.None)
			{
				minDirection = GameUnit.RandomDirection;
			}

			return minDirection;
		}

		/// <summary>
		/// Revealing into a lurk zone needs no tiles: all units go into the zone with full AP and
		/// the first one is selected.
		/// </summary>
		private void ExecuteLurkZone()
		{
			SHUnit unit = this.SHUnit;
			LurkPlace lurkZone = unit.LurkPlace;

			List<SHUnit> unitsToPlace = null;
			if (!broodlord)
			{
				unitsToPlace = SHModel.Instance.GetAllUnitsForBlip(unit);
			}
			else
			{
				// we remove all brood summoned by this blip
				SHModel.Instance.DetachUnitsForBlip(unit);

				unitsToPlace = new List<SHUnit>();

				SHUnit broodlord = SHModel.Instance.AddBroodlord(unit);
				unitsToPlace.Add(broodlord);

				// the reveal of the broodlords reveals all the other broodlords
				SHModel.Instance.GenestealerData.BroodlordRevealed = true;
			}

			foreach (SHUnit unitToPlace in unitsToPlace)
			{
				unitToPlace.ResetAP(false);
				lurkZone.PlaceUnit(unitToPlace);

				if (unit.Controller == UnitControllerType.AI)
				{
					unitToPlace.AIData.Group = unit.AIData.Group;
					unitToPlace.AIData.State = Game.AI.AIUnitState.Enraged;
				}
			}

			lurkZone.RemoveUnit(unit);
			unit.KillUnit();

			// Throws if the blip produced no units.
			SHTurnController.Instance.SelectUnitQueued(unitsToPlace[0], true);

			// send the global refresh behind the PlaceUnitEvent
			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

		public override Boolean IsUndoable() { return true; }

		/// <summary>
		/// Removes tiles from list so that the more distant from marine units are first, and we save only the tiles equal to capacity. For example, if at the beginning,
		/// blip is at 4 tiles of marines, and blip has capacity of 3, it will keep only 3 tiles
		/// 
		/// this function is hard to test
		/// </summary>
		private static ArrayList FilterInvoluntaryTiles(ArrayList tiles, SHTileModel blipTile, Int32 capacity)
		{
			ArrayList filteredTiles = new ArrayList();

			// the blip tile is obviously always present
			filteredTiles.Add(blipTile);

			List<InvoluntaryTileStructure> distancedTiles = new List<InvoluntaryTileStructure>();
			foreach (SHTileModel tile in tiles)
			{
				if (tile == blipTile)
				{
					continue;
				}

				Double distance = ActionHelper.Instance.EstimateDistanceToClosestMarine(tile, false);
				InvoluntaryTileStructure itf = new InvoluntaryTileStructure(tile, distance);
				distancedTiles.Add(itf);
			}

			// Sorted by descending distance, so the farthest tiles from marines are kept first.
			distancedTiles.Sort(new TileByDistanceComparer());

			// Count starts at 1 for the blip tile; with capacity 3 two neighbours are added.
			// Capacity 1 never matches here, but this method is only reached with more than one
			// candidate tile.
			Int32 count = 1;
			foreach (InvoluntaryTileStructure itf in distancedTiles)
			{
				count++;
				filteredTiles.Add(itf.Tile);
				if (count == capacity)
				{
					break;
				}
			}

			return filteredTiles;
		}

		private class InvoluntaryTileStructure
		{
			private readonly Double distance;
			private readonly SHTileModel tile;

			public InvoluntaryTileStructure(SHTileModel tile, Double distance)
			{
				this.tile = tile;
				this.distance = distance;
			}

			public Double Distance
			{
				get { return distance; }
			}

			public SHTileModel Tile
			{
				get { return tile; }
			}
		}

		private class TileByDistanceComparer : IComparer<InvoluntaryTileStructure>
		{
			public TileByDistanceComparer()
			{
			}

			/// <summary>
			/// The difference is rounded, so tiles less than half a tile apart compare equal and
			/// keep no guaranteed order.
			/// </summary>
			public Int32 Compare(InvoluntaryTileStructure x, InvoluntaryTileStructure y)
			{
				return Convert.ToInt32(Math.Round(y.Distance - x.Distance));
			}
		}
	}
}
