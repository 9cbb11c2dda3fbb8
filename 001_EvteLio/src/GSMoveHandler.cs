/*
 * Plays a unit's move event on screen. The event's path nodes are split into commands (walk, turn,
 * ladder hop, side step or back step), and a coroutine runs those commands one after another. Walk
 * commands are driven frame by frame from Update, which lerps the unit between tile positions and
 * starts overwatch and unjam reactions as each node is approached. The waiting coroutine resumes
 * only when motion, the final facing turn and all overwatch volleys have finished. In asynchronous
 * mode the event is reported finished as soon as playback starts, otherwise only at its end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Model.Actions;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// One instance drives one walk at a time: the fields from startMovePosition to checkedOWNodesTurn
/// are per-walk state that ProcessMovement sets and DoMoving reads each frame.
/// </summary>
public class GSMoveHandler : MonoBehaviour
{
    [System.NonSerialized]
    private UnitManager unitManager;
    private SHMoveAction moveAction;
    private MoveOKEvent evt;
    private TurnUnitEvent turnEvt;
    private Transform unitTransform;
    /// <summary>
    /// Movement speed in world units per second, already multiplied by AnimationSpeed;
    /// CalculateSpeed and CheckSwitchAnimation set it.
    /// </summary>
    private float ms;
    private Grid grid;
    private Vector3 startMovePosition;
    /// <summary>
    /// Target positions of a walk, one per path node after the first; the unit starts from its
    /// current position, not from the first node's tile.
    /// </summary>
    private Vector3[] movePoints;
    private int currentMovePoint;
    /// <summary>
    /// Fraction of the current segment covered. It may pass 1 for one frame, which Vector3.Lerp
    /// clamps, and the excess is dropped when the next segment restarts at 0.
    /// </summary>
    private float currentMoveLerpValue;
    private readonly float blipSpeed = 6;
    /// <summary>
    /// Scale for all speeds of a move, set per event from the animation setting, or to
    /// HiddenGenestealerAnimationSpeed when the genestealer is not visible.
    /// </summary>
    private float AnimationSpeed = 1;
    private static readonly float runSpeed = 5.12f;
    private static readonly float walkSpeed = 2.56f;
    private static readonly float broodLordSpeed = 1.25f;
    private bool playAsync;
    /// <summary>
    /// True while an overwatch reaction started by DoMoving is playing; every exit path of
    /// ProcessOverwatch clears it.
    /// </summary>
    private bool syncOverwatch;
    /// <summary>
    /// Number of TrackOverwatch coroutines still running, so ProcessMovement keeps waiting while
    /// several overwatch volleys overlap.
    /// </summary>
    private int pendingOverwatch;
    /// <summary>
    /// With this factor a run covers 5.12 * 1000 = 5120 units per second, so hidden movement ends
    /// within a frame or so.
    /// </summary>
    private static readonly float HiddenGenestealerAnimationSpeed = 1000f;
    private List<GamePathNode> moveNodes;
    /// <summary>
    /// Nodes whose overwatch has already been started during the current walk, so each volley
    /// starts once although DoMoving looks at the same node every frame.
    /// </summary>
    private List<GamePathNode> checkedOWNodesMove;
    private List<GamePathNode> checkedOWNodesTurn;

    private SHTileModel currentTile;

    protected SHTileModel CurrentTile
    {
        get { return currentTile; }
        private set { currentTile = value; }
    }

    private bool moving;
    private bool finishingMovement;
    private bool walking;
    private bool unitDies;
    private bool jamExecuted;
    /// <summary>
    /// For walk commands this holds the last node's direction; FinishMovement turns the unit to
    /// face it after arrival.
    /// </summary>
    private UnitDirections directionBefore;

    /// <summary>
    /// Caches the sibling UnitManager; GSMovement later replaces it with the one found for the
    /// event's unit.
    /// </summary>
    public void Init()
    {
        unitManager = GetComponent<UnitManager>();
        unitTransform = transform;
    }

    /// <summary>
    /// Starts playback of a move event. With async true the event is registered on the unit and
    /// EventProcessingFinished is sent right after the coroutine starts, so the event queue goes on
    /// while the animation runs; with async false GSMovementCoroutine sends that message at its
    /// end.
    /// </summary>
    public void GSMovement(SHMoveAction act, MoveOKEvent e, bool async)
    {
        moveAction = act;
        evt = e;
        playAsync = async;       
        unitManager = UnitManager.GetInstance(evt.Unit);
        unitTransform = unitManager.transform;
        grid = GameManager.Instance.Grid;

        // When overwatch kills the mover, the final position update, the turn after moving and the
        // idle animation are skipped later.
        unitDies = e.HasOverwatchDeath();
        jamExecuted = false;

        if (playAsync)
        {
            unitManager.SetAsyncEvent(evt);
        }
        var gsVisib = evt.GenestealerVisibility();
        AnimationSpeed = (gsVisib == UnitVisibility.Visible) ? SystemSettings.Instance.GetAnimationSpeed() : HiddenGenestealerAnimationSpeed;
        unitManager.SetGenestealerVisibility(gsVisib, false);

        StartCoroutine(GSMovementCoroutine());

        if (playAsync)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this,
                CombatViewMessages.EventProcessingFinished, evt);
        }
    }


    /// <summary>
    /// Cuts the event's nodes into commands until the nodes run out or GetMoveCommand returns null,
    /// which happens at a cancelled node with no walk gathered before it; the index passed by ref
    /// carries progress between calls.
    /// </summary>
    private List<MoveCommand> GetMoveCommands(MoveOKEvent moveEvent)
    {
        var res = new List<MoveCommand>();
        var i = 0;
        var moveNodes = new List<GamePathNode>();
        while (i < moveEvent.MoveNodes.Count)
        {
            var command = GetMoveCommand(moveEvent.MoveNodes, moveNodes, ref i);
            if (null == command)
            {
                break;
            }
            res.Add(command);
        }
        return res;
    }

    /// <summary>
    /// Collects nodes from index i into moveNodes until the next node needs its own command. A
    /// pending turn counts only at the start of a command or at a cancelled node; turns met
    /// mid-path stay inside the walk, which faces each segment in DoMoving. Example: nodes A, B, C
    /// with an unused turn on B first give Turn(B, A's direction) with i back at 0 and B marked
    /// used, then a walk over A, B, C carrying C's direction.
    /// </summary>
    private MoveCommand GetMoveCommand(ArrayList nodes, List<GamePathNode> moveNodes, ref int i)
    {
        UnitDirections dir = UnitDirections.None;
        while (i < nodes.Count)
        {            
            var node = (GamePathNode) nodes[i];
            moveNodes.Add(node);                        
            dir = node.Direction;
            i += 1;
            if (i == nodes.Count)
            {
                break;
            }
            var node2 = (GamePathNode)nodes[i];
            var standAndTurn = moveNodes.Count == 1 || node2.MovementCancelled;
            var turn = node2.Turn != TurnType.None && !node2.UsedForTurn && (standAndTurn);            
            var isLadder = node.Tile.IsLadder(node2.Tile) && !node2.UsedForLadder;
            if (isLadder)
            {
                // A walk already in progress ends at node; stepping i back makes node the first
                // node of the next call, which then emits the ladder hop.
                if (moveNodes.Count > 1)
                {
                    i -= 1;
                    break;
                }
                // UsedForLadder and UsedForTurn are written onto the event's own node objects, so
                // they persist after this call.
                node2.UsedForLadder = true;
                moveNodes.Clear();
                return new MoveCommand(node, node2);
            }
            if (turn)
            {
                // In both cases node is read again by the next call: either as the end of the walk
                // emitted now and the start of the next command, or, after the turn command, as
                // the start of the walk that follows, where node2's turn no longer triggers
                // because it is marked used.
                i -= 1;
                if (moveNodes.Count > 1)
                {
                    break;
                }
                node2.UsedForTurn = true;
                moveNodes.Clear();
                return new MoveCommand(node2, node.Direction);
            }
            // A cancelled node is skipped; any walk gathered so far ends at node, otherwise null
            // ends the command list.
            if (node2.MovementCancelled)
            {
                i += 1;
                if (moveNodes.Count > 1)
                {
                    break;
                }
                return null;
            }
        }
        if(dir == UnitDirections.None)
        {
            Debug.LogError("Last direction is none ! Should not happen by design !");
        }
        // A single node means no movement, so no command is built for it.
        if (moveNodes.Count > 1)
        {
            var command = new MoveCommand(moveNodes, dir);
            moveNodes.Clear();
            return command;
        }
        moveNodes.Clear();
        return null;
    }

    /// <summary>
    /// Runs the commands in order, each one waiting for the previous. Commands play only when the
    /// genestealer is visible or overwatch fires; otherwise the unit is only placed on the last
    /// tile, and that only after a mine explosion.
    /// </summary>
    private IEnumerator GSMovementCoroutine()
    {
        var moveCommands = GetMoveCommands(evt);
        var overwatch = false;
        if (evt.HasOverwatchEvent())
        {
            overwatch = true;
        }
        if (evt.GenestealerVisibility() == UnitVisibility.Visible || overwatch)
        {
            foreach (var mc in moveCommands)
            {
                if (mc.Ladder)
                {
                    // continue keeps a ladder command out of the checks below, which read
                    // MoveNodes, a list that ladder commands leave unset.
                    yield return StartCoroutine(ProcessLadderMove(unitManager, mc));               
                    continue;             
                }
                // Turn commands are tested first. A two-node non-blip walk with BackMove becomes a
                // back step, and a two-node sideways non-diagonal one becomes a side step;
                // anything else, including every blip move, is a lerped walk.
                if (mc.Turn != TurnType.None)
                {
                    yield return StartCoroutine(GSTurnCoroutine(mc));
                }
                else if (unitManager.Unit.ClassID != UnitClassID.Blip && mc.MoveNodes.Count == 2 && mc.BackMove)
                {
                    yield return StartCoroutine(ProcessBackStep(mc));
                }
                else if (unitManager.Unit.ClassID != UnitClassID.Blip && mc.MoveNodes.Count == 2 && (mc.Left || mc.Right) &&
                         !mc.Diagonal)
                {
                    yield return StartCoroutine(ProcessSideStep(mc));
                }
                else
                {
                    yield return StartCoroutine(ProcessMovement(mc));
                }
            }

            if (!unitDies)
            {
                // Sets the unit's recorded tile to the last node, then turns by the action's
                // TurnAfter starting from the last node's direction.
                unitManager.UpdatePosition(evt.LastNode.Tile);
                if (moveAction.TurnAfter != TurnType.None)
                {
                    var startDirection = evt.LastNode.Direction;
                    yield return
                        StartCoroutine(TurnUnitEventView.TurnCoroutine(unitManager, moveAction.TurnAfter,
                            startDirection));
                }
                if (unitManager.Animator != null && !unitManager.Animator.SkipIdle)
                {
                    unitManager.Animator.AnimateIdle();
                    unitManager.Animator.SkipDefaultIdle();
                }
            }
        }
        else if (evt.MineExplosion)
        {
            unitManager.UpdatePosition(evt.LastNode.Tile);
        }

        // A death in flame is animated here only in synchronous mode.
        if (!playAsync && evt.DiedInFlame)
        {
            var subview = EventManager.Instance.GetSubview<HFWeaponEventSubview>();
            yield return StartCoroutine(subview.AnimateAttack(evt.DiedInFlameEvent));
        }

        if (playAsync)
        {
            unitManager.ResetAsyncEvent();
        }
        else
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this,
                CombatViewMessages.EventProcessingFinished, evt);
        }
    }

    /// <summary>
    /// Plays a turn event asynchronously: EventProcessingFinished is sent at once, and
    /// GSTurnCoroutine() clears the async event when the turn ends.
    /// </summary>
    public void GSTurn(TurnUnitEvent evt)
    {
        turnEvt = evt;
        unitManager.SetAsyncEvent(turnEvt);
        StartCoroutine(GSTurnCoroutine());
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this,
            CombatViewMessages.EventProcessingFinished, turnEvt);
    }


    /// <summary>
    /// Plays the overwatch reactions of one trigger. The first kill or explosion is awaited, then
    /// the remaining events start without waiting. If there is none, the last jam is awaited unless
    /// the mover dies. Otherwise all events play concurrently.
    /// </summary>
    private IEnumerator ProcessOverwatch(List<AttackEvent> events)
    {
        var overwatchDeath = GetOverwatchDeath(events);
        if (null != overwatchDeath)
        {
            var owHandler = UnitManager.GetInstance(overwatchDeath.Attacker).OverwatchHandler;
            // The killed target is made visible before the kill animation, so a hidden genestealer
            // is shown as it dies.
            if (overwatchDeath.MainTarget != null && overwatchDeath.MainTarget.Killed)
            {
                var targetUM = UnitManager.GetInstance(overwatchDeath.MainTarget.Unit);
                targetUM.Unit.Visibility = UnitVisibility.Visible;
                targetUM.SetGenestealerVisibility(targetUM.Unit.Visibility, true);
                yield return StartCoroutine(owHandler.ExecuteKill(overwatchDeath));
            }
            else if (overwatchDeath.Exploded)
            {
                if (overwatchDeath.MainTarget != null)
                {
                    var targetUM = UnitManager.GetInstance(overwatchDeath.MainTarget.Unit);
                    targetUM.Unit.Visibility = UnitVisibility.Visible;
                    targetUM.SetGenestealerVisibility(targetUM.Unit.Visibility, true);
                }
                yield return StartCoroutine(owHandler.ExecuteExplosion(overwatchDeath));
            }
            ExecuteAsyncOverwatch(events, overwatchDeath);
            syncOverwatch = false;
            yield break;

        }

        var overwatchJam = GetOverwatchJam(events);
        if (overwatchJam != null && !unitDies && !jamExecuted)
        {
            var owHandler = UnitManager.GetInstance(overwatchJam.Attacker).OverwatchHandler;
            yield return StartCoroutine(owHandler.ExecuteJam(overwatchJam));
            ExecuteAsyncOverwatch(events, overwatchJam);
            syncOverwatch = false;
            yield break;
        }

        ExecuteAsyncOverwatch(events, null);
        syncOverwatch = false;
    }

    private bool processingUnjam = false;
    /// <summary>
    /// DoMoving calls this on every frame spent approaching an unjam node; the flag lets one voice
    /// line start and ignores further calls for the next second.
    /// </summary>
    private IEnumerator ProcessUnjam()
    {
        if (processingUnjam)
        {
            yield break;
        }
        processingUnjam = true;
        VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.BolterUnjam);
        yield return new WaitForSeconds(1f);
        processingUnjam = false;
    }

    /// <summary>
    /// Starts every event except exceptEvent without waiting, so these volleys overlap with each
    /// other and with ongoing movement; killed targets are revealed first.
    /// </summary>
    private void ExecuteAsyncOverwatch(List<AttackEvent> events, AttackEvent exceptEvent)
    {
        foreach (var e in events)
        {
            if (e == exceptEvent)
            {
                continue;
            }
            OverwatchHandler owh = UnitManager.GetInstance(e.Attacker).OverwatchHandler;
            if (e.MainTarget != null && e.MainTarget.Killed)
            {
                var targetUM = UnitManager.GetInstance(e.MainTarget.Unit);
                targetUM.Unit.Visibility = UnitVisibility.Visible;
                targetUM.SetGenestealerVisibility(targetUM.Unit.Visibility, true);
            }
            if (e.Jammed)
            {
                StartCoroutine(owh.ExecuteJam(e));
            }
            else
            {
                StartCoroutine(owh.ExecuteMiss(e));
            }
        }
    }

    /// <summary>
    /// Returns the first event that exploded or killed a unit target, or null.
    /// </summary>
    private AttackEvent GetOverwatchDeath(List<AttackEvent> events)
    {
        foreach (var ae in events)
        {
            if (ae.Exploded || (ae.MainTarget != null && ae.MainTarget.IsUnit() && ae.MainTarget.Killed))
            {
                return ae;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the last jammed event in the list, or null when none is jammed.
    /// </summary>
    private AttackEvent GetOverwatchJam(List<AttackEvent> events)
    {
        AttackEvent jamEvent = null;
        foreach (var ae in events)
        {
            if (ae.Jammed)
            {
                jamEvent = ae;
            }
        }
        return jamEvent;
    }

    /// <summary>
    /// Plays a turn command, then the overwatch and unjam tied to the turn node; because that node
    /// is marked UsedForTurn, DoMoving does not replay its turn overwatch.
    /// </summary>
    private IEnumerator GSTurnCoroutine(MoveCommand mc)
    {
        yield return
            StartCoroutine(TurnUnitEventView.TurnCoroutine(unitManager, mc.Turn,
                mc.DirectionBefore));
        if (mc.Node.OverwatchAfterTurn)
        {
            yield return StartCoroutine(ProcessOverwatch(mc.Node.OverwatchEventsAfterTurn));
        }
        if (mc.Node.UnjamAfterTurn)
        {
            yield return StartCoroutine(ProcessUnjam());
        }
    }

    /// <summary>
    /// Turn for a standalone TurnUnitEvent; it ends in idle and clears the async event set by
    /// GSTurn.
    /// </summary>
    private IEnumerator GSTurnCoroutine()
    {
        yield return StartCoroutine(TurnUnitEventView.TurnCoroutine(unitManager, turnEvt.TurnType,
            turnEvt.DirectionBefore));
        if (unitManager.Animator != null)
        {
            unitManager.Animator.AnimateIdle();
            unitManager.Animator.SkipDefaultIdle();
        }
        unitManager.ResetAsyncEvent();
    }

    /// <summary>
    /// Side step over one tile, followed by the destination node's overwatch and unjam.
    /// </summary>
    private IEnumerator ProcessSideStep(MoveCommand mc)
    {
        bool right = mc.Right;
        float animationSpeed = AnimationSpeed;
        yield return StartCoroutine(unitManager.SideStepCoroutine(right, animationSpeed));
        if (mc.LastNode.OverwatchAfterMove)
        {
            yield return StartCoroutine(ProcessOverwatch(mc.LastNode.OverwatchEventsAfterMove));
        }
        if (mc.LastNode.UnjamAfterMove)
        {
            yield return StartCoroutine(ProcessUnjam());
        }
    }

    /// <summary>
    /// Moves the unit instantly to the ladder's end tile and holds for half a second, a time not
    /// scaled by AnimationSpeed, before the destination node's overwatch and unjam.
    /// </summary>
    private IEnumerator ProcessLadderMove(UnitManager unitManager, MoveCommand moveCommand)
    {
        var tile = GameManager.Instance.Grid.GetTile(moveCommand.ToNode.Tile.Id);
        unitManager.transform.position = tile.GetObjectPosition();
        yield return new WaitForSeconds(0.5f);
        if (moveCommand.LastNode.OverwatchAfterMove)
        {
            yield return StartCoroutine(ProcessOverwatch(moveCommand.LastNode.OverwatchEventsAfterMove));
        }
        if (moveCommand.LastNode.UnjamAfterMove)
        {
            yield return StartCoroutine(ProcessUnjam());
        }
    }



    /// <summary>
    /// Back step, or diagonal back step when the relation flags report right or left, followed by
    /// the destination node's reactions.
    /// </summary>
    private IEnumerator ProcessBackStep(MoveCommand mc)
    {
        float animationSpeed = AnimationSpeed;

        if (mc.Right)
        {
            yield return StartCoroutine(unitManager.BackSideStepCoroutine(true, animationSpeed));
        }
        else if (mc.Left)
        {
            yield return StartCoroutine(unitManager.BackSideStepCoroutine(false, animationSpeed));
        }
        else
        {
            yield return StartCoroutine(unitManager.BackStepCoroutine(animationSpeed));
        }
        if (mc.LastNode.OverwatchAfterMove)
        {
            yield return StartCoroutine(ProcessOverwatch(mc.LastNode.OverwatchEventsAfterMove));
        }
        if (mc.LastNode.UnjamAfterMove)
        {
            yield return StartCoroutine(ProcessUnjam());
        }
    }

    /// <summary>
    /// Sets up a walk for DoMoving and waits until it has finished. Node 0 is the tile the unit
    /// stands on, so a command with n nodes yields n - 1 segments; four nodes, for example, give
    /// three movePoints. Speed and the first tile are computed before moving is set, because
    /// DoMoving acts on the next Update.
    /// </summary>
    private IEnumerator ProcessMovement(MoveCommand mc)
    {
        var nodes = mc.MoveNodes;
        startMovePosition = unitTransform.position;
        movePoints = new Vector3[nodes.Count - 1];
        moveNodes = new List<GamePathNode>();
        directionBefore = mc.DirectionBefore;
        checkedOWNodesMove = new List<GamePathNode>();
        checkedOWNodesTurn = new List<GamePathNode>();
        for (var i = 1; i < nodes.Count; i++)
        {
            moveNodes.Add(nodes[i]);
            movePoints[i - 1] = grid.GetTile(nodes[i].Tile.Id).GetObjectPosition();
        }
        currentMovePoint = 0;
        currentMoveLerpValue = 0f;
        // The unit starts turning toward the first target; DoMoving does the same at each later
        // segment.
        unitManager.SmoothLookAt(movePoints[0]);
        CalculateCurrentTile();
        CalculateDistance();
        CalculateSpeed();
        moving = true;
        finishingMovement = false;
        // All of these must be clear. Otherwise the next command would start while the unit is
        // still turning to face its end direction or an overwatch volley is still playing.
        while (moving || finishingMovement || syncOverwatch || pendingOverwatch > 0)
        {
            yield return 1;
        }
    }
    /// <summary>
    /// CurrentTile is the tile being moved toward, not the one being left.
    /// </summary>
    private void CalculateCurrentTile()
    {
        var curTile = SHModel.Instance.GetTile(moveNodes[currentMovePoint].Tile.Id);
        CurrentTile = curTile;
    }

    /// <summary>
    /// Chooses speed and locomotion animation. Broodlords always walk; other non-blips walk when
    /// the path has at most two steps, so a three-node command walks at 2.56 and a four-node one
    /// runs at 5.12, each times AnimationSpeed. Blips get 6 and no crossfade. A genestealer heading
    /// into an air duct crawls at run speed instead.
    /// </summary>
    private void CalculateSpeed()
    {
        var nodesCount = moveNodes.Count;
        var unit = unitManager.Unit;
        walking = (unit.ClassID == UnitClassID.Broodlord ||
                        unit.ClassID != UnitClassID.Blip && nodesCount <= 2);
        if (unit.ClassID == UnitClassID.Broodlord)
        {
            ms = broodLordSpeed;
        }
        else if (unitManager.Unit.ClassID == UnitClassID.Blip)
        {
            ms = blipSpeed;
        } else if (walking)
        {
            ms = walkSpeed;
        }
        else
        {
            ms = runSpeed;
        }
        var animSpeed = AnimationSpeed;
        ms *= animSpeed;
        if (CurrentTile.IsAirDuct && GenestealerHelper.IsGenestealer(unit.ClassID))
        {
            ms = runSpeed * animSpeed;
            walking = false;
            unitManager.Animator.CrossFade(AnimationActions.Crawl_Walk, 0, 0.4f, animSpeed);
            return;
        }
        if (unit.ClassID != UnitClassID.Blip)
        {
            if (walking)
            {
                unitManager.Animator.CrossFade(AnimationActions.Walk, 0, 0.4f, animSpeed);
            }
            else
            {
                unitManager.Animator.CrossFade(AnimationActions.Run, 0, 0.2f, animSpeed);
            }
        }
    }

    /// <summary>
    /// Called when a new segment starts: a genestealer entering a duct switches to crawling and one
    /// leaving a duct switches to running, both at run speed; other tile pairs keep the current
    /// speed and animation.
    /// </summary>
    private void CheckSwitchAnimation(SHTileModel fromTile, SHTileModel toTile)
    {
        var unit = unitManager.Unit;
        if (!GenestealerHelper.IsGenestealer(unit.ClassID))
        {
            return;
        }
        float animSpeed = AnimationSpeed;
        if (!fromTile.IsAirDuct && toTile.IsAirDuct)
        {
            ms = runSpeed * animSpeed;
            unitManager.Animator.CrossFade(AnimationActions.Crawl_Walk, 0, 0.4f, animSpeed);
        } else if (fromTile.IsAirDuct && !toTile.IsAirDuct)
        {
            walking = false;
            ms = runSpeed * animSpeed;
            unitManager.Animator.CrossFade(AnimationActions.Run, 0, 0.4f, animSpeed);
        }
    }


    /// <summary>
    /// Sums segment lengths from the start position through every move point; with start (0,0,0)
    /// and points (1,0,0), (1,0,1) it returns 2.
    /// </summary>
    float GetTotalMoveDistance()
    {
        float result = 0;
        Vector3 fromPoint = startMovePosition;
        foreach (Vector3 to in movePoints)
        {
            result += Vector3.Distance(fromPoint, to);
            fromPoint = to;
        }
        return result;
    }

    float moveDistance;

    /// <summary>
    /// Length of the current segment from its start to its target; DoMoving divides by it so that
    /// speed stays in units per second.
    /// </summary>
    void CalculateDistance()
    {
        moveDistance = Vector3.Distance(startMovePosition, movePoints[currentMovePoint]);
    }

    void Update()
    {
        DoMoving();
    }

    /// <summary>
    /// Moves the unit each frame while a walk is active. When a segment is complete, its target
    /// becomes the next start, and the next target, tile, facing and animation are set; after the
    /// last segment FinishMovement runs once. Overwatch and unjam of the node being approached are
    /// started while the unit keeps moving.
    /// </summary>
    void DoMoving()
    {
        if (!moving || finishingMovement)
        {
            return;
        }
        if (currentMoveLerpValue >= 1f)
        {
            startMovePosition = movePoints[currentMovePoint];
            currentMovePoint++;
            currentMoveLerpValue = 0f;
            if (currentMovePoint >= movePoints.Length)
            {
                finishingMovement = true;
                StartCoroutine(FinishMovement());
                return;
            }
            CalculateDistance();
            var nextTileByEvent = SHModel.Instance.GetTile(moveNodes[currentMovePoint].Tile.Id);
            CheckSwitchAnimation(CurrentTile, nextTileByEvent);
            unitManager.SmoothLookAt(movePoints[currentMovePoint]);
            if (unitManager.Unit.ClassID == UnitClassID.Blip)
            {
                EffectsManager.Instance.PlayRadarBlipSFX();
            }
            CurrentTile = nextTileByEvent;
        }
        var node = moveNodes[currentMovePoint];
        // Turn overwatch is skipped for nodes consumed by a turn command, which GSTurnCoroutine
        // already handled; the checked lists keep each volley to one start per walk.
        if (node.OverwatchAfterTurn && !node.UsedForTurn && !checkedOWNodesTurn.Contains(node))
        {
            checkedOWNodesTurn.Add(node);
            syncOverwatch = true;
            StartCoroutine(TrackOverwatch(node.OverwatchEventsAfterTurn));
        }
        if (node.UnjamAfterTurn)
        {
            StartCoroutine(ProcessUnjam());
        }
        if (node.OverwatchAfterMove && !checkedOWNodesMove.Contains(node))
        {
            checkedOWNodesMove.Add(node);
            syncOverwatch = true;
            StartCoroutine(TrackOverwatch(node.OverwatchEventsAfterMove));
        }
        if (node.UnjamAfterMove)
        {
            StartCoroutine(ProcessUnjam());
        }
        // Example: at ms 2.56 over a segment 2.56 long, a 1/60 second frame adds about 0.0167, so
        // the segment takes one second.
        currentMoveLerpValue += ms*Time.deltaTime/moveDistance;
        unitTransform.position = Vector3.Lerp(startMovePosition, movePoints[currentMovePoint], currentMoveLerpValue);
    }

    /// <summary>
    /// Counts this volley as pending until ProcessOverwatch finishes, which ProcessMovement waits
    /// for.
    /// </summary>
    private IEnumerator TrackOverwatch(List<AttackEvent> events)
    {
        pendingOverwatch++;
        yield return StartCoroutine(ProcessOverwatch(events));
        pendingOverwatch--;
    }

    /// <summary>
    /// Stops DoMoving at the current position without running FinishMovement, so ProcessMovement's
    /// wait ends once finishing and overwatch are also clear.
    /// </summary>
    public void InterruptMovement()
    {
        if (moving)
        {
            moving = false;
        }
    }

    /// <summary>
    /// StopAllCoroutines keeps TrackOverwatch from decrementing and ProcessUnjam from clearing its
    /// flag, so these are reset by hand. Otherwise a later walk would wait on pendingOverwatch
    /// forever, and unjam voice lines would be ignored.
    /// </summary>
    public void Interrupt()
    {
        InterruptMovement();
        StopAllCoroutines();
        processingUnjam = false;
        syncOverwatch = false;
        pendingOverwatch = 0;
    }

    /// <summary>
    /// Ends a walk with the idle animation and then a smooth turn, toward the last node's direction
    /// for non-blips or the model direction for blips; finishingMovement keeps DoMoving idle and
    /// ProcessMovement waiting until that turn is done.
    /// </summary>
    private IEnumerator FinishMovement()
    {
        moving = false;
        if (unitManager.Animator != null)
        {
            unitManager.Animator.AnimateIdle();
            unitManager.Animator.SkipDefaultIdle();
        }
        Vector3 pos = Vector3.zero;
        if (unitManager.Unit.ClassID != UnitClassID.Blip)
        {
            pos = unitManager.GetPosInDirection(directionBefore);
        }
        else
        {
            pos = unitManager.GetPosInDirection(unitManager.Unit.Direction);
        }
        yield return StartCoroutine(unitManager.SmoothLookCoroutine(pos, UnitManager.smoothLookDamping));
        finishingMovement = false;
    }

    /// <summary>
    /// One playback step of a move event, chosen by the constructor used: a walk over a node list,
    /// a turn at a node, or a ladder hop between two nodes.
    /// </summary>
    private class MoveCommand
    {
        private readonly List<GamePathNode> moveNodes;
        private readonly SHTileModel lastTile;
        private readonly SHTileModel firstTile;
        private readonly GamePathNode node;
        private readonly TurnType turn = TurnType.None;
        private readonly bool ladder;
        private readonly GamePathNode fromNode;
        private readonly GamePathNode toNode;
        private readonly UnitDirections directionBefore = UnitDirections.None;
        private bool diagonal;
        private bool backMove;
        private bool left;
        private bool right;

        /// <summary>
        /// Copies the nodes because the caller clears its list after building the command. Left,
        /// right, diagonal and back are worked out only for one-tile moves; longer walks leave them
        /// false.
        /// </summary>
        public MoveCommand(List<GamePathNode> nodes, UnitDirections dir)
        {
            this.moveNodes = new List<GamePathNode>(nodes);
            lastTile = moveNodes[nodes.Count - 1].Tile;
            firstTile = moveNodes[0].Tile;
            directionBefore = dir;
            if (moveNodes.Count == 2)
            {
                firstTile.CheckRelation(lastTile, dir, out left, out right, out diagonal, out backMove);
            }
        }

        /// <summary>
        /// Turn command; it keeps no nodes or tiles.
        /// </summary>
        public MoveCommand(GamePathNode node, UnitDirections dirBefore)
        {
            turn = node.Turn;
            directionBefore = dirBefore;
            this.node = node;
        }

        /// <summary>
        /// Ladder command between two nodes; only FromNode, ToNode and LastNode carry data.
        /// </summary>
        public MoveCommand(GamePathNode fromNode, GamePathNode toNode)
        {
            ladder = true;
            this.fromNode = fromNode;
            this.toNode = toNode;
        }

        public SHTileModel LastTile { get { return lastTile; } }
        public SHTileModel FirstTile { get { return firstTile; } }
        public GamePathNode Node { get { return node; } }
        public GamePathNode FromNode { get { return fromNode; } }
        public bool Ladder { get { return ladder; } }
        public GamePathNode ToNode { get { return toNode; } }

        /// <summary>
        /// Ladder commands report their destination node, and walk commands their final path node.
        /// </summary>
        public GamePathNode LastNode
        {
            get
            {
                if (ladder)
                {
                    return ToNode;
                }
                return moveNodes[moveNodes.Count - 1];
            }
        }

        public bool BackMove
        {
            get { return backMove; }
        }

        public bool Left
        {
            get { return left; }
        }

        public bool Right
        {
            get { return right; }
        }

        public bool Diagonal
        {
            get { return diagonal; }
        }

        public List<GamePathNode> MoveNodes
        {
            get { return moveNodes; }
        }

        public TurnType Turn
        {
            get { return turn; }
        }

        public UnitDirections DirectionBefore
        {
            get { return directionBefore; }
        }

        /// <summary>
        /// Debug text describing either the turn or the walk's node count.
        /// </summary>
        public override string ToString()
        {
            if (turn != TurnType.None)
            {
                return "Turn: " + turn + " from dir " + directionBefore;
            }
            return "Nodes count: " + moveNodes.Count;
        }
    }
}
