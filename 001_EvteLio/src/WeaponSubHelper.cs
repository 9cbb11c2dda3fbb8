using UnityEngine;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Helpers shared by the weapon effects: the hit and miss text over a target, and the chapter's
/// relic model of a weapon.
/// </summary>
public static class WeaponSubHelper
{
	/// <summary>
	/// Seconds the hit or miss text stays over the unit.
	/// </summary>
	public static float PopupTime = 1.5f;

	public static void ShowHitPopup(SHUnit unit)
	{
		ShowPopup(unit, "GAME_TEXT_WEAPON_HIT");
	}

	public static void ShowMissPopup(SHUnit unit)
	{
		ShowPopup(unit, "GAME_TEXT_WEAPON_MISS");
	}

	private static void ShowPopup(SHUnit unit, string textKey)
	{
		if (unit == null || unit.View == null || IngameGUIManager.Instance == null || IngameGUIManager.Instance.worldPositionPrefab == null)
			return;
		GUIFromWorldspace popup = GUIFromWorldspace.InstatiateSelf(unit.View.transform);
		if (popup == null)
			return;
		if (popup.label != null)
			popup.label.text = Localizer.GetText(textKey);
		Object.Destroy(popup.gameObject, PopupTime);
	}

	/// <summary>
	/// Shows the chapter's relic model instead of the default one when the unit that carries the
	/// weapon (the UnitManager above the models) has it as its relic weapon.
	/// </summary>
	public static void SetRelicWeapon(string weaponId, GameObject defaultWeapon, GameObject relicBA, GameObject relicSW, GameObject relicUM, GameObject relicIF, GameObject relicSA, GameObject relicDA)
	{
		GameObject relic = null;
		UnitManager um = defaultWeapon != null ? defaultWeapon.GetComponentInParent<UnitManager>() : null;
		if (um != null && um.Unit != null && HasRelic(um.Unit, weaponId))
		{
			switch (SHModel.Instance.Chapter)
			{
				case UnitChapter.BloodAngels: relic = relicBA; break;
				case UnitChapter.SpaceWolves: relic = relicSW; break;
				case UnitChapter.Ultramarines: relic = relicUM; break;
				case UnitChapter.ImperialFists: relic = relicIF; break;
				case UnitChapter.Salamanders: relic = relicSA; break;
				case UnitChapter.DarkAngels: relic = relicDA; break;
			}
		}
		GameObject[] all = { relicBA, relicSW, relicUM, relicIF, relicSA, relicDA };
		foreach (GameObject go in all)
		{
			if (go != null)
				go.SetActive(go == relic);
		}
		if (defaultWeapon != null)
			defaultWeapon.SetActive(relic == null);
	}

	private static bool HasRelic(SHUnit unit, string weaponId)
	{
		foreach (SHWeapon weapon in unit.GetItems<SHWeapon>())
		{
			if (weapon.Id == weaponId && weapon.RelicWeapon)
				return true;
		}
		return false;
	}
}
