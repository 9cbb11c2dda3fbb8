/*
 * Represents one step of a unit's route in an A* search over the tile grid. Each node records the
 * tile, facing, turn taken, move cost and whether a door is opened, plus overwatch, unjam,
 * free-shot and picked-object data that other code attaches later. GetSuccessors expands a node
 * into up to ten neighbours, and each is priced by EstimateMove through TestAccess and
 * CheckTurnNeeded. SHPathfinder.Instance must already hold the unit, start and end tiles and
 * line-of-sight tiles, and SHModel.Instance must be loaded, because tiles and the grid are looked
 * up there.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class GamePathNode : AStarNode, ISerializable
	{
		#region Data
		[NonSerialized]
        private GamePathNode gameGoalNode = null;
		[NonSerialized]
		private bool usedForTurn = false;
		[NonSerialized]
		private bool usedForLadder = false;
		[NonSerialized]
		private SHTileModel tile = null;
		[NonSerialized]
		private GridModel gameGrid = null;
		
		/// <summary>
		/// tileId is the only link to the tile kept as data; the Tile property resolves it on
		/// demand, and it stays -1 until the public constructor sets it.
		/// </summary>
		private int tileId = -1;
		private UnitDirections direction = UnitDirections.None;
		private TurnType turn = TurnType.None;
		private bool freeTurn = false;
		private int moveCost = 0;
		private bool openDoor = false;
		private bool movementCancelled = false;
		private UnitVisibility genestealerVisibility = UnitVisibility.Hidden;
		private bool overwatchAfterTurn = false;
		private bool overwatchAfterMove = false;
		private bool unjamAfterTurn = false;
		private bool unjamAfterMove = false;
		[CustomSerializedAttribute]
		private List<AttackEvent> overwatchEventsAfterTurn;
		[CustomSerializedAttribute]
		private List<AttackEvent> overwatchEventsAfterMove;
		private AttackEvent freeShotAfterTurn = null;
		private AttackEvent freeShotAfterMove = null;
		private SHUnit pickedObject = null;
		#endregion Data
		
		#region Constructor
		/// <summary>
		/// Deserialization constructor: the base restores its own data first, then the two lists
		/// are read under the same keys that GetObjectData writes, so the key strings in both
		/// places must stay identical.
		/// </summary>
		protected GamePathNode(SerializationInfo info, StreamingContext context) : base (info, context)
		{
			overwatchEventsAfterTurn = SerializationHelper.DeserializeList<AttackEvent>(info, "overwatchEventsAfterTurn");
			overwatchEventsAfterMove = SerializationHelper.DeserializeList<AttackEvent>(info, "overwatchEventsAfterMove");
		}

        /// <summary>
        /// tile must not be null because its Id is read; addCost goes into the base preference
        /// field, kept apart from the cost passed to the base.
        /// </summary>
        public GamePathNode(SHTileModel tile, AStarNode AParent, AStarNode AGoalNode, double cost, int moveCost, double addCost, TurnType turn, UnitDirections dir, bool hasFreeTurn, bool openDoor) : base (AParent, cost)
		{
			this.tileId = tile.Id;
			this.turn = turn;
			this.direction = dir;
			this.freeTurn = hasFreeTurn;
			this.openDoor = openDoor;
			this.preference = addCost;
			this.moveCost = moveCost;
			this.UsedForTurn = false;
			this.GoalNode = AGoalNode;
		}
		#endregion Constructor
		
		#region ISerializable Members
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			
			SerializationHelper.SerializeList<AttackEvent>(info, "overwatchEventsAfterTurn", overwatchEventsAfterTurn);
			SerializationHelper.SerializeList<AttackEvent>(info, "overwatchEventsAfterMove", overwatchEventsAfterMove);
		}
		#endregion ISerializable Members

		#region Properties
		public GamePathNode GameGoalNode
		{
			get
			{
				if (gameGoalNode == null)
				{
					gameGoalNode = this.GoalNode as GamePathNode;
				}
				return gameGoalNode;
			}
		}
		
		public SHTileModel Tile
		{
			get
			{
				// The first access after construction or deserialization looks the tile up by
				// tileId in SHModel.Instance, and later calls reuse it.
				if (tile == null)
				{
					tile = SHModel.Instance.GetTile(tileId);
				}
				return tile;
			}
		}
		
		protected GridModel GameGrid
		{
			get
			{
				if (gameGrid == null)
				{
					gameGrid = SHModel.Instance.Grid;
				}
				return gameGrid;
			}
		}
		
		public bool FreeTurn
		{
			get
			{
				return freeTurn;
			}
		}
		
		public bool MovementCancelled
		{
			get
			{
				return movementCancelled;
			}
		}
		
		public void CancelMovement()
		{
			movementCancelled = true;
		}
		
		public SHUnit PickedObject
		{
			get
			{
				return pickedObject;
			}
		}
		
		public void SetPickedObject(SHUnit unit)
		{
			pickedObject = unit;
		}
		
		public UnitVisibility GenestealerVisibility
		{
			get
			{
				return genestealerVisibility;
			}
			set
			{
				genestealerVisibility = value;
			}
		}
		
		public bool OverwatchAfterMove
		{
			get
			{
				return overwatchAfterMove;
			}
		}
		
		public bool OverwatchAfterTurn
		{
			get
			{
				return overwatchAfterTurn;
			}
		}
		
		public List<AttackEvent> OverwatchEventsAfterMove
		{
			get
			{
				return overwatchEventsAfterMove;
			}
		}
		
		public List<AttackEvent> OverwatchEventsAfterTurn
		{
			get
			{
				return overwatchEventsAfterTurn;
			}
		}
		
		public AttackEvent FreeShotAfterMove
		{
			get
			{
				return freeShotAfterMove;
			}
			set
			{
				freeShotAfterMove = value;
			}
		}
		
		public AttackEvent FreeShotAfterTurn
		{
			get
			{
				return freeShotAfterTurn;
			}
			set
			{
				freeShotAfterTurn = value;
			}
		}
		
		public bool UsedForLadder
		{
            get
            {
                return usedForLadder;
            }
            set
            {
                usedForLadder = value;
            }
		}
		
		public bool UsedForTurn
		{
			get
			{
				return usedForTurn;
			}
			set
			{
				usedForTurn = value;
			}
		}
		
		public bool UnjamAfterTurn
		{
			get
			{
				return unjamAfterTurn;
			}
		}
		
		public bool UnjamAfterMove
		{
			get
			{
				return unjamAfterMove;
			}
		}
		#endregion Properties
		
		#region Public				
		/// <summary>
		/// For AfterTurn or AfterMove, a null or empty list is logged and ignored, leaving earlier
		/// state as it was. Otherwise the matching flag is raised and the list reference is stored,
		/// not copied. None changes nothing.
		/// </summary>
		public void SetOverwatchEvents(List<AttackEvent> events, OverwatchType owtype)
		{
			if (owtype != OverwatchType.None && events == null)
			{
				Debug.LogError("Setting overwatch events for the " + owtype + " but the events == null !");
				return;
			}
			if (owtype != OverwatchType.None && events.Count == 0)
			{
				Debug.LogError("Setting overwatch events for the " + owtype + " but the events.Count == 0 !");
				return;
			}
			if (owtype == OverwatchType.AfterTurn)
			{
				overwatchAfterTurn = true;
				overwatchEventsAfterTurn = events;
			}
			else if (owtype == OverwatchType.AfterMove)
			{
				overwatchAfterMove = true;
				overwatchEventsAfterMove = events;
			}
		}
		
		public void SetAutoUnjam(OverwatchType owtype)
		{
			if (owtype == OverwatchType.AfterTurn)
			{
				unjamAfterTurn = true;
			}
			else if (owtype == OverwatchType.AfterMove)
			{
				unjamAfterMove = true;
			}
		}
		
		public bool HasOverwatchEvents()
		{
			return overwatchAfterMove || overwatchAfterTurn;
		}
		
		/// <summary>
		/// Builds a fresh list on each call, with after-turn events first and then after-move
		/// events, taking a phase only when its flag is set. With no overwatch it returns an empty
		/// list, not null.
		/// </summary>
		public List<AttackEvent> GetAllOverwatchEvents()
		{
			List<AttackEvent> allOWEvents = new List<AttackEvent>();
			if (overwatchAfterTurn)
			{
				allOWEvents.AddRange(overwatchEventsAfterTurn);
			}
			if (overwatchAfterMove)
			{
				allOWEvents.AddRange(overwatchEventsAfterMove);
			}
			return allOWEvents;
		}
		
		public int MoveCost
		{
			get
			{
				return moveCost;
			}
		}

		public bool OpenDoor
		{
			get
			{
				return openDoor;
			}
		}
		
		public UnitDirections Direction
		{
			get
			{
				return direction;
			}
		}
		
		public TurnType Turn
		{
			get
			{
				return turn;
			}
		}
		
		public int IPos
		{
			get
			{
				return Tile.IPos;
			}
		}
		
		public int JPos
		{
			get
			{
				return Tile.JPos;
			}
		}
		
		/// <summary>
		/// Convert.ToInt32 rounds to the nearest integer rather than truncating. Every step adds a
		/// whole-number totalCost to Cost, so a parent with Cost 2 plus a step of 1 gives AP 3.
		/// </summary>
		public int AP
		{
			get
			{
				return Convert.ToInt32(Cost);
			}
		}

        /// <summary>
        /// Two nodes count as the same state when they share tile coordinates; facing and free-turn
        /// state are not compared.
        /// </summary>
        public override bool IsSameState(AStarNode ANode)
        {
            if (ANode == null)
            {
                return false;
            }

            GamePathNode node = ANode as GamePathNode;
            return ((node.IPos == this.IPos) && (node.JPos == this.JPos));
        }

        /// <summary>
        /// Sets the goal estimate: the grid distance when both tiles share a floor, SHTileModel's
        /// cross-floor distance otherwise, and 0 when no goal node is set.
        /// </summary>
        public override void Calculate()
        {
            if (this.GoalNode != null)
            {
                GamePathNode target = this.GoalNode as GamePathNode;                
                if (this.Tile.Floor == (target).Tile.Floor)
                {
                    this.GoalEstimate = GridModel.SquarePointDistance(this.Tile, target.Tile);
                }
                else
                {
                    this.GoalEstimate = SHTileModel.GetDifferentFloorTilesDistance(this.Tile, target.Tile);
                }
            }
            else
            {                
                this.GoalEstimate = 0d;
            }
        }        
        
        /// <summary>
        /// Clears the caller's list, then tries the four straight neighbours, the four diagonals,
        /// and the tiles linked above and below. Candidates off the grid or rejected by
        /// EstimateMove are simply not added.
        /// </summary>
        public override void GetSuccessors(ArrayList ASuccessors)
        {
			ASuccessors.Clear();

			InternalAddSuccessor(ASuccessors, this.IPos, this.JPos - 1);
			InternalAddSuccessor(ASuccessors, this.IPos, this.JPos + 1);
			InternalAddSuccessor(ASuccessors, this.IPos - 1, this.JPos);
			InternalAddSuccessor(ASuccessors, this.IPos + 1, this.JPos);
			InternalAddSuccessor(ASuccessors, this.IPos - 1, this.JPos - 1);
			InternalAddSuccessor(ASuccessors, this.IPos + 1, this.JPos + 1);
			InternalAddSuccessor(ASuccessors, this.IPos - 1, this.JPos + 1);
			InternalAddSuccessor(ASuccessors, this.IPos + 1, this.JPos - 1);
			
			if (this.Tile.UpTile != null)
			{
				InternalAddSuccessor(ASuccessors, this.Tile.UpTile.IPos, this.Tile.UpTile.JPos);
			}
			if (this.Tile.DownTile != null)
			{
				InternalAddSuccessor(ASuccessors, this.Tile.DownTile.IPos, this.Tile.DownTile.JPos);
			}
        }
        
		/// <summary>
		/// oneTileMove is true only when this node is the pathfinder's start tile and the candidate
		/// is its end tile, so the whole move is one step, which CheckTurnNeeded handles
		/// differently.
		/// </summary>
		private void InternalAddSuccessor(ArrayList ASuccessors, int i, int j)
		{
			SHTileModel startTile = SHPathfinder.Instance.StartTile;
			SHTileModel endTile = SHPathfinder.Instance.EndTile;
			
			if (i >= 0 && i < GameGrid.M && j >= 0 && j < GameGrid.N)
			{
				SHTileModel otherTile = GameGrid.GetTile(i, j) as SHTileModel;
				double totalCost;
				double addCost;
				int moveCost;
				TurnType turnType;
				UnitDirections newDir;
				bool newFreeTurn; 
				bool openDoor;
				bool oneTileMove = (startTile == this.Tile && endTile == otherTile);
				SHUnit unit = SHPathfinder.Instance.Unit;
				bool unitObjectUnit = (unit != null) ? unit.ObjectUnit: false;
				bool moveOk = EstimateMove(
						unit, unitObjectUnit,
						this, otherTile, oneTileMove, SHPathfinder.Instance.LosTiles,
						out
						totalCost, out moveCost, out addCost, out turnType, out newDir, out newFreeTurn, out openDoor);
				if (!moveOk)
				{
					return;
				}
				// The child's cost is the parent's accumulated Cost plus this step's totalCost,
				// and the child inherits the same goal node.
				GamePathNode newSuccessor = new GamePathNode(otherTile, this, this.GoalNode, totalCost + this.Cost, moveCost, addCost, turnType, newDir, newFreeTurn, openDoor);
				ASuccessors.Add(newSuccessor);
			}
		}

		/// <summary>
		/// Base step cost is the box distance times the destination's MoveCostFactor; for example,
		/// a neighbour at distance 1 with factor 2 costs 2.
		/// </summary>
		private static int GetSimpleMoveCost(SHTileModel tile1, SHTileModel tile2)
		{
			return tile1.GetBoxDistance(tile2) * tile2.MoveCostFactor;
		}

		/// <summary>
		/// Prices one step from node to destTile, or returns false if it cannot be taken. moveCost
		/// gathers the movement part, totalCost adds turn and door costs on top, and addCost holds
		/// tie-break preferences. For example, a base cost of 1, a turn costing 1 and a door give
		/// totalCost 3, moveCost 1 and addCost 0.1, before any back, ladder, duct or corner extras.
		/// </summary>
		public static bool EstimateMove(
			SHUnit unit, bool unitObjectUnit, GamePathNode node,
			SHTileModel destTile, bool oneTileMove, Dictionary<int, SHTileModel> marineLosTiles,
			out
			double totalCost, out int moveCost, out double addCost, out TurnType turnType, out UnitDirections newDir, out bool newFreeTurn, out bool openDoor)
		{
			// Every out value is set first, so an early false return leaves zeros, no turn and the
			// current facing.
			UnitDirections direction = node.direction;
			bool freeTurn = node.FreeTurn;
			totalCost = 0;
			moveCost = 0;
			addCost = 0;
			turnType = TurnType.None;
			newDir = direction;
			newFreeTurn = false;
			openDoor = false;
			
			SHTileModel thisTile = node.Tile;
			if (destTile == thisTile)
			{
				return false;
			}
			
			bool accessible = TestAccess(unit, thisTile, destTile, marineLosTiles, unitObjectUnit);
			if (!accessible)
			{
				return false;
			}
			
			totalCost = moveCost = GetSimpleMoveCost(thisTile, destTile); // movement cost
			// With no unit, only access and the base cost apply: no doors, turns or surcharges.
			if (unit == null)
			{
				return true;
			}
			
			if (!unitObjectUnit)
			{
				// Object units skip door handling. A closed door that is neither crashed nor open
				// blocks the step when jammed or sealed; otherwise the step opens it, which adds 1
				// to totalCost but not to moveCost.
				SHDoor door = destTile.GetLevelObject<SHDoor>();
				if (door != null && (!door.Crashed && !door.Opened))
				{
					if (door.Jammed || door.Sealed)
					{
						return false;
					}
					openDoor = true;
				}
			}
			
			int turnCost;
			CheckTurnNeeded(unit, direction, freeTurn, thisTile, destTile, oneTileMove, openDoor, out turnType, out newDir, out newFreeTurn, out turnCost);
			if (turnType != TurnType.None)
			{
				totalCost += turnCost; // + turnCost AP
				addCost += 0.1; // choose longer ways where turn is not needed
			}
			if (openDoor)
			{
				totalCost += 1;
			}
			
			if (unit.ClassID != UnitClassID.Blip && !unitObjectUnit && thisTile.IsBack(newDir, destTile))
			{
				moveCost += 1; // move backwards - make the cost more expensive
				totalCost += 1;
			}
			if (!unitObjectUnit && unit.Faction == UnitFaction.Faction1 && thisTile.IsLadder(destTile))
			{
				moveCost += 1; // climbing on ladders
				totalCost += 1;
			}
			// Entering an air duct from outside costs 1 more for every unit kind, while leaving
			// one adds nothing.
			if (!thisTile.IsAirDuct && destTile.IsAirDuct)
			{
				moveCost += 1; 
				totalCost += 1;
			}
			if (thisTile.IsCorner(destTile) && !unitObjectUnit)
			{
				addCost += 0.1; // let evil oponents not step in corners because of defensive bonus
			}
			return true;
		}

		/// <summary>
		/// Decides passability only, and both tiles must be game tiles. Each unit kind gets its own
		/// IsAccessible flags: none with no unit; objects, flame and doors for object units; units,
		/// objects and flame for blips; units and objects, plus flame unless resisted, for the
		/// rest.
		/// </summary>
		private static bool TestAccess(SHUnit unit, SHTileModel thisTile, SHTileModel destTile, Dictionary<int, SHTileModel> marineLosTiles, bool unitObjectUnit)
		{
			if (!thisTile.IsGame || !destTile.IsGame)
			{
				return false;
			}
			
			if (unit == null)
			{
				return thisTile.IsAccessible(destTile, TileAccessFlags.None);
			}
			
			// enemy cannot go between air duct and floor:
			if (
				(destTile.IsAirDuct && !thisTile.IsAirDuct) ||
				(!destTile.IsAirDuct && thisTile.IsAirDuct)
				)
			{
				// A step between duct and floor is refused for Faction1 units, and for any unit
				// when the step is a corner step.
				if (unit.Faction == UnitFaction.Faction1 || thisTile.IsCorner(destTile))
				{
					return false;
				}
			}
			
			if (unitObjectUnit)
			{
				if (
					destTile.Flamed
					||
					(!destTile.IsEmpty() && destTile.Unit.ClassID == UnitClassID.Blip)
					)
				{
					return false;
				}
				
				return thisTile.IsAccessible(destTile, TileAccessFlags.TestObjects | TileAccessFlags.TestFlame | TileAccessFlags.TestDoors);
			}
			
			// Blips also need the destination to pass CanPlaceBlip against the marine
			// line-of-sight tiles.
			if (unit.ClassID == UnitClassID.Blip)
			{
				if (!destTile.CanPlaceBlip(marineLosTiles))
				{
					return false;
				}
				return thisTile.IsAccessible(destTile, TileAccessFlags.TestUnits | TileAccessFlags.TestObjects | TileAccessFlags.TestFlame);
			}

			TileAccessFlags flags = TileAccessFlags.TestUnits | TileAccessFlags.TestObjects;
			// Flame is left out of the test only for a fire-proof unit on Normal or
			// NormalSalamaders flame, or an acid-proof unit on AcidMaw flame. A fire-proof unit
			// without acid-proofing on AcidMaw flame still gets TestFlame.
			if (destTile.Flamed)
			{
				// test for sterile flamed tiles
				if (!unit.FireProof || (destTile.FlameType != FlameType.Normal && destTile.FlameType != FlameType.NormalSalamaders))
				{
					// unit cannot walk over flaming tiles...
					if (!unit.AcidProof || destTile.FlameType != FlameType.AcidMaw)
					{
						flags |= TileAccessFlags.TestFlame;
					}
				}
			}
			
			return thisTile.IsAccessible(destTile, flags);
		}

		/// <summary>
		/// Works out the turn, its AP cost and the resulting facing; blips, object units and ladder
		/// steps never turn. Faction1 prefers left over right at cost 1 and pays 2 for a Turn180.
		/// Other factions pay 1 for a Turn180, and side turns are free unless a door is opened
		/// without a free turn. Cases marked "cannot step" return no turn and cost 0.
		/// </summary>
		private static void CheckTurnNeeded(SHUnit unit, UnitDirections direction, bool freeTurn, SHTileModel thisTile, SHTileModel destTile, bool oneTileMove, bool openDoor, out TurnType turnType, out UnitDirections newDir, out bool newFreeTurn, out int turnCost)
		{
			turnType = TurnType.None;
			newDir = direction;
			newFreeTurn = false;
			turnCost = 0;
			
			if (unit.ClassID == UnitClassID.Blip || unit.ObjectUnit)
			{
				return; // no need for simulation
			}
			
			if (thisTile.IsLadder(destTile))
			{
				return; // can always use ladders; no need to turn
			}
			
			bool canTurnLeft;
			bool canTurnRight;
			bool targetBack;
			bool targetOkDirection;
			thisTile.CheckRelation(destTile, direction, out canTurnLeft, out canTurnRight, out targetBack, out targetOkDirection);
			if (unit.Faction == UnitFaction.Faction1)
			{
				if (!targetOkDirection)
				{
					if (targetBack)
					{
						return; //cannot step in that direction
					}
					if (canTurnLeft)
					{
						turnType = TurnType.Left;
						turnCost = 1;
					}
					else if (canTurnRight)
					{
						turnType = TurnType.Right;
						turnCost = 1;
					}
				}
				else if (!oneTileMove)
				{
					turnType = TurnType.Turn180;
					turnCost = 2;
				}
				else if (targetBack)
				{
					if (!openDoor)
					{
						return; //cannot step in that direction
					}
					if (canTurnLeft)
					{
						turnType = TurnType.Left;
						turnCost = 1;
					}
					else if (canTurnRight)
					{
						turnType = TurnType.Right;
						turnCost = 1;
					}
				}
				else
				{
					if (!openDoor)
					{
						return; //cannot step in that direction
					}
					turnType = TurnType.Turn180;
					turnCost = 2;
				}				
			}
			else
			{
				// Set before any early return, so for these factions newFreeTurn stays true even
				// when no turn is chosen; only the side turn without a door carries the incoming
				// value instead.
				newFreeTurn = true;
				if (!targetOkDirection)
				{
					if (targetBack)
					{
						return; //cannot step in that direction
					}
					if (canTurnLeft || canTurnRight)
					{
						if (oneTileMove && !openDoor)
						{
							return; // for genestealer - cannot go just one tile			
						}
						turnType = canTurnLeft ? TurnType.Left : TurnType.Right;
						if (openDoor)
						{
							// With a door, the turn costs 0 when a free turn is held and 1
							// otherwise, and the next step gets a free turn.
							turnCost = freeTurn ? 0 : 1;
							newFreeTurn = true;
						}
						else
						{
							turnCost = 0; //one turn per move
							newFreeTurn = freeTurn;
						}
					}
				}
				else
				{
					if (oneTileMove && !openDoor)
					{
						return; // for genestealer - cannot go just one tile			
					}
					turnType = TurnType.Turn180;
					turnCost = 1;
					newFreeTurn = true;
				}
			}

			if (turnType != TurnType.None)
			{
				newDir = SHTileModel.Turn(turnType, direction);
			}
		}
		#endregion Public
		
		#region Overrides
		public override string ToString()
		{
			// Reading Tile.Id triggers the lazy tile lookup, so SHModel.Instance must be loaded
			// for ToString as well.
			return string.Format("[GamePathNode: OpenDoor={0}, Direction={1}, Turn={2}, IPos={3}, JPos={4}, Tile={5}, AP={6} FreeTurn={7}] MovementCancelled={8}", OpenDoor, Direction, Turn, IPos, JPos, Tile.Id, AP, FreeTurn, MovementCancelled);
		}
		#endregion Overrides

		#region Enum
		public enum OverwatchType
		{
			None	= 0,
			AfterTurn	= 1,
			AfterMove	= 2
		}
		#endregion Enum
	}
}
