/*
 * Spends PresciencePsiCost from a Librarian, once per turn, to give one AP to each living Faction1
 * unit within PrescienceRange of the caster.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class PrescienceAction : BaseAction, ISerializable
    {
        int unitId = -1;

        #region Serialization
        protected PrescienceAction(SerializationInfo info, StreamingContext context): base(info, context) { }
        #endregion

        public PrescienceAction(SHUnit unit): base (unit.OwnerId)
        {
            unitId = unit.Id;
        }

        public override void Execute()
        {
            SHUnit srcUnit = SHModel.Instance.GetUnit(unitId);
            if (srcUnit.ClassID != GarroTix.NetworkedCombatSystem.Model.UnitClassID.Librarian)
            {
                Debug.LogError("Only librarian can use psi-powers !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (srcUnit.PsiPoints < GameConstants.PresciencePsiCost)
            {
                Debug.LogError("Not enough psi points !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (srcUnit.PsiPowerUsed)
            {
                Debug.LogError("Psi power was already used in this turn !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }
            
            // Cost and flag are applied before the loop, no matter how many units turn out to be
            // in range.
            srcUnit.PsiPoints -= GameConstants.PresciencePsiCost;
            srcUnit.PsiPowerUsed = true;
            // Only living Faction1 units are considered, and distance is measured from the
            // caster's tile to each unit's tile. A unit exactly at the range limit still gains AP:
            // with a range of 4, a unit at distance 4 gets +1 and one at distance 5 gets nothing.
            foreach (SHUnit unit in SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1))
            {
                if (srcUnit.SafeTile.Distance(unit.SafeTile) <= GameConstants.PrescienceRange)
                    unit.AddAP(1);
            }
            resultEvents.Add(new PrescienceEvent(srcUnit));
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
