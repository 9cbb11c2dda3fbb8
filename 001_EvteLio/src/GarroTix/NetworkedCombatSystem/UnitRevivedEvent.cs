/*
 * Result event carrying a reference to the unit that was revived.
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
  public class UnitRevivedEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected UnitRevivedEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Members
    #endregion

    #region Initialisation
    public UnitRevivedEvent(GarroTix.NetworkedCombatSystem.Model.SHUnit unit)
    {
      Unit = unit;
    }
    #endregion

    #region Metods
    #endregion

    #region Properties
    /// <summary>
    /// Set only by the constructor. Unlike TeleportUnitEvent, this holds the unit object itself
    /// rather than an id resolved through SHModel.
    /// </summary>
    public Model.SHUnit Unit { get; private set; }
    #endregion

  }
}
