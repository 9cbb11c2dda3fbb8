/*
 * Toggles a unit's overwatch stance as an undoable action. Entering overwatch with the given guard
 * flag costs OverwatchAPCost; running the action on a unit already in overwatch clears the stance
 * and refunds the same amount of AP.
 */
using System;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class OverwatchAction : BaseAction, ISerializable
    {
        /// <summary>
        /// Passed to SetOverwatch only when entering overwatch; it has no effect when the stance is
        /// being cleared.
        /// </summary>
        protected bool guard;
        protected int unitId = -1;

        #region Serialization
        protected OverwatchAction(SerializationInfo info, StreamingContext context): base(info, context) { }
        #endregion
        
        public OverwatchAction(SHUnit unit, bool guard) : base(unit.OwnerId)
        {
            unitId = unit.Id;
            this.guard = guard;
        }

        /// <summary>
        /// Looks the unit up in GameModel by id on every access instead of holding a reference.
        /// </summary>
        public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }

        public override void Execute()
        {
            SHUnit unit = (Unit as SHUnit);
            if (!unit.OverwatchMode)
            {
                unit.SetOverwatch(guard);
                unit.RemoveAP(GameConstants.OverwatchAPCost);
            }
            else
            {
                // Clearing the stance gives back exactly the AP taken on entry, so entering and
                // then leaving overwatch nets zero AP.
                unit.ResetOverwatch(false);
                unit.AddAP(GameConstants.OverwatchAPCost);
            }
            resultEvents.Add(new ActionOKEvent());
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
