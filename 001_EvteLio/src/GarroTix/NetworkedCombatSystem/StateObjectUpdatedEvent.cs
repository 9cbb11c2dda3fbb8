using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A state object (e.g. a moving platform) changed state; UnitsChangeTiles are the units it
  /// carried to other tiles, by the id of the tile they left.
  /// </summary>
  [Serializable]
  public class StateObjectUpdatedEvent : BaseEvent, IResultEvent
  {
    private string objectId = string.Empty;
    private string fromState = string.Empty;
    private Dictionary<int, SHUnit> unitsChangeTiles;

    protected StateObjectUpdatedEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public StateObjectUpdatedEvent(StateObjectModel stateObject, string fromState, Dictionary<int, SHUnit> unitsChangeTiles)
    {
      this.objectId = stateObject.ClientID;
      this.fromState = fromState;
      this.unitsChangeTiles = unitsChangeTiles;
    }

    public StateObjectModel StateObject
    {
      get { return SHModel.Instance.GetLevelObjectByClientId(objectId) as StateObjectModel; }
    }

    public string FromState
    {
      get { return fromState; }
    }

    public Dictionary<int, SHUnit> UnitsChangeTiles
    {
      get { return unitsChangeTiles; }
    }

    /// <summary>
    /// The object's scene component plays the transition; without one the event ends at once.
    /// </summary>
    public override bool HandleEvent(IAction action)
    {
      StateObjectComp comp = Manager.IDManager != null ? Manager.IDManager.GetObject(objectId) as StateObjectComp : null;
      if (comp == null)
      {
        EventManager.Instance.EventFinished(this);
        return true;
      }
      EventManager.Instance.StartCoroutine(comp.Transition(this));
      return true;
    }
  }
}
