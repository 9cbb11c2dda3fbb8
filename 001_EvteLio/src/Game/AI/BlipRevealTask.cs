/*
 * Reveals a blip as units placed on its tile and on free neighbouring tiles. GetTilesToPlace
 * chooses those tiles, and BlipMoveTask and SHPlan also call it to judge a tile. Process queues a
 * single BlipRevealAction once the blip has full AP. SetLowPriority drops the base score from 5 to
 * -5, so the reveal ranks below other tasks.
 */
using System.Collections.Generic;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    public class BlipRevealTask : UnitTask {
        public BlipRevealTask(BasePlan plan, SHUnit unit, bool broodlord) : base(plan, unit, unit.AIData.Group) {
            this.broodlord = broodlord;
        }

        public override double GeneralScore {
            get {
                if (this.lowPriority) {
                    return -5.0;
                }
                return 5.0;
            }
        }

        public void SetLowPriority() {
            this.lowPriority = true;
        }

        /// <summary>
        /// Needs full AP. For an on-board blip, a flamed tile blocks the reveal. A broodlord reveal
        /// uses only the blip's own tile, and any other reveal takes its tiles from
        /// GetTilesToPlace. An off-board blip passes a null tile list to the action.
        /// </summary>
        public override bool Process() {
            this.scoreModifier = 0.0;
            if (this.unit.AP < this.unit.MaxAP) {
                return false;
            }
            List<SHTileModel> tiles = null;
            if (!this.unit.IsFree()) {
                if (this.unit.SafeTile.Flamed) {
                    return false;
                }
                if (this.broodlord) {
                    tiles = new List<SHTileModel>{ this.unit.SafeTile };
                } else {
                    tiles = BlipRevealTask.GetTilesToPlace(this.unit.SafeTile, this.unit.BlipCapacity);
                }
                if (tiles.Count == 0) {
                    return false;
                }
            }
            BlipRevealAction revealAction = new BlipRevealAction(this.unit, tiles) {
                Broodlord = this.broodlord
            };
            this.actions.Add(revealAction);
            return true;
        }

        /// <summary>
        /// Always starts with the blip tile. It then adds neighbours, in GetNeighbours order, that
        /// can hold a unit, are reachable from the blip tile past objects, flame and doors, and lie
        /// outside marine line of sight, stopping at capacity. The list may come back shorter than
        /// capacity. A capacity of 1 or less returns only the blip tile.
        /// </summary>
        public static List<SHTileModel> GetTilesToPlace(SHTileModel blipTile, int capacity) {
            List<SHTileModel> tiles = new List<SHTileModel>();
            tiles.Add(blipTile);
            Dictionary<int, SHTileModel> marinesLosTiles = ActionHelper.Instance.GetMarinesLosTiles();
            if (capacity > 1) {
                foreach (SHTileModel neighbour in blipTile.GetNeighbours()) {
                    if (neighbour.CanPlaceUnit()) {
                        if (neighbour.IsAccessible(blipTile, TileAccessFlags.TestObjects | TileAccessFlags.TestFlame | TileAccessFlags.TestDoors)) {
                            if (!marinesLosTiles.ContainsKey(neighbour.Id)) {
                                tiles.Add(neighbour);
                                if (tiles.Count == capacity) {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return tiles;
        }

        private bool broodlord;
        private bool lowPriority;
    }
}
