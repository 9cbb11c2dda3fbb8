/*
 * Decides the genestealer faction's turn through a phase value held in
 * AIGlobalData.Instance.Phase. PlaceBlips scores lurk places and queues a placement task for each
 * while blips remain in the stack. HiveMind clears groups, assigns states and marks which blips
 * should reveal. Actions turns each selected unit into candidate move, reveal and attack tasks.
 * CreateTasks reads the lists and flags that Prepare fills for the same phase, so Prepare must run
 * first. Distance estimates are memoised per tile id in shared caches that last until
 * ResetDistanceCache, and mission zones are read only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model.Actions;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;

namespace Game.AI {
    public class SHPlan : BasePlan {
        private List<UnitTask>           tasks = new List<UnitTask>();
        /// <summary>
        /// Largest box distance between consecutive units in the GroupUnits chain before a new
        /// group is started.
        /// </summary>
        private readonly int             groupDistance = 6;
        private List<SHUnit>             myUnits = new List<SHUnit>();
        private List<SHUnit>             enemyUnits = new List<SHUnit>();
        private List<LurkZoneData>       lurkZones = new List<LurkZoneData>();
        /// <summary>
        /// Units keyed by id that get no tasks in the Actions phase. Adding the same unit again
        /// overwrites its entry, and CheckFinal reports false while any entry remains.
        /// </summary>
        private Dictionary<int, SHUnit>  skipUnits = new Dictionary<int, SHUnit>();
        private List<ZoneEntity>         waitingZones = new List<ZoneEntity>();
        /// <summary>
        /// Tiles seen by marines, keyed by tile id. Only EstimateGSSituation sets this; it is read
        /// by the move search and the lurk-zone checks.
        /// </summary>
        private Dictionary<int, SHTileModel> marineLoSTiles;
        /// <summary>
        /// Set once CacheStaticData has scanned the zones. Nothing in this class clears it, so the
        /// zone lists are built only once.
        /// </summary>
        private bool                     staticDataLoaded;
        private bool                     hasAttackZones;
        private bool                     hasWaitingZones;

        /// <summary>
        /// Returns null when no AIDecisionHandler exists, so callers must check the result.
        /// </summary>
        public static SHPlan Instance {
            get {
                if (AIDecisionHandler.Instance == null) {
                    return null;
                }
                return AIDecisionHandler.Instance.Plan;
            }
        }

        public bool HasAttackZones {
            get {
                return this.hasAttackZones;
            }
        }

        public bool HasWaitingZones {
            get {
                return this.hasWaitingZones;
            }
        }

        private List<LurkZoneData> LurkZones {
            get {
                return this.lurkZones;
            }
        }

        public List<SHUnit> EnemyUnits {
            get {
                return this.enemyUnits;
            }
        }

        /// <summary>
        /// Clears all three per-tile distance caches. It runs at the start of each HiveMind
        /// estimate, so distances cached in an earlier turn are recomputed.
        /// </summary>
        public void ResetDistanceCache() {
            AIGlobalData.Instance.DistanceCache.Clear();
            AIGlobalData.Instance.AttackZoneDistanceCache.Clear();
            AIGlobalData.Instance.WaitingZoneDistanceCache.Clear();
        }

        /// <summary>
        /// Restarts the phase sequence at blip placement. The later transitions to HiveMind and
        /// Actions happen inside CreateTasks.
        /// </summary>
        public override void ResetTurn() {
            AIGlobalData.Instance.Phase = AIPhase.PlaceBlips;
        }

        public void ClearSkipUnits() {
            this.skipUnits.Clear();
        }

        public void AddSkipUnit(SHUnit unit) {
            this.skipUnits[unit.Id] = unit;
        }

        /// <summary>
        /// Static zones are cached once and enemy units are refreshed on every call. A
        /// phase-specific estimate then fills the data that CreateTasks reads.
        /// </summary>
        protected override void Prepare() {
            this.CacheStaticData();
            this.PickEnemyUnits();
            if (AIGlobalData.Instance.Phase == AIPhase.PlaceBlips) {
                this.EstimateBlipsPlacement();
            } else if (AIGlobalData.Instance.Phase == AIPhase.HiveMind) {
                this.EstimateSituation();
            } else if (AIGlobalData.Instance.Phase == AIPhase.Actions) {
                this.EstimateGSSituation();
            }
        }

        /// <summary>
        /// Reuses one task list, so the list returned here is cleared and refilled on the next
        /// call. The HiveMind branch emits only an EmptyTask and switches to Actions, so the groups
        /// and reveal marks computed in Prepare are used from the next pass.
        /// </summary>
        protected override List<UnitTask> CreateTasks() {
            this.tasks.Clear();
            if (AIGlobalData.Instance.Phase == AIPhase.PlaceBlips) {
                this.PerformBlipsPlacement();
            } else if (AIGlobalData.Instance.Phase == AIPhase.HiveMind) {
                this.tasks.Add(new EmptyTask(this));
                AIGlobalData.Instance.Phase = AIPhase.Actions;
            } else if (AIGlobalData.Instance.Phase == AIPhase.Actions) {
                this.PerformGSActions();
            }
            return this.tasks;
        }

        /// <summary>
        /// Waiting zones with no tiles are logged and left out, because EstimateGSSituation reads
        /// each waiting zone's first tile.
        /// </summary>
        private void CacheStaticData() {
            if (this.staticDataLoaded) {
                return;
            }
            this.hasAttackZones  = false;
            this.hasWaitingZones = false;
            this.waitingZones.Clear();
            foreach (ZoneEntity zone in SHModel.Instance.Zones) {
                if (zone.AIType == AIZoneType.AttackZone) {
                    this.hasAttackZones = true;
                } else if (zone.AIType == AIZoneType.WaitingZone) {
                    if (zone.Tiles.Count == 0) {
                        Debug.LogError("Mission.xml file has WaitingZones with no tiles ID=" + zone.Name);
                    } else {
                        this.hasWaitingZones = true;
                        this.waitingZones.Add(zone);
                    }
                }
            }
            this.staticDataLoaded = true;
        }

        /// <summary>
        /// Scores every lurk place that can take a blip. Each place gets the smaller of its entry
        /// point's distance to a marine and to an attack zone. PlaceFactor = 1 - distance / largest
        /// distance, so the farthest place scores 0 and nearer places approach 1. Example: with a
        /// largest distance of 10, a place at 4 scores 0.6.
        /// </summary>
        private void EstimateBlipsPlacement() {
            this.lurkZones.Clear();
            // Starts below any real distance, so the first available place sets the maximum.
            double maxDistToMarine  = int.MinValue;
            Dictionary<int, LurkPlace>.KeyCollection.Enumerator enumerator = SHModel.Instance.GenestealerData.LurkPlaces.Keys.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    int id = enumerator.Current;
                    LurkPlace lurkPlace = SHModel.Instance.GenestealerData.GetLurkPlace(id);
                    if (lurkPlace.IsAvailableToPlace()) {
                        LurkZoneData zoneData = new LurkZoneData(lurkPlace);
                        double marineDistance = EstimateDistanceToClosestMarine(lurkPlace.EntryPoint);
                        double attackZoneDistance = EstimateDistanceToClosestAttackZone(lurkPlace.EntryPoint);
                        double distance = Math.Min(marineDistance, attackZoneDistance);
                        if (distance > maxDistToMarine) {
                            maxDistToMarine = distance;
                        }
                        zoneData.DistanceToClosestEnemy = distance;
                        zoneData.Interest               = lurkPlace.Entity.AIInterestValue;
                        this.lurkZones.Add(zoneData);
                    }
                }
            }
            finally {
                enumerator.Dispose();
            }
            // A second pass is needed because the divisor is known only after every place has been
            // measured.
            using (List<LurkZoneData>.Enumerator enumerator2 = this.lurkZones.GetEnumerator()) {
                while (enumerator2.MoveNext()) {
                    LurkZoneData current = enumerator2.Current;
                    current.PlaceFactor = 1.0 - current.DistanceToClosestEnemy / maxDistToMarine;
                }
            }
        }

        /// <summary>
        /// Refreshes the unit list and clears the distance caches, so tasks created later in this
        /// turn compute distances afresh.
        /// </summary>
        private void EstimateSituation() {
            this.PickMyUnits();
            this.ResetDistanceCache();
            this.CalculateGroupsAndStates();
            this.CalculateBlipsReveal();
        }

        /// <summary>
        /// Clears every group, gives blips the Blip state and returns disabled units to the default
        /// state. Each unit's Turns count goes up by one; EstimateGSSituation uses that count to
        /// enrage units that have waited too long.
        /// </summary>
        private void CalculateGroupsAndStates() {
            using (List<SHUnit>.Enumerator enumerator = this.myUnits.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    SHUnit unit = enumerator.Current;
                    unit.AIData.Group = null;
                    if (unit.ClassID == UnitClassID.Blip) {
                        unit.AIData.State = AIUnitState.Blip;
                    } else if (unit.AIData.State == AIUnitState.Disabled) {
                        unit.AIData.State = AIGlobalData.Instance.DefaultUnitState;
                    }
                    unit.AIData.Turns++;
                }
            }
            this.GroupUnits();
        }

        /// <summary>
        /// Builds groups by greedy chaining. It starts at the unit nearest a marine, hops each time
        /// to the closest ungrouped unit from the current unit, and opens a new group when a hop
        /// exceeds groupDistance. Example: A-B 3 and B-C 8 put A and B in group 0 and C in group 1.
        /// Hops are measured from the last unit, not from the whole group.
        /// </summary>
        private void GroupUnits() {
            int groupId = 0;
            if (this.myUnits.Count == 0) {
                return;
            }
            int startUnitIndex;
            int[,] distances = this.BuildDistanceMatrix(out startUnitIndex);
            AIGroup group = null;
            int currentIndex = startUnitIndex;
            while (true) {
                if (group == null) {
                    group = new AIGroup(groupId);
                    groupId++;
                }
                SHUnit unit = this.myUnits[currentIndex];
                unit.AIData.Group = group;
                // The diagonal holds this unit's box distance to the nearest marine, which the
                // group uses to track its minimum.
                int marineDistance = distances[currentIndex, currentIndex];
                group.UpdateMinDistance(marineDistance);
                int distance;
                int nextIndex = this.FindClosestUngroupedUnit(currentIndex, distances, out distance);
                if (nextIndex == -1) {
                    break;
                }
                if (distance > this.groupDistance) {
                    // With group cleared, the next iteration creates a fresh group for the unit at
                    // nextIndex.
                    group = null;
                }
                currentIndex = nextIndex;
            }
        }

        /// <summary>
        /// Builds a symmetric matrix of unit-to-unit box distances, with each unit's distance to
        /// the nearest marine on the diagonal. startUnitIndex receives the first unit with the
        /// smallest marine distance. With no conscious marines, every diagonal entry is
        /// int.MaxValue and the start stays at 0.
        /// </summary>
        private int[,] BuildDistanceMatrix(out int startUnitIndex) {
            startUnitIndex = 0;
            int minDistance = int.MaxValue;
            int count = this.myUnits.Count;
            int[,] matrix = new int[count, count];
            for (int i = 0; i < count; i++) {
                SHUnit unit = this.myUnits[i];
                int boxDistanceToClosestMarine = this.GetBoxDistanceToClosestMarine(this.GetUnitTile(unit));
                if (boxDistanceToClosestMarine < minDistance) {
                    minDistance = boxDistanceToClosestMarine;
                    startUnitIndex = i;
                }
                matrix[i, i] = boxDistanceToClosestMarine;
                for (int j = i + 1; j < count; j++) {
                    int distance = this.CalculateGSDistance(i, j);
                    matrix[j, i] = distance;
                    matrix[i, j] = distance;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Off-board units are measured from their lurk entry point, so two units at the same lurk
        /// place are 0 apart.
        /// </summary>
        private int CalculateGSDistance(int i1, int i2) {
            SHUnit unit   = this.myUnits[i1];
            SHUnit unit2  = this.myUnits[i2];
            SHTileModel unitTile  = this.GetUnitTile(unit);
            SHTileModel unitTile2 = this.GetUnitTile(unit2);
            if (unitTile.Id == unitTile2.Id) {
                return 0;
            }
            return unitTile.GetBoxDistance(unitTile2);
        }

        /// <summary>
        /// Returns -1 once every other unit has a group, which ends GroupUnits. The strict
        /// comparison gives ties to the lowest index.
        /// </summary>
        private int FindClosestUngroupedUnit(int currentUnitIndex, int[,] distanceMatrix, out int distance) {
            distance = int.MaxValue;
            int unitCount = this.myUnits.Count;
            int result = -1;
            for (int j = 0; j < unitCount; j++) {
                if (j != currentUnitIndex) {
                    SHUnit unit2 = this.myUnits[j];
                    if (unit2.AIData.Group == null) {
                        int distance2 = distanceMatrix[currentUnitIndex, j];
                        if (distance2 < distance) {
                            distance = distance2;
                            result   = j;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears the previous reveal marks on all blips. It then limits reveals by how many
        /// non-blip units are already on the board: up to 4 marks every eligible blip, 5-6 allows
        /// 3, 7-8 allows 2, and more allows 1.
        /// </summary>
        private void CalculateBlipsReveal() {
            using (List<SHUnit>.Enumerator enumerator = this.myUnits.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    SHUnit unit = enumerator.Current;
                    if (unit.ClassID == UnitClassID.Blip) {
                        unit.AIData.Reveal          = false;
                        unit.AIData.RevealBroodlord = false;
                    }
                }
            }
            int gsCountOnBoard = this.GetGSCountOnBoard();
            if (gsCountOnBoard <= 4) {
                // The count never reaches int.MaxValue, so every eligible blip is marked.
                this.SetBlipsReveal(int.MaxValue);
            } else if (gsCountOnBoard <= 6) {
                this.SetBlipsReveal(3);
            } else if (gsCountOnBoard <= 8) {
                this.SetBlipsReveal(2);
            } else {
                this.SetBlipsReveal(1);
            }
        }

        /// <summary>
        /// Counts non-blip units on the board; units waiting in lurk places are not counted.
        /// </summary>
        private int GetGSCountOnBoard() {
            int count = 0;
            using (List<SHUnit>.Enumerator enumerator = this.myUnits.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    if (enumerator.Current.ClassID != UnitClassID.Blip && !enumerator.Current.IsFree()) {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Walks on-board blips in list order. The first capacity-3 blip gets a broodlord mark,
        /// with no tile check, while a broodlord exists and is still hidden. Any other blip is
        /// skipped when two or more of its units would lack a tile. Example: capacity 3 with only
        /// the blip tile (count 1) is skipped, while capacity 3 with one free neighbour (count 2)
        /// is marked.
        /// </summary>
        private void SetBlipsReveal(int requiredCount) {
            int numRevealed = 0;
            bool broodlordReveal = false;
            foreach (SHUnit unit in this.myUnits) {
                if (unit.ClassID != UnitClassID.Blip || unit.IsFree()) {
                    continue;
                }
                int blipCapacity = unit.BlipCapacity;
                if (blipCapacity == 3 && !broodlordReveal && 
                    SHModel.Instance.GenestealerData.HasBroodlord && !SHModel.Instance.GenestealerData.BroodlordRevealed) {
                    unit.AIData.RevealBroodlord = true;
                    broodlordReveal = true;
                }
                else {
                    List<SHTileModel> tilesToPlace = BlipRevealTask.GetTilesToPlace(unit.SafeTile, blipCapacity);
                    if (tilesToPlace.Count < blipCapacity && blipCapacity - tilesToPlace.Count > 1) {
                        continue;
                    }
                }
                unit.AIData.Reveal = true;
                numRevealed++;
                if (numRevealed == requiredCount) {
                    break;
                }
            }
        }

        /// <summary>
        /// Off-board units are placed at their lurk place's entry point, so they can be measured
        /// like units on the board.
        /// </summary>
        private SHTileModel GetUnitTile(SHUnit unit) {
            if (unit.IsFree()) {
                return unit.LurkPlace.EntryPoint;
            }
            return unit.SafeTile;
        }

        /// <summary>
        /// Actions estimate: refreshes units and marine line of sight. Only when the default state
        /// is not Enraged and waiting zones exist, it may switch conscious, unfrozen, on-board
        /// Defensive units to Enraged.
        /// </summary>
        private void EstimateGSSituation() {
            this.PickMyUnits();
            this.marineLoSTiles = ActionHelper.Instance.GetMarinesLosTiles();
            if (AIGlobalData.Instance.DefaultUnitState != AIUnitState.Enraged && this.hasWaitingZones) {
                List<SHUnit> defensiveUnits = new List<SHUnit>();
                foreach (SHUnit candidate in SHModel.Instance.Units) {
                    if (candidate.Faction == UnitFaction.Faction2) {
                        if (candidate.AIData.State == AIUnitState.Defensive) {
                            if (candidate.ClassID != UnitClassID.Blip) {
                                if (!candidate.IsDead()) {
                                    if (!candidate.IsFree()) {
                                        if (!candidate.Frozen) {
                                            if (candidate.Conscious) {
                                                defensiveUnits.Add(candidate);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A zone enrages the units within AIRange of its first tile once at least AIAmount
                // of them are there. Units enraged by an earlier zone fail the state check, so
                // they no longer count for later zones.
                foreach (ZoneEntity zoneEntity in this.waitingZones) {
                    if (zoneEntity.Enabled) {
                        if (zoneEntity.AIType == AIZoneType.WaitingZone) {
                            if (zoneEntity.AIRange > 0) {
                                if (zoneEntity.AIAmount > 0) {
                                    if (zoneEntity.Tiles.Count != 0) {
                                        SHTileModel zoneTile = zoneEntity.Tiles[0];
                                        if (zoneTile != null) {
                                            List<SHUnit> nearbyUnits = new List<SHUnit>();
                                            foreach (SHUnit defensiveUnit in defensiveUnits) {
                                                if (defensiveUnit.AIData.State == AIUnitState.Defensive) {
                                                    int boxDistance = zoneTile.GetBoxDistance(defensiveUnit.SafeTile);
                                                    if (boxDistance <= zoneEntity.AIRange) {
                                                        nearbyUnits.Add(defensiveUnit);
                                                    }
                                                }
                                            }
                                            if (nearbyUnits.Count >= zoneEntity.AIAmount) {
                                                nearbyUnits.ForEach(delegate(SHUnit unit)
                                                {
                                                    unit.AIData.State = AIUnitState.Enraged;
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Units still Defensive after more than 4 counted turns become Enraged, whatever
                // the zones say.
                foreach (SHUnit waitingUnit in defensiveUnits) {
                    if (waitingUnit.AIData.State == AIUnitState.Defensive) {
                        if (waitingUnit.AIData.Turns > 4) {
                            waitingUnit.AIData.State = AIUnitState.Enraged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects living Faction2 units that can still move or shoot, are conscious and not stuck,
        /// and are either on the board or waiting in a lurk place.
        /// </summary>
        private void PickMyUnits() {
            this.myUnits.Clear();
            using (IEnumerator<SHUnit> enumerator = SHModel.Instance.GetAliveUnitsForFaction(UnitFaction.Faction2).Cast<SHUnit>().GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    SHUnit unit = enumerator.Current;
                    if (unit.HasMoveOrShootAP) {
                        if (unit.Conscious) {
                            if (!unit.Stuck) {
                                if (!unit.IsFree() || unit.LurkPlace != null) {
                                    this.myUnits.Add(unit);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects living Faction1 units that are on the board and are not object units.
        /// </summary>
        private void PickEnemyUnits() {
            this.enemyUnits.Clear();
            using (IEnumerator<SHUnit> enumerator = SHModel.Instance.GetAliveUnitsForFaction(UnitFaction.Faction1).Cast<SHUnit>().GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    SHUnit unit = enumerator.Current;
                    if (!unit.ObjectUnit) {
                        if (!unit.IsFree()) {
                            this.enemyUnits.Add(unit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the stack-placement phase still has blips, queues one PlaceBlipTask per scored
        /// lurk zone. Once the game phase is reached, it emits an EmptyTask and moves to HiveMind.
        /// In any other phase no task is added.
        /// </summary>
        private void PerformBlipsPlacement() {
            if (SHModel.Instance.IsPhase<PlaceBlipsFromStackPhase>()) {
                PlaceBlipsFromStackPhase phase = SHModel.Instance.GetPhase<PlaceBlipsFromStackPhase>();
                if (phase.BlipsCount == 0) {
                    return;
                }
                foreach (LurkZoneData z in this.LurkZones) {
                    this.tasks.Add(new PlaceBlipTask(this, z));
                }
            } else if (SHModel.Instance.IsPhase<GamePhase>()) {
                this.tasks.Add(new EmptyTask(this));
                AIGlobalData.Instance.Phase = AIPhase.HiveMind;
            }
        }

        /// <summary>
        /// CheckOrder returns true for every unit, so each unit missing from skipUnits gets tasks.
        /// </summary>
        private void PerformGSActions() {
            using (List<SHUnit>.Enumerator enumerator = this.myUnits.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    SHUnit unit = enumerator.Current;
                    SHUnit skippedUnit;
                    if (!this.skipUnits.TryGetValue(unit.Id, out skippedUnit)) {
                        if (this.CheckOrder(unit)) {
                            this.CreateTasksForUnit(unit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The plan is not final while any unit is still marked to be skipped.
        /// </summary>
        protected override bool CheckFinal() {
            if (this.skipUnits.Count > 0) {
                return false;
            }
            return true;
        }

        private bool CheckOrder(SHUnit unit) {
            return true;
        }

        /// <summary>
        /// On-board units get board tasks. Off-board units get lurk tasks only when they have a
        /// lurk place.
        /// </summary>
        private void CreateTasksForUnit(SHUnit unit) {
            if (!unit.IsFree()) {
                this.PerformBoardActions(unit);
            } else if (unit.LurkPlace != null) {
                this.PerformLurkZoneActions(unit);
            }
        }

        /// <summary>
        /// An off-board blip that must lurk gets no task. Other blips reveal when
        /// ShouldRevealInLurkZone holds, and otherwise enter if the lurk place allows it given
        /// marine line of sight. Non-blip units only try to enter.
        /// </summary>
        private void PerformLurkZoneActions(SHUnit unit) {
            if (unit.ClassID == UnitClassID.Blip) {
                if (!unit.MustLurk) {
                    if (this.ShouldRevealInLurkZone(unit)) {
                        this.tasks.Add(new BlipRevealTask(this, unit, false));
                    } else if (unit.LurkPlace.IsAvailableToEnterFrom(unit, this.marineLoSTiles)) {
                        this.tasks.Add(new EnterGameTask(this, unit));
                    }
                }
            } else if (unit.LurkPlace.IsAvailableToEnterFrom(unit, this.marineLoSTiles)) {
                this.tasks.Add(new EnterGameTask(this, unit));
            }
        }

        /// <summary>
        /// True when the blip must lurk, marines are near its lurk place, or any of that place's
        /// must-lurk tiles is in marine line of sight.
        /// </summary>
        private bool ShouldRevealInLurkZone(SHUnit blip) {
            if (blip.MustLurk) {
                return true;
            }
            if (blip.LurkPlace.HasMarinesNear()) {
                return true;
            }
            foreach (SHTileModel lurkTile in blip.LurkPlace.MustLurkTiles) {
                SHTileModel losTile;
                if (this.marineLoSTiles.TryGetValue(lurkTile.Id, out losTile)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A blip gets its marked reveal and one move task per reachable tile. An unmarked blip
        /// also gets a reveal scored -5 instead of 5. Enraged or Defensive units get one move per
        /// reachable tile, ranged and close attacks toward each of four directions that has a
        /// neighbouring tile, and close attacks up and down using their current facing. Any other
        /// state is only logged.
        /// </summary>
        private void PerformBoardActions(SHUnit unit) {
            if (unit.AIData.State == AIUnitState.Blip) {
                if (unit.AIData.Reveal) {
                    this.tasks.Add(new BlipRevealTask(this, unit, unit.AIData.RevealBroodlord));
                }
                List<GamePathNode> moveNodes = this.GetMoveNodes(unit);
                foreach (GamePathNode node in moveNodes) {
                    this.tasks.Add(new BlipMoveTask(this, unit, node));
                }
                if (!unit.AIData.Reveal) {
                    BlipRevealTask lowPriorityReveal = new BlipRevealTask(this, unit, false);
                    lowPriorityReveal.SetLowPriority();
                    this.tasks.Add(lowPriorityReveal);
                }
            } else if (unit.AIData.State == AIUnitState.Enraged || unit.AIData.State == AIUnitState.Defensive) {
                List<GamePathNode> moveNodes2 = this.GetMoveNodes(unit);
                foreach (GamePathNode node2 in moveNodes2) {
                    this.tasks.Add(new GSMoveTask(this, unit, node2));
                }
                for (int i = 0; i < 4; i++) {
                    // The four directions are taken as enum values 0 to 3.
                    UnitDirections unitDirections = (UnitDirections) i;
                    SHTileModel tileInDirection = unit.SafeTile.GetTileInDirection(unitDirections);
                    if (tileInDirection != null) {
                        this.tasks.Add(new RangedAttackTask(this, unit, unitDirections));
                        this.tasks.Add(new CloseAttackTask(this, unit, unitDirections, tileInDirection));
                    }
                }
                if (unit.SafeTile.UpTile != null) {
                    this.tasks.Add(new CloseAttackTask(this, unit, unit.Direction, unit.SafeTile.UpTile));
                }
                if (unit.SafeTile.DownTile != null) {
                    this.tasks.Add(new CloseAttackTask(this, unit, unit.Direction, unit.SafeTile.DownTile));
                }
            } else {
                Debug.LW("Unhandled or disabled AI unit state: " + unit.AIData.State + " for unit: " + unit.Dump());
            }
        }

        /// <summary>
        /// Memoises the marine distance per tile id in AIGlobalData. A cached value is kept until
        /// ResetDistanceCache, even if marines move.
        /// </summary>
        public double EstimateDistanceToClosestMarine(SHTileModel tile) {
            double tileDist;
            if (AIGlobalData.Instance.DistanceCache.TryGetValue(tile.Id, out tileDist)) {
                return tileDist;
            }
            tileDist = ActionHelper.Instance.EstimateDistanceToClosestMarine(tile, true);
            AIGlobalData.Instance.DistanceCache[tile.Id] = tileDist;
            return tileDist;
        }

        /// <summary>
        /// Same per-tile memoisation for attack zones; the assignment expression both stores and
        /// returns the computed distance.
        /// </summary>
        public double EstimateDistanceToClosestAttackZone(SHTileModel tile) {
            double tileDist;
            if (AIGlobalData.Instance.AttackZoneDistanceCache.TryGetValue(tile.Id, out tileDist)) {
                return tileDist;
            }
            return AIGlobalData.Instance.AttackZoneDistanceCache[tile.Id] = ActionHelper.Instance.EstimateDistanceToClosestAttackZone(tile);
        }

        /// <summary>
        /// Same per-tile memoisation for waiting zones, in its own cache.
        /// </summary>
        public double EstimateDistanceToClosestWaitingZone(SHTileModel tile) {
            double tileDist;
            if (AIGlobalData.Instance.WaitingZoneDistanceCache.TryGetValue(tile.Id, out tileDist)) {
                return tileDist;
            }
            return AIGlobalData.Instance.WaitingZoneDistanceCache[tile.Id] 
                = ActionHelper.Instance.EstimateDistanceToClosestWaitingZone(tile);
        }

        /// <summary>
        /// Computed fresh on every call, without a cache. Unconscious marines are ignored, and the
        /// result is int.MaxValue when none qualify.
        /// </summary>
        public int GetBoxDistanceToClosestMarine(SHTileModel tile) {
            int closest = int.MaxValue;
            System.Collections.ArrayList alivePlayingGameUnits = 
                SHModel.Instance.GetAlivePlayingGameUnits(UnitFaction.Faction1);
            foreach(SHUnit unit in alivePlayingGameUnits) {
                if (unit.Unconscious) {
                    continue;
                }
                int boxDistance = unit.SafeTile.GetBoxDistance(tile);
                if (boxDistance < closest) {
                    closest = boxDistance;
                }
            }
            return closest;
        }

        /// <summary>
        /// Searches the tiles reachable with the unit's current AP, facing and free turn, passing
        /// the marine line-of-sight tiles from the last EstimateGSSituation. Returns every node
        /// found.
        /// </summary>
        private List<GamePathNode> GetMoveNodes(SHUnit unit) {
            Dictionary<int, SHTileModel> losTiles = this.marineLoSTiles;
            Dictionary<int, GamePathNode> nodes;
            PathHelper.Instance.SearchForTiles(unit.SafeTile, unit, unit.AP, unit.Direction, unit.HasFreeTurn, 
                                               losTiles, out nodes);
            return new List<GamePathNode>(nodes.Values);
        }
    }
}
