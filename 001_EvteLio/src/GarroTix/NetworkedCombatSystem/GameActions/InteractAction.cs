/*
 * Lets a unit interact with another unit's interactive logic. Execute checks the acting unit's AP
 * against that logic's cost and refuses with an ActionIllegalEvent if short. Otherwise it calls
 * Interact on the object unit, removes the cost from the acting unit and reports an ActionOKEvent.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	[Serializable]
	public class InteractAction : BaseAction
	{
		protected readonly Int32 unitId = -1;
		private readonly Int32 objectId = -1;

		protected InteractAction(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InteractAction(SHUnit unit, SHUnit objectUnit) : base(unit.OwnerId)
		{
			unitId = unit.Id;
			objectId = objectUnit.Id;
		}

		public SHUnit SHUnit
		{
			get { return SHModel.Instance.GetUnit(this.unitId); }
		}

		public SHUnit ObjectUnit
		{
			get { return SHModel.Instance.GetUnit(this.objectId); }
		}

		public override void Execute()
		{
			SHUnit unit = this.SHUnit;
			SHUnit objectUnit = this.ObjectUnit;
			if (unit.AP < objectUnit.InteractiveLogic.GetCost())
			{
				global::Debug.LogError("Not enough AP: " + unit.Dump() + "; Needed: " + objectUnit.InteractiveLogic.GetCost() + "; Unit has: " + unit.AP);

				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			objectUnit.InteractiveLogic.Interact(objectUnit);

			// GetCost is read again here, after Interact has run, so the AP removed are the cost
			// as it stands after the interaction.
			unit.RemoveAP(objectUnit.InteractiveLogic.GetCost());

			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

		public override Boolean IsUndoable() { return true; }
	}
}
