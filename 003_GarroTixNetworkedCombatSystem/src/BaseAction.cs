/*
 * Serializable base for combat actions. It stores the sending player's id and reads and writes its
 * fields through SerializationHelper. Execute is left to subclasses, which report outcomes by
 * adding to the result event list of Combat.ActionResolver. ExecuteNested sets a flag and then
 * runs Execute, so a subclass can tell that it is running inside another action.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {

/// <summary>
/// Базовый класс действия
/// </summary>


[Serializable]
public abstract class BaseAction : IAction, ISerializable
{

   // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected BaseAction(SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Deserialize( this, info, context);
   }

   // -------------- РЕАЛИЗАЦИЯ  -------------- ///

   protected int senderId = -1;

   protected bool nestedMode = false; // Если мы выполняем это действие вложенно в другое действие, то объекты не будут регистрировать новые определенные действия.

   public BaseAction( int senderId)
   {
     this.senderId = senderId;
   }

   public virtual void GetObjectData( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Serialize( this, info, context);
   }


   public abstract void Execute();


   /// <summary>
   /// Nothing is cached: each access reads Combat.ActionResolver.ResultEvents, so events go into
   /// whatever list the resolver holds at that moment.
   /// </summary>
   protected List<IResultEvent> resultEvents => Combat.ActionResolver.ResultEvents;

   public Player Sender => Combat.PlayerManager.GetPlayerById( senderId);

   public virtual GameUnit Unit => null;

   public virtual void ExecuteNested()
   {
     nestedMode = true;
     Execute();
   }

   public virtual bool AllowsOtherPlayerTurn()
   {
      return false;
   }

   public virtual bool IsUndoable()
   {
     return false;
   }

   public virtual bool IsService()
   {
     return false;
   }


}

}
