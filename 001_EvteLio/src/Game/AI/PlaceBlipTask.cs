using Game.Model.Actions;

namespace Game.AI {
    /// <summary>
    /// Places the next blip of the stack in a lurk zone. Zones nearer the marines and more
    /// interesting to the mission score higher.
    /// </summary>
    public class PlaceBlipTask : UnitTask {
        private LurkZoneData zone;

        public PlaceBlipTask(BasePlan plan, LurkZoneData zone) : base(plan, null, null) {
            this.zone = zone;
        }

        public override double GeneralScore {
            get { return 1.0; }
        }

        public override bool Process() {
            if (!this.zone.LurkPlace.IsAvailableToPlace()) {
                return false;
            }
            this.scoreModifier = this.zone.PlaceFactor + this.zone.Interest;
            this.actions.Add(new PlaceUnitAction(null, this.zone.LurkPlace.EntryPoint, false));
            return true;
        }
    }
}
