/*
 * Runs the turn order with two indices: a current player index into the player list and a current
 * unit index into that player's units from Combat.Model, so one living unit acts at a time. Start
 * must run first: it picks the first player, refills that player's units' AP and starts the
 * current unit's turn. EndTurn, UnitRemoveAPQueued and FinishUnitTurnQueued only store a queued
 * step, and ProcessQueues runs it later. That step moves to the next living unit or, when none is
 * left, to the next player, which refills AP, records the previous player and unit, and adds a
 * NextTurnEvent. CheckGameOverByPlayersDeadState sets a draw or a win and loss from the living
 * controlled units of each faction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem {

/// <summary>
/// Контроллер ходов
/// </summary>

[Serializable]
public class TurnController : ISerializable
{

   // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected TurnController( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Deserialize( this, info, context);
   }

   public TurnController() {}

   public virtual void GetObjectData( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Serialize( this, info, context);
   }

      // -------------- РЕАЛИЗАЦИЯ  -------------- ///

   protected int currentPlayerNum = -1;
   /// <summary>
   /// This is an index into GetUnitsByPlayer for the current player, not a unit id. It is set to -1
   /// briefly while switching, so that SwitchToNextUnit starts testing at index 0.
   /// </summary>
   protected int currentUnitNum = 0;
   protected int turnsCount = 0;
   protected int previousPlayerId = -1;
   protected int previousUnitId = -1;

   /// <summary>
   /// Set by Start and cleared by PickFirstTurnNumber once the player is found in the list.
   /// </summary>
   protected Player firstPlayer = null;

   // ДАННЫЕ ИЗМЕНЕНИЙ В ОЧЕРЕДИ ================

     protected abstract class TCQueueData
     {
        public abstract void Execute();
     }

     protected class FinishUnitTurnData : TCQueueData
     {
        public FinishUnitTurnData() {}

        public override void Execute()
        {
          // This goes through Combat.TurnController, so it acts on whichever controller Combat
          // holds when the step runs.
          Combat.TurnController.FinishUnitTurnHandler();
        }

     }

   // =======================================================

   [NonSerialized]
   protected TCQueueData queuedAction = null; // Действие, которое будет выполнено после окончания текущего действия.

     
       // ------------------ СВОЙСТВА -------------------- //

   public Player PreviousPlayer
   {
     get 
     {
        if( previousPlayerId == -1)
          return null;

        return GameModel.Instance.PlayerManagerInstance.GetPlayerById( previousPlayerId);
     }
   }

   public GameUnit PreviousUnit
   {
     get 
     {
        if( previousUnitId == -1)
          return null;

        return GameModel.Instance.GetUnit( previousUnitId);
     }
   }



   public List<Player> Players => GameModel.Instance.PlayerManagerInstance.Players;

   public List<GameUnit> Units => GameModel.Instance.Units;

   public int TurnsCount => turnsCount;

       // ------------------ МЕТОДЫ ---------------------- //

   public void Start( Player firstPlayer)
   {
     // Both checks throw instead of starting a combat that has no players or no units.
     if( Players.Count == 0)
       throw new Exception( "No players exist in model");

     if( Units.Count == 0)
       throw new Exception( "No units exist in model");

     this.firstPlayer = firstPlayer;

     InitValues();

     // Only the first player's units are refilled here, with nextTurn false; other players get
     // their AP when their turn comes.
     Player pl = GetCurrentPlayer();
     ResetAllUnitsAPForPlayer( pl, false);

     CallUnitTurnStarted();
   }

   public Player GetCurrentPlayer()
   {
      if( currentPlayerNum >= 0)
        return Players[currentPlayerNum];
      else
        return null;
   }

   public bool PlayerCanGo( Player player)
   {
     return GetCurrentPlayer() == player;
   }

   public bool IsNewPlayerTurn()
   {
     if( previousPlayerId == -1)
       return true;

     // This compares with the player recorded at the last player switch, and it is true before any
     // switch has happened.
     return previousPlayerId != GetCurrentPlayer().Id;
   }

   public GameUnit GetCurrentUnit( Player pl)
   {
      if( currentUnitNum >= 0)
      {
        ArrayList units = Combat.Model.GetUnitsByPlayer( pl);
        // An index past the end yields null instead of throwing: index 3 with 3 units returns
        // null.
        if( currentUnitNum > units.Count - 1)
          return null;
        return units[currentUnitNum] as GameUnit;
      }
      else
        return null;
   }

   public GameUnit GetCurrentUnit()
   {
      return GetCurrentUnit( GetCurrentPlayer());
   }


   // Обработать действия с очередями
   public void ProcessQueues()
   {

     // Only one step is held. It is cleared after it runs, so any step stored during that run is
     // cleared along with it.
     if( queuedAction != null)
     {
       queuedAction.Execute();
       queuedAction = null;
     }
   }


   // Если есть запланированное переключение очереди на юнита - кнопка конца хода не работает.
   public bool HasNextTurnQueued()
   {
     return queuedAction != null;
   }

   // Закончить ход от имени ТЕКУЩЕГО юнита
   public virtual void EndTurn()
   {
      GameUnit currUnit = Combat.TurnController.GetCurrentUnit();
      // Zeroing AP first makes the check in UnitRemoveAPQueued queue the switch without fail.
      currUnit.SetAP(0);
      UnitRemoveAPQueued(currUnit); // Происходит переход к следующему юниту...
   }
   
   // Если у юнита не осталось АП, ставим в очередь переход к следующему юниту.
   public void UnitRemoveAPQueued( GameUnit unit)
   {
     // Zero and negative AP both count as spent, while a unit with AP left keeps its turn.
     if (unit.AP <= 0)
     {
        // Each store replaces the earlier step, so several calls before ProcessQueues still lead
        // to a single switch.
        queuedAction = new FinishUnitTurnData();
     }

   }

   public void FinishUnitTurnQueued()
   {
     queuedAction = new FinishUnitTurnData();
   }

   // --- НАБОР ОКОНЧАНИЙ ИГРЫ В СЛУЧАЕ ЕСЛИ НЕТ ЮНИТОВ У ОДНОГО ИЛИ НУЛЕВОГО УРОВНЯ ЗДОРОВЬЯ

   public void CheckGameOverByPlayersDeadState()
   {
     CheckGameOverByPlayersDeadState( false, false);
   }

   public void CheckGameOverByPlayersDeadState( bool ignoreFaction1NoUnits, bool ignoreFaction2NoUnits)
   {
     int faction1UnitsCount = 0;
     int faction2UnitsCount = 0;

     foreach( GameUnit unit in Units)
     {
        // Dead units and units whose Controller is None are not counted, so a faction that has
        // only such units counts as having none.
        if( unit.IsDead())
          continue;

        if( unit.Controller == UnitControllerType.None)
          continue;

        if( unit.Faction == UnitFaction.Faction1)
            ++faction1UnitsCount;

        if( unit.Faction == UnitFaction.Faction2)
            ++faction2UnitsCount;
     }

     // If both factions are empty and neither is ignored, the result is a draw; otherwise the
     // first empty faction that is not ignored loses. For example, with 0 counted Faction1 units
     // and 2 Faction2 units, the state becomes Finished, Faction1 players lose and every other
     // player wins.
     if( faction1UnitsCount == 0  &&  !ignoreFaction1NoUnits &&  faction2UnitsCount == 0  &&  !ignoreFaction2NoUnits)
     {
       GameModel.Instance.State = CombatState.Draw;
     }
     else if( faction1UnitsCount == 0  &&  !ignoreFaction1NoUnits)
     {
       GameModel.Instance.State = CombatState.Finished;

       foreach( Player player in Players)
       {
          if( player.Faction == UnitFaction.Faction1)
            Combat.PlayerManager.SetPlayerLost( player);
          else
            Combat.PlayerManager.SetPlayerWon( player);
       }

     }
     else if( faction2UnitsCount == 0  &&  !ignoreFaction2NoUnits)
     { 
       GameModel.Instance.State = CombatState.Finished;

       foreach( Player player in Players)
       {
          if( player.Faction == UnitFaction.Faction2)
             Combat.PlayerManager.SetPlayerLost( player);
          else
             Combat.PlayerManager.SetPlayerWon( player);
       }

     }

   }


   public virtual bool UnitCanGo( GameUnit unit)
   {
     Player pl = unit.OwnerPlayer;
     // A unit may act only while it is alive, owned by the current player, at the current unit
     // index and with AP above zero.
     return     !unit.IsDead()
             && pl == GetCurrentPlayer()
             && GetCurrentUnit( pl) == unit
             && unit.AP > 0;
   }


   protected virtual void InitValues()
   {
     currentPlayerNum = PickFirstTurnNumber();
     turnsCount = 0;
   }

   protected virtual void FinishPlayerTurn( bool forced)
   {
     // The old player and unit are captured before SwitchToNextTurn changes the indices, so that
     // HandleFinishPlayerTurn can record them.
     Player oldPlayer = GetCurrentPlayer();
     GameUnit oldUnit = GetCurrentUnit();

     SwitchToNextTurn();

     HandleFinishPlayerTurn( oldUnit, oldPlayer, forced);
   }


   protected virtual void SwitchToNextTurn()
   {
      Player player = GetCurrentPlayer();
      // An extra turn keeps the same player index, so the same player goes again and unit
      // selection restarts from its first living unit. Without extra turns, 3 players at index 2
      // wrap back to index 0.
      if( player.ExtraTurns > 0)
      {
        player.ExtraTurns--;
      }
      else if( currentPlayerNum < Players.Count - 1)
      {
        currentPlayerNum++;
      }
      else
      {
        currentPlayerNum = 0;
      }
      // If the new player has no living unit, the index is still set to 0.
      currentUnitNum = -1;
      if( !SwitchToNextUnit())
        currentUnitNum = 0;
   }


   protected virtual void FinishUnitTurnHandler()
   {
      // The turn first moves on within the current player's units, and the player's turn ends only
      // when no living unit is left after the current one.
      if( !SwitchToNextUnit())
        FinishPlayerTurn( false);
   }

   protected void HandleFinishPlayerTurn( GameUnit oldUnit, Player oldPlayer, bool forced)
   {
      // This counts player switches, not full rounds.
      turnsCount++;

      Player player = GetCurrentPlayer();

      // Сброс очков действий для юнитов текущего игрока
      ResetAllUnitsAPForPlayer( player, true);

      // oldPlayer is read without a null check; a null oldUnit stores -1.
      previousPlayerId = oldPlayer.Id;
      if( oldUnit != null)
        previousUnitId = oldUnit.Id;
      else
        previousUnitId = -1;

      // The model hears of the switch before the new unit's turn starts, and the NextTurnEvent is
      // added to the shared result list last.
      GameModel.Instance.OnNextPlayerTurn( oldPlayer, player, forced);

      CallUnitTurnStarted();

      Combat.ActionResolver.ResultEvents.Add( new NextTurnEvent( oldPlayer, player, forced));
   }


   // Перезаряжает очки действий для всех живых юнитов определенного игрока
   void ResetAllUnitsAPForPlayer( Player pl, bool nextTurn)
   {
      ArrayList units = Combat.Model.GetUnitsByPlayer( pl);
      for( int i = 0; i < units.Count; i++)
      { 
         GameUnit u = units[i] as GameUnit;
         // Dead units keep their AP unchanged.
         if (!u.IsDead())
            u.ResetAP( nextTurn);
      }
   }


   protected virtual bool SwitchToNextUnit()
   {
      ArrayList units = Combat.Model.GetUnitsByPlayer( GetCurrentPlayer());

      currentUnitNum++;

      // Dead units are skipped: for units [alive, dead, alive] with the index at 0, the index
      // moves to 2; past the end it returns false.
      while( currentUnitNum < units.Count)
      {
        if( !(units[currentUnitNum] as GameUnit).IsDead())
        {
          return true;
        }
        currentUnitNum++;
      }

      return false;
   }


   void CallUnitTurnStarted()
   {
     GameUnit unit = GetCurrentUnit();
     // Nothing starts when the index is past the end of the list or the unit is dead.
     if( unit != null && !unit.IsDead())
       unit.OnTurnStarted();
   }

   int PickFirstTurnNumber()
   {
      if( firstPlayer == null)
        return 0;

      // Players are matched by id, not by reference, and firstPlayer is cleared once it is found.
      for( int i = 0; i < Players.Count; i++)
        if( Players[i].Id == firstPlayer.Id)
        {
            firstPlayer = null;
            return i;
        }

      // An id that is not in the list logs an error and falls back to index 0.
      Debug.LogError( "Got a requirement for the first player with id " + firstPlayer.Id + " but player with such id is not found in the players list !");
      return 0;
   }

}

}
