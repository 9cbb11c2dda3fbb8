/*
 * Sets which squad is being deployed while units are being placed. The constructor keeps only the
 * squad index and takes its owner from the unit whose turn it is. Execute looks up the placement
 * phase, gives it the squad and queues a squad-changed event on the action resolver.
 */
using System;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using System.Runtime.Serialization;
namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class SelectDeploySquadAction : BaseAction, ISerializable
    {
        /// <summary>
        /// Stays -1 until the public constructor sets it; Execute uses it as an index into
        /// SHModel.Instance.Squads.
        /// </summary>
        private int squadId = -1;

        protected SelectDeploySquadAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Needs the turn controller to have a current unit, because that unit's owner becomes the
        /// action's owner.
        /// </summary>
        public SelectDeploySquadAction(int squadId)
            : base(Combat.TurnController.GetCurrentUnit().OwnerId)
        {
            this.squadId = squadId;
        }

        public override void Execute()
        {
            PlaceUnitsPhase phase = SHModel.Instance.GetPhase<PlaceUnitsPhase>();
            // Outside the placement phase the action logs an error and returns, so no squad is set
            // and no event is queued.
            if (phase == null)
            {
                global::Debug.LogError("SelectDeploySquadAction can be only called in PlaceUnitsPhase !");
                return;
            }
            Squad squad = SHModel.Instance.Squads[squadId];
            phase.Squad = squad;
            Combat.ActionResolver.ResultEvents.Add(new SquadChangedEvent(squadId));
        }

        public override bool IsService()
        {
            return true;
        }
    }
}
