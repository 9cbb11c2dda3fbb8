/*
 * Picks, among the non-empty tiles the unit's ranged weapon reaches from its safe tile, the one
 * with the highest hit percentage and shoots it with an ActivateItemAction. The score is 8 plus
 * the chance as a fraction, so a 65% shot scores 8.65.
 */
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// Shoots with the ranged weapon at the enemy in the facing direction with the best chance to
    /// hit. Units without a ranged weapon, or facing another way, cannot do it.
    /// </summary>
    public class RangedAttackTask : UnitTask {
        private UnitDirections direction;

        public RangedAttackTask(BasePlan plan, SHUnit unit, UnitDirections direction) : base(plan, unit, unit.AIData.Group) {
            this.direction = direction;
        }

        public override double GeneralScore {
            get { return 8.0; }
        }

        public override bool Process() {
            // Only the task built for the direction the unit already faces can go on; tasks for
            // every other direction fail here.
            if (this.direction != this.unit.Direction) {
                return false;
            }
            SHWeapon weapon = this.unit.GetRangeWeapon();
            if (weapon == null || !weapon.CanShoot(-1)) {
                return false;
            }
            SHTileModel bestTile = null;
            // Starting at 0 with a strict comparison means a 0% tile is never chosen and the first
            // tile reached wins ties.
            int bestChance = 0;
            foreach (SHTileModel tile in weapon.GetAvailableTiles(this.unit.SafeTile, -1)) {
                if (tile.IsEmpty()) {
                    continue;
                }
                string text = string.Empty;
                // The text filled through ref is not read afterwards.
                int chance = weapon.GetPercentHit(tile, false, false, ref text);
                if (chance > bestChance) {
                    bestChance = chance;
                    bestTile = tile;
                }
            }
            if (bestTile == null) {
                return false;
            }
            this.actions.Add(new ActivateItemAction(this.unit, bestTile, weapon));
            this.scoreModifier = bestChance / 100.0;
            return true;
        }
    }
}
