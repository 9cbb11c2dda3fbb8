/*
 * Applies a shield to units around a librarian, using whichever skill id the caller passes.
 * Execute checks the librarian class, the skill's psi cost and the per-turn flag, then charges the
 * cost. Each alive Faction1 unit within the skill's Range of the caster gets the skill's
 * Protection value, and all of them are reported in one MagicShieldEvent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem.GameActions
{
[Serializable]
public class MagicShieldAction : BaseAction, ISerializable 
{
	protected MagicShieldAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public MagicShieldAction(SHUnit unit, string skillId) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		this.skillId = skillId;
	}

	private int unitId = -1;
	/// <summary>
	/// Per-instance cache excluded from serialization; after deserialization it is reloaded on
	/// first use from the serialized skillId.
	/// </summary>
	[NonSerialized]
	private SkillData _skillData;
	private string skillId;

	private SkillData GetSkillData()
	{
		if(_skillData == null)
		{
			_skillData = SkillDataLoader.Instance.GetSkill(skillId);
		}
		return _skillData;
	}


	public override void Execute()
	{
		SHUnit unit = SHModel.Instance.GetUnit(unitId);

		if(unit.ClassID != UnitClassID.Librarian)
		{
			Debug.LogError("Only librarian can use psi-powers !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		int psiPowerCost = GetSkillData().PSICost;
		if(unit.PsiPoints < psiPowerCost)
		{
			Debug.LogError("Not enough psi points !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		if(unit.PsiPowerUsed)
		{
			Debug.LogError("Psi power was already used in this turn !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		unit.PsiPoints -= psiPowerCost;
		unit.PsiPowerUsed = true;

		int range = GetSkillData().Range;
		int protection = GetSkillData().Protection;
		List<SHUnit> affectedUnits = new List<SHUnit>();

		foreach(SHUnit u in SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1))
		{
			// A distance equal to range still qualifies, and the caster is included whenever it is
			// in the returned list, since its distance is zero.
			if(unit.SafeTile.Distance(u.SafeTile) > range) continue;

			u.SetMagicShield(protection);
			affectedUnits.Add(u);
		}

		resultEvents.Add(new MagicShieldEvent(unit, affectedUnits));
	}

	public override bool IsUndoable()
	{
		return true;
	}
}
}
