/*
 * Result event announcing that a unit teleports in a given direction.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using UnityEngine;
using System;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class TeleportUnitEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected TeleportUnitEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Members
    /// <summary>
    /// Only the unit's id is kept; Unit looks it up in SHModel.Instance on every read, so it
    /// returns whatever the model holds for that id at that moment.
    /// </summary>
    protected int unitId;
    protected UnitDirections direction;
    #endregion

    #region Initialisation
    public TeleportUnitEvent(SHUnit unit, UnitDirections direction)
    {
      this.unitId = unit.Id;
      this.direction = direction;
    }
    #endregion

    #region Methods
    #endregion

    #region Properties
    public SHUnit Unit{ get { return SHModel.Instance.GetUnit(unitId); } }
    public UnitDirections Direction{ get { return direction;}}
    #endregion
  }

}
