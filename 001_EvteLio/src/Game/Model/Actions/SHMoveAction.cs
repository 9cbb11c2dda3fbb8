/*
 * Resolves a unit's move to a target tile. Execute looks up the unit and tiles by id, asks the
 * shared pathfinder for a node path, and rejects the action with an ActionIllegalEvent when there
 * is no path or too little AP. Otherwise PerformMovement walks the path one node at a time. Each
 * step may turn the unit, open a door, relocate it and charge AP, then run visibility, overwatch,
 * mine and pickup checks that can stop the move early. The nodes actually walked, with the
 * overwatch, free-shot and visibility data recorded on them, go back in a MoveOKEvent. For a unit
 * still alive, the final turn, exit and sample-extraction checks then run in that order.
 */
using System.Collections.Generic;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;
using System;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

namespace Game.Model.Actions
{
    [Serializable]
    public class SHMoveAction : MoveAction
    {
        /// <summary>
        /// Facing to take after the last step; TurnType.None means no final turn. It is applied
        /// only when the whole path was walked and the unit survived.
        /// </summary>
        protected TurnType turnAfter;

        /// <summary>
        /// Resolved from unitId at the start of Execute; the private checks read this field, so
        /// they only make sense during Execute.
        /// </summary>
        protected SHUnit unit;
        /// <summary>
        /// Set to the path's AP cost in Execute, then reset to zero by PerformMovement. After that
        /// only CheckTileOccupied raises it, by one per blocked step that used a free turn before
        /// moving.
        /// </summary>
        protected int neededAP;

        /// <summary>
        /// Not serialized, so a deserialized instance has no nodes until Execute runs. Holds the
        /// full planned path after CalculatePath and is replaced by the walked nodes at the end of
        /// PerformMovement.
        /// </summary>
        [NonSerialized]
        protected ArrayList moveNodes = null;

        /// <summary>
        /// Both ids are -1 until Execute copies them from the unit's tile and the base tileId; the
        /// tile properties below look them up on every access.
        /// </summary>
        protected int targetTileId = -1;
        protected int unitTileId = -1;

        protected SHMoveAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// tile becomes the base class's target, read back as tileId in Execute; turnAfter is
        /// stored for the turn after the move.
        /// </summary>
        public SHMoveAction(GameUnit unit, SHTileModel tile, TurnType turnAfter)
            : base(unit, tile, string.Empty) 
        {
            this.turnAfter = turnAfter;
        }

        public TurnType TurnAfter
        {
            get { return turnAfter; }
        }

        protected SHTileModel unitTile
        {
            get
            {
                return SHModel.Instance.GetTile(unitTileId);
            }
        }

        protected SHTileModel targetTile
        {
            get
            {
                return SHModel.Instance.GetTile(targetTileId);
            }
        }

        /// <summary>
        /// A path's cost is read from its last node's AP; e.g. nodes with AP 0, 1, 3 cost 3. The
        /// list needs at least one node, or indexing at Count - 1 throws.
        /// </summary>
        public static int GetNeededAP(ArrayList apath)
        {
            GamePathNode lastNode = (GamePathNode)apath[apath.Count - 1];
            return lastNode.AP;
        }

