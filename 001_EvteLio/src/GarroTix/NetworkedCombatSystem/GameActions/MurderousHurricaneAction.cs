/*
 * Resolves the Librarian's hurricane psychic power as a serializable game action. The constructor
 * stores only the caster id, the target tile id and the attack mode, and Execute resolves the unit
 * and tile from SHModel when the action runs. Execute rejects the action with an
 * ActionIllegalEvent if the caster is not a Librarian, lacks psi points or has already used a
 * power this turn. Otherwise it builds one AttackEvent and passes it to either the single-target
 * or the area routine. Each victim takes a willpower test: on failure it is killed, otherwise it
 * is frozen and listed as a target. Psi cost and the per-turn flag are applied only if the event
 * ends up with targets.
 */
using System;
using System.Collections;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class MurderousHurricaneAction : BaseAction, ISerializable
    {
        public static readonly int AreaAttackRange = 5;
        public static readonly int AreaRange = 2;
        /// <summary>
        /// Penalty that both the single-target and the area routine pass to FailedWillpowerTest.
        /// </summary>
        public static readonly int TargetTestPenalty = -10;
        public static readonly int AreaTestPenalty = -10;

        PsychicAttackType attack;
        /// <summary>
        /// Ids rather than object references are stored, so Execute always works on the unit and
        /// tile as they are when the action runs; -1 means not set.
        /// </summary>
        int unitId = -1;
        int tileId = -1;

        #region Serialization
        /// <summary>
        /// Deserialization constructor required by ISerializable; it only forwards to BaseAction
        /// and assigns nothing here.
        /// </summary>
        protected MurderousHurricaneAction(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        /// <summary>
        /// The owner of the casting unit goes to the base as the acting player, and only ids are
        /// kept from the unit and tile.
        /// </summary>
        public MurderousHurricaneAction(SHUnit unit, SHTileModel tile, PsychicAttackType attack) : base(unit.OwnerId)
        {
            unitId = unit.Id;
            tileId = tile.Id;
            this.attack = attack;
        }

        /// <summary>
        /// Reads tile.Unit without a null check, so the tile passed in must hold a unit.
        /// </summary>
        private void PerformTargetAttack(AttackEvent attackEvent, SHTileModel tile)
        {
            SHUnit targetUnit = tile.Unit;
            int roll, testResult;
            if (targetUnit.FailedWillpowerTest(TargetTestPenalty, out roll, out testResult))
            {
                AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, targetUnit, false);
            }
            else
            {
                // Blips are listed as targets but never frozen.
                if (targetUnit.ClassID != UnitClassID.Blip)
                    targetUnit.SetFrozen(); // freeze (before adding to list, so that the target appears frozen in the swift attack message)
                attackEvent.AddTarget(targetUnit, false);
            }
        }

        /// <summary>
        /// Walks the game tiles from GetAreaTiles, skipping empty tiles and units that are not
        /// enemies of the attacker. Broodlords are never tested; only the name of the last one seen
        /// is kept, for the log message below.
        /// </summary>
        private void PerformAreaAttack(AttackEvent attackEvent, SHTileModel targetTile)
        {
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

                // Counts only enemies that actually take the test, so an area holding nothing but
                // a Broodlord leaves this at zero.
                otherTargets++;
                int roll, testResult;
                if (areaUnit.FailedWillpowerTest(TargetTestPenalty, out roll, out testResult))
                {
                    AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, areaUnit, false);
                }
                else
                {
                    if (areaUnit.ClassID != UnitClassID.Blip)
                        areaUnit.SetFrozen(); // freeze (before adding to list, so that the target appears frozen in the swift attack message)
                    attackEvent.AddTarget(areaUnit, false);
                }
            }

            // With zero tested enemies the log explains why. For example, an area whose only enemy
            // is a Broodlord logs the invulnerable text with its name, and an area with no enemies
            // at all logs the no-targets text.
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

            if (srcUnit.PsiPoints < GameConstants.MurderousHurricanePsiCost)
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
            // This single event collects targets from whichever routine runs, and its Targets
            // count decides below whether the power is paid for.
            AttackEvent attackEvent = new AttackEvent(srcUnit, null, targetTile, false, -1);
            attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, "MurderousHurricaneEventSubview", GetType().Name);
            if (attack == PsychicAttackType.Target)
                PerformTargetAttack(attackEvent, targetTile);
            else
                PerformAreaAttack(attackEvent, targetTile);

            // If Targets is still empty, no psi is spent, the per-turn flag stays clear and
            // resultEvents receives nothing, so the caster can try again.
            if (attackEvent.Targets.Count > 0)
            {
                srcUnit.PsiPoints -= GameConstants.MurderousHurricanePsiCost;
                srcUnit.PsiPowerUsed = true;

                resultEvents.Add(attackEvent);
            }
        }

        /// <summary>
        /// Public and static, so callers can compute the same area without an action. It keeps only
        /// the tiles whose IsGame is true from the box of AreaRange around the target tile.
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
