/*
 * Resolves an apothecary's poison skill as an area attack on enemies within the skill's range.
 * Before spending anything, Execute checks class, AP, drug points and that at least one enemy is
 * in range. It then builds one AttackEvent marked as a special apothecary attack.
 * PerformAreaAttack adds a kill or a surviving target to that event for each enemy.
 */
using System;
using System.Collections;

using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class ApothecaryPoisonAction : BaseAction
	{
		private int unitId = -1;
		private string skillId;
        [NonSerialized]
        private SkillData _skillData;

        protected ApothecaryPoisonAction(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

		public ApothecaryPoisonAction(SHUnit unit, string skillId)
            : base (unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.skillId = skillId;
		}

        private SkillData GetSkillData()
        {
            if (_skillData == null)
                _skillData = SkillDataLoader.Instance.GetSkill(skillId);

            return _skillData;
        }

        /// <summary>
        /// Broodlords are skipped entirely. For any other enemy the threshold is ten times
        /// Toughness minus the genestealer poison percent, clamped at zero: Toughness 4 with a 15
        /// offset gives 40 - 15 = 25. A false roll kills the enemy into the event, and a true roll
        /// records it as a target that survived.
        /// </summary>
        private void PerformAreaAttack(AttackEvent attackEvent, ArrayList enemies)
        {
            foreach(SHUnit enemy in enemies)
            {
                if (enemy.ClassID == UnitClassID.Broodlord)
                    continue;
                int offsetPercent = (enemy.ClassID == UnitClassID.Broodlord) ? 
                        GetSkillData().Stats.GetIntValue(SkillDataStatsBase.BroodlordPoisonPercent) : 
                    GetSkillData().Stats.GetIntValue(SkillDataStatsBase.GenestealerPoisonPercent);
                int rollValue = Math.Max(0, enemy.GetStatValue(UnitStatsBase.Toughness) * 10 - offsetPercent);
                bool rollResult = SHModel.GetRollTest(rollValue); 
                if (rollResult == false) // failed
                {
                    AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, enemy, false);
                }
                else
                {
                    attackEvent.AddTarget(enemy, false);
                }
            }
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

            int range = GetSkillData().Range;
            // An empty result makes the action illegal, so AP and drug points are spent only when
            // there is something to hit.
            ArrayList enemies = SHModel.Instance.FindEnemiesInRange(unit, range);
            if (enemies.Count == 0)
            {
                global::Debug.LogError("No enemies in range !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            unit.RemoveAP(apCost);
            unit.PsiPoints--;
            unit.PsiPowerUsed = true;

            // The event has no single target and is anchored on the apothecary's own tile. The
            // special-handling call gives a subview name and this class's type name to whatever
            // presents the event.
            AttackEvent aEvent = new AttackEvent(unit, null, unit.SafeTile, false, -1);
            aEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Apothecary, "ApothecaryPoisonEventSubview", GetType().Name);
            PerformAreaAttack(aEvent, enemies);
            resultEvents.Add(aEvent);
		}

        public override bool IsUndoable()
        {
            return true;
        }
	}
}
