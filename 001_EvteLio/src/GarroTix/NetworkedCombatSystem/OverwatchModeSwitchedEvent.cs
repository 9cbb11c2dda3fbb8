using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A unit went into overwatch or guard (Overwatch, Guard), or left them (StopOverwatch,
  /// StopGuard tell which mode it had).
  /// </summary>
  [Serializable]
  public class OverwatchModeSwitchedEvent : BaseEvent, IResultEvent
  {
    private int unitId = -1;
    private bool overwatch;
    private bool guard;
    private bool stopOverwatch;
    private bool stopGuard;
    private bool playAsync;

    protected OverwatchModeSwitchedEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public OverwatchModeSwitchedEvent(SHUnit unit, bool overwatch, bool guard, bool stopOverwatch, bool stopGuard, bool playAsync)
    {
      this.unitId = unit.Id;
      this.overwatch = overwatch;
      this.guard = guard;
      this.stopOverwatch = stopOverwatch;
      this.stopGuard = stopGuard;
      this.playAsync = playAsync;
    }

    public SHUnit Unit
    {
      get { return SHModel.Instance.GetUnit(unitId); }
    }

    public bool Overwatch
    {
      get { return overwatch; }
    }

    public bool Guard
    {
      get { return guard; }
    }

    public bool StopOverwatch
    {
      get { return stopOverwatch; }
    }

    public bool StopGuard
    {
      get { return stopGuard; }
    }

    /// <summary>
    /// The view may play it alongside the following events.
    /// </summary>
    public bool PlayAsync
    {
      get { return playAsync; }
    }
  }
}
