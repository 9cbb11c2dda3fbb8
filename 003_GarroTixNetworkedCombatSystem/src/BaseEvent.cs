/*
 * Serializable base for events that result from actions. Its fields go through SerializationHelper
 * in both directions, and HandleEvent returns false unless a subclass overrides it.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
/// <summary>
/// Базовый класс для событий, которые могут происходить в результате действия.
/// </summary>

[Serializable]
public class BaseEvent : IResultEvent, ISerializable
{

   // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected BaseEvent(SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Deserialize( this, info, context);
   }

   public BaseEvent() {}

   public virtual void GetObjectData( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Serialize( this, info, context);
   }


   /// <summary>
   /// Any event type that does not override this reports false for every action.
   /// </summary>
   public virtual bool HandleEvent( IAction action)
   {
     return false;
   }

}

}
