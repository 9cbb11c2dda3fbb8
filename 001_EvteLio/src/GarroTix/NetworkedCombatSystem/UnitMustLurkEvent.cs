/*
 * Result event with no data of its own; its type alone is the message.
 */
using System.Xml.Serialization;
using UnityEngine;
using System;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class UnitMustLurkEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    /// <summary>
    /// Serialization constructor in the (SerializationInfo, StreamingContext) form; all state
    /// handling is left to BaseEvent.
    /// </summary>
    protected UnitMustLurkEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Members
    #endregion

    #region Initialisation
    public UnitMustLurkEvent()
    {
    }
    #endregion
  }
}
