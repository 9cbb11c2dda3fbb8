/*
 * Selects a unit for its owner. Execute rejects dead, unconscious or other-faction units with an
 * ActionIllegalEvent; otherwise it queues the selection on the turn controller and emits a
 * UnitSelectedEvent carrying panToUnit.
 */
using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class SelectUnitAction : BaseAction, IAction
    {
        protected int unitId = -1;
        protected int nextUnitId = -1;

        /// <summary>
        /// Passed unchanged into the UnitSelectedEvent.
        /// </summary>
        protected bool panToUnit;

        protected SelectUnitAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public SelectUnitAction(GameUnit unit, bool panToUnit)
            : base(unit.OwnerId)
        {
            this.unitId = unit.Id;
            this.panToUnit = panToUnit;
        }

        public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }
              
        public SHUnit SHUnit
        {
            get { return (SHUnit)Unit; }
        }

        /// <summary>
        /// Overrides the base answer with true; Execute still compares the unit's faction with the
        /// current player's.
        /// </summary>
        public override bool AllowsOtherPlayerTurn()
        {
            return true;
        }

        public override void Execute()
        {
            SHUnit unit = this.SHUnit;
            Player player = Combat.TurnController.GetCurrentPlayer();

            // Checks run in this order: dead, wrong faction, unconscious. Only the dead case logs
            // an error.
            if (unit.IsDead())
            {
                global::Debug.LogError("Trying to select dead unit !");
                this.resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (player.Faction != unit.Faction)
            {
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (unit.Unconscious)
            {
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            // The false argument here and true in the event are fixed; only panToUnit varies per
            // action.
            SHModel.TurnController.SelectUnitQueued(unit, false);

            this.resultEvents.Add(new UnitSelectedEvent(unit, true, panToUnit));            
        }

        public override bool IsService()
        {
            return true;
        }
    }
}
