/*
 * Resolves the Librarian's psychic storm as a serializable game action, aimed either at the unit
 * on one tile or at every enemy in a box around a tile. Execute checks the caster's class, psi
 * points and per-turn flag, builds one AttackEvent and hands it to the chosen routine. Each victim
 * takes a willpower test with the mode's penalty: on failure it is killed, otherwise it is only
 * listed as a target, since this power freezes no one. Psi cost, the per-turn flag, the result
 * event and the achievement message all depend on the event ending up with at least one target.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using Game.Model.Achievements;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class PsychicStormAction : BaseAction, ISerializable
    {
        public static readonly int AreaAttackRange = 5;
        public static readonly int TargetAttackRange = 6;
        public static readonly int AreaRange = 3;
        /// <summary>
        /// The single-target test uses no penalty, while the area test passes AreaTestPenalty of
        /// 20; how a penalty shifts the outcome is decided inside FailedWillpowerTest.
        /// </summary>
        public static readonly int TargetTestPenalty = 0;
        public static readonly int AreaTestPenalty = 20;

        PsychicAttackType attack;
        /// <summary>
        /// Ids are resolved through SHModel in Execute, so the action reads current state when it
        /// runs; -1 means not set.
        /// </summary>
        int unitId = -1;
        int tileId = -1;

        #region Serialization
        protected PsychicStormAction(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        /// <summary>
        /// The caster's owner becomes the acting player; the unit and the tile are reduced to their
        /// ids.
        /// </summary>
        public PsychicStormAction(SHUnit unit, SHTileModel tile, PsychicAttackType attack) : base(unit.OwnerId)
        {
            unitId = unit.Id;
            tileId = tile.Id;
            this.attack = attack;
        }
        
        private void PerformTargetAttack(AttackEvent attackEvent, SHTileModel tile)
        {
            // The mode heading and its kill rule are logged before the test, so they appear even
            // when the test spares the unit or when Execute later charges nothing.
            SHModel.Instance.GameLogMessage("[ffffff]" + Localizer.GetText("GAME_TEXT_PSYCHICSTORM_ONTARGET") + "[-]\n  " + Localizer.GetText("GAME_TEXT_PSYCHICSTORM_KILLSONTWOPLUS"));
            
            // tile.Unit is used without a null check, so the chosen tile must hold a unit.
            SHUnit targetUnit = tile.Unit;
            int roll, testResult;
            if (targetUnit.FailedWillpowerTest(TargetTestPenalty, out roll, out testResult))
            {
                AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, targetUnit, false);
            }
            else
            {
                attackEvent.AddTarget(targetUnit, false);
            }
        }

        /// <summary>
        /// Walks the game tiles from GetAreaTiles, skipping empty tiles and non-enemies of the
        /// attacker. Broodlords are left untested; only the last one's name is kept, for the log.
        /// </summary>
        private void PerformAreaAttack(AttackEvent attackEvent, SHTileModel targetTile)
        {
            SHModel.Instance.GameLogMessage("[ffffff]" + Localizer.GetText("GAME_TEXT_PSYCHICSTORM_ONAREA") + "[-]\n  " + Localizer.GetText("GAME_TEXT_PSYCHICSTORM_KILLSONFOURPLUS"));
            int otherTargets = 0;
            string otherTargetsName = string.Empty;
            ArrayList areaTiles = GetAreaTiles(targetTile);
            foreach (SHTileModel areaTile in areaTiles)
            {
                if (areaTile.IsEmpty()) continue;
                SHUnit areaUnit = areaTile.Unit;

                if (!areaUnit.IsEnemy(attackEvent.Attacker)) continue;
                if (areaUnit.ClassID == UnitClassID.Broodlord)
                {
                    otherTargetsName = areaUnit.LocalizedName;
                    continue;
                }

                // Counts only enemies that actually take the test.
                otherTargets++;
                int roll, testResult;
                if (areaUnit.FailedWillpowerTest(AreaTestPenalty, out roll, out testResult))
                {
                    AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, areaUnit, false);
                }
                else
                {
                    attackEvent.AddTarget(areaUnit, false);
                }
            }

            // With zero tested enemies, the log names a Broodlord as invulnerable if one was
            // present; otherwise it logs the no-targets text.
            if (otherTargets == 0)
            {
                if (!string.IsNullOrEmpty(otherTargetsName))
                    SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHFLAMER_INVULNERABLE"), otherTargetsName));
                else
                    SHModel.Instance.GameLogMessage(Localizer.GetText("GAME_TEXT_PSYCHICSTORM_NOTARGETS"));
            }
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

            if (srcUnit.PsiPoints < GameConstants.PsychicStormPsiCost)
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

            SHTileModel targetTile = SHModel.Instance.GetTile(tileId);
            AttackEvent attackEvent = new AttackEvent(srcUnit, null, targetTile, false, -1);
            attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, "PsychicStormEventSubview", GetType().Name);

            if (attack == PsychicAttackType.Target)
                PerformTargetAttack(attackEvent, targetTile);
            else
                PerformAreaAttack(attackEvent, targetTile);

            // If no unit was listed, nothing is charged, the flag stays clear and no event or
            // achievement message is produced, so the caster may try again this turn.
            if (attackEvent.Targets.Count > 0)
            {
                srcUnit.PsiPoints -= GameConstants.PsychicStormPsiCost;
                srcUnit.PsiPowerUsed = true;

                resultEvents.Add(attackEvent);
                AchievementsHelper.SendAttackMessage(attackEvent);
            }
        }

        /// <summary>
        /// Public and static, so other code can compute the same area. It keeps only the tiles
        /// whose IsGame is true from the box of AreaRange 3 around the target tile.
        /// </summary>
        public static ArrayList GetAreaTiles(SHTileModel targetTile)
        {
            ArrayList result = new ArrayList();

            ArrayList tiles = SHModel.Instance.GetTilesInBoxRange(targetTile, AreaRange);

            foreach(SHTileModel tile in tiles)
            {
                if (!tile.IsGame)
                    continue;

                result.Add(tile);
            }
            return result;
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
