/*
 * Plays a unit's move or turn result on screen. TerminatorMovement and TerminatorTurn store the
 * action and event in fields, register them as async events when needed, and start coroutines that
 * animate the result. For a move, GetMoveCommands splits the event's path nodes into MoveCommand
 * segments: a walk with a list of clip names, a turn in place, or a ladder step.
 * TerminatorMovementCoroutine plays those segments in order and moves the root transform by the
 * offset registered for each clip in animationOffsets. It fires free shots and pickups at their
 * nodes, then does the final turn and the return to idle. Init must run first; for a move,
 * EventProcessingFinished is sent right after starting in async mode and at the end otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model.Actions;
using GarroTix.Core;

public class SoldierMoveHandler : MonoBehaviour
{
    /// <summary>
    /// Set by Init from the same GameObject and read by every other method, so Init has to run
    /// before any movement or turn is played.
    /// </summary>
    [NonSerialized]
    private UnitManager unitManager;
    /// <summary>
    /// action, evt, playAsync and pickedObject describe the one result being played. The entry
    /// methods write them and the coroutines and GetMoveCommand read them later, so a new call
    /// while a coroutine runs overwrites what that coroutine reads.
    /// </summary>
    private IAction action;
    private IResultEvent evt;
    private bool playAsync;
    private SHUnit pickedObject;
    private Transform unitTransform;
	/// <summary>
	/// Set at the start of the movement coroutine and read again at its end to decide whether the
	/// spin started there must be stopped.
	/// </summary>
	private bool useAssCannon;

    /// <summary>
    /// One path segment, in one of three forms chosen by the constructor: a walk, a turn in place
    /// (Turn not None) or a ladder step (Ladder true). Only the walk constructor fills the two
    /// lists and LastTile.
    /// </summary>
    private class MoveCommand
    {
        /// <summary>
        /// moveAnimations and animationNodes are parallel, so entry k of one belongs to entry k of
        /// the other. A null node marks a clip, such as a diagonal start, at which no pickup or
        /// free shot is handled.
        /// </summary>
        private List<string> moveAnimations;
        private List<GamePathNode> animationNodes;
        private SHTileModel lastTile;
        /// <summary>
        /// The facing the segment starts with. After a soft turn, the coroutine turns it by
        /// TurnInstantlyType to aim the following clip.
        /// </summary>
        public UnitDirections direction;
        private GamePathNode turnNode;
        private bool ladder;
        private GamePathNode fromNode;
		private GamePathNode toNode;
		

        private TurnType turn = TurnType.None;
        private UnitDirections directionBefore = UnitDirections.None;

        /// <summary>
        /// Builds the clip list for a walk of at least two nodes, with one step per pair of
        /// consecutive nodes. Each clip is chosen from how CheckRelation places the tile relative
        /// to the previous one and startDir, and from whether the step is first, last or in the
        /// middle. For example, three straight nodes without startFromMovement give Walk2TileStop
        /// then none (4 plus 0), while four give WalkStartMovement, WalkCycleMovement and
        /// WalkFinishMovement (2 each).
        /// </summary>
        public MoveCommand(List<GamePathNode> nodes, UnitDirections startDir, UnitDirections endDir, bool startFromMovement)
        {
            this.moveAnimations = new List<string>();
            this.animationNodes = new List<GamePathNode>();
            this.LastMove = false;

            // The coroutine moves the unit's logical position here once all clips of the segment
            // have played.
            lastTile = nodes[nodes.Count - 1].Tile;
            // The turn from the walking facing to the facing wanted after the segment. A soft turn
            // is only chosen when this turn points to the same side as the diagonal step.
            TurnType commandTurn = TurnUnitAction.GetTurnType(startDir, endDir);
            direction = startDir;
            for(int i = 1; i < nodes.Count; i++)
            {
                GamePathNode node = nodes[i];
                SHTileModel tile = node.Tile;
                SHTileModel prevTile = nodes[i - 1].Tile;
			    // Reset on every step, so only a two-node segment can keep the value true; that is
			    // the only case that sets it.
			    TurnInstantly = false;
			
                bool diagRight, diagLeft, sameCol, sameRow;
                prevTile.CheckRelation(tile, startDir, out diagLeft, out diagRight, out sameCol, out sameRow);
			
                // Steps reported as sameRow are played with a reverse clip. This check comes
                // before the first, last and middle split, so a reverse step anywhere in the path
                // uses one of these three clips.
                if(sameRow)
                {
                    if(sameCol && diagLeft)
                    {
                        moveAnimations.Add("ReverseWalk1TileLeft");
                        animationNodes.Add(node);
                    }
                    else if(sameCol && diagRight)
                    {
                        moveAnimations.Add("ReverseWalk1TileRight");
                        animationNodes.Add(node);
                    }
                    else
                    {
                        moveAnimations.Add("ReverseWalk1Tile");
                        animationNodes.Add(node);
					}
                }
                else if(i == 1)
                {
                    // A single-step segment gets one clip that covers the whole tile.
                    if(nodes.Count == 2)
                    {
						if(sameCol)
						{
							// Diagonal or 1Tile
							var startTile = (SHTileModel)nodes[i - 1].Tile;
							var turnDir = SHTileModel.Turn(nodes[1].Turn, nodes[0].Direction);
							var diagTile = startTile.GetTileInDirection(turnDir);
							// wallBetween is true only when the tile reached by turning from the
							// start tile exists, is empty and has no wall towards the target tile.
							// Only then is the soft turning clip used instead of the plain
							// diagonal.
							bool wallBetween = false;
							
							if(diagTile != null)
							{
								var wallNumber = diagTile.GetWallNumber(tile);
								wallBetween = diagTile.IsEmpty() && !diagTile.TestWall(wallNumber);
							}
							
							if(diagLeft)
							{
								if(wallBetween && commandTurn == TurnType.Left)
								{
									this.moveAnimations.Add("WalkSoftTurnLeft");
									// Marks the segment as ending in a soft turn. GetMoveCommands
									// passes this on as startFromMovement, so the following turn
									// command snaps instead of animating. After a final soft turn,
									// the coroutine plays WalkSoftTurnStop.
									TurnInstantly = true;
									TurnInstantlyType = TurnType.Left;
								}
								else
								{
									this.moveAnimations.Add("1TileDiagonalMovement");
								}
								this.animationNodes.Add(node);
							}
							else if(diagRight)
							{
								if(wallBetween && commandTurn == TurnType.Right)
								{
									this.moveAnimations.Add("WalkSoftTurnRight");
									TurnInstantly = true;
									TurnInstantlyType = TurnType.Right;
								}
								else
								{
									this.moveAnimations.Add("1TileDiagonalRightMovement");
								}
								this.animationNodes.Add(node);
							}
						}
						else
						{
							// After a soft turn the unit is already moving, so only the finishing
							// clip is played.
							if(startFromMovement)
							{
								moveAnimations.Add("WalkFinishMovement");
							}
							else
							{
								moveAnimations.Add("Walk1Tile");
							}
							animationNodes.Add(node);
						}
                    }
                    else
                    {
                        // A diagonal walk of several steps splits its first step into a half-step
                        // start with no node, followed by a full cycle. Together with the finish
                        // at the end, the offsets add up to whole tiles: three nodes to the left
                        // give (-1,0,1) + (-2,0,2) + (-1,0,1) = (-4,0,4), which is two diagonal
                        // tiles.
                        if (sameCol && diagLeft)
                        {
                            moveAnimations.Add("WalkDiagonalLeftStart");
                            animationNodes.Add(null);
                            moveAnimations.Add("WalkCycleDiagonalLeft");
                            animationNodes.Add(node);
                        }
                        else if (sameCol && diagRight)
                        {
                            moveAnimations.Add("WalkDiagonalRightStart");
                            animationNodes.Add(null);
                            moveAnimations.Add("WalkCycleDiagonalRight");
                            animationNodes.Add(node);
						}
						else if(startFromMovement)
						{
							// With exactly two steps, the first step plays both the cycle and the
							// finish (2 plus 2 units), so the second step gets the zero-length
							// none clip.
							if(nodes.Count == 3)
							{
								moveAnimations.Add("WalkCycleMovement");
								animationNodes.Add(null);
								moveAnimations.Add("WalkFinishMovement");
								animationNodes.Add(node);
							}
							else
							{
                          		moveAnimations.Add("WalkCycleMovement");
                          		animationNodes.Add(node);
							}
                        }
                        else
                        {
							// Two straight steps from a standstill are covered by one clip that
							// moves 4 units; longer walks begin with WalkStartMovement.
							if(nodes.Count == 3)
							{
								moveAnimations.Add("Walk2TileStop");
							}
							else
							{
								moveAnimations.Add("WalkStartMovement");
							}
                            animationNodes.Add(node);
                        }
                    }
                }
                else if(i == nodes.Count - 1)
                {
                    if(sameCol && diagLeft)
                    {
                        moveAnimations.Add("WalkDiagonalLeftFinish");
                        animationNodes.Add(node);
                    }
                    else if(sameCol && diagRight)
                    {
                        moveAnimations.Add("WalkDiagonalRightFinish");
                        animationNodes.Add(node);
                    }
                    else
                    {
						// The first step's clip has already covered the whole three-node distance,
						// so this step gets none. The coroutine neither plays nor moves for none,
						// but its node still triggers pickups and free shots.
						if(nodes.Count == 3)
						{
							moveAnimations.Add("none");
						}
						else
						{
							moveAnimations.Add("WalkFinishMovement");
						}
                        animationNodes.Add(node);
                    }
                }
                else
                {
                    if(sameCol && diagLeft)
                    {
                        moveAnimations.Add("WalkCycleDiagonalLeft");
                        animationNodes.Add(node);
                    }
                    else if(sameCol && diagRight)
                    {
                        moveAnimations.Add("WalkCycleDiagonalRight");
                        animationNodes.Add(node);
                    }
                    else
                    {
                        moveAnimations.Add("WalkCycleMovement");
                        animationNodes.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Turn command. turnNode is the path node that carries the turn; its FreeShotAfterTurn is
        /// processed once the turn is done.
        /// </summary>
        public MoveCommand(GamePathNode turnNode, TurnType turn, UnitDirections dirBefore)
        {
            this.turn = turn;
            this.directionBefore = dirBefore;
			this.turnNode = turnNode;
        }
        
        /// <summary>
        /// Ladder command between two nodes, played by LadderCoroutine, which places the unit on
        /// toNode's tile.
        /// </summary>
        public MoveCommand(GamePathNode fromNode, GamePathNode toNode)
        {
            this.ladder = true;
            this.fromNode = fromNode;			
            this.toNode = toNode;
        }

        public List<GamePathNode> AnimationNodes
        {
            get
            {
                return animationNodes;
            }
        }

        public SHTileModel LastTile
        {
            get
            {
                return lastTile;
            }
        }

        public GamePathNode TurnNode
        {
            get
            {
                return turnNode;
            }
        }

        public GamePathNode FromNode
        {
            get
            {
                return fromNode;
            }
        }

        public bool Ladder
        {
            get
            {
                return ladder;
            }
        }

        public GamePathNode ToNode
        {
            get
            {
                return toNode;
            }
        }

        public List<string> MoveAnimations
        {
            get
            {
                return moveAnimations;
            }
        }

        public TurnType Turn
        {
            get
            {
                return turn;
            }
        }

        public UnitDirections DirectionBefore
        {
            get
            {
                return directionBefore;
            }
        }
        
        public override string ToString()
        {
            if (turn != TurnType.None)
            {
                return "Turn: " + turn + " from dir " + directionBefore;
            }
            else
            {
                return "Animations: " + moveAnimations.Count + " ==> " + string.Join(":", moveAnimations.ToArray());
            }
        }
        
		/// <summary>
		/// GetMoveCommands sets LastMove only on the final command. TurnInstantly comes from a soft
		/// turn in the walk constructor, or is set on a turn command by GetMoveCommand when the
		/// previous segment ended still moving.
		/// </summary>
		public bool LastMove { get; set;}
        public bool TurnInstantly { get; set; }
        public TurnType TurnInstantlyType { get; set; }

    }

    /// <summary>
    /// The local displacement of each clip, keyed by the names MoveCommand adds. The coroutine
    /// looks names up with the indexer, so every clip name the walk constructor can produce needs
    /// an entry here; WalkSoftTurnStop is played outside that loop and needs none.
    /// </summary>
    Dictionary<string, Vector3> animationOffsets;

    public void Init()
    {
        this.unitManager = GetComponent<UnitManager>();
        this.unitTransform = this.transform;
        
        InitOffsets();
    }

    void InitOffsets()
    {
        animationOffsets = new Dictionary<string, Vector3>();
        // Straight clips move 2 units along local z per tile, so the two-tile clip moves 4.
        animationOffsets["Walk1Tile"] = new Vector3(0, 0, 2);
        animationOffsets["Walk2TileStop"] = new Vector3(0, 0, 4);
        animationOffsets["WalkStartMovement"] = new Vector3(0, 0, 2);
        animationOffsets["WalkCycleMovement"] = new Vector3(0, 0, 2);
        animationOffsets["WalkFinishMovement"] = new Vector3(0, 0, 2);

        animationOffsets["1TileDiagonalMovement"] = new Vector3(-2, 0, 2);
        animationOffsets["1TileDiagonalRightMovement"] = new Vector3(2, 0, 2);
        
        animationOffsets["WalkSoftTurnLeft"] = new Vector3(-2, 0, 2);
        animationOffsets["WalkSoftTurnRight"] = new Vector3(2, 0, 2);
        
        // Diagonal start and finish clips each cover half a diagonal step, so start, cycles and
        // finish together reach whole tiles.
        animationOffsets["WalkDiagonalLeftStart"] = new Vector3(-1, 0, 1);
        animationOffsets["WalkCycleDiagonalLeft"] = new Vector3(-2, 0, 2);
        animationOffsets["WalkDiagonalLeftFinish"] = new Vector3(-1, 0, 1);

        animationOffsets["WalkDiagonalRightStart"] = new Vector3(1, 0, 1);
        animationOffsets["WalkCycleDiagonalRight"] = new Vector3(2, 0, 2);
        animationOffsets["WalkDiagonalRightFinish"] = new Vector3(1, 0, 1);

        // Reverse clips move along negative local z.
        animationOffsets["ReverseWalk1Tile"] = new Vector3(0, 0, -2);
        animationOffsets["ReverseWalk1TileLeft"] = new Vector3(-2, 0, -2);
        animationOffsets["ReverseWalk1TileRight"] = new Vector3(2, 0, -2);
		
		animationOffsets["none"] = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Entry point for a move result. With async true, both this unit and the manager of any unit
    /// picked up on the path get the event as their async event. EventProcessingFinished is then
    /// sent just after the coroutine starts, so the combat view goes on while the walk plays. With
    /// async false, that message is sent at the end of the coroutine instead.
    /// </summary>
    public void TerminatorMovement(SHMoveAction action, MoveOKEvent evt, bool async)
    {
        this.action = action;
        this.evt = evt;
        this.playAsync = async;
        // Must come after evt is stored, because GetPickedObject reads the field.
        this.pickedObject = GetPickedObject();

        // The move voice-over plays only when the event has no attack free-shot events.
        if(!evt.HasAttackFreeShotEvents())
        {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.Move);
        }

        if (playAsync)
        {
            unitManager.SetAsyncEvent(this.evt);

            if (this.pickedObject != null)
            {
                UnitManager picUManager = UnitManager.GetInstance(this.pickedObject);
                picUManager.SetAsyncEvent(this.evt);
            }
        }

        StartCoroutine(TerminatorMovementCoroutine());

        if (this.playAsync)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        }
    }
    
    /// <summary>
    /// Entry point for a standalone turn. It always registers the event as async and reports it
    /// finished at once, while TerminatorTurnCoroutine turns the unit, returns it to idle and
    /// clears the async event.
    /// </summary>
    public void TerminatorTurn(TurnUnitAction action, TurnUnitEvent evt)
    {
        this.action = action;
        this.evt = evt;

        unitManager.SetAsyncEvent(this.evt);
        

        StartCoroutine(TerminatorTurnCoroutine(evt));

        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
    }

    /// <summary>
    /// Returns the PickedObject of the first node that carries one, or null when no node does; evt
    /// must be a MoveOKEvent.
    /// </summary>
    private SHUnit GetPickedObject()
    {
        MoveOKEvent moveEvt = this.evt as MoveOKEvent;
        foreach (GamePathNode node in moveEvt.MoveNodes)
        {
            if (node.PickedObject != null)
            {
                return node.PickedObject;
            }
        }

        return null;
    }
    
    /// <summary>
    /// True only when the ranged weapon is one of the three AssaultCannon kit ids and at least one
    /// node has a free shot after a move or a turn. A unit without a ranged weapon gets false.
    /// </summary>
    private bool IsAssCannonUsed(MoveOKEvent moveEvent)
    {
        var unit = this.unitManager.Unit;
        var heavydude = (SHWeapon)unit.GetRangeWeapon();
        
        if(heavydude == null ||
       		(heavydude.Id != WeaponKitID.AssaultCannon.ToString() &&
		        heavydude.Id != WeaponKitID.AssaultCannonMod1.ToString() &&
		        heavydude.Id != WeaponKitID.AssaultCannonMod2.ToString()))
        {
            return false;
        }
        
        foreach(GamePathNode node in moveEvent.MoveNodes)
        {
            if(node.FreeShotAfterMove != null ||
               node.FreeShotAfterTurn != null)
            {
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// The spin runs as a coroutine on this behaviour, so Interrupt stops it together with the
    /// walk.
    /// </summary>
    private void StartSpinning()
    {
        var unit = this.unitManager.Unit;
        var heavydude = (SHWeapon)unit.GetRangeWeapon();
        var view = this.unitManager.WeaponManager.GetWeaponFX<ACWeaponFX>(heavydude);
        StartCoroutine(view.StartSpinning(false));
    }
    
    private void StopSpinning()
    {
        var unit = this.unitManager.Unit;
        var heavydude = (SHWeapon)unit.GetRangeWeapon();
        var view = this.unitManager.WeaponManager.GetWeaponFX<ACWeaponFX>(heavydude);
        view.StopSpinning(false);
    }

    /// <summary>
    /// Starts the weapon spin if needed and builds the segments. It then runs each segment in order
    /// and finishes with the final turn, the fade to idle, the spin stop, the death in flames and
    /// the async or finish bookkeeping. Every clip is awaited, so the unit passes its nodes in
    /// sequence.
    /// </summary>
    private IEnumerator TerminatorMovementCoroutine()
    {
        SHMoveAction moveAction = action as SHMoveAction;
        MoveOKEvent moveEvent = evt as MoveOKEvent;

		useAssCannon = IsAssCannonUsed(moveEvent);
		
		if(useAssCannon)
		{
			StartSpinning();
		}
        
        List<MoveCommand> moveCommands = GetMoveCommands(moveEvent);
                
        // counterTurn's local position is saved before each clip and restored after it, and the
        // clip's displacement is applied to the root transform instead.
        Transform counterTurn = unitManager.CounterTurn;
        Animation unitAnim = unitManager.Animator.animation;

        MoveCommand lastMoveCommand = null;
        MoveCommand moveCommand = null;
        MoveCommand nextMoveCommand = null;
		
		// firstAnim lets only the first clip of the whole move cross-fade in. fadeIntoIdle records
		// that the last walk ended with no turn to follow.
		bool firstAnim = true;
		bool fadeIntoIdle = false;

        for(int i = 0; i < moveCommands.Count; i++)
        {
            moveCommand = moveCommands[i];
            nextMoveCommand = null;
            // The look-ahead to the following segment, or null on the last one.
            if(i < moveCommands.Count - 1)
            {
                nextMoveCommand = moveCommands[i + 1];
            }

            if(moveCommand.Ladder)
            {
                yield return StartCoroutine(LadderCoroutine(this.unitManager, moveCommand));    
            }
            else if(moveCommand.Turn != TurnType.None)
            {
                bool turnInstant = false;
				turnInstant = moveCommand.TurnInstantly;
				
                // A turn marked TurnInstantly, which follows a soft turn, is snapped. Otherwise
                // auto fire is interrupted and the animated turn is awaited.
                if(turnInstant)
                {
                    TurnUnitEventView.TurnInstantly(this.unitManager, moveCommand.Turn, moveCommand.DirectionBefore);
                }
                else
                {
					this.unitManager.AutoFire.Interrupt();
                    yield return StartCoroutine(TurnUnitEventView.TurnCoroutine(this.unitManager, moveCommand.Turn, moveCommand.DirectionBefore));
                }
                // Turn commands have no LastTile, so this update is skipped for them.
                if(moveCommand.LastTile != null)
                {
                    unitManager.UpdatePosition(moveCommand.LastTile);     
                }
                if(moveCommand.TurnNode.FreeShotAfterTurn != null)
                {
					unitManager.AutoFire.Process(moveCommand.TurnNode.FreeShotAfterTurn);	
                } 
            }
            else
            {
                // For each clip with its node: set it as the next animation, trigger pickups and
                // free shots, play and await the clip, then move the root by the clip's offset.
                for (int k = 0; k < moveCommand.MoveAnimations.Count; k++)
                {
                    string animationName = moveCommand.MoveAnimations[k];
                    GamePathNode animationNode = moveCommand.AnimationNodes[k];
                    Vector3 offset = animationOffsets[animationName];
                    unitManager.SetNextAnimationName(animationName);
                    
                    // The look-ahead variable now holds the current command. The forward normal is
                    // therefore set when this segment ends in a soft turn: the start direction,
                    // turned by TurnInstantlyType and converted to a view angle, gives the facing
                    // after the turn.
                    nextMoveCommand = moveCommand;
                    if(nextMoveCommand != null)
                    {
                        if(nextMoveCommand.TurnInstantly && nextMoveCommand.TurnInstantlyType != TurnType.None)
                        {
                            var nextDir = SHTileModel.Turn(nextMoveCommand.TurnInstantlyType, moveCommand.direction);
                            var nextRotation = TileModel.GetDirectionAngle(nextDir);
                            var nextRotationAngle = (float)nextRotation;
                            float viewAngle = ViewHelper.GetViewAngle(nextRotationAngle);
                            unitManager.SetNextAnimationForwardNormal(Quaternion.AngleAxis(viewAngle, Vector3.up) * Vector3.forward);
                        }
                    }

                    if(animationNode != null && animationNode.PickedObject != null)
                    {
                        // Started without waiting, so the picked object is moved away half a
                        // second into the clip while the walk continues.
                        StartCoroutine(PickupObject(animationNode.PickedObject, 0.5f));
                    }

                    if(animationNode != null && animationNode.FreeShotAfterMove != null)
                    {
                        this.unitManager.AutoFire.Process(animationNode.FreeShotAfterMove);
                    }

                    if(animationName != "none")
                    {
                        Vector3 ctPosition = counterTurn.localPosition;
                        
                        // A clip missing from the Animation component is logged, but the offset
                        // below is still applied, so the unit still advances.
                        if(unitAnim[animationName] != null)
                        {
                          unitAnim[animationName].speed = SystemSettings.Instance.GetAnimationSpeed();
						
						  if(firstAnim)
						  {
							firstAnim = false;
							// The blend time shrinks as animation speed grows: 0.4 s at speed 1,
							// 0.2 s at speed 2. Later clips start with Play and no blend.
							float blendSpeed = 0.4f / SystemSettings.Instance.GetAnimationSpeed();
							unitAnim.CrossFade(animationName, blendSpeed);
						  }
						  else
						  {
                          	unitAnim.Play(animationName);
						  }
							
						  float timer = 0;
						  float animLength = unitAnim[animationName].length;
						  // The wait gives up after 1.5 times the clip's play time at the current
						  // speed. A 1 s clip at speed 2 plays in 0.5 s and is cut off after 0.75
						  // s, and all animation is stopped, so a clip that never reports finished
						  // cannot stall the walk.
						  float safeLength = animLength * 1.5F / SystemSettings.Instance.GetAnimationSpeed();
						  while(unitAnim.IsPlaying(animationName) && timer < safeLength)
                          {
						  	yield return new WaitForEndOfFrame();
							
							timer += Time.deltaTime;
                          }
						  
						// Only the last segment of a plain walk allows the Walk_To_Idle fade after
						// the loop: no soft turn, no own turn and no TurnAfter.
						if(moveCommand.LastMove && !moveCommand.TurnInstantly && moveCommand.Turn == TurnType.None && moveAction.TurnAfter == TurnType.None)
						{
							fadeIntoIdle = true;
						}
						
						if(timer > safeLength)
						{
							Debug.LW("Animation timer exceeded safe length of "+safeLength+" for terminator: "+unitManager.Unit.Dump()+"; animation: "+animationName+"; current time: "+unitAnim[animationName].time);
							unitAnim.Stop();
						}
						}
						else
						{
							Debug.LogError("Animation is missing on the unit: "+unitManager.Unit.Dump()+" => "+animationName);
						}

                        // The local offset is turned into world space by the unit's current
                        // rotation and flattened onto the ground before the root is moved.
                        Vector3 dif = unitTransform.TransformDirection(offset);
                        dif.y = 0.0f;
                        counterTurn.localPosition = ctPosition;
                        unitTransform.position += dif;
						
						unitManager.UpdateUpperbodyRotation();
                    }
                    
                }
                // Moves the unit's logical position to the segment's last tile once all its clips
                // have played.
                unitManager.UpdatePosition(moveCommand.LastTile);
                lastMoveCommand = moveCommand;
            }
        }
        
        
        // reset animation offsets:
        unitManager.ResetNextAnimationOffsets();
		
		// The final facing is adjusted only when the event reports the move as complete, starting
		// from the last node's direction.
		if(moveEvent.Complete)
		{
	        UnitDirections startDirection = moveEvent.LastNode.Direction;
	        // lastMoveCommand is still null when no walk command ran, for example on a path made
	        // only of turns or ladders, and then no soft-turn stop is played.
	        if(lastMoveCommand != null && lastMoveCommand.TurnInstantly)
	        {
	            TurnUnitEventView.TurnInstantly(this.unitManager, lastMoveCommand.TurnInstantlyType, startDirection);
					
				// After a soft turn, the stop clip is cross-faded in and awaited. Then, when
				// TurnAfter is None or Turn180, the unit turns once more by the soft turn's type,
				// starting from the already turned direction.
				string animationName = "WalkSoftTurnStop";
                unitAnim[animationName].speed = SystemSettings.Instance.GetAnimationSpeed();

		        unitAnim.CrossFade(animationName, 0.1f);
				
				while(unitAnim.IsPlaying(animationName))
				{
					yield return new WaitForEndOfFrame();
				}
					
	            if(moveAction.TurnAfter == TurnType.None || moveAction.TurnAfter == TurnType.Turn180)
	            {
	                startDirection = SHTileModel.Turn(lastMoveCommand.TurnInstantlyType, startDirection);
	                yield return StartCoroutine(TurnUnitEventView.TurnCoroutine(this.unitManager, lastMoveCommand.TurnInstantlyType, startDirection));
	            }
	        }
	        else
	        {
	            // Without a soft turn, a requested TurnAfter is animated from the last node's
	            // direction, after interrupting auto fire.
	            if(moveAction.TurnAfter != TurnType.None)
	            {
					unitManager.AutoFire.Interrupt();
	                yield return StartCoroutine(TurnUnitEventView.TurnCoroutine(this.unitManager, moveAction.TurnAfter, startDirection));
	            }
	        }
		}
		
		// The idle fade is skipped when the unit died in flames. AnimateIdle and SkipDefaultIdle
		// run even when no Walk_To_Idle clip exists.
		if(fadeIntoIdle && !moveEvent.DiedInFlame)
		{
			AnimationDescriptor walkToIdle = this.unitManager.Animator.GetRangedWeaponAnimation(this.unitManager.Unit, AnimationActions.Walk_To_Idle);
			if(walkToIdle != null)
			{
                unitAnim[walkToIdle.AnimationName].speed = SystemSettings.Instance.GetAnimationSpeed();        
            	unitAnim.Play(walkToIdle.AnimationName);
			}
			
			this.unitManager.Animator.AnimateIdle();
			this.unitManager.Animator.SkipDefaultIdle();
		}
		
		if(useAssCannon)
		{
			StopSpinning();
		}

        // In sync mode the flame death attack is played before the finish message; in async mode
        // it is not played here.
        if (!this.playAsync && moveEvent.DiedInFlame)
        {
            ActivateItemEventSubview subview = (ActivateItemEventSubview)EventManager.Instance.GetSubview<HFWeaponEventSubview>();
			yield return StartCoroutine(subview.AnimateAttack(moveEvent.DiedInFlameEvent));
        }
		
        // Async mode undoes the SetAsyncEvent calls of TerminatorMovement on both units; sync mode
        // reports the event finished now instead.
        if (this.playAsync)
        {
            this.unitManager.ResetAsyncEvent();

            if (this.pickedObject != null)
            {
                UnitManager picUManager = UnitManager.GetInstance(this.pickedObject);
                picUManager.ResetAsyncEvent();
            }
        }
        else
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        }
    }

    /// <summary>
    /// Stops every coroutine started by this behaviour, including pickups, ladders and the weapon
    /// spin. The steps at the end of the movement coroutine then do not run.
    /// </summary>
    public void Interrupt()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Processes the destination node's free shot, places the unit on the grid tile with that
    /// node's tile id and waits half a second; no clip is played.
    /// </summary>
    private IEnumerator LadderCoroutine(UnitManager unitManager, MoveCommand moveCommand)
    {
        unitManager.AutoFire.Process(moveCommand.ToNode.FreeShotAfterMove);
        
        GridTile toTile = GameManager.Instance.Grid.GetTile(moveCommand.ToNode.Tile.Id);

        unitManager.transform.position = toTile.GetObjectPosition();
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator PickupObject(SHUnit objectUnit, float delay)
    {
        yield return new WaitForSeconds(delay);
        UnitManager um = UnitManager.GetInstance(objectUnit);
        um.transform.position = ViewManager.FarPosition;
    }

    private IEnumerator TerminatorTurnCoroutine(TurnUnitEvent evt)
    {
        yield return StartCoroutine(TurnUnitEventView.TurnCoroutine(this.unitManager, evt.TurnType, evt.DirectionBefore));
        this.unitManager.Animator.AnimateIdle();
		this.unitManager.Animator.SkipDefaultIdle();
		this.unitManager.ResetAsyncEvent();
    }

    /// <summary>
    /// Splits the event's nodes into segments by calling GetMoveCommand until it returns null,
    /// sharing the node index, the facing and the node buffer with it. A segment that ends in a
    /// soft turn makes the next one start from movement. The event must have at least one node,
    /// whose direction is the starting facing.
    /// </summary>
    private List<MoveCommand> GetMoveCommands(MoveOKEvent moveEvent)
    {
        List<MoveCommand> moveCommands = new List<MoveCommand>();
        int i = 0;
        GamePathNode firstNode = moveEvent.MoveNodes[0] as GamePathNode;
        UnitDirections startDirection = firstNode.Direction;
        
        List<GamePathNode> moveNodes = new List<GamePathNode>();
        bool startFromMovement = false;
        while (i < moveEvent.MoveNodes.Count)
        {
            MoveCommand moveCommand = GetMoveCommand(moveEvent.MoveNodes, moveNodes, startFromMovement, ref startDirection, ref i);
            if(moveCommand == null)
            {
                break;
            }
            else
            {
                moveCommands.Add(moveCommand);
                startFromMovement = moveCommand.TurnInstantly;
            }
        }

        if (moveCommands.Count > 0)
        {
            // Only the final segment is flagged; the coroutine uses this flag to decide on the
            // fade to idle.
            moveCommands[moveCommands.Count - 1].LastMove = true;
        }

        return moveCommands;
    }

    /// <summary>
    /// Reads nodes from index i into moveNodes and returns a walk, turn or ladder segment. It
    /// returns null when fewer than two walk nodes remain or a lone node is followed by a cancelled
    /// one. A walk ends at a turn, a ladder, a switch between straight and corner steps, or a
    /// corner step in a new direction. In those cases i steps back by one, so the next call starts
    /// on the node where this walk ends.
    /// </summary>
    private MoveCommand GetMoveCommand(ArrayList nodes, List<GamePathNode> moveNodes, bool startFromMovement, ref UnitDirections startDirection, ref int i)
    {
        int diagonalRow = -1;
        UnitDirections lastDirection = UnitDirections.None;
        UnitDirections nextDirection = UnitDirections.None;
		
		Game.Model.Actions.SHMoveAction moveAction = this.action as SHMoveAction;
		// The facing after the move's TurnAfter. It is replaced by a later node's direction when
		// one exists, and is passed to the walk constructor as the wanted end facing.
		nextDirection = SHTileModel.Turn(moveAction.TurnAfter, startDirection);
        
        // corner diagonal test!
        bool prevWasCorner = false;
        // Grid differences of the previous corner step. Two corner steps in a row with different
        // differences end the segment, so each walk keeps one diagonal direction.
        int prevIDiff = 0;
        int prevJDiff = 0;
        int lastIDiff = 0;
        int lastJDiff = 0;

        while (i < nodes.Count)
        {
            GamePathNode node = nodes[i] as GamePathNode;

            SHTileModel tile = node.Tile;
            moveNodes.Add(node);

            lastDirection = node.Direction;

            i++;

            if (i == nodes.Count)
            {
                break;
            }

            GamePathNode nextNode = nodes[i] as GamePathNode;
			
			// terror can do this check, since terror is facing the next tile already!
			if(i < nodes.Count - 1)
			{
	            GamePathNode nextNextNode = nodes[i+1] as GamePathNode;
				nextDirection = nextNextNode.Direction;
			}
			
            // UsedForTurn and UsedForLadder mark steps already turned into commands. After a turn
            // command the next call restarts on the same node, and the flag lets it walk past the
            // turn instead of producing the same turn again.
            bool nextIsTurn = nextNode.Turn != TurnType.None && !nextNode.UsedForTurn;
            bool nextIsLadder = tile.IsLadder(nextNode.Tile) && !nextNode.UsedForLadder;
            bool nextIsCorner = tile.IsCorner(nextNode.Tile);

            if(nextIsCorner)
            {
                prevIDiff = tile.IPos - nextNode.IPos;
                prevJDiff = tile.JPos - nextNode.JPos;

                if(prevWasCorner)
                {
                    if(prevIDiff != lastIDiff || prevJDiff != lastJDiff)
                    {
                        i--;
                        break;
                    }
                }
                
                lastIDiff = prevIDiff;
                lastJDiff = prevJDiff;
            }

            prevWasCorner = nextIsCorner;
            
            // A ladder ends a walk in progress. At the start of a segment it becomes its own
            // command, with i left on the destination node so the next segment starts there.
            if (nextIsLadder)
            {
                if(moveNodes.Count > 1)
                {
                    i--;
                    break;
                }
                else
                {
                    nextNode.UsedForLadder = true;
                    moveNodes.Clear();
                    return new MoveCommand(node, nextNode);
                }
            }

            // A turn ends a walk in progress. Otherwise it is returned as a turn command, which is
            // snapped when the previous segment ended still moving.
            if(nextIsTurn)
            {
                i--;
                if(i < nodes.Count - 1)
                {
                    GamePathNode nextNextNode = nodes[i + 1] as GamePathNode;
                    nextDirection = nextNextNode.Direction;
                }

                if(moveNodes.Count > 1)
                {
                    break;
                }
                else
                {
                    nextNode.UsedForTurn = true;
                    moveNodes.Clear();
                    MoveCommand turnmoveCommand = new MoveCommand(nextNode, nextNode.Turn, node.Direction);
                    if(startFromMovement)
                    {
                        turnmoveCommand.TurnInstantly = true;
                    }
                    return turnmoveCommand;
                }
            }
            else if(nextNode.MovementCancelled)
            {
                // A cancelled next node is skipped. A walk of several nodes is kept, while a lone
                // node ends the whole path with null.
                i++;
                if(moveNodes.Count > 1)
                {
                    break;
                }
                else
                {
                    return null;
                }
            }

            bool prevIsCorner = tile.IsCorner(nextNode.Tile);

            // diagonalRow is 1 after a corner step and 0 after a straight one, and a change
            // between them ends the walk. For example, straight, straight, corner gives a straight
            // segment, then a diagonal one that starts on the shared node.
            if (diagonalRow > -1)
            {
                if (diagonalRow == 0 && prevIsCorner || diagonalRow == 1 && !prevIsCorner)
                {
                    i--;
                    break;
                }
            }

            diagonalRow = prevIsCorner ? 1 : 0;
        }
        

        if (lastDirection == UnitDirections.None)
        {
            Debug.LogError("Last direction is none ! Should not happen by design !");
        }

        // Handed back through ref so the next segment starts with this facing.
        startDirection = lastDirection;

        // A walk needs at least two nodes. The buffer is cleared in both branches so the next call
        // starts empty.
        if (moveNodes.Count > 1)
        {
            MoveCommand moveCommand = new MoveCommand(moveNodes, lastDirection, nextDirection, startFromMovement);
            moveNodes.Clear();
            return moveCommand;
        }
        else
        {

            moveNodes.Clear();
            return null;
        }
    }
}
