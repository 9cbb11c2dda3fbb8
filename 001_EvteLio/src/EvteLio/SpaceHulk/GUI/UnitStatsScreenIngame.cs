using EvteLio.Helpers;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// In-mission status panel: rebuilds skill, equipment, psychic and status icons for a unit and
	/// forwards the unit to the attribute and name screens.
	/// </summary>
	public class UnitStatsScreenIngame : MonoBehaviour
	{
		[SerializeField]
		private UnitStatsScreen baseStatsScreen;

		[SerializeField]
		private UnitNameScreen baseNamesScreen;

		[SerializeField]
		private StatsTooltip tooltip;

		[SerializeField]
		private GameObject skillPanel;

		[SerializeField]
		private GameObject equipmentPanel;

		[SerializeField]
		private GameObject psychicPanel;

		[SerializeField]
		private GameObject statusPanel;

		public bool Active
		{
			get;
			private set;
		}

		[SerializeField]
		private Transform skillHudItemStartPos;

		[SerializeField]
		private Transform equipmentHudItemStartPos;

		[SerializeField]
		private Transform psychicHudItemStartPos;

		[SerializeField]
		private Transform statusHudItemStartPos;

		[SerializeField]
		private StatHudItem statHudItemPrefab;

		private SHUnit Terminator;

		private void ShowTooltip(GameObject nextTo, string titleID, string textID)
		{
			tooltip.ShowTooltip(titleID, textID, nextTo, true);
			tooltip.SetNextToScreenSpace(nextTo);
		}

		private void UpdateStats(SHUnit unit)
		{
			// Icons from the previous unit are removed before new ones are added, so repeated
			// calls do not stack them.
			TransformHelper.DestroyAllChildren(statusHudItemStartPos);
			TransformHelper.DestroyAllChildren(skillHudItemStartPos);
			TransformHelper.DestroyAllChildren(equipmentHudItemStartPos);
			TransformHelper.DestroyAllChildren(psychicHudItemStartPos);
			List<SkillData> list = new List<SkillData>();
			string[] selectedSkillsNotEmpty = unit.GeneratedUnit.SelectedSkillsNotEmpty;
			foreach (string iD in selectedSkillsNotEmpty)
			{
				SkillData skill = SkillDataLoader.Instance.GetSkill(iD);
				list.Add(skill);
			}
			List<WeaponKit> list2 = new List<WeaponKit>();
			// Units that cannot use equipment get the panel hidden and no equipment icons.
			if (unit.GeneratedUnit.CanUseEquipment())
			{
				equipmentPanel.SetActive(true);
				string[] selectedEquipmentNotEmpty = unit.GeneratedUnit.SelectedEquipmentNotEmpty;
				foreach (string iD2 in selectedEquipmentNotEmpty)
				{
					WeaponKit weaponKit = WeaponKitsLoader.Instance.GetWeaponKit(iD2);
					list2.Add(weaponKit);
				}
			}
			else
			{
				equipmentPanel.SetActive(false);
			}
			List<SkillData> list3 = new List<SkillData>();
			// Only Librarians show psychic powers.
			if (unit.ClassID == UnitClassID.Librarian)
			{
				psychicPanel.SetActive(true);
				string[] selectedPsiAbilitiesNotEmpty = unit.GeneratedUnit.SelectedPsiAbilitiesNotEmpty;
				foreach (string iD3 in selectedPsiAbilitiesNotEmpty)
				{
					SkillData skill2 = SkillDataLoader.Instance.GetSkill(iD3);
					list3.Add(skill2);
				}
			}
			else
			{
				psychicPanel.SetActive(false);
			}
			List<SkillData> list4 = new List<SkillData>();
			if (unit.OverwatchMode)
			{
				list4.Add(SkillDataLoader.Instance.GetSkill("OverwatchStatus"));
			}
			if (unit.Tendrilled)
			{
				list4.Add(SkillDataLoader.Instance.GetSkill("StunnedStatus"));
			}
			GarroTix.NetworkedCombatSystem.SHTileModel safeTile = unit.SafeTile;
			if (safeTile != null && safeTile.Flamed)
			{
				// Normal and Salamander fire count as ordinary fire when the tile is flamed; other
				// flame types add no status icon.
				if (safeTile.FlameType == FlameType.Normal || safeTile.FlameType == FlameType.NormalSalamaders)
				{
					list4.Add(SkillDataLoader.Instance.GetSkill("FlamesStatus"));
				}
				else if (safeTile.FlameType == FlameType.AcidMaw)
				{
					list4.Add(SkillDataLoader.Instance.GetSkill("AcidStatus"));
				}
			}
			int num = 0;
			foreach (SkillData item in list)
			{
				StatHudItem statHudItem = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statHudItem.SetStat(item.DefaultIcon, item.NameKey, item.Description);
				// Hover and leave go back to this object by method name, so renaming
				// OnStatItemHover or OnStatItemLeave breaks the tooltips.
				statHudItem.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statHudItem.transform.parent = skillHudItemStartPos;
				statHudItem.transform.localScale = Vector3.one;
				// Skill and status icons run rightward 52 units apart; equipment and psychic icons
				// run leftward 48 apart, e.g. the third skill icon sits at x = 104.
				statHudItem.transform.localPosition = Vector3.right * (num * 52);
				num++;
			}
			num = 0;
			foreach (WeaponKit item2 in list2)
			{
				StatHudItem statHudItem2 = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statHudItem2.SetStat(item2.DefaultIcon, item2.NameKey, item2.Description);
				statHudItem2.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statHudItem2.transform.parent = equipmentHudItemStartPos;
				statHudItem2.transform.localScale = Vector3.one;
				statHudItem2.transform.localPosition = Vector3.right * (num * -48);
				num++;
			}
			num = 0;
			foreach (SkillData item3 in list3)
			{
				StatHudItem statHudItem3 = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statHudItem3.SetStat(item3.DefaultIcon, item3.NameKey, item3.Description);
				statHudItem3.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statHudItem3.transform.parent = psychicHudItemStartPos;
				statHudItem3.transform.localScale = Vector3.one;
				statHudItem3.transform.localPosition = Vector3.right * (num * -48);
				num++;
			}
			num = 0;
			foreach (SkillData item4 in list4)
			{
				StatHudItem statHudItem4 = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statHudItem4.SetStat(item4.DefaultIcon, item4.NameKey, item4.Description);
				statHudItem4.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statHudItem4.transform.parent = statusHudItemStartPos;
				statHudItem4.transform.localScale = Vector3.one;
				statHudItem4.transform.localPosition = Vector3.right * (num * 52);
				num++;
			}
			baseStatsScreen.SetTerminator(unit);
			// Terminator still holds the previous unit here, so the name screen is refreshed only
			// when the unit changes.
			if (Terminator != unit)
			{
				baseNamesScreen.SetTerminator(unit.GeneratedUnit);
			}
		}

		public void SetTerminator(SHUnit unit)
		{
			// Runs on GameManager so the update still happens if this object is inactive.
			GameManager.Instance.StartCoroutine(SetTerminatorCoroutine(unit));
		}

		private IEnumerator SetTerminatorCoroutine(SHUnit unit)
		{
			// Waits one frame before rebuilding; Terminator is assigned only after UpdateStats so
			// the change check above compares against the old unit.
			yield return null;
			UpdateStats(unit);
			Terminator = unit;
		}

		public void Show()
		{
			base.animation.Play("StatusPanelIn");
			Active = true;
		}

		public void Hide()
		{
			base.animation.Play("StatusPanelOut");
			Active = false;
		}

		public void OnStatItemHover(MonoBehaviour sender)
		{
			StatHudItem component = sender.GetComponent<StatHudItem>();
			ShowTooltip(sender.gameObject, component.TitleId, component.TextId);
		}

		public void OnStatItemLeave(MonoBehaviour sender)
		{
			tooltip.HideTooltip();
		}
	}
}
