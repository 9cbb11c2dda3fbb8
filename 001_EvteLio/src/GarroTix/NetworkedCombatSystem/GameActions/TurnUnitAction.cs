/*
 * Turns a unit left, right or about face and publishes a TurnUnitEvent. During the blip reveal,
 * unit placement and lurk-zone entry phases the turn is free and unchecked. Otherwise Execute
 * checks AP, hands off to PerformTurn, then handles Faction1 free shots and Faction2 overwatch
 * checks. PerformTurn is public and static, callable without an action instance, and GetTurnType
 * converts two facings into the turn between them.
 */
using System;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using System.Runtime.Serialization;
using Game.Model.Actions;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	[Serializable]
	public class TurnUnitAction : BaseAction, IAction, ISerializable
	{
		protected TurnType turnType;
		protected bool forceSync;
		protected int unitId = -1;

		protected TurnUnitAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public TurnUnitAction(GameUnit unit, TurnType turnType)
			: base(unit.OwnerId)
		{
			this.unitId = unit.Id;
			this.turnType = turnType;
		}

		public override GameUnit Unit
		{
			get
			{
				return GameModel.Instance.GetUnit(unitId);
			}
		}

		public SHUnit SHUnit
		{
			get
			{
				return this.Unit as SHUnit;
			}
		}

		public bool Direct
		{
			// Inverse of the inherited nestedMode flag.
			get { return !nestedMode; }
		}

		public bool ForceSync
		{
			set { this.forceSync = value; }
			get { return this.forceSync; }
		}

		/// <summary>
		/// Used only in the setup phases: rotates the unit and records the event in this action's
		/// own resultEvents, with no AP charge and no reveal checks.
		/// </summary>
		private void DeployTurn(SHUnit unit)
		{
			UnitDirections oldDir = unit.Direction;
			if (turnType == TurnType.Left)
			{
				unit.TurnLeft();
			}
			else if (turnType == TurnType.Right)
			{
				unit.TurnRight();
			}
			else
			{
				unit.Turn180();
			}
			resultEvents.Add(new TurnUnitEvent(unit, turnType, oldDir, unit.Direction));
		}

		public override void Execute()
		{
			SHUnit unit = this.SHUnit;
			if (SHModel.Instance.IsPhase<BlipRevealPhase>() ||
				SHModel.Instance.IsPhase<PlaceUnitsPhase>() ||
				SHModel.Instance.IsPhase<EnterFromLurkZonePhase>())
			{
				DeployTurn(unit);
			}
			else
			{
				// Because && binds tighter than ||, the turn is refused when the unit is dead, or
				// when it has no AP left and either lacks a free turn or wants a 180. Example:
				// with AP 0 and a free turn, Left is allowed but Turn180 is refused.
				if (unit.IsDead() || unit.AP <= 0 && (!unit.HasFreeTurn || turnType == TurnType.Turn180))
				{
					resultEvents.Add(new ActionIllegalEvent());
					return;
				}
				if (unit.Faction == UnitFaction.Faction1)
				{
					SHModel.Instance.marinesHaveTurned = true;
				}
				TurnUnitAction.PerformTurn(unit, turnType, true);

				if (unit.Faction == UnitFaction.Faction1)
				{
					// PerformTurn may have just armed a free shot, so it is fired and cleared here
					// within the same action.
					if (unit.HasFreeShot())
					{
						ActivateItemAction.ProcessFreeShot(unit, true);
						unit.ResetFreeShot();
					}
				}
				//Exception for blips. The system doesn't check for the overwatch events when blips are performing their actions
				//because of that, when they turn there is always this msg that can't be redirected to complementary client. That
				//msg handles the checkings for blips. when you turn, a root message is sent and in that way if Marine has overwatch
				//and you blip turn, any overwatch shot will appear like secondary event of the turn.
				if ((unit.Faction) == (UnitFaction.Faction2) && (unit.ClassID != UnitClassID.Blip))
				{
					List<AttackEvent> attacks;
					unit.CheckOverwatchAttacksOnMe(true, out attacks);
				}
			}
		}

		public static void PerformTurn(SHUnit unit, TurnType turnType, bool putEvent)
		{
			TurnUnitAction.PerformTurn(unit, turnType, putEvent, false);
		}

		public static void PerformTurn(SHUnit unit, TurnType turnType, bool putEvent, bool beforeMove)
		{
			TurnUnitAction.PerformTurn(unit, turnType, putEvent, beforeMove, false);
		}

		/// <summary>
		/// putEvent decides whether the TurnUnitEvent goes to the resolver's shared list.
		/// closeAttack skips both the AP charge and the arming of a free shot. The shorter
		/// overloads pass false for beforeMove and closeAttack.
		/// </summary>
		public static void PerformTurn(SHUnit unit, TurnType turnType, bool putEvent, bool beforeMove, bool closeAttack)
		{
			UnitDirections oldDir = unit.Direction;
			if (turnType == TurnType.Left)
			{
				unit.TurnLeft();
			}
			else if (turnType == TurnType.Right)
			{
				unit.TurnRight();
			}
			else
			{
				unit.Turn180();
			}
			if (putEvent)
			{
				Combat.ActionResolver.ResultEvents.Add(new TurnUnitEvent(unit, turnType, oldDir, unit.Direction));
			}
			if (!closeAttack)
			{
				unit.RemoveAPForTurn(turnType, beforeMove);
			}

			// Only Faction1 turns rerun the involuntary reveal checks and can arm a free shot.
			if (unit.Faction == UnitFaction.Faction1)
			{
				SHModel.Instance.CheckInvoluntaryRevealing();
				SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();
				if (unit.CanDoFreeShot() && !closeAttack)
				{
					unit.SetFreeShot();
				}
			}
		}

		/// <summary>
		/// Maps a start and end facing to the turn between them, counting a quarter turn clockwise
		/// as Right: North to East is Right and North to West is Left. Any other differing end
		/// facing falls through to Turn180. None is returned for equal facings or for a start that
		/// is not one of the four compass directions.
		/// </summary>
		public static TurnType GetTurnType(UnitDirections dir1, UnitDirections dir2)
		{
			if (dir1 == dir2)
			{
				return TurnType.None;
			}

			if (dir1 == UnitDirections.North)
			{
				if (dir2 == UnitDirections.East)
				{
					return TurnType.Right;
				}
				else if (dir2 == UnitDirections.West)
				{
					return TurnType.Left;
				}
				else
				{
					return TurnType.Turn180;
				}
			}
			else if (dir1 == UnitDirections.South)
			{
				if (dir2 == UnitDirections.West)
				{
					return TurnType.Right;
				}
				else if (dir2 == UnitDirections.East)
				{
					return TurnType.Left;
				}
				else
				{
					return TurnType.Turn180;
				}
			}
			else if (dir1 == UnitDirections.West)
			{
				if (dir2 == UnitDirections.North)
				{
					return TurnType.Right;
				}
				else if (dir2 == UnitDirections.South)
				{
					return TurnType.Left;
				}
				else
				{
					return TurnType.Turn180;
				}
			}
			else if (dir1 == UnitDirections.East)
			{
				if (dir2 == UnitDirections.South)
				{
					return TurnType.Right;
				}
				else if (dir2 == UnitDirections.North)
				{
					return TurnType.Left;
				}
				else
				{
					return TurnType.Turn180;
				}
			}
			return TurnType.None;
		}

		public override bool IsUndoable()
		{
			return true;
		}
	}
}
