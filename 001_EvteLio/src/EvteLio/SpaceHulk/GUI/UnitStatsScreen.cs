/*
 * Drives the attribute panel for one unit. SetTerminator binds the attribute circles to a unit's
 * stats in a fixed order: weapon skill, ballistic skill, toughness, agility, perception,
 * willpower. It then refreshes the skill-point badge and each circle's add button. Hovering a
 * circle shows a tooltip with its level text and, when adding is possible, the point cost. Adding
 * a stat, or the game screen reporting changed unit info, only reruns the skill-point refresh
 * against the stored Terminator.
 */
using System;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class UnitStatsScreen : MonoBehaviour
	{
		[SerializeField]
		private UILabel infoNameLabel;

		[SerializeField]
		private UILabel infoDescLabel;

		[SerializeField]
		private AttributeCircle[] attributeCircles;

		[SerializeField]
		private StatsTooltip tooltip;

		[SerializeField]
		private GameObject skillPointsSprite;

		[SerializeField]
		private UILabel skillPointsLabel;

		[SerializeField]
		private UILabel skillPointsCostLabel;

		[SerializeField]
		private bool allowLevelUp;

		private GeneratedUnit Terminator;

		[NonSerialized]
		private SHUnit terminatorIngame;

		/// <summary>
		/// Awake reads this once and adds it to each circle's event, so it must be assigned before
		/// Awake runs; a later assignment does not reach the circles.
		/// </summary>
		public Action OnStatIncreased;

		private void Awake()
		{
			if (GameScreen.Instance != null)
			{
				GameScreen.Instance.OnTerminatorInfoChanged += new Action(UpdateStats);
			}
			for (int i = 0; i < attributeCircles.Length; i++)
			{
				AttributeCircle attributeCircle = attributeCircles[i];
				attributeCircle.OnHoverEvent += new AttributeCircle.OnAttributeHover(SetDescriptionToAttribute);
				attributeCircle.OnStatIncreased += OnStatIncreased;
			}
			if ((bool)skillPointsCostLabel)
			{
				skillPointsCostLabel.text = string.Empty;
			}
		}

		private void SetDescriptionToAttribute(bool on, AttributeCircle attributeCircle)
		{
			if (on)
			{
				// Puts the level-specific text first, then the general description; with
				// descriptionId "X" at value 3 the first key looked up is "X_LVL_3".
				string text = Localizer.GetText(attributeCircle.descriptionId + "_LVL_" + attributeCircle.CurrentAttibuteValue) + "\n\n" + Localizer.GetText(attributeCircle.descriptionId);
				tooltip.ShowTooltip(Localizer.GetText(attributeCircle.nameId), text, attributeCircle, false);
				tooltip.SetNextToScreenSpace(attributeCircle.gameObject);
				if ((bool)skillPointsCostLabel)
				{
					// The cost shows only while the circle's add button is on; otherwise the label
					// is cleared so an earlier cost does not linger.
					if (attributeCircle.StatButtonOn)
					{
						skillPointsCostLabel.text = "-" + attributeCircle.SkillPointsRequiredForNextLevel();
					}
					else
					{
						skillPointsCostLabel.text = string.Empty;
					}
				}
			}
			else
			{
				tooltip.HideTooltip();
				if ((bool)skillPointsCostLabel)
				{
					skillPointsCostLabel.text = string.Empty;
				}
			}
		}

		private void UpdateStats(GeneratedUnit unit)
		{
			string[] array = new string[6]
			{
				UnitStatsBase.WeaponSkill,
				UnitStatsBase.BallisticSkill,
				UnitStatsBase.Toughness,
				UnitStatsBase.Agility,
				UnitStatsBase.Perception,
				UnitStatsBase.Willpower
			};
			int num = 0;
			// Circles take stat names by their order in the array, so at most six can be handled.
			// StatAdded points at the parameterless overload, which only refreshes skill points.
			foreach (AttributeCircle attributeCircle in attributeCircles)
			{
				attributeCircle.SetTerminator(unit, array[num]);
				attributeCircle.StatAdded = new Action(UpdateStats);
				num++;
			}
			// Uses the Terminator field, not the parameter; SetTerminator assigns the field first,
			// so both are the same unit on that path.
			UpdateSkillPoints(Terminator);
		}

		private void UpdateStatsIngame()
		{
			string[] array = new string[6]
			{
				UnitStatsBase.WeaponSkill,
				UnitStatsBase.BallisticSkill,
				UnitStatsBase.Toughness,
				UnitStatsBase.Agility,
				UnitStatsBase.Perception,
				UnitStatsBase.Willpower
			};
			int num = 0;
			foreach (AttributeCircle attributeCircle in attributeCircles)
			{
				attributeCircle.SetTerminator(terminatorIngame, array[num]);
				attributeCircle.StatAdded = new Action(UpdateStats);
				num++;
			}
			// Skill points always come from the generated unit behind the in-game unit, stored by
			// SetTerminator.
			UpdateSkillPoints(Terminator);
		}

		private void UpdateSkillPoints(GeneratedUnit unit)
		{
			if (allowLevelUp)
			{
				// Nothing changes when level-up is off. With points above zero the badge shows the
				// count, and each circle's button is enabled only if that circle also reports
				// enough points for its next level. With zero points every button is disabled.
				// While level-up is on, Terminator must already be set.
				bool flag = unit.SkillPoints > 0;
				if (flag)
				{
					skillPointsSprite.SetActive(true);
					skillPointsLabel.text = string.Empty + unit.SkillPoints;
				}
				else
				{
					skillPointsSprite.SetActive(false);
				}
				foreach (AttributeCircle attributeCircle in attributeCircles)
				{
					if (attributeCircle.HasSkillPointsRequiredForNextLevel())
					{
						attributeCircle.AllowStatAddButton(flag);
					}
					else
					{
						attributeCircle.AllowStatAddButton(false);
					}
				}
			}
		}

		private void UpdateStats()
		{
			UpdateSkillPoints(Terminator);
		}

		public void SetTerminator(GeneratedUnit unit)
		{
			Terminator = unit;
			UpdateStats(unit);
		}

		public void SetTerminator(SHUnit unit)
		{
			Terminator = unit.GeneratedUnit;
			terminatorIngame = unit;
			UpdateStatsIngame();
		}
	}
}
