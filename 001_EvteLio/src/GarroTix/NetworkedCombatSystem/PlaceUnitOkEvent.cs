using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A unit was placed on the board during a placement phase, or (without unit) the placement was
  /// confirmed.
  /// </summary>
  [Serializable]
  public class PlaceUnitOkEvent : BaseEvent, IResultEvent
  {
    private int playerId = -1;
    private int unitId = -1;
    private bool allPlaced;
    private bool randomBlipPlaced;

    protected PlaceUnitOkEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public PlaceUnitOkEvent(Player player, bool allPlaced)
        : this(player, null, allPlaced, false)
    {
    }

    public PlaceUnitOkEvent(Player player, SHUnit unit, bool allPlaced)
        : this(player, unit, allPlaced, false)
    {
    }

    public PlaceUnitOkEvent(Player player, SHUnit unit, bool allPlaced, bool randomBlipPlaced)
    {
      this.playerId = player != null ? player.Id : -1;
      this.unitId = unit != null ? unit.Id : -1;
      this.allPlaced = allPlaced;
      this.randomBlipPlaced = randomBlipPlaced;
    }

    public Player Player
    {
      get { return Combat.PlayerManager.GetPlayerById(playerId); }
    }

    /// <summary>
    /// Null for the confirmation.
    /// </summary>
    public SHUnit Unit
    {
      get { return unitId == -1 ? null : SHModel.Instance.GetUnit(unitId); }
    }

    /// <summary>
    /// Every unit of the phase has been placed.
    /// </summary>
    public bool AllPlaced
    {
      get { return allPlaced; }
    }

    /// <summary>
    /// The last unit placed was not a blip, so the player still has to end the phase.
    /// </summary>
    public bool RandomBlipPlaced
    {
      get { return randomBlipPlaced; }
    }
  }
}
