/*
 * Builds the in-game HUD panel for the selected unit. SetTerminator defers the rebuild by one
 * frame. The rebuild clears four icon rows, then fills them: skills, equipment if the unit can use
 * it, psychic abilities for a Librarian, and statuses for overwatch, stun and fire or acid on the
 * unit's tile. It places one StatHudItem per entry and wires each item's hover events back to this
 * object by method name, which drives the shared tooltip. It finally hands the unit to the
 * attribute screen, and to the name screen when the unit changed. Show and Hide play the slide
 * animations and record the panel state in Active.
 */
using EvteLio.Helpers;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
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
			// Removes the icons of the previous unit so repeated calls do not stack them.
			TransformHelper.DestroyAllChildren(statusHudItemStartPos);
			TransformHelper.DestroyAllChildren(skillHudItemStartPos);
			TransformHelper.DestroyAllChildren(equipmentHudItemStartPos);
			TransformHelper.DestroyAllChildren(psychicHudItemStartPos);
			// Skills are gathered for every unit; only the equipment and psychic panels are
			// switched on or off per unit.
			List<SkillData> skills = new List<SkillData>();
			string[] selectedSkillsNotEmpty = unit.GeneratedUnit.SelectedSkillsNotEmpty;
			foreach (string skillID in selectedSkillsNotEmpty)
			{
				SkillData skill = SkillDataLoader.Instance.GetSkill(skillID);
				skills.Add(skill);
			}
			List<WeaponKit> equipment = new List<WeaponKit>();
			if (unit.GeneratedUnit.CanUseEquipment())
			{
				equipmentPanel.SetActive(true);
				string[] selectedEquipmentNotEmpty = unit.GeneratedUnit.SelectedEquipmentNotEmpty;
				foreach (string equipmentID in selectedEquipmentNotEmpty)
				{
					WeaponKit weaponKit = WeaponKitsLoader.Instance.GetWeaponKit(equipmentID);
					equipment.Add(weaponKit);
				}
			}
			else
			{
				equipmentPanel.SetActive(false);
			}
			List<SkillData> psiAbilities = new List<SkillData>();
			if (unit.ClassID == UnitClassID.Librarian)
			{
				psychicPanel.SetActive(true);
				string[] selectedPsiAbilitiesNotEmpty = unit.GeneratedUnit.SelectedPsiAbilitiesNotEmpty;
				foreach (string psiAbilityID in selectedPsiAbilitiesNotEmpty)
				{
					SkillData skill2 = SkillDataLoader.Instance.GetSkill(psiAbilityID);
					psiAbilities.Add(skill2);
				}
			}
			else
			{
				psychicPanel.SetActive(false);
			}
			List<SkillData> statuses = new List<SkillData>();
			// The order of adds sets the icon order: overwatch, then stunned for a tendrilled
			// unit, then tile fire or acid. A null tile adds no tile status.
			if (unit.OverwatchMode)
			{
				statuses.Add(SkillDataLoader.Instance.GetSkill("OverwatchStatus"));
			}
			if (unit.Tendrilled)
			{
				statuses.Add(SkillDataLoader.Instance.GetSkill("StunnedStatus"));
			}
			GarroTix.NetworkedCombatSystem.SHTileModel safeTile = unit.SafeTile;
			if (safeTile != null && safeTile.Flamed)
			{
				// Normal and Salamander fire count as ordinary fire when the tile is flamed; other
				// flame types add no status icon.
				if (safeTile.FlameType == FlameType.Normal || safeTile.FlameType == FlameType.NormalSalamaders)
				{
					statuses.Add(SkillDataLoader.Instance.GetSkill("FlamesStatus"));
				}
				else if (safeTile.FlameType == FlameType.AcidMaw)
				{
					statuses.Add(SkillDataLoader.Instance.GetSkill("AcidStatus"));
				}
			}
			int iconIndex = 0;
			foreach (SkillData item in skills)
			{
				StatHudItem statHudItem = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statHudItem.SetStat(item.DefaultIcon, item.NameKey, item.Description);
				// These strings name the public hover methods below, so renaming either method
				// breaks the tooltip.
				statHudItem.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statHudItem.transform.parent = skillHudItemStartPos;
				statHudItem.transform.localScale = Vector3.one;
				// Setting transform.parent keeps world scale, so scale and position are reset in
				// local space. Skill icons step 52 units right from the start point, so the third
				// sits at x = 104.
				statHudItem.transform.localPosition = Vector3.right * (iconIndex * 52);
				iconIndex++;
			}
			iconIndex = 0;
			foreach (WeaponKit kit in equipment)
			{
				StatHudItem equipmentHudItem = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				equipmentHudItem.SetStat(kit.DefaultIcon, kit.NameKey, kit.Description);
				equipmentHudItem.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				equipmentHudItem.transform.parent = equipmentHudItemStartPos;
				equipmentHudItem.transform.localScale = Vector3.one;
				// Equipment icons step 48 units to the left instead, so the third sits at x = -96;
				// psychic icons below use the same spacing.
				equipmentHudItem.transform.localPosition = Vector3.right * (iconIndex * -48);
				iconIndex++;
			}
			iconIndex = 0;
			foreach (SkillData psiAbility in psiAbilities)
			{
				StatHudItem psychicHudItem = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				psychicHudItem.SetStat(psiAbility.DefaultIcon, psiAbility.NameKey, psiAbility.Description);
				psychicHudItem.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				psychicHudItem.transform.parent = psychicHudItemStartPos;
				psychicHudItem.transform.localScale = Vector3.one;
				psychicHudItem.transform.localPosition = Vector3.right * (iconIndex * -48);
				iconIndex++;
			}
			iconIndex = 0;
			foreach (SkillData status in statuses)
			{
				StatHudItem statusHudItem = Object.Instantiate(statHudItemPrefab) as StatHudItem;
				statusHudItem.SetStat(status.DefaultIcon, status.NameKey, status.Description);
				statusHudItem.SetEvents(base.gameObject, "OnStatItemHover", "OnStatItemLeave");
				statusHudItem.transform.parent = statusHudItemStartPos;
				statusHudItem.transform.localScale = Vector3.one;
				// Statuses use the same rightward 52-unit spacing as skills.
				statusHudItem.transform.localPosition = Vector3.right * (iconIndex * 52);
				iconIndex++;
			}
			// The attribute screen is updated every time. The name screen is updated only when the
			// unit differs from the last one shown. This relies on Terminator still holding the
			// previous unit here.
			baseStatsScreen.SetTerminator(unit);
			if (Terminator != unit)
			{
				baseNamesScreen.SetTerminator(unit.GeneratedUnit);
			}
		}

		public void SetTerminator(SHUnit unit)
		{
			// The coroutine runs on GameManager rather than on this component, so starting it does
			// not depend on this object being active.
			GameManager.Instance.StartCoroutine(SetTerminatorCoroutine(unit));
		}

		private IEnumerator SetTerminatorCoroutine(SHUnit unit)
		{
			// Waits one frame before rebuilding. Terminator is assigned only after UpdateStats, so
			// the comparison there still sees the earlier unit.
			yield return null;
			UpdateStats(unit);
			Terminator = unit;
		}

		public void Show()
		{
			base.animation.Play("StatusPanelIn");
			// Active follows the last Show or Hide call, not the progress of the animation.
			Active = true;
		}

		public void Hide()
		{
			base.animation.Play("StatusPanelOut");
			Active = false;
		}

		public void OnStatItemHover(MonoBehaviour sender)
		{
			// The tooltip title and text are the IDs that SetStat stored on the hovered item.
			StatHudItem component = sender.GetComponent<StatHudItem>();
			ShowTooltip(sender.gameObject, component.TitleId, component.TextId);
		}

		public void OnStatItemLeave(MonoBehaviour sender)
		{
			tooltip.HideTooltip();
		}
	}
}
