/*
 * Resolves a librarian's psychic storm in one of two modes chosen at construction. Execute applies
 * the librarian, psi-point and once-per-turn checks, tags the AttackEvent with the mode, then
 * either tests the single unit on the chosen tile against willpower or tests each enemy on game
 * tiles within AreaRange against toughness. Psi cost and range come from lazily cached skill data
 * shared by all instances.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
[Serializable]
public class DarkAngelsStormAction : BaseAction, ISerializable 
{
	protected DarkAngelsStormAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public DarkAngelsStormAction(SHUnit unit, SHTileModel tile, PsychicAttackType attack) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		tileId = tile.Id;
		this.attack = attack;
	}

	private int unitId = -1;
	private int tileId = -1;

	public static readonly int AreaRange = 3;
	public static readonly int TargetTestPenalty = 0;
	public static readonly int AreaTestPenalty = 0;

	/// <summary>
	/// Kept with the action's serialized state, so the mode passed to the constructor selects the
	/// branch taken in Execute.
	/// </summary>
	private PsychicAttackType attack = PsychicAttackType.Target; //must be assigned during constructor!

	/// <summary>
	/// Static cache filled on the first GetSkillData call and reused by every instance afterwards.
	/// </summary>
	[NonSerialized]
	private static SkillData _skillData;

	private void PerformTargetAttack(AttackEvent attackEvent, SHTileModel tile)
	{
		// Unlike the area mode, the unit on the chosen tile is tested without any enemy or
		// Broodlord check.
		SHUnit unit = tile.Unit;

		int rollWillpower;
		int diceFaceWillpower;
		bool unitFaintedWillpower = unit.FailedWillpowerTest(TargetTestPenalty, out rollWillpower, out diceFaceWillpower);

		if(unitFaintedWillpower)
		{
			AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, unit, false);
		}
		else
		{
			attackEvent.AddTarget(unit, /*targetHit=*/false);
		}
	}

	private void PerformAreaAttack(AttackEvent attackEvent, SHTileModel targetTile)
	{
		ArrayList areaTiles = GetAreaTiles(targetTile);

		foreach(SHTileModel tile in areaTiles)
		{
			if(tile.IsEmpty()) continue;

			SHUnit unit = tile.Unit;
			if(!unit.IsEnemy(attackEvent.Attacker)) continue;

			if(unit.ClassID == UnitClassID.Broodlord) continue; // broodlord has immunity from psychic attacks

			int rollToughness;
			int diceFaceToughness;
			// Area mode uses a toughness test instead of willpower; on failure the unit's tile is
			// set to normal flame with the attacker's id before the unit is killed.
			bool unitFaintedToughness = unit.FailedToughnessTest(AreaTestPenalty, out rollToughness, out diceFaceToughness);

			if(unitFaintedToughness)
			{
				unit.SafeTile.SetTileFlamed(FlameType.Normal, attackEvent.Attacker.Id);
				AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, unit, false);
			}
			else
			{
				attackEvent.AddTarget(unit, /*targetHit=*/false);
			}
		}
	}

	#region Skill Static Members

	public static SkillData GetSkillData()
	{
		if(_skillData == null)
		{
			_skillData = SkillDataLoader.Instance.GetSkill(nameof(SkillID.DarkAngelsStorm));
		}
		return _skillData;
	}

	public static int GetPsiCost()
	{
		return GetSkillData().PSICost;
	}

	public static int GetAttackRange()
	{
		return GetSkillData().Range;
	}

	#endregion
   
	#region BaseAction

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
		attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, nameof(DarkAngelsStormEventSubview), GetType().Name);

		attackEvent.SetPsychicType(attack);

		if(attack == PsychicAttackType.Target)
		{
			PerformTargetAttack(attackEvent, tile);
		}
		else
		{
			PerformAreaAttack(attackEvent, tile);
		}

		// Cost and the per-turn flag apply only if at least one target was recorded; otherwise the
		// action produces no event and the caster keeps its points.
		if(attackEvent.Targets.Count > 0)
		{
			unit.PsiPoints -= GetPsiCost();
			unit.PsiPowerUsed = true;
			resultEvents.Add(attackEvent);

			Game.Model.Achievements.AchievementsHelper.SendAttackMessage(attackEvent);
		}
	}
	#endregion

	#region General Static Methods

	/// <summary>
	/// Static so callers can compute the area on their own; AreaRange here is 3, and only tiles
	/// with IsGame true are kept.
	/// </summary>
	public static ArrayList GetAreaTiles(SHTileModel targetTile)
	{
		ArrayList targets = new ArrayList();

		ArrayList tilesInBoxRange = SHModel.Instance.GetTilesInBoxRange(targetTile, DarkAngelsStormAction.AreaRange);
		foreach(SHTileModel tmpTile in tilesInBoxRange)
		{
			if(!tmpTile.IsGame) continue;

			targets.Add(tmpTile);
		}
		return targets;
	}

	#endregion

	public override bool IsUndoable()
	{
		return true;
	}
}
}
