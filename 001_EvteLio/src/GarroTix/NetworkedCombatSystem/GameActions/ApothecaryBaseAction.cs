/*
 * Applies an apothecary skill's one-turn stat modifier to every living Faction1 unit within the
 * skill's range. Execute checks class, AP, drug points and the skill's modified stats, in that
 * order. On the first failure it adds an ActionIllegalEvent and changes nothing. Only after all
 * checks pass does it spend AP and one point, then emit a single event listing the affected units.
 */
using System;
using System.Collections.Generic;

using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{	
	[Serializable]
	public class ApothecaryBaseAction : BaseAction
	{
		private int unitId = -1;
		private string skillId;
        [NonSerialized]
        private SkillData _skillData;

        protected ApothecaryBaseAction(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

		public ApothecaryBaseAction(SHUnit unit, string skillId)
            :base (unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.skillId = skillId;
		}

        /// <summary>
        /// Loads the skill lazily and caches it. The cache is not serialized, so a deserialized
        /// action reloads it from skillId.
        /// </summary>
        private SkillData GetSkillData()
        {
            if (_skillData == null)
                _skillData = SkillDataLoader.Instance.GetSkill(skillId);

            return _skillData;
        }

		public override void Execute ()
		{
			SHUnit unit = SHModel.Instance.GetUnit(unitId);
		
            if (unit.ClassID != UnitClassID.Apothecary)
            {
                global::Debug.LogError("Only apothecary can use drugs !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            int apCost = GetSkillData().APCost;
            if (unit.AP < apCost)
            {
                global::Debug.LogError("Not enough AP !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (unit.PsiPoints < 1)
            {
                global::Debug.LogError("Not enough Drug Points !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            UnitStatsBase unitStatsBase = GetSkillData().ModifiedStats;
            if (unitStatsBase == null)
            {
                global::Debug.LogError("Modified stats are not defined for skill " + skillId);
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            unit.RemoveAP(apCost);
            unit.PsiPoints--;
            unit.PsiPowerUsed = true;

            // The distance test is inclusive: with range 3, a unit exactly 3 tiles away is
            // affected and one at 4 is not.
            int range = GetSkillData().Range;
            List<SHUnit> unitsAffected = new List<SHUnit>();
            foreach (SHUnit enemy in SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1))
            {
                if (unit.SafeTile.Distance(enemy.SafeTile) <= range)
                {
                    enemy.SetOneTurnStatsEffect(unitStatsBase);
                    unitsAffected.Add(enemy);
                }
            }

            // The event is added even when no unit was in range, in which case it carries an empty
            // list.
            resultEvents.Add(new ApothecaryBaseActionEvent(unit, unitsAffected));
		}

        public override bool IsUndoable()
        {
            return true;
        }
	}
}
