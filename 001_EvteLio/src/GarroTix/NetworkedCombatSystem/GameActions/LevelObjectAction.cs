/*
 * Lets a unit use a level object such as a door, at a cost of
 * GameConstants.LevelObjectActionAPCost. Execute refuses with an ActionIllegalEvent when the unit
 * cannot go, is short of AP, or the object id resolves to nothing, and otherwise hands off to
 * Perform. Perform is static and takes a duringMovement flag that it passes into the
 * ObjectUsedEvent it posts. Execute compares AP before and after Perform to learn whether the use
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	/// <summary>
	/// Action of unit to use a level object (open a door or something else)
	/// </summary>
	[Serializable]
	public class LevelObjectAction : BaseAction
	{
		protected readonly Int32 unitId = -1;
		protected readonly Int32 objectId = -1;

		protected LevelObjectAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public LevelObjectAction(GameUnit unit, LevelObject obj)
			: base(unit.OwnerId)
		{
			unitId = unit.Id;
			objectId = obj.Id;
		}

		public override GameUnit Unit
		{
			get { return SHModel.Instance.GetUnit(this.unitId); }
		}

		public SHUnit SHUnit
		{
			get { return this.Unit as SHUnit; }
		}

		public LevelObject UsedObject
		{
			get { return Combat.Model.GetLevelObject(this.objectId); }
		}

		/// <summary>
		/// Runs overwatch checks after a successful use: against a door that is still closed, and
		/// against the acting unit when it is a Faction2 unit other than a Blip.
		/// </summary>
		private void AfterUsed(GameUnit unit, LevelObject obj)
		{
			SHUnit shUnit = unit as SHUnit;
			SHDoor door = obj as SHDoor;

			if (door != null && !door.Opened)
			{
				door.CheckOverwatchAttacksOnMe();
			}

			if (shUnit != null && shUnit.Faction == UnitFaction.Faction2 && shUnit.ClassID != UnitClassID.Blip)
			{
				List<AttackEvent> attackEvents;
				shUnit.CheckOverwatchAttacksOnMe(true, out attackEvents);
			}
		}

		public override void Execute()
		{
			SHUnit unit = this.SHUnit;

			if (unit.CanGo())
			{
				Int32 cost = GameConstants.LevelObjectActionAPCost;
				if (cost > unit.AP)
				{
					global::Debug.LogError("No enough AP. Need: " + GameConstants.LevelObjectActionAPCost + " Unit has: " + unit.AP);

					resultEvents.Add(new ActionIllegalEvent());
				}
				else
				{
					LevelObject obj = this.UsedObject;
					if (obj == null)
					{
						global::Debug.LogError("Object parameter is null");

						resultEvents.Add(new ActionIllegalEvent());
						return;
					}

					Boolean involuntaryRevealingHappened;
					Int32 apBefore = unit.AP;
					Perform(unit, obj, false, out involuntaryRevealingHappened);

					if (unit.AP != apBefore)
					{
						this.AfterUsed(unit, obj);
					}
				}
			}
			else
			{
				global::Debug.LogError("LevelObjectAction: unit cannot go !");

				resultEvents.Add(new ActionIllegalEvent());
			}
		}

		public static void Perform(SHUnit unit, LevelObject obj, Boolean duringMovement, out Boolean involuntaryRevealingHappened)
		{
			involuntaryRevealingHappened = false;

			Boolean result = obj.Use(unit);
			if (!result)
			{
				global::Debug.LogError("Object usage was impossible: " + obj.Id + " " + obj);

				Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
				// A failed use adds an illegal event and costs no AP; Execute then skips AfterUsed.
				return; // do not remove AP if the action is illegal
			}

			unit.RemoveAP(GameConstants.LevelObjectActionAPCost);

			SHDoor shDoor = obj as SHDoor;
			// Only a door that is open after use starts reveal checks: CheckInvoluntaryRevealing
			// first, then CheckInvoluntaryHiddenGSRevealing only when the first returns false.
			if (shDoor != null && shDoor.Opened)
			{
				involuntaryRevealingHappened = SHModel.Instance.CheckInvoluntaryRevealing();
				if (!involuntaryRevealingHappened)
				{
					involuntaryRevealingHappened = SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();
				}
			}

			// The event carries whether either reveal check returned true. OnLevelObjectUsed is
			// called after this event is queued.
			Combat.ActionResolver.ResultEvents.Add(new ObjectUsedEvent(unit, obj, duringMovement, involuntaryRevealingHappened));

			SHModel.Instance.OnLevelObjectUsed(unit, obj);
		}

		public override Boolean IsUndoable() { return true; }
	}
}
