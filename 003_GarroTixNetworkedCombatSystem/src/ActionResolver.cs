/*
 * Runs one combat action at a time and records the result events it produces. It checks the turn
 * rules, then calls the game model's hooks around the action and processes the turn queues. It can
 * also turn the current action into bytes with BinaryFormatter, and rebuild an action from bytes
 * through a type binder. Its own result event list is serialized separately through
 * SerializationHelper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {

/// <summary>
/// Класс обеспечивает выполнение действия
/// </summary>

[Serializable]
public class ActionResolver : ISerializable
{

      // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected ActionResolver(SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Deserialize( this, info, context);
     resultEvents = SerializationHelper.DeserializeList<IResultEvent>( info, "resultEvents");
   }

   public ActionResolver() {}

   public void GetObjectData( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Serialize( this, info, context);
     SerializationHelper.SerializeList<IResultEvent>( info, "resultEvents", resultEvents);
   }

      // -------------- СВОЙСТВА  -------------- ///

   private IAction currentAction = null;

   public      IAction             CurrentAction => currentAction;


   [CustomSerialized]
   private List<IResultEvent>      resultEvents = null;

   public      List<IResultEvent>  ResultEvents
   {
     get      { return resultEvents; }
     set      { resultEvents = value; }
   }

      // -------------- МЕТОДЫ  -------------- ///

   public void Clear()
   {
     currentAction = null;
     resultEvents  = null;
   }


   public void PerformAction( IAction action)
   {

     // The lock is held for the whole sequence, so two PerformAction calls never interleave their
     // steps.
     lock( Combat.ActionLocker)
     {

        // This is set before the turn check, so a refused action still becomes CurrentAction,
        // while ResultEvents keeps the previous list.
        currentAction = action;

        Logging.Log( LogLevel.DEBUG, "Action: " + action + " ActionSender: " + action.Sender.Id);
  
        // The action is refused only when both hold: the sender cannot move now, and the action
        // does not allow another player's turn.
        if( !Combat.TurnController.PlayerCanGo( action.Sender)   &&  !action.AllowsOtherPlayerTurn())
        {
          Logging.Log( "Action refused as player cannot make his turn at this moment !!");
          return;
        }

        ResultEvents = new List<IResultEvent>();

        GameModel.Instance.BeforeAction();

        action.Execute();

        GameModel.Instance.AfterAction();

        Combat.TurnController.ProcessQueues();

        // LateAfterAction runs only after the queued turn work has finished.
        GameModel.Instance.LateAfterAction();
     }
   }

   public byte[] ToByteArray()
   {
     BinaryFormatter binFormat = new BinaryFormatter();
     MemoryStream stream = new MemoryStream();

     // Only the action is written, not ResultEvents.
     binFormat.Serialize( stream, currentAction);

     byte[] bytes = stream.ToArray();
     stream.Close();
     return bytes;
   }


   public static IAction FromByteArray( byte[] data)
   {
     Stream stream = new  MemoryStream( data);
     stream.Position = 0;
     BinaryFormatter binFormat = new BinaryFormatter();
     binFormat.Binder = new GameTypesBinder();
     // If the payload is not an IAction, `as` returns null.
     var action  = binFormat.Deserialize( stream) as IAction;
     // This runs only after the whole object graph has been read.
     SerializationHelper.CompleteLists();
     stream.Close();
     return action;
   }

}

}