        /// <summary>
        /// Reports whether any walked node recorded overwatch attacks, or a free shot after a turn
        /// or after a step. Call it after Execute, when moveNodes holds the walked nodes.
        /// </summary>
        public bool HasAttack()
        {
            foreach (GamePathNode node in moveNodes)
            {
                if (node.HasOverwatchEvents() || null != node.FreeShotAfterTurn || null != node.FreeShotAfterMove)
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns 0 for an empty path, the case the static overload cannot handle.
        /// </summary>
        public int GetNeededAP()
        {
            return moveNodes.Count == 0 ? 0 : GetNeededAP(moveNodes);
        }

        #region pathfinding

        /// <summary>
        /// Builds a start node with the unit's current facing and free-turn state, pointing at an
        /// end node for the target, then runs the shared SHPathfinder and returns its Solution.
        /// FindPath must run before Solution is read, since the result is kept on the singleton; an
        /// empty list means no path.
        /// </summary>
        protected static ArrayList CalculatePath(SHUnit unit, SHTileModel t1, SHTileModel t2)
        {
            GamePathNode end = new GamePathNode(t2, null, null, 0, 0, 0, TurnType.None, UnitDirections.None, false, false);
            GamePathNode start = new GamePathNode(t1, null, end, 0, 0, 0, TurnType.None, unit.Direction, unit.HasFreeTurn, false);      

            // Only blips get the tiles in the marines' line of sight; every other unit passes an
            // empty map to the pathfinder.
            var blipLOS = new Dictionary<int, SHTileModel>();
            if (unit.ClassID == UnitClassID.Blip)
            {
                blipLOS = ActionHelper.Instance.GetMarinesLosTiles(unit);
            }

            SHPathfinder.Instance.FindPath(unit, blipLOS, start, end);

            return SHPathfinder.Instance.Solution;
        }

        #endregion

        public override void Execute()
        {
            // Ids are captured before moving, so unitTile keeps returning the starting tile while
            // the unit changes tiles.
            unit = SHModel.Instance.GetUnit(unitId);            
            unitTileId = unit.SafeTile.Id;
            targetTileId = tileId;

            moveNodes = CalculatePath(unit, unitTile, targetTile);                

            // An empty path rejects the action without changing the unit.
            if (moveNodes.Count == 0)
            {
                Debug.LogError("No path ! Unit: " + unit.Dump() + "; Wanted tile: " + targetTile.Dump());
                resultEvents.Add(new ActionIllegalEvent());                
                return;
            }
            
            neededAP = GetNeededAP(moveNodes);

            // The whole path must be affordable up front; e.g. a path costing 4 with the unit at 3
            // AP is rejected before any step.
            if (unit.AP < neededAP)
            {
                Debug.LogError("Not enough AP ! Unit: " + unit.Dump() + "; Wanted tile: " + targetTile.Dump() +
                    "; Needed/Unit ap: " + neededAP + "/" + unit.AP);
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            MoveOKEvent moveEvent = new MoveOKEvent(unit);
            // Complete is false when a step stopped the move early. MoveNodes is assigned
            // afterwards because PerformMovement replaces moveNodes with the walked nodes only.
            moveEvent.Complete = PerformMovement(moveEvent);
            
            moveEvent.MoveNodes = moveNodes;

            // Set whether or not the move finished.
            SHModel.Instance.marinesHaveMoved = true;

            resultEvents.Add(moveEvent);

            // The follow-up checks are skipped for a unit killed on the way. The final turn needs
            // a finished move, but exit and sample extraction run on whatever tile the unit
            // stopped on.
            if (!unit.IsDead())
            {
                if (moveEvent.Complete)
                {
                    CheckTurnAfterMove(turnAfter, unit);
                }

                CheckExit(unit);

                CheckSampleExtractionStart(unit);
            }
        }        
        
        /// <summary>
        /// Starts extraction only when the unit has not extracted a sample yet, is able to, and
        /// stands in an extraction zone.
        /// </summary>
        private void CheckSampleExtractionStart(SHUnit unit)
        {
            if (unit.ExtractedSample) 
                return;
            
            if (!unit.CanExtractSample()) 
                return;
            
            if (unit.SafeTile.IsExtractionZone())
            {
                unit.StartExtraction();                
            }
        }
        
        /// <summary>
        /// Only Faction1 units that are neither object units nor free leave from an exit-zone tile.
        /// </summary>
        private void CheckExit(SHUnit unit)
        {
            if (unit.Faction != UnitFaction.Faction1)
                return;
            if (unit.ObjectUnit || unit.IsFree())
                return;
            if (unit.SafeTile.IsExitZone)
            {
                unit.Exit();
            }
        }
        
        
        /// <summary>
        /// Applies the final facing, then runs the same reactions a turn triggers during the move:
        /// overwatch on the unit, auto-unjam and, for Faction1, a free shot.
        /// </summary>
        private void CheckTurnAfterMove(TurnType turnAfter, SHUnit unit)
        {
            if (turnAfter != TurnType.None)
            {
                TurnUnitAction.PerformTurn(unit, turnAfter, false);

                SHModel.Instance.marinesHaveTurned = true;

                List<AttackEvent> attackEvents;
                unit.CheckOverwatchAttacksOnMe(true, out attackEvents);

                SHModel.Instance.TryAutoUnjam(false);

                if (this.unit.Faction == UnitFaction.Faction1 && this.unit.HasFreeShot())
                {
                    ActivateItemAction.ProcessFreeShot(this.unit, true);
                }
            }
        }        

        /// <summary>
        /// Walks the path from index 1, since node 0 is the start tile, and returns true only if
        /// every node was reached. Each stop condition breaks the loop with resultNodes ending at
        /// the node where the move stopped, so the event describes only what happened. AP is
        /// charged per step from each node's MoveCost, not from the path total.
        /// </summary>
        private bool PerformMovement(MoveOKEvent moveEvent)
        {
            SHTileModel prevTile = unitTile;
            SHModel model = SHModel.Instance;

            // Add the initial move node
            ArrayList resultNodes = new ArrayList();

            neededAP = 0;

            resultNodes.Add(moveNodes[0]);

            bool result = true;

            // A Faction2 unit starts the move hidden; the LoS, perception and sentry-gun checks on
            // each step may raise it to Noted or Visible.
            if (unit.Faction == UnitFaction.Faction2)
            {
                unit.Visibility = UnitVisibility.Hidden;
            }

            // Fetched once and passed to every step's door-discovery check.
            var undiscoveredTiles = SHModel.Instance.GetAllUndiscoveredTiles();

            for (int i = 1; i < moveNodes.Count; ++i)
            {

                GamePathNode moveNode = (GamePathNode)moveNodes[i];

                SHTileModel node = moveNode.Tile;

                // Added before the checks, so a node where movement is cancelled is still
                // reported.
                resultNodes.Add(moveNode);

                // Dio may turn head after being spotted (visible). 
                // We accept only one head turning attempt for a move
                bool doFreeTurnBeforeMove = (unit.Faction == UnitFaction.Faction2 &&
                                            moveNode.OpenDoor == false &&
                                            moveNode.Turn != TurnType.None &&
                                            moveNode.Turn != TurnType.Turn180 &&
                                            !unit.HasFreeTurn);

                // The visibility checks run against the node's tile before the turn and the step.
                // LoS runs first, so perception only applies while the unit is still hidden.
                CheckTerminatorLoS(moveNode);

                CheckTerminatorPerception(moveNode);

                CheckDoorsDiscovered(moveNode, undiscoveredTiles);

                // doFreeTurnBeforeMove holds for a Faction2 unit without a free turn on a node
                // with no door and a turn other than Turn180; e.g. Turn=Left, OpenDoor=false,
                // HasFreeTurn=false gives true, while Turn180 never does. It goes to PerformTurn
                // and blocks SetFreeTurn for this step.
                if (moveNode.Turn != TurnType.None)
                {
                    TurnUnitAction.PerformTurn(unit, moveNode.Turn, false, doFreeTurnBeforeMove);

                    SHModel.Instance.marinesHaveTurned = true;

                    if (moveNode.Turn == TurnType.Left)
                    {
                        SHModel.Instance.marinesHaveTurnedLeft = true;
                    }
                                        
                    if (moveNode.Turn == TurnType.Right)
                    {
                        SHModel.Instance.marinesHaveTurnedRight = true;
                    }
                                        
                    if (moveNode.Turn == TurnType.Turn180)
                    {
                        SHModel.Instance.marinesHaveTurned180 = true;
                    }

                    // After a turn, reactions run in this order: sentry guns, overwatch and
                    // auto-unjam, then the death and occupied-tile stops, then a Faction1 free
                    // shot recorded on the node.
                    CheckTarantulaSentryGunTurn(moveNode);

                    CheckOverwatch(moveNode, GamePathNode.OverwatchType.AfterTurn);

                    CheckAutoUnjam(moveNode, GamePathNode.OverwatchType.AfterTurn);
                    
                    if (CheckUnitDead(moveNode))
                    {                        
                        moveNode.CancelMovement();
                        result = false;
                        break;
                    }

                    // If the node's tile is not empty after the turn, the step is cancelled before
                    // the unit moves onto it.
                    if (CheckTileOccupied(moveNode, doFreeTurnBeforeMove))
                    {                        
                        moveNode.CancelMovement();
                        result = false;
                        break;
                    }

                    if (unit.Faction == UnitFaction.Faction1 && unit.HasFreeShot())
                    {
                        AttackEvent attack = ActivateItemAction.ProcessFreeShot(unit, false);
                        moveNode.FreeShotAfterTurn = attack;
                    }
                }

                // Opens the door only if it is closed, not crashed and can be operated. A door
                // crashed by the attempt, or a tile found occupied behind it, ends the move; a
                // door that cannot be opened does not stop the step here.
                if (moveNode.OpenDoor)
                {
                    SHDoor door = node.GetLevelObject<SHDoor>();

                    if (!door.Opened && !door.Crashed)
                    {
                        if (door.CanOpenClose())
                        {
                            bool crashed = false;
                            LevelObjectAction.Perform(unit, door, true, out crashed);

                            if (crashed || CheckTileOccupied(moveNode, doFreeTurnBeforeMove))
                            {                                
                                moveNode.CancelMovement();
                                result = false;
                                break;
                            }
                        }
                    }
                }

                // Ordinary units move through RemoveUnit and PoseUnit and may pick up an object on
                // the new tile; object units use the tiles' object slot. Blips and object units
                // face the direction of the step, taken from the previous tile to the new one
                // before prevTile advances.
                if (!unit.ObjectUnit)
                {
                    prevTile.RemoveUnit(unit);
                    node.PoseUnit(unit);
                    if (unit.ClassID == UnitClassID.Blip)
                    {
                        unit.Direction = prevTile.GetDirection(node);
                    }
                    // The OnMove trigger fires once per step, after the unit is on the new tile.
                    Manager.MissionControlManager.ExecuteTrigger(EvteLio.MissionControlSystem.TriggerType.OnMove);
                    SHUnit droppedObject;
                    bool picked = CheckPickObject(unit, node, out droppedObject);

                    if (picked)
                    {
                        moveNode.SetPickedObject(droppedObject);
                    }
                }
                else
                {
                    prevTile.RemoveObjectUnit(unit);
                    node.PoseObjectUnit(unit);
                    unit.Direction = prevTile.GetDirection(node);

                }

                prevTile = node;

                // Free shot and free turn eligibility are refreshed after each step; a step that
                // used the free turn before moving does not grant a new one.
                if (unit.CanDoFreeShot())
                {
                    unit.SetFreeShot();
                }

                if (unit.CanDoFreeTurn() && !doFreeTurnBeforeMove)
                {
                    unit.SetFreeTurn();
                }

                // e.g. three steps of MoveCost 1 take 3 AP one at a time, so a move stopped after
                // the first step costs 1.
                unit.RemoveAP(moveNode.MoveCost);

                if (!unit.ObjectUnit)
                {
                    // All post-step checks run before the stop decision, so flame results,
                    // overwatch events and mine flags are recorded even when the move then ends.
                    bool revealed = model.CheckInvoluntaryRevealing();
                    bool ghostStealerRevealed = model.CheckInvoluntaryHiddenGSRevealing();
                    bool crashed; AttackEvent attack;
                    bool diedInFlame = unit.CheckMovingToFlamingTile(out crashed, out attack);
                    bool mineExploded = false;

                    // Only Faction2 units set off mines. The first live, non-free frag or flamer
                    // proximity mine within ProximityMineRange whose logic object is armed marks
                    // MineExplosion and stops the scan.
                    if (unit.Faction == UnitFaction.Faction2)
                    {
                        foreach (SHUnit mine in SHModel.Instance.ObjectUnits)
                        {
                            if (mine.IsDead())
                                continue;
                            if (mine.IsFree())
                                continue;
                            if (mine.SHID != UnitSHID.ProximityMineFrag && mine.SHID != UnitSHID.ProximityMineFlamer)
                                continue;
                            if (unit.SafeTile.GetBoxDistance(mine.SafeTile) > GameConstants.ProximityMineRange)
                                continue;

                            ProximityMineLogicObject mineLO = mine.LogicObject as ProximityMineLogicObject;

                            if (mineLO == null) continue;

                            if (mineLO.Armed)
                            {
                                moveEvent.MineExplosion = true;
                                mineExploded = true;
                                break;
                            }
                        }
                    }
                    
                    CheckTarantulaSentryGunTurn(moveNode);

                    CheckOverwatch(moveNode, GamePathNode.OverwatchType.AfterMove);
                    CheckAutoUnjam(moveNode, GamePathNode.OverwatchType.AfterMove);
                    
                    // crashed and attack from the flaming-tile check fill the event's flame
                    // fields; the stop itself depends on diedInFlame.
                    if (crashed)
                    {
                        moveEvent.DiedInFlame = true;
                        moveEvent.DiedInFlameEvent = attack;
                    }
                    
                    // Any reveal, death in flame, mine or death ends the move after this step,
                    // with the unit already on the new tile.
                    if (revealed || ghostStealerRevealed || diedInFlame || mineExploded || unit.IsDead())
                    {
                        result = false;
                        break;
                    }
                }
                else
                {
                    // A moved object unit that lands on a Faction1 unit's tile is picked up by
                    // that unit, which ends the move.
                    SHUnit pickedObject;
                    bool picked = !node.IsEmpty() && node.Unit.Faction == UnitFaction.Faction1 && CheckPickObject(node.Unit, node, out pickedObject);
                    
                    if (picked)
                    {
                        result = false;
                        break;
                    }
                }


                // A Faction1 unit with a free shot takes it after each step, and the attack is
                // stored on the node.
                if (unit.Faction == UnitFaction.Faction1 && unit.HasFreeShot())
                {
                    AttackEvent freeShotAttack = ActivateItemAction.ProcessFreeShot(unit, false);
                    moveNode.FreeShotAfterMove = freeShotAttack;
                }
            }

            // Any free shot left at the end is cleared for Faction1 units, including after an
            // early stop.
            if (unit.Faction == UnitFaction.Faction1)
            {
                unit.ResetFreeShot();
            }

            // Replaces the planned path with the walked nodes, which Execute then hands to the
            // event.
            moveNodes = resultNodes;

            return result;
        }

        /// <summary>
        /// For a Faction2 unit, every high sentry gun with line of sight to the node's tile turns
        /// towards it and makes both the unit and the node Visible. The LoS cache is cleared before
        /// each gun, so each check starts empty.
        /// </summary>
        private void CheckTarantulaSentryGunTurn(GamePathNode node)
        {
            if (unit.Faction != UnitFaction.Faction2)
                return;

            SHTileModel nodeTile = node.Tile;
            Dictionary<int, bool> cachedTiles = new Dictionary<int, bool>();
            SHModel.Instance.ForeachObjectUnit(UnitSHID.TarantulaSentryGunHigh, (tarantula) =>
                {
                    cachedTiles.Clear();
                    if (ActionHelper.SHLoSCheck(tarantula.SafeTile, nodeTile, null, ref cachedTiles))
                    {
                        ((TarantulaSentryGunLogicObject)tarantula.LogicObject).TurnTowards(nodeTile);
                        unit.Visibility = UnitVisibility.Visible;
                        node.GenestealerVisibility = UnitVisibility.Visible;
                    }
                });
        }

        /// <summary>
        /// Only non-blip Faction2 units are checked; attacks found are stored on the node, tagged
        /// as after-turn or after-move.
        /// </summary>
        private void CheckOverwatch(GamePathNode node, GamePathNode.OverwatchType overwatchType)
        {
            bool attackHappened = false;
            List<AttackEvent> attackEvents = null;
            if (unit.Faction == UnitFaction.Faction2 && unit.ClassID != UnitClassID.Blip)
            {
                attackHappened = unit.CheckOverwatchAttacksOnMe(false, out attackEvents);
            }

            if (attackHappened)
            {
                node.SetOverwatchEvents(attackEvents, overwatchType);
            }
        }

        /// <summary>
        /// Runs for every unit at each turn and step; a successful unjam is marked on the node with
        /// the same after-turn or after-move tag.
        /// </summary>
        private void CheckAutoUnjam(GamePathNode node, GamePathNode.OverwatchType overwatchType)
        {
            bool autoUnjam = SHModel.Instance.TryAutoUnjam(true);
            if (autoUnjam)
            {
                node.SetAutoUnjam(overwatchType);
            }
        }

        /// <summary>
        /// Marks the node Hidden, then Visible if LoS reaches its tile. The unit's own visibility
        /// is only raised here, never lowered.
        /// </summary>
        private void CheckTerminatorLoS(GamePathNode node)
        {
            if (unit.Faction == UnitFaction.Faction2)
            {
                var terminatorLoS = unit.CheckTerminatorLoSOnMe(node.Tile);
                node.GenestealerVisibility = UnitVisibility.Hidden;
                if(terminatorLoS)
                {
                    unit.Visibility = UnitVisibility.Visible;
                    node.GenestealerVisibility = UnitVisibility.Visible;
                }
            }
        }

        /// <summary>
        /// Applies only to a unit still Hidden, so it never lowers Visible to Noted.
        /// </summary>
        private void CheckTerminatorPerception(GamePathNode node)
        {
            if (unit.Faction == UnitFaction.Faction2 && unit.Visibility == UnitVisibility.Hidden)
            {
                var terminatorPerception = ActionHelper.InMarinesPerception(node.Tile);

                if(terminatorPerception)
                {
                    unit.Visibility = UnitVisibility.Noted;
                    node.GenestealerVisibility = UnitVisibility.Noted;
                }
            }
        }

        /// <summary>
        /// Faction1 units discover the listed tiles within their perception range of the node's
        /// tile.
        /// </summary>
        private void CheckDoorsDiscovered(GamePathNode node, List<SHTileModel> undiscoveredTiles)
        {
            if (unit.Faction == UnitFaction.Faction1)
            {
                ActionHelper.CheckTilesDistance(node.Tile, undiscoveredTiles, unit.PerceptionRange, SHModel.DiscoverTile);
            }
        }

        /// <summary>
        /// Cancels the node's movement when the unit died from the turn's reactions.
        /// </summary>
        private bool CheckUnitDead(GamePathNode node)
        {
            if (unit.IsDead())
            {
                node.CancelMovement();
                return true;
            }

            return false;
        }
        /// <summary>
        /// A blocked tile cancels the node; when the step had used a free turn before moving, one
        /// AP is added to neededAP.
        /// </summary>
        private bool CheckTileOccupied(GamePathNode node, bool doFreeTurnBeforeMove)
        {
            if (!node.Tile.IsEmpty())
            {
                if (doFreeTurnBeforeMove)
                    neededAP++;
                node.CancelMovement();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a Faction1 non-object picker takes a pickable object unit from the tile.
        /// pickedObject is set before PickObject so the caller can record it on the node.
        /// </summary>
        private bool CheckPickObject(SHUnit picker, SHTileModel tile, out SHUnit pickedObject)
        {
            pickedObject = null;

            if (picker.Faction != UnitFaction.Faction1)
                return false;

            if (picker.ObjectUnit)
                return false;

            if (tile.ObjectUnit == null)
                return false;

            if (!tile.ObjectUnit.Pickable)
                return false;

            pickedObject = tile.ObjectUnit;

            picker.PickObject(tile);

            return true;
        }


        public override bool IsUndoable()
        {
            return true;
        }
    }
}
