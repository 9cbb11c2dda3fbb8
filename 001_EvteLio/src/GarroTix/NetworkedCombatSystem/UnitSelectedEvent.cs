/*
 * Result event for a unit being selected; handling refreshes the player's Faction1 units and then
 * reports the event finished.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class UnitSelectedEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected UnitSelectedEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Members
    #endregion

    #region Initialisation
    public UnitSelectedEvent(GarroTix.NetworkedCombatSystem.Model.SHUnit unit, bool manually, bool panToUnit)
    {
      Unit = unit;
      Manually = manually;
      PanToUnit = panToUnit;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The view update is skipped first. The ping, status info and selection refresh run only for a
    /// deployed Faction1 unit that is not an object unit. In every case EventFinished is called and
    /// true returned. Manually and PanToUnit are not read here.
    /// </summary>
    public override bool HandleEvent(IAction action)
    {
      GameManager.Instance.SkipUpdateView();

      if (Unit != null && Unit.Faction == UnitFaction.Faction1 && Unit.Deployed && !Unit.ObjectUnit)
      {
        var manager = GameManager.Instance.GetUnitManager(Unit);

        if (manager != null)
        {
          manager.FirePerceptionPing();
          if (manager.UnitStatusInfo != null) {
            manager.UnitStatusInfo.UpdateInfo(Unit);
          }
        }

        // Every alive Faction1 unit is refreshed, not only the selected one.
        foreach (GameUnit unit in GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1))
        {
          UnitManager unitManager = UnitManager.GetInstance(unit);
          unitManager.UpdateUnitOnSelection();
        }
      }
      
      EventManager.Instance.EventFinished(this);
      
      return true;
    }
    #endregion

    #region Properties
    public Model.SHUnit Unit { get; private set; }
    public bool Manually { get; private set; }
    public bool PanToUnit { get; private set; }
    #endregion

  }
}
