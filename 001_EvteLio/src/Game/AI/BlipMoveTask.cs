/*
 * Scores a blip's possible moves. A tile's value rises as marines and attack zones get closer, and
 * it gets a bonus when the blip could reveal its full capacity there. Process accepts a move only
 * to a tile rated strictly better than the blip's current tile, and uses that rating as its score.
 */
using System.Collections.Generic;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    public class BlipMoveTask : UnitTask {
        private SHPlan shPlan;
        private SHTileModel tile;

        public BlipMoveTask(BasePlan plan, SHUnit unit, GamePathNode node) : base(plan, unit, unit.AIData.Group) {
            this.shPlan = (this.plan as SHPlan);
            this.tile   = node.Tile;
        }

        /// <summary>
        /// Fixed base score, below the 5 that a normal BlipRevealTask reports.
        /// </summary>
        public override double GeneralScore {
            get { return 2.0; }
        }

        /// <summary>
        /// Example: current tile 0.5 and target 0.65 creates the move. An equal value is rejected,
        /// so a blip is never moved between equally rated tiles.
        /// </summary>
        public override bool Process() {
            double currentValue = BlipMoveTask.EstimateMoveTileValue(this.shPlan, this.unit, this.unit.SafeTile);
            double targetValue = BlipMoveTask.EstimateMoveTileValue(this.shPlan, this.unit, this.tile);
            if (targetValue <= currentValue) {
                return false;
            }
            this.scoreModifier = targetValue;
            SHMoveAction moveAction = new SHMoveAction(this.unit, this.tile, TurnType.None);
            this.actions.Add(moveAction);
            return true;
        }

        /// <summary>
        /// Example: a marine 4 away and an attack zone 5 away give 1/4 + 2/5 = 0.65. If
        /// GetTilesToPlace finds tiles for the whole capacity, the value becomes 1.15.
        /// </summary>
        public static double EstimateMoveTileValue(SHPlan plan, SHUnit unit, SHTileModel tile) {
            double value = 0.0;
            double marineDistance = plan.EstimateDistanceToClosestMarine(tile);
            value += 1.0 / marineDistance;
            double attackZoneDistance = plan.EstimateDistanceToClosestAttackZone(tile);
            value += 2.0 / attackZoneDistance;
            int blipCapacity = unit.BlipCapacity;
            List<SHTileModel> tilesToPlace = BlipRevealTask.GetTilesToPlace(tile, blipCapacity);
            if (tilesToPlace.Count >= blipCapacity) {
                value += 0.5;
            }
            return value;
        }
    }
}
