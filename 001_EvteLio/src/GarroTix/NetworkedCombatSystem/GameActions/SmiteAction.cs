/*
 * Lets a Librarian spend psi points to kill the unit on a target tile, once per turn. Execute
 * refuses the action with an ActionIllegalEvent at the first failed check, and only charges the
 * cost and publishes the attack when the kill records at least one target.
 */
using System;
using Game.Model.Achievements;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	[Serializable]
	public class SmiteAction : BaseAction, ISerializable
	{
		private int unitId = -1;
		private int tileId = -1;

		protected SmiteAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public SmiteAction(SHUnit unit, SHTileModel tile)
			: base(unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.tileId = tile.Id;
		}

		public override void Execute()
		{
			SHUnit unit = SHModel.Instance.GetUnit(this.unitId);
			if (unit.ClassID != UnitClassID.Librarian)
			{
				Debug.LogError("Only librarian can use psi-powers !");
				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			// All three checks run before any state changes, so a refused smite leaves psi points
			// and the per-turn flag untouched.
			if (unit.PsiPoints < GameConstants.SmitePsiCost)
			{
				Debug.LogError("Not enough psi points !");
				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			if (unit.PsiPowerUsed)
			{
				Debug.LogError("Psi power was already used in this turn !");
				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			SHTileModel tile = SHModel.Instance.GetTile(this.tileId);
			AttackEvent attackEvent = new AttackEvent(unit, null, tile, false, -1);
			// Marks the attack as a Psychic special, naming its subview and this action's type.
			attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, "SmiteEventSubview", GetType().Name);
			AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, tile.Unit, false);
			// When KillUnit records no targets, nothing is charged and no event is added, so the
			// Librarian may try again this turn.
			if (attackEvent.Targets.Count > 0)
			{
				unit.PsiPoints -= GameConstants.SmitePsiCost;
				unit.PsiPowerUsed = true;
				resultEvents.Add(attackEvent);
				AchievementsHelper.SendAttackMessage(attackEvent);
			}
		}

		public override bool IsUndoable()
		{
			return true;
		}
	}
}
