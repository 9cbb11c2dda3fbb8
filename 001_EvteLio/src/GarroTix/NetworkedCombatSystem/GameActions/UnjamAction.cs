/*
 * Spends AP to lower the heat of one of a unit's weapon kits, then reports it to achievements and
 * adds an UnjamEvent. The kit is found by the stored weapon id.
 */
using System;
using Game.Model.Achievements;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	[Serializable]
	public class UnjamAction : BaseAction, ISerializable
	{
		protected string weaponId;
		protected int unitId = -1;

		protected UnjamAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public UnjamAction(SHUnit unit, SHWeapon weapon)
			: base(unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.weaponId = weapon.Id;
		}

		public override GameUnit Unit
		{
			get
			{
				return GameModel.Instance.GetUnit(unitId);
			}
		}

		public override void Execute()
		{
			SHUnit unit = this.Unit as SHUnit;
			SHWeapon currentKit = unit.GetWeaponKit(this.weaponId);
			// If the unit has no kit with that id, nothing is charged or reported.
			if (currentKit == null)
			{
				return;
			}

			// Heat drops by half of the weapon's Overheat value; for example, an Overheat of 10
			// lowers heat by 5.
			currentKit.DecreaseHeat(currentKit.Overheat/2);
			AchievementsHelper.SendUnjamMessage(currentKit);
			unit.RemoveAP(GameConstants.UnheatAPCost);
			resultEvents.Add(new UnjamEvent(unit, currentKit));
		}

		public override bool IsUndoable()
		{
			return true;
		}
	}
}
