using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A unit used a level object (opened or closed a door, pressed a switch).
  /// </summary>
  [Serializable]
  public class ObjectUsedEvent : BaseEvent, IResultEvent
  {
    private int unitId = -1;
    private string usedObjectId = string.Empty;
    private bool duringMovement;
    private bool involuntaryRevealingHappened;

    protected ObjectUsedEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public ObjectUsedEvent(SHUnit unit, LevelObject usedObject, bool duringMovement, bool involuntaryRevealingHappened)
    {
      this.unitId = unit.Id;
      this.usedObjectId = usedObject.ClientID;
      this.duringMovement = duringMovement;
      this.involuntaryRevealingHappened = involuntaryRevealingHappened;
    }

    public SHUnit Unit
    {
      get { return SHModel.Instance.GetUnit(unitId); }
    }

    public LevelObject UsedObject
    {
      get { return SHModel.Instance.GetLevelObjectByClientId(usedObjectId); }
    }

    /// <summary>
    /// The object was used as part of a move (a door opened on the way).
    /// </summary>
    public bool DuringMovement
    {
      get { return duringMovement; }
    }

    /// <summary>
    /// Using the object revealed blips or hidden genestealers.
    /// </summary>
    public bool InvoluntaryRevealingHappened
    {
      get { return involuntaryRevealingHappened; }
    }
  }
}
