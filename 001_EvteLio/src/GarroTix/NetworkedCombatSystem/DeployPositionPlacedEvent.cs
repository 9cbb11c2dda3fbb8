using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A deploy tile was chosen for a Terminator, or (Removed) a chosen one was cleared.
  /// </summary>
  [Serializable]
  public class DeployPositionPlacedEvent : BaseEvent, IResultEvent
  {
    private int tileId = -1;
    private bool allDeployed;
    private bool removed;

    protected DeployPositionPlacedEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public DeployPositionPlacedEvent(SHTileModel tile, bool allDeployed, bool removed = false)
    {
      this.tileId = tile.Id;
      this.allDeployed = allDeployed;
      this.removed = removed;
    }

    public SHTileModel Tile
    {
      get { return Model.SHModel.Instance.GetTile(tileId); }
    }

    /// <summary>
    /// Every Terminator has a deploy tile now.
    /// </summary>
    public bool AllDeployed
    {
      get { return allDeployed; }
    }

    public bool Removed
    {
      get { return removed; }
    }
  }
}
