/*
 * Handles an Apothecary poison skill with the same argument handling and gates as the untargeted
 * Apothecary view. It adds one more condition: at least one enemy must be within the skill's Range
 * of the current unit. The skill id from the last argument is stored in skillId, and PerformAction
 * passes it to an ApothecaryPoisonAction without naming any target.
 */
using System;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class ApothecaryPoisonActionView : ActionView
{
	private string skillId;

	public ApothecaryPoisonActionView()
	{
	}

	public override bool CanDefault()
	{
		return false;
	}

	private static string GetSkillId(params object[] args)
	{
		// With arguments (item, "id") this returns args[1], the last one.
		return (string)args[args.Length - 1];
	}

	public override bool IsAvaliable(params object[] args)
	{
		SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
		if (currentUnit == null)
		{
			return false;
		}
		if (currentUnit.Faction != UnitFaction.Faction1)
		{
			return false;
		}
		if (currentUnit.ClassID != UnitClassID.Apothecary)
		{
			return false;
		}
		if (currentUnit.PsiPowerUsed)
		{
			return false;
		}
		if (currentUnit.PsiPoints < 1)
		{
			return false;
		}
		// skillId is stored before the AP and range checks, so it is kept even when the action is
		// refused.
		this.skillId = ApothecaryPoisonActionView.GetSkillId(args);
		if (currentUnit.AP < SkillDataLoader.Instance.GetSkill(this.skillId).APCost)
		{
			return false;
		}
		// The skill is looked up a second time, here to read its Range.
		int range = SkillDataLoader.Instance.GetSkill(this.skillId).Range;
		System.Collections.ArrayList tSUnits = SHModel.Instance.FindEnemiesInRange(currentUnit, range);
		// With no enemy in range the action is unavailable; the enemies found are not kept for
		// PerformAction.
		if (tSUnits.Count == 0)
		{
			return false;
		}
		return true;
	}

	public override bool IsImmediate()
	{
		return true;
	}

	public override void PerformAction(Hashtable actionData)
	{
		SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
		ActionManager.Instance.PerformAction(new ApothecaryPoisonAction(currentUnit, this.skillId));
	}

	public override void SelectAction(params object[] args)
	{
		this.skillId = ApothecaryPoisonActionView.GetSkillId(args);
	}
}
