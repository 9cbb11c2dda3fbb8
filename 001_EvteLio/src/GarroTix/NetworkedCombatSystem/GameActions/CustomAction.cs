/*
 * Lets a unit trigger the action of the action zone its tile belongs to. Execute finds the zone
 * from the unit's tile and refuses with an ActionIllegalEvent when there is none or when the unit
 * has fewer AP than the zone asks. Otherwise it spends those AP, runs the zone's action and
 * reports an ActionOKEvent.
 */
using System;
using System.Runtime.Serialization;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	[Serializable]
	public class CustomAction : BaseAction
	{
		protected readonly Int32 unitId = -1;

		protected CustomAction(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public CustomAction(SHUnit unit) : base(unit.OwnerId)
		{
			unitId = unit.Id;
		}

		public SHUnit SHUnit
		{
			// The unit is looked up in the model by id on each access, so the action holds only
			// the id.
			get { return SHModel.Instance.GetUnit(this.unitId); }
		}

		public override void Execute()
		{
			SHUnit unit = this.SHUnit;
			ActionZoneEntity zone = unit.SafeTile.GetZone<ActionZoneEntity>();
			if (zone == null)
			{
				global::Debug.LogError("Unit is not in action zone: " + unit.Dump());

				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			if (unit.AP < zone.APRequired)
			{
				global::Debug.LogError("Not enough AP: " + unit.Dump() + "; Needed: " + zone.APRequired + "; Unit has: " + unit.AP);

				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			// For a zone set to destroy the vital object, the unit's VitalComponent item is taken
			// out of its container, if the unit carries one, before the AP are spent.
			if (zone.DestroyVitalObjectOnActivation)
			{
				SHUnitItem vitalComponent = unit.GetItem(WeaponKitID.VitalComponent.ToString());
				if (vitalComponent != null)
				{
					unit.Container.Remove(WeaponKitID.VitalComponent.ToString());
				}
			}

			unit.RemoveAP(zone.APRequired);

			zone.ExecuteAction();

			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

		public override Boolean IsUndoable() { return true; }
	}
}
