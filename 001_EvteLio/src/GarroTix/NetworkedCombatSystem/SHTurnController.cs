/*
 * Tracks whose turn it is and which of that player's units is selected, using two indices.
 * currentPlayerNum indexes Players, and currentUnitNum indexes the unit list the model returns for
 * that player, where -1 means nothing is selected. Outside requests such as ending a turn or
 * switching players first clear the selection. They are then stored as a queued action object,
 * whose Execute performs the change when the queue is processed. Every selection records a
 * UnitSelectedEvent in the action resolver's results. Each player's last unit index is remembered
 * across turn switches so that unit can be reselected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[System.Serializable]
	public class SHTurnController : TurnController, ISerializable
	{
		/// <summary>
		/// Queues a call to the private SelectUnit, with the unit cast to SHUnit.
		/// </summary>
		private class SelectUnitData : TCQueueData
		{
			private GameUnit unit;
			private bool panToUnit;

			public SelectUnitData(GameUnit unit, bool panToUnit)
			{
				this.unit = unit;
				this.panToUnit = panToUnit;
			}

			override public void Execute()
			{
				SHModel.TurnController.SelectUnit(unit as SHUnit, panToUnit);
			}
		}

		private class FinishPlayerTurnData : TCQueueData
		{
			public FinishPlayerTurnData()
			{
			}

			override public void Execute()
			{
				// Passes true to FinishPlayerTurn, whereas FinishUnitTurnHandler finishes directly
				// with false.
				Instance.FinishPlayerTurn(true);
			}
		}

		private class SetPlayerTurnData : TCQueueData
		{
			private int playerId;

			public SetPlayerTurnData(int playerId)
			{
				this.playerId = playerId;
			}

			override public void Execute()
			{
				Instance.SetPlayerTurnInternal(playerId);
			}
		}


		/// <summary>
		/// Copied into turnsCount by InitValues.
		/// </summary>
		private int startTurn;
      /// <summary>
      /// Checked only in SwitchToNextTurn: at 1 or below, a unit is selected automatically after
      /// the switch.
      /// </summary>
      private int currentTurn;

      private UnitFaction startFaction = UnitFaction.Faction1;
      /// <summary>
      /// At int.MaxValue the mission turn is never reached unless it is set.
      /// GenestealerData.GetSpawn compares against it.
      /// </summary>
      private int missionTurn = int.MaxValue;

      /// <summary>
      /// Keyed by player index, not player id. Holds the unit index saved when that player's turn
      /// ended.
      /// </summary>
      private Dictionary<int, int> lastPlayerUnitId = new Dictionary<int, int>();

		
		protected SHTurnController(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }

		public SHTurnController()
		{ }

      public static SHTurnController Instance { get { return Combat.TurnController as SHTurnController; } }

      public UnitFaction StartFaction { get { return startFaction; } set { startFaction = value; } }

      public int StartTurn { get { return startTurn; } set { startTurn = value; } }

      public int MissionTurn { get { return missionTurn; } set { missionTurn = value; } }

      public int CurrentTurn { get { return currentTurn; } set { currentTurn = value; } }

      //********************** Public methods

      public void SelectUnit()
		{
			SelectUnitForTurn(false);
		}

		public void SelectUnitQueued(GameUnit unit, bool panToUnit)
		{
			// Overwrites whatever action is still held in queuedAction.
			queuedAction = new SelectUnitData(unit, panToUnit);
		}

      public SHUnit GetCurrentUnit()
      {
         return base.GetCurrentUnit() as SHUnit;
      }

      //********************** Protected methods

      private void SetCurrentPlayerNum()
      {
         // Picks the first player of the start faction, falling back to index 0 if none matches.
         for (int i = 0; i < Players.Count; i++)
         {
            if(Players[i].Faction == startFaction)
            {
               currentPlayerNum = i;
               return;
            }
         }
         currentPlayerNum = 0;
      }

      protected override void InitValues()
      {
         SetCurrentPlayerNum();
         turnsCount = startTurn;
         currentUnitNum = 0;
      }

      protected override void FinishUnitTurnHandler()
      {
         //select the next unit with AP
         int oldUnitNum = currentUnitNum;

         // SelectNextUnit sets currentUnitNum itself, either to the found unit or to units.Count
         // when nothing qualifies.
         bool unitSelected = SelectNextUnit(true);
         if (unitSelected)
            return;

         Player player = GetCurrentPlayer();
         // In a single-player game, an exhausted Faction2 side ends its turn at once with its old
         // index restored. Any other side is left with nothing selected.
         if(SHModel.Instance.CurrentGameType == GameType.Single && player != null && player.Faction == UnitFaction.Faction2)
         {
				currentUnitNum = oldUnitNum;
            SHModel.Instance.ResetSelectedUnits();
				FinishPlayerTurn(false);
         }
         else
         {
            currentUnitNum = -1;
         }
      }

      protected override void SwitchToNextTurn()
      {
         int oldPlayerNum = currentPlayerNum;
         // Saved before advancing so SelectUnitForTurn can reselect this unit when the player
         // comes back.
         lastPlayerUnitId[oldPlayerNum] = currentUnitNum;

         AdvancePlayerNum();
			Player player = GetCurrentPlayer();

			// Faction1 players with no alive units are skipped. With three players, old index 0,
			// and players 1 and 2 both empty Faction1, the loop visits 1, then 2, then 0 and stops
			// on the starting player.
			while (player.Faction == UnitFaction.Faction1 && SHModel.Instance.GetAliveUnitsByPlayer(player).Count == 0)
			{
				AdvancePlayerNum();
				player = GetCurrentPlayer();

				if (currentPlayerNum == oldPlayerNum)
					break;
			}

			if(currentTurn <= 1)
         {
            SelectUnitForTurn(false);
         }
         else
         {
            currentUnitNum = -1;
         }
      }

      private void AdvancePlayerNum()
      {
         if (currentPlayerNum < Players.Count - 1)
            currentPlayerNum += 1;
         else
            currentPlayerNum = 0;
      }

      protected void SetPlayerTurnInternal(int playerId)
      {
			// The old player and unit are read before the indices change, so
			// HandleFinishPlayerTurn receives the outgoing ones.
			Player oldPlayer = GetCurrentPlayer();
			GameUnit oldUnit = GetCurrentUnit();

         // playerId is used directly as an index into Players.
         currentPlayerNum = playerId;
         currentUnitNum = 0;

         SelectUnitForTurn(false);

			HandleFinishPlayerTurn(oldUnit, oldPlayer, false);
		}

      public override void EndTurn()
      {
			SHModel.Instance.ResetSelectedUnits();
			// The selection is cleared now, and the turn itself finishes when the queued action
			// runs.
			queuedAction = new FinishPlayerTurnData();
      }

      public override bool UnitCanGo(GameUnit u)
      {
			SHUnit unit = u as SHUnit;

         Player unitPlayer = unit.OwnerPlayer;

			// A unit with a free turn can go even at zero AP.
			return !unit.IsDead()
				&& unitPlayer == GetCurrentPlayer() 
				&& (unit.AP > 0 || unit.HasFreeTurn);
      }

		/// <summary>
		/// Walks the current player's units cyclically from the current index and returns null
		/// after a full circle or when nothing is selected (-1, or the list's size when no unit was
		/// selectable).
		/// </summary>
		public SHUnit GetNextUnit(bool forward)
		{
	      ArrayList units = SHModel.Instance.GetGameUnitsByPlayer(GetCurrentPlayer());
	      if (units.Count == 0)
	         return null;
	      if (currentUnitNum == -1 || currentUnitNum >= units.Count)
	      {
	         return null;
	      }

	      int newSelUnitNum = currentUnitNum;		
	      while (true)
	      {
		      if (forward)
		      {
		         		newSelUnitNum++;
		                 if (newSelUnitNum == units.Count)
                           newSelUnitNum = 0;
		      }
		      else
		      {   newSelUnitNum--;
		                 if (newSelUnitNum == -1)
                           newSelUnitNum = units.Count - 1;
		      }

		      // Reaching the starting index means a full circle, so the current unit itself is
		      // never returned. With a single unit the result is null.
		      if (newSelUnitNum == currentUnitNum) 
                  break;

		      SHUnit newSel = units[newSelUnitNum] as SHUnit;

		      if (newSel.IsDead() || newSel.Unconscious
               || (newSel.IsFree() && newSel.Squad != null && newSel.Squad.DelayedDeployMode))
		      {
		         continue;
		      }

		      // An off-board non-Blip enemy is skipped.
		      if (newSel.Faction == UnitFaction.Faction2 && newSel.ClassID != UnitClassID.Blip && newSel.IsOutOfPlay())
		      {
                  continue;
		      }

		      return newSel;
	      }

	      return null;
		}
		
      public SHUnit GetNextAvailableUnit(bool forward)
      {
	      ArrayList units = SHModel.Instance.GetGameUnitsByPlayer(GetCurrentPlayer());
	      if (units.Count == 0)
	         return null;
	      if (currentUnitNum == -1 || currentUnitNum >= units.Count)
	      {
	         return null;
	      }

	      int newSelUnitNum = currentUnitNum;		
	      while (true)
	      {
		      if (forward)
		      {
		         		newSelUnitNum++;
		                 if (newSelUnitNum == units.Count)
                           newSelUnitNum = 0;
		      }
		      else
		      {   newSelUnitNum--;
		                 if (newSelUnitNum == -1)
                           newSelUnitNum = units.Count - 1;
		      }

		      if (newSelUnitNum == currentUnitNum) 
                  break;

		      SHUnit newSel = units[newSelUnitNum] as SHUnit;

		      if (newSel.IsDead() || newSel.Unconscious
               || (newSel.IsFree() && newSel.Squad != null && newSel.Squad.DelayedDeployMode))
		      {
		         continue;
		      }

		      if (newSel.Faction == UnitFaction.Faction2 && newSel.ClassID != UnitClassID.Blip && newSel.IsOutOfPlay())
		      {
                  continue;
		      }

		      // Beyond the checks in GetNextUnit, this skips units whose AP is exactly zero.
		      if (newSel.AP == 0)
		         continue;

		      return newSel;
	      }

	      return null;
      }

		public void SetPlayerTurn(int playerId)
		{
			SHModel.Instance.ResetSelectedUnits();
			queuedAction = new SetPlayerTurnData(playerId);
		}

		/// <summary>
		/// The player's last unit is preferred if one was selected (-1 is none), it is still in
		/// range and selectable; otherwise the first selectable unit is taken. If none qualifies,
		/// currentUnitNum ends at units.Count.
		/// </summary>
		private void SelectUnitForTurn(bool checkAP)
      {
	      ArrayList units = SHModel.Instance.GetGameUnitsByPlayer(GetCurrentPlayer());
         
         if(lastPlayerUnitId.ContainsKey(currentPlayerNum))
         {
            currentUnitNum = lastPlayerUnitId[currentPlayerNum];
            // A saved index of -1, or one beyond a shrunken list, falls through to the scan from
            // 0.
            if(currentUnitNum >= 0 && currentUnitNum < units.Count)
            {
               SHUnit unit = units[currentUnitNum] as SHUnit;
               if(IsSelectable(unit, checkAP))
               {
                  unit.SelectedOnTurn = true;
                  Combat.ActionResolver.ResultEvents.Add(new UnitSelectedEvent(unit, false, true));
						return;
               }
            }
         }

         currentUnitNum = 0;
	      while (currentUnitNum < units.Count)
	      {
	         SHUnit unit = units[currentUnitNum] as SHUnit;
	         if (!IsSelectable(unit, checkAP))
	         {
	            currentUnitNum++;
                continue;
	         }

            unit.SelectedOnTurn = true;
            Combat.ActionResolver.ResultEvents.Add(new UnitSelectedEvent(unit, false, true));
	         return;
	      }
      }

      private bool IsSelectable(SHUnit u, bool checkAP)
      {
	      // && binds tighter than ||, so AP matters only when checkAP is true, while the other
	      // conditions always apply.
	      if (checkAP && u.AP <= 0 || u.IsDead() || u.Unconscious
            || (u.IsFree() && u.Squad != null && u.Squad.DelayedDeployMode))
	      {
	         return false;
	      }

	      if (u.Faction == UnitFaction.Faction2
            && u.ClassID != UnitClassID.Blip && u.IsOutOfPlay())
	      {
	         return false;
	      }

         return true;
      }


      private bool SelectNextUnit(bool throwEvent)
      {
         SHUnit oldUnit = GetCurrentUnit();
         ArrayList units = SHModel.Instance.GetGameUnitsByPlayer(GetCurrentPlayer());

         // The scan restarts from index 0 rather than from the old unit, and the old unit itself
         // is skipped.
         currentUnitNum = 0;
         bool nonOverwatchAPLeft = CheckNonOverwatchUnitsWithAPLeft(units);

         //search unit with AP
         while (currentUnitNum < units.Count)
         {
            SHUnit unit = units[currentUnitNum] as SHUnit;
            if (unit == oldUnit || unit.IsDead() || unit.Unconscious || unit.HasNothingToDo()
               || (unit.IsFree() && unit.Squad != null && unit.Squad.DelayedDeployMode))
            {
               currentUnitNum++;
               continue;
            }

            if (unit.Faction == UnitFaction.Faction2
               && unit.ClassID != UnitClassID.Blip && unit.IsOutOfPlay())
            {
               currentUnitNum++;
               continue;
            }

            // While units without overwatch or guard still have AP, overwatch and guard units
            // already selected this turn are passed over, so they come last.
            if(nonOverwatchAPLeft && unit.SelectedOnTurn && (unit.OverwatchMode || unit.GuardMode))
				{
					currentUnitNum++;
					continue;
				}

            // Here the event always gets false as its last argument, whereas SelectUnitForTurn
            // passes true.
            bool selectedOnTurn = false;

            unit.SelectedOnTurn = true;
            if (throwEvent)
               Combat.ActionResolver.ResultEvents.Add(new UnitSelectedEvent(unit, false, selectedOnTurn));

            return true;
         }

         return false;
		}

		private bool CheckNonOverwatchUnitsWithAPLeft(ArrayList units)
		{
			foreach(SHUnit u in units)
			{
				// Free units and units on guard or overwatch do not count.
				if(!u.IsDead() && u.Conscious && u.AP > 0 && !u.IsFree() && !u.GuardMode && !u.OverwatchMode)
				{
					return true;
				}
			}

			return false;
		}

      private void SelectUnit(SHUnit unit, bool panToUnit)
      {
         ArrayList units = SHModel.Instance.GetGameUnitsByPlayer(unit.OwnerPlayer);
         for (int i = 0; i < units.Count; i++)
         {
            // The unit is matched by reference. If it is not in its owner's list, neither index
            // changes and no event is raised.
            if (units[i] == (object)unit)
            {
               currentUnitNum = i;
               // Selecting a unit also makes its owner the current player.
               currentPlayerNum = Players.IndexOf(unit.OwnerPlayer);
               unit.SelectedOnTurn = true;
               Combat.ActionResolver.ResultEvents.Add(new UnitSelectedEvent(unit, true, panToUnit));
               break;
            }
         }
      }
   }
}
