using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  /// <summary>
  /// A unit moved along MoveNodes (the GamePathNodes it passed, the start tile first). The nodes
  /// carry what happened on the way: overwatch fire, free shots, turns and the genestealer's
  /// visibility.
  /// </summary>
  [Serializable]
  public class MoveOKEvent : BaseEvent, IResultEvent
  {
    private int unitId = -1;
    private ArrayList moveNodes = new ArrayList();
    private bool complete;
    private bool diedInFlame;
    private AttackEvent diedInFlameEvent;
    private bool mineExplosion;

    protected MoveOKEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

    public MoveOKEvent(SHUnit unit)
    {
      unitId = unit.Id;
    }

    public SHUnit Unit
    {
      get { return SHModel.Instance.GetUnit(unitId); }
    }

    public ArrayList MoveNodes
    {
      get { return moveNodes; }
      set { moveNodes = value; }
    }

    /// <summary>
    /// False when the move stopped before the target tile.
    /// </summary>
    public bool Complete
    {
      get { return complete; }
      set { complete = value; }
    }

    /// <summary>
    /// The node the unit stopped on; null without nodes.
    /// </summary>
    public GamePathNode LastNode
    {
      get { return moveNodes.Count > 0 ? moveNodes[moveNodes.Count - 1] as GamePathNode : null; }
    }

    public bool DiedInFlame
    {
      get { return diedInFlame; }
      set { diedInFlame = value; }
    }

    /// <summary>
    /// The attack of the flames the unit died in.
    /// </summary>
    public AttackEvent DiedInFlameEvent
    {
      get { return diedInFlameEvent; }
      set { diedInFlameEvent = value; }
    }

    /// <summary>
    /// The unit set off a proximity mine.
    /// </summary>
    public bool MineExplosion
    {
      get { return mineExplosion; }
      set { mineExplosion = value; }
    }

    public bool HasOverwatchEvent()
    {
      foreach (GamePathNode node in moveNodes)
      {
        if (node.HasOverwatchEvents())
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Overwatch fire on the way killed the moving unit.
    /// </summary>
    public bool HasOverwatchDeath()
    {
      foreach (GamePathNode node in moveNodes)
      {
        foreach (AttackEvent attack in node.GetAllOverwatchEvents())
        {
          AttackTarget target = attack.GetTarget(Unit);
          if (target != null && target.Killed)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The moving unit made free shots on the way.
    /// </summary>
    public bool HasAttackFreeShotEvents()
    {
      foreach (GamePathNode node in moveNodes)
      {
        if (node.FreeShotAfterTurn != null || node.FreeShotAfterMove != null)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Any attack happened on the way: overwatch fire or free shots.
    /// </summary>
    public bool HasAttackEvents()
    {
      return HasOverwatchEvent() || HasAttackFreeShotEvents();
    }

    /// <summary>
    /// How far the moving genestealer was seen during the move: Visible if it was seen on any
    /// node, else Noted if it was noticed on any node, else Hidden.
    /// </summary>
    public UnitVisibility GenestealerVisibility()
    {
      UnitVisibility result = UnitVisibility.Hidden;
      foreach (GamePathNode node in moveNodes)
      {
        if (node.GenestealerVisibility == UnitVisibility.Visible)
        {
          return UnitVisibility.Visible;
        }
        if (node.GenestealerVisibility == UnitVisibility.Noted)
        {
          result = UnitVisibility.Noted;
        }
      }
      return result;
    }
  }
}
