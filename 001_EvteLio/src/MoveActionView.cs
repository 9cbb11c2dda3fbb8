/*
 * Drives the current unit's default action. On selection it works out which tiles the unit can
 * walk to, which tiles hold targets its weapons can hit from where it stands, and which tiles hold
 * visible enemies or certain object units. It then hands those sets to the view layer for
 * highlighting. The sets live in fields that later clicks and hover updates read, so SelectAction
 * must run before PerformAction, ConfirmationTileChanged or GetTileCost give meaningful answers. A
 * click is routed by what it hit: a lurk scene object, a door object, a tile in the battle set
 * (which attacks with the selected weapon), or any other tile, which is passed to
 * TurnUnitActionView.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;

public class MoveActionView: ActionView
{

 /// <summary>
 /// Set by every constructor call, so Instance returns the most recently constructed view.
 /// </summary>
 private static MoveActionView instance;
 
 /// <summary>
 /// Path nodes keyed by tile id. Each path search in AddMoveTiles replaces the whole dictionary
 /// through its out parameter, and GetTileNode and GetTileCost read it.
 /// </summary>
 private Dictionary< int, GamePathNode > moveNodes = new Dictionary<int, GamePathNode>();
 /// <summary>
 /// Filled by ActivateItemActionView.AddBattleTiles. A clicked or hovered tile found here is
 /// treated as an attack rather than a move.
 /// </summary>
 private ArrayList battleTiles = new ArrayList();
 /// <summary>
 /// Holds tile ids, not units, of visible enemies and selected object units. Clicking these tiles
 /// does nothing, while hovering shows the enemy's info.
 /// </summary>
 private List<int> visibleEnemyUnits = new List<int> ();

  public MoveActionView ()
  {
    instance = this;
  }

  public static MoveActionView Instance
  {
    get { return instance; }
  }
 
  /// <summary>
  /// Available while the current unit has at least one action point.
  /// </summary>
  public override bool IsAvaliable(params object[] args)
  {
     SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
     return unit.AP > 0;
  }

  public override bool BeforeSelectAction(ActionView previousActionView, params object[] args)
  {
    return false; 
  }

  /// <summary>
  /// Rebuilds every tile set before the menu is shown, so the highlights match the unit's current
  /// AP and facing.
  /// </summary>
  public override void SelectAction(params object[] args)
  {
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    
    SelectTilesToMove(unit);
    
    ShowUnitMenu(unit);
  }
 
  /// <summary>
  /// Only tiles reached by the last path search have nodes. Any other tile logs an error and yields
  /// null.
  /// </summary>
  public GamePathNode GetTileNode(SHTileModel tile)
  {
    GamePathNode node;
    if (moveNodes.TryGetValue(tile.Id, out node))
      return node;
    
    Debug.LogError("Cannot find path node for tile: " + tile.Dump() + ". Check the MoveActionView is selected.");
    return null;
  }

  public int GetTileCost(SHTileModel tile)
  {
    GamePathNode node = GetTileNode(tile);
    // The -1 result marks a tile with no path node.
    return node != null ? node.AP : -1;
  }

  private void AddMoveTiles(SHUnit unit, List<SHTileModel> resTiles)
  {
    Dictionary<int,SHTileModel> neighbours = new Dictionary<int,SHTileModel>();
    // Only a Blip passes the marines' line-of-sight tiles to the search; for every other unit that
    // map stays empty.
    if (unit.ClassID == UnitClassID.Blip)
      neighbours = ActionHelper.Instance.GetMarinesLosTiles(unit);
    
    // Passes the unit's tile, AP, facing and free-turn flag to the path search, which fills
    // moveNodes.
    PathHelper.Instance.SearchForTiles(unit.SafeTile, unit, unit.AP, unit.Direction, unit.HasFreeTurn, neighbours, out moveNodes);
    // The unit's own tile counts as a move tile only while it still has AP.
    if (unit.AP > 0)
      resTiles.Add(unit.SafeTile);
    foreach (GamePathNode node in moveNodes.Values)
    {
      SHTileModel tile = node.Tile;
      usableTiles.Add(tile);
      resTiles.Add(tile);
    }
  }
  
  private IEnumerator NextTurnAction()
  {
    yield return 1;  
    ActionManager.Instance.PerformAction(new NextTurnAction());
  }

  private void SelectTilesToMove(SHUnit unit)
  {
    usableTiles.Clear();   
    
    battleTiles.Clear();   

    visibleEnemyUnits.Clear();
    
    List<SHTileModel> moveTiles = new List<SHTileModel>();
    List<SHTileModel> fireTiles = new List<SHTileModel>();
    List<SHTileModel> friendlyTiles = new List<SHTileModel>();
    
    // The sets are cleared before this check, so a null unit leaves them empty instead of stale.
    if (unit == null) return;
    
    // Movement and attack tiles are gathered only when IsFree is false; teammate tiles below are
    // gathered either way.
    if (!unit.IsFree())
    {
      usableTiles.Add(unit.SafeTile);

      // The tutorial flag suppresses movement tiles but still allows attack tiles.
      if (!unit.TUTORIAL_DisableMovement)
        AddMoveTiles(unit, moveTiles);
    
      if(unit.Faction == UnitFaction.Faction1)
      {
        // Three weapon slots each add their reachable targets to battleTiles and fireTiles. The
        // first two slots are skipped when CanAttackFreeTiles is true; the third slot is not.
        SHWeapon weapon = unit.GetWeapon(0);
        //gun_storm_bolter_basic 99% не юзабельно для aoo
        if (weapon != null && !weapon.CanAttackFreeTiles())
        {
          weapon.ExtendedModeActive = -1;
          ActivateItemActionView.AddBattleTiles(unit, weapon, usableTiles, fireTiles, false, battleTiles);
        }
        
        //multifunc shotgun
        weapon = unit.GetSecondaryWeapon(0);
        if (weapon != null && !weapon.CanAttackFreeTiles())
        {
          weapon.ExtendedModeActive = -1;
          ActivateItemActionView.AddBattleTiles(unit, weapon, usableTiles, fireTiles, false, battleTiles);
        }
        
        //gun_storm_bolter_combo tool 99% не юзабельно для aoo
        weapon = unit.GetWeapon(1);
        if (weapon != null)
        {
          weapon.ExtendedModeActive = -1;
          ActivateItemActionView.AddBattleTiles(unit, weapon, usableTiles, fireTiles, false, battleTiles);
        }
        
        // Living visible enemies that no weapon can hit right now are still made usable, so
        // hovering over them shows their info.
        foreach (SHUnit enemy in SHModel.Instance.GetGameUnitsByFaction(UnitFaction.Faction2))
        {
          if (enemy.IsDead()) continue;
          
          if (enemy.Visibility != UnitVisibility.Visible) continue;
          
          if (!battleTiles.Contains(enemy)) 
          {
            visibleEnemyUnits.Add(enemy.SafeTileId);
            usableTiles.Add(enemy.SafeTile);
          }
        }
        
        //mines
        foreach (SHUnit target in SHModel.Instance.ObjectUnits)
        {
          if (target.IsDead()) continue;
          if (target.IsFree()) continue;
          // Only sentry guns and power field generators count as targets here; other object units
          // are ignored.
          if (target.SHID != UnitSHID.TarantulaSentryGun && target.SHID != UnitSHID.TarantulaSentryGunHigh && target.SHID != UnitSHID.PowerFieldGenerator) continue;
          
          if (!battleTiles.Contains(target))
          {
            visibleEnemyUnits.Add(target.SafeTileId);
            usableTiles.Add(target.SafeTile);
          }
        }
      }
      else if (unit.Faction == UnitFaction.Faction2 && unit.ClassID != UnitClassID.Blip)
      {
        // Non-blip units of the second faction use only their first weapon for attack tiles, and
        // blips get none.
        ActivateItemActionView.AddBattleTiles(unit, unit.GetWeapon(0), usableTiles, fireTiles, false, battleTiles);
      }
    }
    
    SelectUnitActionView.AddTeammatesTiles(unit, friendlyTiles, usableTiles);
    
    // Each highlight call is skipped when its list is empty. Move highlighting also receives
    // fireTiles.
    if (moveTiles.Count > 0)
    {
      ViewManager.Instance.SelectUsualMoveTiles(unit, moveTiles, fireTiles);
    }
    if (friendlyTiles.Count > 0)
    {
      ViewManager.Instance.SelectTeammatesTiles(unit, friendlyTiles);
    }
    if (fireTiles.Count > 0)
    {
      ViewManager.Instance.SelectBattleTiles(unit, fireTiles);
    }
  }

  public override void PerformAction(Hashtable actionData)
  {
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    if (unit == null) return;
  
    UnitManager man = UnitManager.GetInstance(unit);
    // Clicks are ignored while the unit's manager has an async event pending.
    if (man.AsyncEvent != null ) 
      return;

    GameObject obj = actionData.Read<GameObject>("obj", null);
    // A clicked scene object takes priority over the tile and always ends the handling.
    if (obj != null)
    {
      if (obj.name.StartsWith("lurk_"))
      {
        if(SHTurnController.Instance.GetCurrentPlayer().Faction == UnitFaction.Faction2
          && SHModel.Instance.IsPhase<GarroTix.NetworkedCombatSystem.Model.Phases.GamePhase>())
        {
          // The zone number follows the first underscore, so lurk_3 selects zone 3. This happens
          // only for the Faction2 player during GamePhase.
          int zone = DataHelper.ParseInt(obj.name.Split('_')[1]);
          IngameGUIManager.Instance.SelectLurkZone( zone );
        }
      } else
      {
        // Any other object is treated as a child of a door, and its parent's DoorComp supplies the
        // door to act on.
        DoorComp comp = obj.transform.parent.GetComponent<DoorComp>();
        SHDoor door = comp.Door;
        ActionManager.Instance.PerformAction(new LevelObjectAction(unit, door));
      }
      return;
    }

    SHTileModel tile = actionData["tile"] as SHTileModel;
    // A target tile attacks with the selected weapon in the selected extended mode. Nothing
    // happens if quick attack is disabled or the weapon is unavailable.
    if (battleTiles.Contains(tile))
    {
      if (unit.TUTORIAL_DisableQuickAttack) return;
      if (unit.IsSelectedWeaponAvailable())
      {
        ActivateItemAction ai = new ActivateItemAction(unit, tile, unit.SelectedWeapon);
        ai.ExtendedMode = unit.SelectedExtendedModeIndex;
        ActionManager.Instance.PerformAction(ai);
        IngameGUIManager.Instance.HideUnitMenu();
      }
      return;
    }

    // Tiles that aren't visible-enemy tiles either refuse the action when AP is gone or are passed
    // to TurnUnitActionView.
    if (!visibleEnemyUnits.Contains(tile.Id))  
    {
      if (unit.AP <= 0)
      {
        ViewManager.Instance.DeselectConfirmation(); 
        ActionManager.Instance.RefuseAction();
        return;
      }
      ActionManager.Instance.SafeSelectAction(typeof(TurnUnitActionView), tile);
    }
  }

  /// <summary>
  /// A lurk zone is usable only by the Faction2 player, only when the current unit isn't active for
  /// the turn, and only when the zone holds at least one unit.
  /// </summary>
  public override bool CanUseSceneObject(GameObject sceneObject)
  {
    if (!sceneObject.name.StartsWith("lurk_")) return false;
    if (TurnController.GetCurrentPlayer().Faction != UnitFaction.Faction2) return false;
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    if (unit != null && unit.ActiveForTurn) return false;
    int zone = DataHelper.ParseInt(sceneObject.name.Split('_')[1]);

    LurkPlace data = SHModel.Instance.GenestealerData.GetLurkPlace(zone);
    return data != null && data.Units.Count > 0;
  } 

  public void PerformMovement(SHUnit unit, SHTileModel tile, TurnType turnAfter)
  {
    // Queues a move only when the unit can walk to the tile, carrying the turn to make after
    // arriving.
    if (!unit.CanWalkToTile(tile)) return;
    ActionManager.Instance.PerformAction(new SHMoveAction(unit, tile, turnAfter));
  }

  public override void ConfirmationTileSet(SHTileModel tile)
  {
    ConfirmationTileChanged(tile, false);
  }

  public override void ConfirmationTileChanged(SHTileModel tile)
  {
    ConfirmationTileChanged(tile, true);
  }
  
  private void ConfirmationTileChanged(SHTileModel tile, bool update)
  {
    // A change plays the selection sound at the tile's position. Setting the tile refreshes the
    // display silently.
    if (update)
      AudioHandler.Instance.PlayAudio(GUIAudio.Instance.MovementSelect, GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
    
    SHUnit unit = SHTurnController.Instance.GetCurrentUnit();    
    if (unit == null) return;

    bool IsPath = unit.CanWalkToTile(tile);
    // A target tile the unit can't walk to shows attack feedback. A reachable target tile falls
    // through to the checks below.
    if (battleTiles.Contains(tile) && !IsPath)
    {
      if (unit.TUTORIAL_DisableQuickAttack) return;
      
      unit.ResetSelectedWeaponIfRequired(tile);
      ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.fireTileSelectorMat);
      ViewManager.Instance.HideTileInfo();
      IngameGUIManager.Instance.DisplayIngameHintText(tile, unit);
      IngameGUIManager.Instance.IndicateCost(unit.SelectedWeaponApCost());
      CursorManager.Instance.SetAttackCursor();
    }
    else if (visibleEnemyUnits.Contains(tile.Id))
    {
      SHUnit enemy = tile.Unit;
      // The enemy may be a regular unit or an object unit on the tile.
      if (enemy == null) enemy = tile.ObjectUnit; 
      if (enemy != null)
      {
         IngameGUIManager.Instance.DisplayIngameHintText(enemy.GetPlayerUnit().LocalizedName);
         IngameGUIManager.Instance.DisplayEnemyInfoPanel(enemy);
      }
    }
    else
    {
      CursorManager.Instance.SetDefaultCursor();
      IngameGUIManager.Instance.HideEnemyInfoPanel();
      
      if (IsPath)
      {
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);
        // Reachable tiles show the AP cost taken from the last path search.
        ViewManager.Instance.ShowTileInfo(unit, tile, null, TileInfoView.TileInfoMode.Move, GetTileCost(tile));
      }  
      else if (!tile.IsEmpty())
      {
        SHUnit unitOwner = tile.Unit;
        if (!unitOwner.IsEnemy(unit)) // not a fire tile for the active unit, i.e. friendly unit or mine
        {
          // Scene selection is skipped while the active unit is mid-turn, for the unit itself, and
          // for units flagged as not selectable in the tutorial.
          if (!unit.ActiveForTurn && unitOwner != unit && !unitOwner.TUTORIAL_NotSelectable) // e.g. Taran mine or other friendly units can be selected
            ViewManager.Instance.SelectHighlightUnit(unitOwner);
          IngameGUIManager.Instance.HighLightUnitButton(unitOwner);
          IngameGUIManager.Instance.CancelIndicateCost();
          ViewManager.Instance.HideTileInfo(); 
        }
      }
      else
      {
        IngameGUIManager.Instance.CancelIndicateCost();
        ViewManager.Instance.HideTileInfo(); 
      }
      
    }
  }

  public override bool HandleSceneClicks()
  {
    return true;
  }
   
  public override void CloseAction()
  {
    IngameGUIManager.Instance.HideUnitMenu();
  }

  public override void CancelAction()
  {
    ShowUnitMenu( TurnController.GetCurrentUnit() as SHUnit );
  }

  private void ShowUnitMenu(SHUnit unit)
  {
    UnitManager man = UnitManager.GetInstance(unit);
    // A null manager counts as no pending event, so the menu still shows.
    bool isAsync = (man != null && man.AsyncEvent != null);
    if (!isAsync)
    {
      IngameGUIManager.Instance.ShowUnitMenu(unit);
    }
  }
}
