/*
 * Updates the in-game cost indicator and the hit hint for a tile, choosing what to show by
 * TileInfoMode. CancelDisplay clears both.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Tile info view.
/// </summary>
public class TileInfoView : MonoBehaviour
{
	public enum TileInfoMode
	{
		Move = 0,
		Enemy,
		DestroyDoor,
		Flame,
		Place
	}

	/// <summary>
	/// Updates the display.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="tileModel">Tile model.</param>
	/// <param name="item">Item.</param>
	/// <param name="mode">Mode.</param>
	/// <param name="cost">Cost.</param>
	public void UpdateDisplay(SHUnit unit, SHTileModel tileModel, SHUnitItem item, TileInfoMode mode, int cost)
	{
		if (mode == TileInfoMode.Move)
		{
			int ap, cp;
			ViewHelper.GetSplitCost(unit, cost, out ap, out cp);
			IngameGUIManager.Instance.IndicateCost(cost);
			IngameGUIManager.Instance.DisplayIngameAPCost(cost);
		}
		else if (mode == TileInfoMode.Place)
		{
			IngameGUIManager.Instance.IndicateCost(cost);
			// Placement spawns a world-space cost widget under this object, showing the cost as
			// action points and zero command points.
			GUIFromWorldspaceCost displayCost = GUIFromWorldspace.InstatiateCost(transform);
			displayCost.ActionPoints = cost;
			displayCost.CommandPoints = 0;
		}
		else if (mode == TileInfoMode.Enemy)
		{
			// Each attack mode returns without any display change when the item is not a weapon.
			SHWeapon weapon = item as SHWeapon;
			if (weapon == null)
			{
				return;
			}

			bool isPsychic = false;
			// When the tile holds an object, the cost is indicated only if its LogicObject is
			// attackable by the weapon, and that result is passed to GetPercentHit as isPsychic.
			// An empty tile always shows the cost.
			if (tileModel.ObjectUnit != null)
			{
				LogicObject logicObject = tileModel.ObjectUnit.LogicObject;
				if (logicObject.IsAttackable(weapon))
				{
					isPsychic = true;
					IngameGUIManager.Instance.IndicateCost(unit);
				}
			}
			else
			{
				IngameGUIManager.Instance.IndicateCost(unit);
			}

			string reason = string.Empty;
			int percentValue = weapon.GetPercentHit(tileModel, false, isPsychic, ref reason);
			// A result of -1 hides the hint, and any other value shows it.
			if (percentValue != -1)
			{
				IngameGUIManager.Instance.DisplayIngameHintText(tileModel, unit);
			}
			else
			{
				IngameGUIManager.Instance.HideIngameHintText();
			}
		}
		else if (mode == TileInfoMode.DestroyDoor)
		{
			SHWeapon weapon = item as SHWeapon;
			if (weapon == null)
			{
				return;
			}

			IngameGUIManager.Instance.IndicateCost(unit);
			string reason = string.Empty;
			// Door mode passes true as the second argument, unlike the other modes.
			int percentValue = weapon.GetPercentHit(tileModel, true, false, ref reason);
			if (percentValue != -1)
			{
				IngameGUIManager.Instance.DisplayIngameHintText(tileModel, unit);
			}
			else
			{
				IngameGUIManager.Instance.HideIngameHintText();
			}
		}
		else if (mode == TileInfoMode.Flame)
		{
			// Flame hints are shown only for Faction1 units.
			if (unit.Faction != UnitFaction.Faction1)
			{
				return;
			}

			SHWeapon weapon = item as SHWeapon;
			if (weapon == null)
			{
				return;
			}

			string reason = string.Empty;
			int percentValue = weapon.GetPercentHit(tileModel, false, false, ref reason);
			if (percentValue != -1)
			{
				IngameGUIManager.Instance.DisplayIngameHintText(tileModel, unit);
			}
			else
			{
				IngameGUIManager.Instance.HideIngameHintText();
			}

			IngameGUIManager.Instance.IndicateCost(unit);
		}
	}

	/// <summary>
	/// Cancels the indicate cost.
	/// </summary>
	public void CancelDisplay()
	{
		IngameGUIManager.Instance.CancelIndicateCost();
		IngameGUIManager.Instance.HideIngameHintText();
	}
}
