/*
 * Moves one kit item from the acting unit's container to another unit's container. The giver pays
 * one AP, and the move sets a model flag and sends an achievement message. The only refusal is
 * when the recipient already holds an object, which leaves everything unchanged.
 */
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System;
using System.Runtime.Serialization;
using Game.Model.Achievements;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class PassObjectAction : BaseAction, ISerializable
    {
        int unitId = -1;

        #region Serialization
        protected PassObjectAction(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        public PassObjectAction(SHUnit unit, SHUnit recepient, SHKit item): base(unit.OwnerId)
        {
            unitId = unit.Id;
            // The recipient and the item are stored as object references, while the giver is
            // stored by id and read through Unit.
            this.Recepient = recepient;
            this.Item = item;
        }

        public SHUnit Recepient { get; private set; }

        public SHKit Item { get; private set; }

        public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }

        public override void Execute()
        {
            // A unit may hold at most one object, so this check returns before any container or AP
            // change.
            if (Recepient.HasObject())
            {
                Debug.LogError("Recipient already has an object ! Cannot have multiple objects.");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }
                        
            // The item is taken from the giver before it is added to the recipient.
            Unit.Container.Remove(Item);
            Recepient.Container.Add(Item);
            
            Unit.RemoveAP(1);

            // Model-wide flag set on every successful pass; this code never clears it.
            SHModel.Instance.marinesPassedObject = true;

            AchievementsHelper.SendPassObjectMessage(Item, Unit as SHUnit, Recepient);
            
            resultEvents.Add(new ActionOKEvent());
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
