/*
 * Resolves a Librarian flame power centred on the caster's own tile rather than on a chosen tile.
 * Execute checks class, psi points and the per-turn flag, builds the burn area with GetAreaTiles,
 * and passes it to AttackHelper.DoFlameAttack with the skill's damage and with door destruction
 * set to never. Psi cost and the per-turn flag are charged, and the event is emitted, whether or
 * not anything was hit; only the achievement message depends on there being targets. Cost, damage
 * and range all come from a single SkillData entry loaded on first use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;
using Game.Model.Achievements;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class NocturnesFireAction : BaseAction, ISerializable
    {
        #region Serialization
        protected NocturnesFireAction(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        /// <summary>
        /// Cache shared by all instances; GetSkillData fills it on its first call.
        /// </summary>
        [NonSerialized]
        private static SkillData _skillData;

        int unitId = -1;

        public NocturnesFireAction(SHUnit unit): base(unit.OwnerId)
        {
            unitId = unit.Id;
        }

        public override void Execute()
        {
            SHUnit srcUnit = SHModel.Instance.GetUnit(unitId);
            if (srcUnit.ClassID != UnitClassID.Librarian)
            {
                Debug.LogError("Only librarian can use psi-powers !");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            if (srcUnit.PsiPoints < GetPsiCost())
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

            // The caster's tile serves both as the attack's target tile and as the origin of the
            // flame.
            SHTileModel targetTile = srcUnit.SafeTile;
            AttackEvent attackEvent = new AttackEvent(srcUnit, null, targetTile, false, -1);
            attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, "FuryOfSalamandersEventSubview", GetType().Name);

            // GetAreaTiles returns an untyped ArrayList, which is cast to a typed list for
            // DoFlameAttack.
            List<SHTileModel> areaTiles = GetAreaTiles(srcUnit).Cast<SHTileModel>().ToList();
            AttackHelper.DoFlameAttack(attackEvent, areaTiles, srcUnit, targetTile, true, FlameType.NormalSalamaders, GetSkillData().Damage, WeaponKitStatsBase.DestroyDoorsMode.Never);
            // Charged after the flame attack on every successful Execute, even when no unit was
            // hit.
            srcUnit.PsiPoints -= GetPsiCost();
            srcUnit.PsiPowerUsed = true;

            resultEvents.Add(attackEvent);
            if (attackEvent.Targets.Count > 0)
            {
                AchievementsHelper.SendAttackMessage(attackEvent);
            }
        }

        /// <summary>
        /// Lazy load: the first call asks SkillDataLoader for the named skill, and later calls
        /// reuse the cached entry. If the loader returns null, the next call asks again.
        /// </summary>
        public static SkillData GetSkillData()
        {
            if (_skillData == null)
            {
                _skillData = SkillDataLoader.Instance.GetSkill("NocturnesFire");
            }
            return _skillData;
        }

        public static int GetPsiCost()
        {
            return GetSkillData().PSICost;
        }

        public static FireTemplateId GetFireTemplate()
        {
            return FireTemplateId.FlamerRound;
        }

        /// <summary>
        /// Gathers the tiles within the skill's Range of the caster and lets FireTemplateHelper
        /// choose the flamed ones, keyed by tile id. It then returns those tiles without the
        /// caster's own tile, so the caster is not part of the burn area; the dictionary's values
        /// are not used here.
        /// </summary>
        public static ArrayList GetAreaTiles(SHUnit unit)
        {
            SHTileModel srcTile = unit.SafeTile;
            ArrayList tiles = SHModel.Instance.GetTilesInRealRange(srcTile, GetSkillData().Range);
            Dictionary<int, int> flamedTiles = FireTemplateHelper.GetFlamedTiles(srcTile, tiles);
            ArrayList result = new ArrayList();
            foreach (int key in flamedTiles.Keys)
            {
                if (key == srcTile.Id)
                    continue;
                result.Add(SHModel.Instance.GetTile(key));
            }
            return result;
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
