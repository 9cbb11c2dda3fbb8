/*
 * Checks that the tile holds a living enemy, that the unit has a close weapon and enough AP for
 * the attack plus a turn, then queues the turn and the attack. The hit chance becomes the score
 * modifier. A GeneralScore of 10 ranks above EmptyTask's 0.
 */
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// Attacks the enemy on a neighbouring tile with the close weapon, turning to face the
    /// direction first when needed. Attacking scores above anything else; a better chance of
    /// winning scores higher.
    /// </summary>
    public class CloseAttackTask : UnitTask {
        /// <summary>
        /// The facing the unit needs for the attack.
        /// </summary>
        private UnitDirections direction;
        private SHTileModel tile;

        public CloseAttackTask(BasePlan plan, SHUnit unit, UnitDirections direction, SHTileModel tile) : base(plan, unit, unit.AIData.Group) {
            this.direction = direction;
            this.tile      = tile;
        }

        public override double GeneralScore {
            get { return 10.0; }
        }

        public override bool Process() {
            // Checked first, so that tile.Unit below is only read on an occupied tile.
            if (this.tile.IsEmpty()) {
                return false;
            }
            SHUnit target = this.tile.Unit;
            if (target.IsDead() || !target.IsEnemy(this.unit)) {
                return false;
            }
            SHWeapon weapon = this.unit.GetCloseWeapon();
            if (weapon == null) {
                return false;
            }
            int apNeeded = weapon.ApCost;
            // For example, a weapon ApCost of 1 plus a turn needs 2 AP, so a unit with 1 AP is
            // rejected.
            TurnType turn = TurnUnitAction.GetTurnType(this.unit.Direction, this.direction);
            if (turn != TurnType.None) {
                apNeeded++;
            }
            if (this.unit.AP < apNeeded) {
                return false;
            }
            // Actions are added only after every check has passed, so a rejected task adds none.
            if (turn != TurnType.None) {
                this.actions.Add(new TurnUnitAction(this.unit, turn));
            }
            this.actions.Add(new ActivateItemAction(this.unit, this.tile, weapon));
            string text = string.Empty;
            // The hit chance is a percentage, so 75 gives 0.75.
            this.scoreModifier = weapon.GetHitChance(target, this.tile, ref text) / 100.0;
            return true;
        }
    }
}
