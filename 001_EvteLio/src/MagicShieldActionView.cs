/*
 * Offers Magic Shield to a Faction1 Librarian who has not used a psi power, and runs it at once on
 * the current unit. The skill id, passed as the last argument, decides the psi cost.
 */
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

public class MagicShieldActionView : ActionView
{
    /// <summary>
    /// Holds the skill id last read by IsAvaliable or SelectAction. PerformAction uses it, so one
    /// of those two must run first.
    /// </summary>
    private string skillId;

    private static string GetSkillId(params object[] args)
    {
        // Throws on an empty args array, because index -1 is out of range.
        return (string)args[args.Length - 1];
    }

    public override bool IsAvaliable(params object[] args)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        if (unit == null)
            return false;
        if (unit.Faction != UnitFaction.Faction1)
            return false;
        if (unit.ClassID != UnitClassID.Librarian)
            return false;
        if (unit.PsiPowerUsed)
            return false;
        skillId = GetSkillId(args);
        if(unit.PsiPoints < SkillDataLoader.Instance.GetSkill(skillId).PSICost)
            return false;
        return true;
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        ActionManager.Instance.PerformAction(new MagicShieldAction(unit, skillId));        
    }

    public override void SelectAction(params object[] args)
    {
        skillId = GetSkillId(args);
    }

    public override bool CanDefault()
    {
        return false;
    }

    public override bool IsImmediate()
    {
        return true;
    }
}
