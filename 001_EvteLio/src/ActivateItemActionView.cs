/*
 * Lets the current unit use one item, either a weapon or a kit, on a chosen tile. IsAvaliable
 * checks whether that is possible. SelectAction stores the item and an optional extended mode,
 * collects target tiles into the inherited usableTiles and highlights them.
 * ConfirmationTileChanged previews the hovered tile. PerformAction turns the confirmed tile into
 * an object attack or an ActivateItemAction. selectedUnitItem and extendedMode are set only in
 * SelectAction and read by the other methods, so SelectAction must run before them.
 */
using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class ActivateItemActionView : ActionView
{
	private SHUnitItem selectedUnitItem;

	/// <summary>
	/// -1 means no extended mode; SelectAction resets it to -1 each time before reading its
	/// optional second argument.
	/// </summary>
	private int extendedMode = -1;

	public SHUnitItem SelectedUnitItem
	{
		get
		{
			return this.selectedUnitItem;
		}
	}

	public override bool IsAvaliable(params object[] args)
	{
		if (args.Length == 0)
		{
			return false;
		}
		SHUnit sHUnit = TurnController.GetCurrentUnit() as SHUnit;
		SHUnitItem sHUnitItem = args[0] as SHUnitItem;
		// Only the item's base cost is checked here; a weapon's extended-mode cost is checked
		// separately in CheckWeapon, so the two costs are never added together.
		if (sHUnitItem.ApCost > sHUnit.AP)
		{
			return false;
		}
		SHWeapon sHWeapon = sHUnitItem as SHWeapon;
		if (sHWeapon != null)
		{
			// The mode is used only when a second argument exists and is an int: (weapon, 2)
			// checks mode 2, while (weapon) or (weapon, "x") check -1.
			int requestedMode = (args.Length >= 2 && args[1] is int ? (int)args[1] : -1);
			return this.CheckWeapon(sHUnit, sHWeapon, requestedMode);
		}
		SHKit sHKit = sHUnitItem as SHKit;
		if (sHKit != null)
		{
			return this.CheckKit(sHKit);
		}
		// An item that is neither a weapon nor a kit is never available.
		return false;
	}

	private bool CheckKit(SHKit kit)
	{
		ArrayList availableTiles = kit.GetAvailableTiles();
		if (availableTiles.Count == 0)
		{
			return false;
		}
		return true;
	}

	private bool CheckWeapon(SHUnit unit, SHWeapon weapon, int extendedMode)
	{
		// The mode's existence and AP cost are checked only when a mode was requested, but
		// CanShoot and HasAvailableTiles receive the value even when it is -1.
		bool flag = extendedMode >= 0;
		if (weapon == null)
		{
			return false;
		}
		if (!weapon.CanShoot(extendedMode))
		{
			return false;
		}
		if (flag && !weapon.HasExtendedMode(extendedMode))
		{
			return false;
		}
		if (flag && weapon.GetExtendedModeApCost(extendedMode) > unit.AP)
		{
			return false;
		}
		return weapon.HasAvailableTiles(extendedMode);
	}

	public override void ConfirmationTileChanged(SHTileModel tile)
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		bool flag = false;
		ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.fireTileSelectorMat);
		// Flamer previews take precedence, so the door and enemy checks are skipped for them.
		if (this.selectedUnitItem is SHFlamerWeapon)
		{
			ViewManager.Instance.ShowTileInfo(currentUnit, tile, this.selectedUnitItem, TileInfoView.TileInfoMode.Flame, 0);
		}
		else
		{
			SHDoor levelObject = tile.GetLevelObject<SHDoor>();
			if (levelObject != null && levelObject.CanBeAttacked(currentUnit, this.selectedUnitItem as SHWeapon))
			{
				ViewManager.Instance.ShowTileInfo(currentUnit, tile, this.selectedUnitItem, TileInfoView.TileInfoMode.DestroyDoor, 0);
			}
			else if (!tile.IsEmpty())
			{
				ViewManager.Instance.ShowTileInfo(currentUnit, tile, this.selectedUnitItem, TileInfoView.TileInfoMode.Enemy, 0);
			}
			else
			{
				// The flag marks an empty tile with no attackable door, which shows the default
				// cursor; every other outcome shows the attack cursor.
				flag = true;
			}
		}
		if (flag)
		{
			CursorManager.Instance.SetDefaultCursor();
		}
		else
		{
			CursorManager.Instance.SetAttackCursor();
		}
		// The subview is looked up by the item's GetWeaponKit and receives the usableTiles
		// gathered by SelectAction.
		ActivateItemEventSubview subview = EventManager.Instance.GetSubview(this.selectedUnitItem.GetWeaponKit());
		if (subview != null)
		{
			subview.ConfirmationTileChanged(this.selectedUnitItem, this.usableTiles, tile);
		}
	}

	public override void CancelAction()
	{
		// Only the flame range is cleared here.
		ViewManager.Instance.ClearFlameRange();
	}

	public override bool CanDefault()
	{
		return false;
	}

	/// <summary>
	/// Each accepted tile is appended to battleTiles, resBattleTiles and usableTiles in the same
	/// order. Occupied tiles are always accepted. An empty tile is skipped if it holds a closed,
	/// intact door this weapon cannot attack; otherwise it is accepted only when addNonUnits is
	/// true.
	/// </summary>
	public static void AddBattleTiles(SHUnit unit, SHWeapon weapon, ArrayList usableTiles, List<SHTileModel> resBattleTiles, bool addNonUnits, ArrayList battleTiles)
	{
		if (weapon == null)
		{
			return;
		}
		ArrayList availableTiles = weapon.GetAvailableTiles();
		if (availableTiles.Count > 0)
		{
			foreach (SHTileModel availableTile in availableTiles)
			{
				if (availableTile.IsEmpty())
				{
					SHDoor levelObject = availableTile.GetLevelObject<SHDoor>();
					if (levelObject != null && !levelObject.Opened && !levelObject.Crashed && !levelObject.CanBeAttacked(unit, weapon))
					{
						continue;
					}
					// When addNonUnits is false, empty tiles are skipped even if they hold an
					// attackable door.
					if (!addNonUnits)
					{
						continue;
					}
				}
				battleTiles.Add(availableTile);
				resBattleTiles.Add(availableTile);
				usableTiles.Add(availableTile);
			}
		}
	}

	/// <summary>
	/// Unlike AddBattleTiles, every available kit tile is accepted without filtering.
	/// </summary>
	public static void AddKitTiles(SHUnit unit, SHKit kit, ArrayList usableTiles, List<SHTileModel> resKitTiles)
	{
		if (kit == null)
		{
			return;
		}
		ArrayList availableTiles = kit.GetAvailableTiles();
		if (availableTiles.Count > 0)
		{
			foreach (SHTileModel availableTile in availableTiles)
			{
				resKitTiles.Add(availableTile);
				usableTiles.Add(availableTile);
			}
		}
	}

	public override void PerformAction(Hashtable actionData)
	{
		SHTileModel item = actionData["tile"] as SHTileModel;
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		// An attackable object on the tile takes precedence and becomes an AttackObjectAction,
		// which is not given extendedMode.
		if (item.ObjectUnit != null && item.ObjectUnit.LogicObject != null && item.ObjectUnit.LogicObject.IsAttackable(this.selectedUnitItem as SHWeapon))
		{
			ActionManager.Instance.PerformAction(new AttackObjectAction(currentUnit, item.ObjectUnit, this.selectedUnitItem));
			return;
		}
		ActivateItemAction activateItemAction = new ActivateItemAction(currentUnit, item, this.selectedUnitItem);
		// The mode chosen in SelectAction is carried into the action.
		activateItemAction.ExtendedMode = this.extendedMode;
		ActionManager.Instance.PerformAction(activateItemAction);
	}

	public override void SelectAction(params object[] args)
	{
		this.selectedUnitItem = args[0] as SHUnitItem;
		this.extendedMode = -1;
		if (args.Length > 1)
		{
			// Unlike IsAvaliable, this cast is unconditional, so a second argument must be an int.
			this.extendedMode = (int)args[1];
		}
		List<SHTileModel> sHTileModels = new List<SHTileModel>();
		// Clearing the list stops tiles from an earlier selection from staying targetable.
		this.usableTiles.Clear();
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		SHWeapon sHWeapon = this.selectedUnitItem as SHWeapon;
		if (sHWeapon != null)
		{
			// The mode is stored on the weapon before its tiles are collected.
			sHWeapon.ExtendedModeActive = this.extendedMode;
			// Empty tiles are included, and the throwaway ArrayList simply receives the
			// battleTiles copy.
			ActivateItemActionView.AddBattleTiles(currentUnit, sHWeapon, this.usableTiles, sHTileModels, true, new ArrayList());
			if (sHTileModels.Count > 0)
			{
				ViewManager.Instance.SelectBattleTiles(currentUnit, sHTileModels);
			}
		}
		SHKit sHKit = this.selectedUnitItem as SHKit;
		if (sHKit != null)
		{
			ActivateItemActionView.AddKitTiles(currentUnit, sHKit, this.usableTiles, sHTileModels);
			if (sHTileModels.Count > 0)
			{
				ViewManager.Instance.SelectKitTiles(currentUnit, sHTileModels);
			}
		}
	}
}
