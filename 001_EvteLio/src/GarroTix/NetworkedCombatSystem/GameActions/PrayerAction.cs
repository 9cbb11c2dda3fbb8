/*
 * Restores psi points to a Librarian in exchange for PrayerAPCost action points. The gain is
 * willpower times rank, capped at the unit's maximum psi.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class PrayerAction : BaseAction, ISerializable
    {
        int unitId = -1;

        #region Serialization
        protected PrayerAction(SerializationInfo info, StreamingContext context) : base(info,context) { }
        #endregion

        public PrayerAction(SHUnit unit): base(unit.OwnerId)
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

            // Only AP is checked here; this power neither costs psi nor reads or sets the per-turn
            // psi flag.
            if (srcUnit.AP < GameConstants.PrayerAPCost)
            {
                Debug.LogError("Not enough ap points !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }
            
            srcUnit.RemoveAP(GameConstants.PrayerAPCost);
            // Example: willpower 7 and rank 2 give a bonus of 14; a unit at 5 of 15 psi points
            // ends at min(19, 15) = 15.
            srcUnit.PsiPoints = Math.Min(srcUnit.PsiPoints + PsiPointsBonus(srcUnit), srcUnit.MaxPsiPoints);

            resultEvents.Add(new PrayerEvent(srcUnit));
        }

        public override bool IsUndoable()
        {
            return true;
        }

        /// <summary>
        /// The bonus is willpower times rank, and a unit without a GeneratedUnit counts as rank 1,
        /// so its bonus equals its willpower. It is public and static so the value can be shown
        /// without running the action.
        /// </summary>
        public static int PsiPointsBonus(SHUnit unit)
        {
            int willpower = unit.GetStatValue(UnitStatsBase.Willpower);
            int rank = unit.GeneratedUnit != null ? unit.GeneratedUnit.Rank : 1;
            return willpower * rank;
        }
    }
}
