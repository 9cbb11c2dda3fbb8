/*
 * Resolves one placement step according to the current SHModel phase. These steps are: reserving
 * and confirming deploy tiles for Faction1 units, filling a revealed blip, drawing blips from the
 * stack into lurk places, and deploying or entering units during GamePhase. The constructors store
 * only unit and tile ids plus flags, and Unit and Tile resolve those ids against the model each
 * time they are read. Execute picks the branch by phase, and the private helpers move units,
 * switch phases, end turns and append results to Combat.ActionResolver.ResultEvents. The static
 * helpers TerminatorsDeployFinished, PerformStaticDeploy and DeployUnit work without an action
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem;
using System;

using GarroTix.NetworkedCombatSystem.GameActions;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using System.Runtime.Serialization;

namespace Game.Model.Actions
{
	[Serializable]
	public class PlaceUnitAction : BaseAction
	{
		/// <summary>
		/// Ids stay -1 when no unit or tile is given; objects are never stored, only looked up by
		/// these ids on each read of Unit or Tile.
		/// </summary>
		private int unitId = -1;
		private int tileId = -1;
		/// <summary>
		/// True marks a closing step rather than a placement: it ends the deploy, ends the blip
		/// reveal, or ends the enter-from-lurk-zone phase.
		/// </summary>
		private bool confirm;
		/// <summary>
		/// Read only by GSToZonesPlace, where it makes each newly placed blip unit enter the tile
		/// straight away.
		/// </summary>
		private bool placeImmediately;
		/// <summary>
		/// Returned by IsService; set when the action is not a confirm and was built during
		/// PlaceUnitsPhase.
		/// </summary>
		private bool serviceMode;
		
		/// <summary>
		/// Captured once at construction from whether the phase was GamePhase; a phase change
		/// before Execute does not update it.
		/// </summary>
		private bool isUndoable;

		protected PlaceUnitAction(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}

		/// <summary>
		/// Confirm-only action with no unit or tile, so both ids stay -1; for example,
		/// PlaceUnitAction(true) in PlaceUnitsPhase after turn 0 runs EndTerminatorsDeploy.
		/// </summary>
		public PlaceUnitAction(bool confirm)
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{
			this.confirm = confirm;
			
			if (!confirm && SHModel.Instance.IsPhase<PlaceUnitsPhase>())
			{
				this.serviceMode = true;
			}
			
			SetUndoable();
		}
		
	
		/// <summary>
		/// unit may be null, which leaves unitId at -1, but tile is dereferenced unconditionally.
		/// Because confirm was just set to false, the check below depends only on the phase.
		/// </summary>
		public PlaceUnitAction(GameUnit unit, SHTileModel tile, bool placeImmediately)
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{

			this.confirm = false;
			this.placeImmediately = placeImmediately;

			if (unit != null)
			{
				this.unitId = unit.Id;
			}

			this.tileId = tile.Id;
			
			if (!confirm && SHModel.Instance.IsPhase<PlaceUnitsPhase>())
			{
				this.serviceMode = true;
			}
			
			SetUndoable();
		}

		/// <summary>
		/// The tile comes from the unit's lurk place entry point; with a null unit both ids stay
		/// -1. confirm is never set here, so it keeps its default false.
		/// </summary>
		public PlaceUnitAction(SHUnit unit)
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{
			if (unit != null)
			{
				this.unitId = unit.Id;
				this.tileId = unit.LurkPlace.EntryPoint.Id;
			}
		
			if (!confirm && SHModel.Instance.IsPhase<PlaceUnitsPhase>())
			{
				this.serviceMode = true;
			}
			
			SetUndoable();
		}

		public override GameUnit Unit
		{
			get
			{
				return GameModel.Instance.GetUnit(this.unitId);
			}
		}

		/// <summary>
		/// Null when the looked-up unit is not an SHUnit.
		/// </summary>
		public SHUnit SHUnit { get { return Unit as SHUnit; } }

		public SHTileModel Tile
		{
			get
			{
				return SHModel.Instance.GetTile(this.tileId);
			}
		}
		
		public override bool IsUndoable()
		{
			return this.isUndoable;
		}
		
		/// <summary>
		/// Called last by every public constructor, so the phase at creation decides undo support.
		/// </summary>
		private void SetUndoable()
        {
			this.isUndoable = SHModel.Instance.IsPhase<GamePhase>();
        }
		
		public override void Execute()
		{
			// Branch order matters: a confirm during EnterFromLurkZonePhase is handled, but a
			// non-confirm in that phase, or any unlisted phase, falls through to
			// ActionIllegalEvent.
			if (SHModel.Instance.IsPhase<PlaceUnitsPhase>())
			{
				// From turn 1 on, this is tile selection or confirmation; at turn 0 only a
				// Faction1 current player goes straight to finishing the deploy, and otherwise
				// nothing happens and no event is added.
				if (SHTurnController.Instance.CurrentTurn > 0)
				{
					InitialPlace();
				}
				else
				{
					//	marine red terminators deploy
					if (Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1)
						TerminatorsDeployFinished(false);
				}
			}
			else if (SHModel.Instance.IsPhase<BlipRevealPhase>())
			{
				BlipRevealPlace(SHModel.Instance.Phase as BlipRevealPhase);
			}
			else if (SHModel.Instance.IsPhase<PlaceBlipsFromStackPhase>())
			{
				GSToZonesPlace();
			}
			else if (SHModel.Instance.IsPhase<GamePhase>())
			{
				// In GamePhase, Faction1 units are deployed onto Tile; any other unit enters Tile
				// from its lurk place as a manual entry.
				if (SHUnit.Faction == UnitFaction.Faction1)
				{
					DeployTerminator(this.SHUnit, this.Tile);
				}
				else
				{
					EnterFromLurkPlace(this.SHUnit, true);
				}
			}
			else if (confirm && SHModel.Instance.IsPhase<EnterFromLurkZonePhase>())
			{
				EndDeployFromLurkZone();
			}
			else
			{
				Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
			}
		}

		/// <summary>
		/// Poses one random unit of the given squad that is IsFree and has no reserved tile onto a
		/// random free deploy tile; nothing happens when no such unit exists.
		/// </summary>
		private void TeleportRandomUnit(Squad squad)
		{
			ArrayList unitsarray = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1);

			List<SHUnit> units = new List<SHUnit>();
			foreach (SHUnit unit in unitsarray)
			{
				if (!unit.IsFree())
					continue;

				if (unit.TileToDeploy != null)
					continue;

				if (unit.Squad != squad)
					continue;

				units.Add(unit);
			}

			if (units.Count == 0)
				return;

			SHUnit u = units[Combat.Random.Next(units.Count)];

			SHTileModel tileToPose = GetFreeDeployTile();
			if (tileToPose == null)
			{
				Debug.LogError("Cannot find deploy tile to teleport random unit ! Check the level has enough deploy zones !");
				return;
			}
			tileToPose.PoseUnit(u);

			DeployZoneEntity deploy = tileToPose.GetZone<DeployZoneEntity>();
			// A zone direction wins; UnitDirections.None falls back to a random facing.
			UnitDirections zoneDirection = deploy.GetDirection(); 
			if (zoneDirection != UnitDirections.None)
			{
				u.Direction = zoneDirection;
			}
			else
			{
				u.Direction = GameUnit.RandomDirection;
			}
			
			Combat.ActionResolver.ResultEvents.Add(new TerminatorsSpawnEvent(new List<SHUnit> { u }, true, true));
		}

		/// <summary>
		/// Gathers every empty, unreserved tile across all deploy zones, skipping occupied
		/// one-unit-only zones, and picks one uniformly. With 3 free tiles in one zone and 2 in
		/// another, each of the 5 has a 1-in-5 chance. Returns null when none are free.
		/// </summary>
		private SHTileModel GetFreeDeployTile()
		{
			List<SHTileModel> tilesfree = new List<SHTileModel>();

			foreach (DeployZoneEntity deploy in SHModel.Instance.DeployZones)
			{
				if (deploy.OneUnitOnly)
				{
					if (deploy.IsOccupied())
						continue;
				}

				foreach (SHTileModel t in deploy.Tiles)
				{
					if (t.IsEmpty() && t.UnitToDeploy == null)
					{
						tilesfree.Add(t);
					}
				}
			}

			if (tilesfree.Count == 0)
				return null;

			return tilesfree[Combat.Random.Next(tilesfree.Count)];
		}

		/// <summary>
		/// Confirm step of the deploy. Each free Faction1 unit of the current player whose squad is
		/// not in delayed mode is posed on its reserved tile, and the reservation is then cleared
		/// on both the tile and the unit. Units without a reservation are logged and left
		/// undeployed.
		/// </summary>
		private void EndTerminatorsDeploy()
		{
			ArrayList unitsarray = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1);
			List<SHUnit> redTerms = new List<SHUnit>();
			List<Squad> squadsFootUsed = new List<Squad>();
			foreach (SHUnit unit in unitsarray)
			{
				if (!unit.IsFree())
					continue;


				if (unit.Squad.DelayedDeployMode)
					continue;

				if (unit.OwnerId != SHTurnController.Instance.GetCurrentPlayer().Id)
					continue;

				if (unit.TileToDeploy == null)
				{
					Debug.LogError("Clicked End deploy but the unit.TileToDeploy is NULL !! " + unit.Dump());
					continue;
				}

				redTerms.Add(unit);

				DeployZoneEntity deployZone = unit.TileToDeploy.GetZone<DeployZoneEntity>();
				UnitDirections zoneDirection = deployZone.GetDirection();
				if (zoneDirection == UnitDirections.None)
				{
					zoneDirection = GameUnit.RandomDirection;
				}

				DeployUnitInternal(unit, unit.TileToDeploy, zoneDirection);
				unit.TileToDeploy.UnitToDeploy = null;
				unit.TileToDeploy = null;

				// Each squad with a deploy object is recorded once, so that after the loop exactly
				// one random member of that squad receives the weapon kit item.
				if (unit.Squad.DeployObjectId != string.Empty && !squadsFootUsed.Contains(unit.Squad))
					squadsFootUsed.Add(unit.Squad);
			}

			foreach (Squad squad in squadsFootUsed)
			{
				SHUnit closeCombatUnit = Combat.Random.RandomFromList(squad.Units);
				SHUnitItem melle_item = WeaponKitsLoader.Instance.GetWeaponKit(squad.DeployObjectId).CreateItem();
				closeCombatUnit.Container.Add(melle_item);
			}

			// There are three outcomes. After turn 0 the marines turn starts in GamePhase. At turn
			// 0 in co-op with the faction not fully deployed, play moves to the next squad's
			// PlaceUnitsPhase and the turn ends. Otherwise a Faction1 player finishes the deploy.
			if (SHTurnController.Instance.CurrentTurn > 0)
			{
				//	marine turn begins
				SHModel.Instance.MarinesTurnStarts();

				SHModel.Instance.SetPhase(new GamePhase());
			}
			else if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP && !SHModel.Instance.GetGameUnitsDeployed(Combat.TurnController.GetCurrentPlayer().Faction))
			{
				//	didn't finish deploy yet
				Squad nextSquad = GetNextPlayerSquad( Combat.TurnController.GetCurrentPlayer() );
				Combat.ActionResolver.ResultEvents.Add(new SquadChangedEvent(nextSquad.Id));

				SHModel.Instance.SetPhase(new PlaceUnitsPhase(nextSquad));
				SHTurnController.Instance.EndTurn();
			}
			else
			{
				//	marine red terminators deploy
				if (Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1)
					TerminatorsDeployFinished(false);
			}

			//	lurking genes discovery possibility
			List<SHTileModel> ungDiscTiles = SHModel.Instance.GetAllUndiscoveredTiles();
			// Discovery is checked against every alive Faction1 unit, not only those deployed in
			// this call.
			ActionHelper.CheckTilesInUnitsDistance(unitsarray, ungDiscTiles, SHModel.DiscoverTile);

			// The spawn event lists only the units deployed in this call.
			Combat.ActionResolver.ResultEvents.Add(new TerminatorsSpawnEvent(redTerms, false, false));
		}

		/// <summary>
		/// The squad is looked up at current player id + 1, so player 0 maps to Squads[1]. Any
		/// exception from the lookup is logged and null is returned.
		/// </summary>
		private Squad GetNextPlayerSquad( Player currentPlayer)
		{
			Squad nextSquad = null;
			try
			{
				nextSquad = SHModel.Instance.Squads[currentPlayer.Id + 1]; 
			}
			catch (Exception ex)
			{
				Debug.LogError("GetNextPlayerSquad => Could not find next squad: " + (currentPlayer.Id + 1) + " Exception: " + ex);
			}

			return nextSquad;
		}

		/// <summary>
		/// With a positive BlipsStart, play moves into PlaceBlipsFromStackPhase in start mode with
		/// that many blips. In initMode this sets Faction2 as start faction with start turn 1
		/// instead of ending the turn. Otherwise AP is cleared from an unconscious or dead current
		/// unit, the mission turn resets to 0 and the marines turn starts in GamePhase.
		/// </summary>
		public static void TerminatorsDeployFinished(bool initMode)
		{
			if (SHModel.Instance.GenestealerData.BlipsStart > 0)
			{
				if (!initMode)
					SHTurnController.Instance.EndTurn();
				else
				{
					SHTurnController.Instance.StartFaction = UnitFaction.Faction2;
					SHTurnController.Instance.StartTurn = 1;

					SHModel.Instance.GSTurnStarts();
				}

				SHModel.Instance.SetPhase(new PlaceBlipsFromStackPhase(true, SHModel.Instance.GenestealerData.BlipsStart));
			}
			else
			{
				SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
				if (unit != null)
				{
					if (unit.Unconscious || unit.IsDead())
						SHTurnController.Instance.UnitRemoveAPQueued(unit);
				}

				if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP)
				{
					SHTurnController.Instance.SetPlayerTurn(0);
				}

				SHTurnController.Instance.MissionTurn = 0;

				SHModel.Instance.MarinesTurnStarts();

				SHModel.Instance.SetPhase(new GamePhase());
			}
		}

		/// <summary>
		/// Builds a map from each unit id named by a deploy zone to the union of those zones'
		/// tiles, then poses each such unit on a random suitable tile. Returns true when at least
		/// one zone lists no auto-deploy ids, meaning some zone is left for manual deploy.
		/// </summary>
		public static bool PerformStaticDeploy()
		{
			//	{ unitUID, [deploy tiles] }
			Dictionary<string, List<SHTileModel>> deployTiles = new Dictionary<string, List<SHTileModel>>();

			bool autoSMDeployPresent = false;
			List<DeployZoneEntity> autoDeployZones = SHModel.Instance.DeployZones;
			foreach (DeployZoneEntity deployZone in autoDeployZones)
			{
				if (deployZone.AutoDeployUnitIDs.Count == 0)
				{
					autoSMDeployPresent = true;
					continue;
				}

				foreach (string unitID in deployZone.AutoDeployUnitIDs)
				{
					if (!deployTiles.ContainsKey(unitID))
					{
						deployTiles[unitID] = new List<SHTileModel>();
					}

					for (int i = 0; i < deployZone.Tiles.Count; i++)
					{
						SHTileModel t = deployZone.Tiles[i];
						// Pairs Tiles[i] with ZoneTiles[i] by index, so both lists must line up;
						// the stored ZoneTile supplies the facing read below.
						t.ZoneTile = deployZone.ZoneTiles[i];

						// A tile listed by two zones that both name this unit is added once.
						if (!deployTiles[unitID].Contains(t))
						{
							deployTiles[unitID].Add(t);
						}
					}
				}
			}

			foreach (string unitUID in deployTiles.Keys)
			{
				SHUnit unit = SHModel.Instance.GetUnitByUniqueId(unitUID);
				if (unit == null)
				{
					try
					{
						// Fallback: the id string is parsed as a UnitSHID name; a parse or lookup
						// failure leaves unit null and it is logged below.
						unit = SHModel.Instance.GetUnitBySHID((UnitSHID)Enum.Parse(typeof(UnitSHID), unitUID));
					}
					catch (Exception)
					{
						unit = null;
					}
				}

				if (unit == null)
				{
					Debug.LogError("Cannot find unit with id: " + unitUID + "! Make sure you added it to Squads");
					continue;
				}

				// The filter runs per unit at this moment, so tiles filled by earlier units in
				// this loop are excluded for later ones.
				SHTileModel tileToPose = Combat.Random.RandomFromList<SHTileModel>(deployTiles[unitUID].Where(tile => tile.IsEmpty() && !tile.GetZone<DeployZoneEntity>().IsOneUnitOnlyOccupied()).ToList());

				UnitDirections zoneTileDirection = tileToPose.ZoneTile.Direction;
				if (zoneTileDirection == UnitDirections.None)
					zoneTileDirection = GameUnit.RandomDirection;

				DeployUnitInternal(unit, tileToPose, zoneTileDirection);
			}


			return autoSMDeployPresent;
		}

		/// <summary>
		/// Only poses and turns the unit; callers add events, reveal checks and discovery
		/// themselves.
		/// </summary>
		private static void DeployUnitInternal(SHUnit unit, SHTileModel tile, UnitDirections direction)
		{
			tile.PoseUnit(unit);
			unit.Direction = direction;
		}

		/// <summary>
		/// Toggles a deploy reservation. Clicking a reserved tile clears it for whichever unit
		/// holds it. Otherwise the tile becomes this unit's only reservation after zone checks.
		/// Tile.UnitToDeploy and unit.TileToDeploy are kept as mirror links.
		/// </summary>
		private void SelectTerminatorDeployTile()
		{
			SHUnit u = this.SHUnit;
			SHTileModel tile = this.Tile;

			if (tile.UnitToDeploy != null)
			{
				tile.UnitToDeploy.TileToDeploy = null;
				tile.UnitToDeploy = null;

				Combat.ActionResolver.ResultEvents.Add(new DeployPositionPlacedEvent(tile, false, true));

				return;
			}

			DeployZoneEntity deploy = tile.GetZone<DeployZoneEntity>();
			if (deploy == null)
			{
				Debug.LogError("Deploy zone is null for tile: " + tile.Dump());
				return;
			}
			if (deploy.OneUnitOnly)
			{
				if (deploy.IsOccupied())
					return;
			}

			// An empty DeployZone allows any zone; a unit bound to zone "A" clicking a tile in
			// zone "B" is ignored with no event.
			if (u.DeployZone != string.Empty && u.DeployZone != deploy.Name)
			{
				return;
			}


			//	first let's remove our unit from other tiles if any
			foreach (SHTileModel t in SHModel.Instance.Grid.Tiles)
			{
				if (t.UnitToDeploy == u)
				{
					t.UnitToDeploy = null;
				}
			}

			//	remove this tile from other units (if any)
			//	so they can place on it (for example if some weapon kit placed here
			//	distribute won't work otherwise)
			foreach (SHUnit otherUnit in SHModel.Instance.Units)
			{
				if (otherUnit.TileToDeploy == tile)
				{
					otherUnit.TileToDeploy = null;
				}
			}

			tile.UnitToDeploy = u;
			u.TileToDeploy = tile;

			// In half-team mode, every selection also immediately teleports one more unreserved
			// squad member to a random free deploy tile.
			if (u.Squad.HalfTeamDeployMode)
			{
				TeleportRandomUnit(u.Squad);
			}

			bool allDeployed = SHModel.Instance.AllTerminatorsDeployed();

			Combat.ActionResolver.ResultEvents.Add(new DeployPositionPlacedEvent(tile, allDeployed));
		}

		private void InitialPlace()
		{
			if (confirm)
			{
				EndTerminatorsDeploy();
			}
			else
			{
				SelectTerminatorDeployTile();
			}
		}

		/// <summary>
		/// A confirm ends the reveal and returns to GamePhase. Otherwise any unit on the tile is
		/// removed before this one is posed. When the placed count reaches phase.Capacity, the
		/// phase switches only if the last unit is a Blip. For example, with capacity 3, a third
		/// Blip unit leads to GamePhase, while a third non-Blip keeps BlipRevealPhase and reports
		/// both flags true.
		/// </summary>
		private void BlipRevealPlace(BlipRevealPhase phase)
		{
			if (confirm)
			{
				SHModel.Instance.SetPhase(new GamePhase());

				Combat.ActionResolver.ResultEvents.Add(new PlaceUnitOkEvent(Combat.TurnController.GetCurrentPlayer(), true));

				return;
			}

			SHUnit unit = this.SHUnit;
			SHTileModel tile = this.Tile;

			if (!tile.IsEmpty())
			{
				tile.RemoveUnit(tile.Unit);
			}

			tile.PoseUnit(unit);

			//	random direction is currently the only way gene units are deployed
			unit.Direction = GameUnit.RandomDirection;


			SHTurnController.Instance.SelectUnitQueued(unit, false);

			bool enoughUnits = false;
			bool randomBlipPlaced = false;
			//	is the blip place filled ?
			List<SHUnit> us = SHModel.Instance.GetPlacedUnitsForBlip(phase.Blip);
			if (us.Count == phase.Capacity)
			{
				enoughUnits = true;
				if (unit.ClassID != UnitClassID.Blip)
				{
					randomBlipPlaced = true;
				}

				if (!randomBlipPlaced)
				{
					SHModel.Instance.SetPhase(new GamePhase());
				}
			}

			Combat.ActionResolver.ResultEvents.Add(new PlaceUnitOkEvent(unit.OwnerPlayer, unit, enoughUnits, randomBlipPlaced));
		}

		public override bool IsService()
		{
			return this.serviceMode;
		}
		
		/// <summary>
		/// Each call consumes one of phase.BlipsCount. It takes the generated capacity, capped to
		/// the stack size, from the front of the blip stack. With capacity 3 and a stack of 2, it
		/// removes 2 and creates 2 units.
		/// </summary>
		private void GSToZonesPlace()
		{
			PlaceBlipsFromStackPhase phase = SHModel.Instance.Phase as PlaceBlipsFromStackPhase;
			if (phase.BlipsCount <= 0)
			{
				Debug.LogError("Called blips to zones placement but phase blips count is: " + phase.BlipsCount);
				return;
			}


			int stackCount = SHModel.Instance.GenestealerData.BlipStack.Count;
			if (stackCount == 0)
			{
				Debug.LogError("Blip stack was empty ! Check the code !");
				return;
			}

			GenestealerType blipGS = GenestealerHelper.GenerateBlipGSType();
			if (blipGS.capacity > stackCount)
				blipGS.capacity = stackCount;

			SHModel.Instance.GenestealerData.BlipStack.RemoveRange(0, blipGS.capacity);

			List<SHUnit> blipUnits = SHModel.Instance.AddGSForBlip( blipGS );
			
			phase.BlipsCount--;

			SHTileModel tile = Tile;
			foreach (SHUnit gs in blipUnits)
			{
				if (gs.LurkPlace != null)
				{
					gs.LurkPlace.RemoveUnit(gs);
				}

				// Every unit of the blip goes into the lurk place at Tile, after leaving any lurk
				// place it was in.
				LurkPlace lp = SHModel.Instance.GenestealerData.GetLurkPlace(tile);
				lp.PlaceUnit(gs);
				gs.PlaceTurn = SHTurnController.Instance.CurrentTurn;

				if (!phase.Start && lp.HasMarinesNear() &&
					SHModel.Instance.GenestealerData.EnabledLurking)
				{
					gs.MustLurk = true;
				}
				gs.MustLurk = false;	//	gs REALLY doesn't needs to lurk, let it stay at the place

				// EnterFromLurkPlace runs with manual false, so the unit lands on the same Tile
				// without starting EnterFromLurkZonePhase.
				if (placeImmediately && !gs.MustLurk)
				{
					EnterFromLurkPlace(gs, false);
				}

				bool allPlaced = false;

				//	was it the last one ?
				if (phase.BlipsCount == 0 && gs == blipUnits[blipUnits.Count - 1])
				{
					allPlaced = true;
					
					if (phase.Start)
					{
						SHTurnController.Instance.MissionTurn = Combat.PlayerManager.Players.Count;
						SHTurnController.Instance.EndTurn();
					}

					SHModel.Instance.SetPhase(new GamePhase());
				}

				PlaceUnitOkEvent ev = new PlaceUnitOkEvent(gs.OwnerPlayer, gs, allPlaced);
				Combat.ActionResolver.ResultEvents.Add(ev);
			}
		}

		/// <summary>
		/// Returns None when there is no zone or the tile has no zone tile; callers treat None as
		/// no override.
		/// </summary>
		public static UnitDirections GetZoneTileDirection(DeployZoneEntity deployZone, SHTileModel tile)
		{
			if (deployZone == null)
				return UnitDirections.None;

			ZoneTile zoneTile = deployZone.GetZoneTile(tile.Id);
			if (zoneTile == null)
				return UnitDirections.None;

			return zoneTile.Direction;
		}

		/// <summary>
		/// A unit already on the grid is removed from SafeTile first so it is not left on two
		/// tiles. Discovery then uses the unit's PerceptionRange measured from the new tile.
		/// </summary>
		public static void DeployUnit(SHUnit unit, SHTileModel tile, UnitDirections direction)
		{
			if (!unit.IsFree())
			{
				unit.SafeTile.RemoveUnit(unit);
			}

			DeployUnitInternal(unit, tile, direction);

			SHModel.Instance.CheckInvoluntaryRevealing();
			SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();

			//	lurking genes discovery possibility
			List<SHTileModel> ungDiscTiles = SHModel.Instance.GetAllUndiscoveredTiles();
			ActionHelper.CheckTilesDistance(tile, ungDiscTiles, unit.PerceptionRange, SHModel.DiscoverTile);

			Combat.ActionResolver.ResultEvents.Add(new TerminatorsSpawnEvent(new List<SHUnit>() { unit }, false, true));
		}

		/// <summary>
		/// Facing priority: the zone direction, or random if that is None; then the facing of a
		/// TeleportDeployOther object on the tile, which is removed; and the zone tile direction
		/// overrides both. For example, zone North, teleport object East and zone tile None give
		/// East.
		/// </summary>
		private void DeployTerminator(SHUnit unit, SHTileModel tile)
		{
			DeployZoneEntity deployZone = tile.GetZone<DeployZoneEntity>();
			UnitDirections fi = deployZone != null ? deployZone.GetDirection() : UnitDirections.None;
			if (fi == UnitDirections.None)
			{
				fi = GameUnit.RandomDirection;
			}

			//	teleport other terminator
			SHUnit terminatorToDeploy = tile.ObjectUnit;
			if (terminatorToDeploy != null)
			{
				if ((UnitSHID)terminatorToDeploy.SHID == UnitSHID.TeleportDeployOther)
				{
					fi = terminatorToDeploy.Direction;

					terminatorToDeploy.SafeTile.RemoveObjectUnit(terminatorToDeploy);
				}
			}

			UnitDirections dir = fi;
			UnitDirections zoneTileDirection = GetZoneTileDirection(deployZone, tile);
			if (zoneTileDirection != UnitDirections.None)
			{
				dir = zoneTileDirection;
			}

			DeployUnit(unit, tile, dir);


			if (unit.Squad.DeployObjectId != string.Empty)
			{
				SHUnitItem melle_item = WeaponKitsLoader.Instance.GetWeaponKit(unit.Squad.DeployObjectId).CreateItem();

				unit.Container.Add(melle_item);

				// Clearing the id means only the first member of the squad deployed this way
				// receives the kit.
				unit.Squad.DeployObjectId = string.Empty;
			}

			// DeployedSMCount counts only Faction1 units that are not object units.
			if (!unit.ObjectUnit)
			{
				if (unit.Faction == UnitFaction.Faction1)
				{
					SHModel.Instance.DeployedSMCount ++;
				}
			}
		}

		/// <summary>
		/// A unit that must lurk gets UnitMustLurkEvent, and an unavailable lurk place returns
		/// silently. Otherwise a closed, uncrashed door on the tile is opened, then exactly 1 AP is
		/// removed whatever the door did. After the unit is posed, reveal and overwatch checks run.
		/// A manual entry by a living, player-controlled non-Blip unit opens
		/// EnterFromLurkZonePhase.
		/// </summary>
		private void EnterFromLurkPlace(SHUnit unit, bool manual)
		{
			SHTileModel tile = this.Tile;
			LurkPlace lurkPlace = SHModel.Instance.GenestealerData.GetLurkPlace(tile);
			if (unit.MustLurk)
			{
				Combat.ActionResolver.ResultEvents.Add(new UnitMustLurkEvent());

				return;
			}

			if (!lurkPlace.IsAvailableToEnterFrom(unit))
			{
				return;
			}

			SHDoor door = tile.GetLevelObject<SHDoor>();
			if (door != null)
			{
				if (!door.Opened && !door.Crashed)
				{
					bool consumeAp;
					LevelObjectAction.Perform(unit, door, false, out consumeAp);
				}
			}
			unit.RemoveAP(1);

			lurkPlace.RemoveUnit(unit);
			unit.Direction = GameUnit.RandomDirection;

			tile.PoseUnit(unit);


			Combat.ActionResolver.ResultEvents.Add(new PlaceUnitOkEvent(unit.OwnerPlayer, unit, true));
			Combat.ActionResolver.ResultEvents.Add(new PoseUnitEvent(unit, tile));

			SHModel.Instance.CheckInvoluntaryRevealing();
			SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();

			if (unit.ClassID != UnitClassID.Blip)
			{
				List<AttackEvent> aEvents;
				unit.CheckOverwatchAttacksOnMe(true, out aEvents);
			}

			if (manual && !unit.IsDead() && unit.Controller == UnitControllerType.Player && unit.ClassID != UnitClassID.Blip)
			{
				SHModel.Instance.SetPhase(new EnterFromLurkZonePhase(this.SHUnit));
			}
		}

		/// <summary>
		/// Confirm step that closes the enter-from-lurk-zone phase and reports success.
		/// </summary>
		private void EndDeployFromLurkZone()
		{
			SHModel.Instance.SetPhase(new GamePhase());
			
			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}
	}
}
