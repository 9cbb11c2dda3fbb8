/*
 * Resolves a librarian's flame attack whose shape comes from a fixed flamer template. Execute
 * checks the librarian class, the psi cost from cached skill data and the per-turn flag. It then
 * computes the affected tiles from the caster's current facing and the target tile, and hands them
 * to AttackHelper.DoFlameAttack with damage taken from the skill data.
 */
using GarroTix.NetworkedCombatSystem;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using System.Linq;
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
[Serializable]
public class FuryOfSalamandersAction : BaseAction, ISerializable 
{
	protected FuryOfSalamandersAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public FuryOfSalamandersAction(SHUnit unit, SHTileModel tile) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		tileId = tile.Id;
	}

	private int unitId = -1;
	private int tileId = -1;

	//skill data
	[NonSerialized]
	private static SkillData _skillData;

	#region Skill Static Members

	public static SkillData GetSkillData()
	{
		if(_skillData == null)
		{
			_skillData = SkillDataLoader.Instance.GetSkill(nameof(SkillID.FuryOfTheSalamander));
		}
		return _skillData;
	}

	public static int GetPsiCost()
	{
		return GetSkillData().PSICost;
	}

	#endregion

	/// <summary>
	/// Always returns Flamer2, and GetAreaTiles uses it, so the area is computed from the same
	/// template wherever it is requested.
	/// </summary>
	public static FireTemplateId GetFireTemplate()
	{
		return FireTemplateId.Flamer2;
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

		if(unit.PsiPoints < GetPsiCost())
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
		SHTileModel tile = SHModel.Instance.GetTile(tileId);
		AttackEvent attackEvent = new AttackEvent(unit, null, tile, false, -1);
		attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, nameof(FuryOfSalamandersEventSubview), GetType().Name);

		List<SHTileModel> areaTiles = GetAreaTiles(unit, tile).Cast<SHTileModel>().ToList();
		// Line of fire is ignored, doors are never destroyed, and the flame type is
		// NormalSalamaders.
		AttackHelper.DoFlameAttack(attackEvent, areaTiles, unit, tile, /*ignoreLof*/true, FlameType.NormalSalamaders, GetSkillData().Damage, global::WeaponKitStatsBase.DestroyDoorsMode.Never);

		// Unlike the other psychic attacks here, the cost is charged and the event is added even
		// with no targets; only the achievement message depends on Targets being non-empty.
		unit.PsiPoints -= GetPsiCost();
		unit.PsiPowerUsed = true;
		resultEvents.Add(attackEvent);

		if(attackEvent.Targets.Count > 0)
		{
			Game.Model.Achievements.AchievementsHelper.SendAttackMessage(attackEvent);
		}
	}

	public static ArrayList GetAreaTiles(SHUnit unit, SHTileModel targetTile)
	{
		FireTemplateId template = GetFireTemplate();
		// The shape depends on unit.Direction at the moment of the call, so two calls give the
		// same tiles only while the caster keeps the same facing.
		return AttackHelper.GetAffectedFlamerTiles(unit, unit.Direction, targetTile, template);
	}

	public override bool IsUndoable()
	{
		return true;
	}
}
}
