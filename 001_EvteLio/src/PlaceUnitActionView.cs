/*
 * Handles placing units and blips on the grid across several game phases. When selected, it builds
 * the set of tiles a placement may land on and highlights them, then turns a later tile or
 * scene-object click into a placement action. SelectAction branches on whether a
 * PlaceBlipsFromStackPhase exists. Outside it, SelectUsableTiles fills usableTiles for the current
 * phase, and deploy-zone and occupancy filters are applied; inside it, lurk-place tiles are
 * gathered into entranceTiles. PerformAction, CanUseSceneObject and ConfirmationTileChanged read
 * the stackPhase flag and entranceTiles that SelectAction sets, so SelectAction must run first.
 * TryPlace either pans the camera to a squad's deploy zone or issues a PlaceUnitAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.GUI;

public class PlaceUnitActionView: ActionView {
	/// <summary>
	/// SelectAction sets this when a PlaceBlipsFromStackPhase exists; it gates lurk scene-object
	/// use and the tile-info popup.
	/// </summary>
	bool stackPhase = false;
    /// <summary>
    /// True only in stack phase when that phase's Start flag is set; then lurk tiles are recorded
    /// as entrances but none becomes usable.
    /// </summary>
    bool startPlace = false;

    /// <summary>
    /// Every lurk-place tile seen in the last stack-phase SelectAction, whether available or not;
    /// lurk_ clicks are accepted only for tiles in this list.
    /// </summary>
    ArrayList entranceTiles = new ArrayList();

    /// <summary>
    /// Available only when the current phase names this class as its default action view type.
    /// </summary>
    public override bool IsAvaliable(params object[] args) {
        return SHModel.Instance.Phase.DefaultActionViewType == GetType();
    }

    public override void UpdateRestrictions() {
    }

    public override bool BeforeSelectAction(ActionView previousActionView, params object[] args) {
        return false;
    }

    /// <summary>
    /// Both tile lists are rebuilt on each call, so selections from an earlier phase do not carry
    /// over; tilesForSelection holds grid view tiles for highlighting, while usableTiles holds
    /// model tiles.
    /// </summary>
    public override void SelectAction(params object[] args) {
        ArrayList tilesForSelection = new ArrayList();

        Grid grid = GameManager.Instance.Grid;

        Player player = Combat.TurnController.GetCurrentPlayer();

        entranceTiles.Clear();
        usableTiles.Clear();

        PlaceBlipsFromStackPhase placeBlipsFromStackPhase = SHModel.Instance.GetPhase<PlaceBlipsFromStackPhase>();
        // A non-null result from GetPhase is what marks stack phase here.
        stackPhase = (placeBlipsFromStackPhase != null);
        startPlace = stackPhase && placeBlipsFromStackPhase.Start;
        Dictionary<int, SHTileModel> losTiles = null;
        
        ArrayList tiles = null;
        if (!stackPhase) {
            SelectUsableTiles(player);
            tiles = usableTiles;
        } else {
            usableTiles.Clear();
            // The marines' line-of-sight tiles are fetched once and reused in each lurk place's
            // availability check below.
            losTiles = ActionHelper.Instance.GetMarinesLosTiles();
            tiles = SHModel.Instance.GetAvailableLurkPlacesTiles();
        }
        
        foreach (SHTileModel tileModel in tiles) {
            if (!stackPhase) {
                GridTile tmpTile = grid.GetTile(tileModel.Id);
                // additional restrictions
                SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
                // A unit bound to a named deploy zone skips tiles whose zone has another name;
                // tiles with no zone still pass, and a unit with an empty DeployZone skips this
                // check.
                if (unit != null && unit.DeployZone != string.Empty) {
                    DeployZoneEntity zone = SHModel.Instance.GetDeployZoneForTile(tileModel);
                    if (zone != null && unit.DeployZone != zone.Name) {
                        continue;
                    }
                }

                if (tileModel.Unit != null) {
                    // busy
                    continue;
                }

                tilesForSelection.Add(tmpTile);
            } else {
                // stack
                LurkPlace lurkPlace = SHModel.Instance.GenestealerData.GetLurkPlace(tileModel.Id);
                // Each lurk place is highlighted in the view even when it turns out unusable.
                ViewManager.Instance.SelectLurkPlace(lurkPlace);

                entranceTiles.Add(tileModel);

                // A lurk tile becomes clickable only when it is not phase start, a blip may enter
                // it given the marines' line of sight, and no marine is near.
                if (!startPlace && lurkPlace.IsAvailableToEnterBlipFrom(losTiles) && !lurkPlace.HasMarinesNear()) {
                    usableTiles.Add(tileModel);
                    GridTile tmpTile = grid.GetTile(tileModel.Id);
                    tilesForSelection.Add(tmpTile);
                }
            }
        }
        
        
        // When nothing qualifies, highlighting is skipped, so SetGroupState never receives an
        // empty list.
        if (tilesForSelection.Count > 0) {
            grid.SetGroupState("selectionExtra", "selectedDeploy", tilesForSelection);
        }
    }

    /// <summary>
    /// Replaces usableTiles with a new list chosen by phase; if no branch matches, the list cleared
    /// earlier in SelectAction stays empty.
    /// </summary>
    private void SelectUsableTiles(Player player) {
        // At TurnsCount 0 this branch is skipped and the later phase checks are tried instead.
        if (SHModel.Instance.IsPhase<PlaceUnitsPhase>() && SHTurnController.Instance.TurnsCount > 0) {
            PlaceUnitsPhase placeUnitsPhase = SHModel.Instance.GetPhase<PlaceUnitsPhase>();
            SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
            
            usableTiles = new ArrayList(SHModel.Instance.GetMarineSpawnPoints(placeUnitsPhase.Squad, unit));
        } else if (SHModel.Instance.IsPhase<GamePhase>()) {
            SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
            ArrayList spawnPoints = new ArrayList(SHModel.Instance.GetMarineSpawnPoints(unit.Squad, unit));

            // With a teleport-deploy kit, a game tile that can take a unit and is not an air duct
            // qualifies if it lies within TeleportDistance of at least one spawn point; a tile at
            // distance 3 from one spawn point qualifies whenever TeleportDistance is 3 or more.
            SHKit kit = unit.GetItem(WeaponKitID.TeleportDeploy.ToString()) as SHKit;
            if (kit != null) {
                usableTiles = new ArrayList();
                foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles) {
                    if (!tile.IsGame || !tile.CanPlaceUnit() || tile.IsAirDuct) {
                        continue;
                    }
                    if (usableTiles.Contains(tile)) {
                        continue;
                    }
                    foreach (SHTileModel spawnPoint in spawnPoints) {
                        if (tile.PointDistance(spawnPoint) <= GameConstants.TeleportDistance) {
                            usableTiles.Add(tile);
                            break;
                        }
                    }
                }
            } else {
                // Without the kit, the spawn-point list itself becomes usableTiles, so the unit
                // tiles added below go into that same list.
                usableTiles = spawnPoints;
            }
            
            // Tiles of deployed, living, conscious, on-map, selectable Faction1 units are also
            // made usable; in game phase, PerformAction turns a click on such a tile into a unit
            // selection.
            SHModel.Instance.ForeachSHUnit(UnitFaction.Faction1, (teamUnit) => {
                if (!teamUnit.Deployed) {
                    return;
                }
                if (teamUnit.IsDead()) {
                    return;
                }
                if (teamUnit.ExitedMap) {
                    return;
                }
                if (teamUnit.Unconscious) {
                    return;
                }
                if (teamUnit.TUTORIAL_NotSelectable) {
                    return;
                }
                usableTiles.Add(teamUnit.SafeTile);
            });
        } else if (SHModel.Instance.IsPhase<EnterFromLurkZonePhase>()) {
            EnterFromLurkZonePhase phase = SHModel.Instance.GetPhase<EnterFromLurkZonePhase>();
            usableTiles = new ArrayList();
            usableTiles.Add(phase.Unit.SafeTile);
        } else if (SHModel.Instance.IsPhase<BlipRevealPhase>()) {
            int maxBlipUnits;
            List<SHTileModel> freeTiles;
            GetFreeTilesToReveal(out maxBlipUnits, out freeTiles);
            usableTiles = new ArrayList(freeTiles);
            
            BlipRevealPhase phase = SHModel.Instance.GetPhase<BlipRevealPhase>();
            List<SHUnit> deployedUnits = SHModel.Instance.GetPlacedUnitsForBlip(phase.Blip);
            
            foreach (var unit in deployedUnits) {
                var tile = unit.SafeTile;
                if (!usableTiles.Contains(tile)) {
                    usableTiles.Add(tile);
                }
            }
        }
    }

    /// <summary>
    /// Both outputs are reset first, so callers get zero and an empty list outside BlipRevealPhase.
    /// remainUnitsCount is capacity minus the units already placed for the blip (capacity 3 with 1
    /// placed gives 2); that count picks candidate tiles, and only empty candidates are kept.
    /// </summary>
    public static void GetFreeTilesToReveal(out int remainUnitsCount, out List<SHTileModel> freeTiles) {
        freeTiles = new List<SHTileModel>();
        remainUnitsCount = 0;
        BlipRevealPhase phase = SHModel.Instance.Phase as BlipRevealPhase;
        if (phase == null) {
            return;
        }

        int maxBlipUnits = phase.Capacity;
        remainUnitsCount = maxBlipUnits - SHModel.Instance.GetPlacedUnitsForBlip(phase.Blip).Count;
        
        ArrayList tilesDistances = Game.Model.Actions.BlipRevealAction.GetTilesToPlaceVoluntary(phase.BlipTile, remainUnitsCount);

        foreach (SHTileModel tileModel in tilesDistances) {
            if (!tileModel.IsEmpty()) {
                continue;
            }
            
            freeTiles.Add(tileModel);
        }
    }

    /// <summary>
    /// Returns a copy of the squad's units or of the blip's units depending on phase, an empty list
    /// in stack phase, and null in any other phase, so callers must handle null.
    /// </summary>
    public static ArrayList GetUnitsToPlace() {
        ArrayList unitsForSelection = null;
        if (SHModel.Instance.IsPhase<PlaceUnitsPhase>()) {
            PlaceUnitsPhase placeUnitsPhase = SHModel.Instance.GetPhase<PlaceUnitsPhase>();

            unitsForSelection = new ArrayList(placeUnitsPhase.Squad.Units);
        } else if (SHModel.Instance.IsPhase<BlipRevealPhase>()) {
            BlipRevealPhase br = SHModel.Instance.GetPhase<BlipRevealPhase>();

            unitsForSelection = new ArrayList(SHModel.Instance.GetAllUnitsForBlip(br.Blip));
        } else if (SHModel.Instance.IsPhase<PlaceBlipsFromStackPhase>()) {
            unitsForSelection = new ArrayList();
        }

        return unitsForSelection;
    }

    public override void PerformAction(Hashtable actionData) {
        GameObject sceneObject = actionData.Read<GameObject>("obj");
        
        // Scene objects named lurk_<id> are handled separately: the text after the first
        // underscore is parsed as a tile id. A placement with no unit is tried only for Faction2
        // in stack phase and only on a tile in entranceTiles; every lurk_ click returns here
        // either way.
        if (sceneObject != null && sceneObject.name.StartsWith("lurk_")) {
            if (SHTurnController.Instance.GetCurrentPlayer().Faction == UnitFaction.Faction2 && SHModel.Instance.IsPhase<PlaceBlipsFromStackPhase>()) {
                int mapId = DataHelper.ParseInt(sceneObject.name.Split('_')[1]);
                SHTileModel tileModel = SHModel.Instance.GetTile(mapId);

                if (entranceTiles.Contains(tileModel)) {
                    TryPlace(null, tileModel, false);
                }
            }

            return;
        }
        
        // Stays false unless stack phase outside its start step, or game phase, sets it.
        bool placeImmediately = false;
        SHTileModel tile = actionData["tile"] as SHTileModel;
        SHUnit unit = null;
        if (SHModel.Instance.IsPhase<PlaceUnitsPhase>()) {
            unit = IngameGUIManager.Instance.GetUnitToDeploy();
        } else if (SHModel.Instance.IsPhase<BlipRevealPhase>()) {
            BlipRevealPhase phase = SHModel.Instance.GetPhase<BlipRevealPhase>();
            List<SHUnit> units = SHModel.Instance.GetUnplacedUnitsForBlip(phase.Blip);
            // The first unplaced unit of the blip is placed next; when none is left, placement is
            // tried with a null unit.
            if (units.Count > 0) {
                unit = units[0];
            } else {
                unit = null;
            }
        } else if (SHModel.Instance.IsPhase<PlaceBlipsFromStackPhase>()) {
            PlaceBlipsFromStackPhase phase = SHModel.Instance.GetPhase<PlaceBlipsFromStackPhase>();
            placeImmediately = !phase.Start;
            unit = null;
        } else if (SHModel.Instance.IsPhase<GamePhase>()) {
            // In game phase, clicking a tile that holds a unit selects that unit instead of
            // placing anything.
            SHUnit tileUnit = tile.Unit;
            if (tileUnit != null) {
                ActionManager.Instance.PerformAction(new SelectUnitAction(tileUnit, false));
                return;
            }
            placeImmediately = true;
            unit = SHTurnController.Instance.GetCurrentUnit();
        }
        
        // Any pending confirmation highlight is cleared before placement is tried.
        ViewManager.Instance.DeselectConfirmation();
        TryPlace(unit, tile, placeImmediately);
    }

    /// <summary>
    /// For a Faction1 unit, a tile whose deploy zone does not hold the unit's squad only pans the
    /// camera to the squad's own zone, provided the unit has no zone or is bound to that one; in
    /// that case nothing is placed. Every other case issues a PlaceUnitAction.
    /// </summary>
    private void TryPlace(SHUnit unit, SHTileModel tile, bool placeImmediately) {
        if (unit != null && unit.Faction == UnitFaction.Faction1) {
            DeployZoneEntity zone = tile.GetZone<DeployZoneEntity>();
            if (zone != null && !zone.HasSquad(unit.Squad)) {
                if (unit.DeployZone == string.Empty || unit.DeployZone == zone.Name) {
                    PanToSquad(unit.Squad, unit);
                    return;
                }
            }
        }

        ActionManager.Instance.PerformAction(new Game.Model.Actions.PlaceUnitAction(unit, tile, placeImmediately));
    }

    /// <summary>
    /// When no zone is found for the squad, this logs an error and leaves the camera alone;
    /// otherwise it pans the overview camera to the grid position of the zone's tile.
    /// </summary>
    public static void PanToSquad(Squad squad, SHUnit unit) {
        DeployZoneEntity zone = SHModel.Instance.GetDeployZoneForSquad(squad, unit);
        if (zone == null) {
            Debug.LogError("Deploy zone for squad not found: " + squad.Id);
            return;
        }

        SHTileModel tileModel = zone.GetZoneTile();
        var pos = GameManager.Instance.Grid.GetTile(tileModel.Id).GetObjectPosition();

        CameraManager.Instance.OverviewCamera.PanTo(pos, false);
    }

    /// <summary>
    /// In game phase with a current unit, any occupied tile returns without the deploy marker. For
    /// a friendly unit, its button is highlighted and the confirmation cleared. It is also
    /// highlighted as a selection if the current unit is not active, differs from it, and it is
    /// selectable.
    /// </summary>
    public override void ConfirmationTileChanged(SHTileModel tile) {
        AudioHandler.Instance.PlayAudio(GUIAudio.Instance.MovementSelect, GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());

        SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
        if (SHModel.Instance.IsPhase<GamePhase>() && currentUnit != null) {
            SHUnit unit = tile.Unit;
            if (unit != null) {
                if (!unit.IsEnemy(currentUnit)) {
                    if (!currentUnit.ActiveForTurn && unit != currentUnit && !unit.TUTORIAL_NotSelectable) {
                        ViewManager.Instance.SelectHighlightUnit(unit);
                    }
                    IngameGUIManager.Instance.HighLightUnitButton(unit);
                    ViewManager.Instance.DeselectConfirmation();
                }
                return;
            }
        }

        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.deployTileSelectorMat);
        // In stack phase, the tile info gets an amount of 1, raised to 2 when the tile holds a
        // door that is neither open nor crashed.
        if (stackPhase) {
            int mapAmount = 1;
            SHDoor shDoor = tile.GetLevelObject<SHDoor>();
            if (shDoor != null && !shDoor.Opened && !shDoor.Crashed) {
                mapAmount++;
            }
            ViewManager.Instance.ShowTileInfo(null, tile, null, TileInfoView.TileInfoMode.Place, mapAmount);
        }
    }

    /// <summary>
    /// Mirrors the lurk_ check in PerformAction: usable only in stack phase, for a lurk_ name, and
    /// for a tile listed in entranceTiles.
    /// </summary>
    public override bool CanUseSceneObject(GameObject sceneObject) {
        if (!stackPhase) {
            return false;
        }
        if (!sceneObject.name.StartsWith("lurk_")) {
            return false;
        }

        int id = DataHelper.ParseInt(sceneObject.name.Split('_')[1]);
        SHTileModel tile = SHModel.Instance.GetTile(id);
        return entranceTiles.Contains(tile);
    }
    
    public override void CancelAction() {
    }

    public override bool HandleSceneClicks() { return true; }
}
