/*
 * Handles an untargeted Apothecary skill. The skill id is always the last argument. IsAvaliable
 * and SelectAction store that id in skillId, and PerformAction issues an ApothecaryBaseAction with
 * it. IsAvaliable gates in order on: a current unit existing, Faction1, the Apothecary class, psi
 * power unused, at least one psi point, and enough AP for the skill.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class ApothecaryBaseActionView : ActionView
{
	private string skillId;

	public ApothecaryBaseActionView()
	{
	}

	public override bool CanDefault()
	{
		return false;
	}

	private static string GetSkillId(params object[] args)
	{
		// For three arguments this returns args[2], cast to string.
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
		// skillId is stored before the AP check, so it is kept even when that check fails.
		this.skillId = ApothecaryBaseActionView.GetSkillId(args);
		if (currentUnit.AP < SkillDataLoader.Instance.GetSkill(this.skillId).APCost)
		{
			return false;
		}
		return true;
	}

	public override bool IsImmediate()
	{
		// Because the action is immediate, PerformAction uses the skillId from the latest
		// IsAvaliable or SelectAction.
		return true;
	}

	public override void PerformAction(Hashtable actionData)
	{
		SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
		ActionManager.Instance.PerformAction(new ApothecaryBaseAction(currentUnit, this.skillId));
	}

	public override void SelectAction(params object[] args)
	{
		this.skillId = ApothecaryBaseActionView.GetSkillId(args);
	}
}
