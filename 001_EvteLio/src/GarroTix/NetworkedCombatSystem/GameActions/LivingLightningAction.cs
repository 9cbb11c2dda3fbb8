/*
 * Resolves a chained psychic attack that jumps from a chosen unit to further units. Execute runs
 * the librarian, psi-point and per-turn checks and rolls how many units the chain may reach. It
 * then loops: willpower-test the current unit, record it, and ask FindNextTarget for the nearest
 * untouched unit with line of sight from it. Cost is charged whenever the checks pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem.GameActions
{
[System.Serializable]
public class LivingLightningAction : BaseAction, ISerializable 
{
	protected LivingLightningAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public LivingLightningAction(SHUnit unit, SHTileModel tile) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		tileId = tile.Id;
	}

	private int unitId = -1;
	private int tileId = -1;

	public static readonly int TargetsNumberMin = 2;
	public static readonly int TargetsNumberMax = 4;
	/// <summary>
	/// Penalty for the first test, raised by TargetPenaltyIncrease per hop; with four targets the
	/// tests use -20, -10, 0 and 10.
	/// </summary>
	public static readonly int FirstTargetPenalty = -20;
	public static readonly int TargetPenaltyIncrease = 10;

	/// <summary>
	/// Scans alive Faction2 units and skips free units, the current target, Broodlords and units
	/// already hit; it returns null when none qualifies, which ends the chain.
	/// </summary>
	private SHUnit FindNextTarget(SHUnit target, List<SHUnit> hitTargets)
	{
		ArrayList units = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction2);

		SHUnit nearestUnit = null;
		int distance = int.MaxValue;

		SHTileModel targetTile = target.SafeTile;

		Dictionary<int, bool> lofData = new Dictionary<int, bool>();

		foreach(SHUnit unit in units)
		{
			if(unit.IsFree()) continue;
			if(unit == target) continue;

			if (unit.ClassID == UnitClassID.Broodlord) continue; // broodlord has immunity from psychic attacks

			if(hitTargets.Contains(unit)) continue;

			SHTileModel testTile = unit.SafeTile;
			int rng = testTile.Distance(targetTile);

			// The strict comparison keeps the first unit found among equally distant ones, and the
			// line-of-sight check runs only for closer candidates, with lofData reused across the
			// scan.
			if(rng >= distance) continue;
			if(!ActionHelper.SHLoSCheck(targetTile, testTile, null, ref lofData)) continue;

			distance = rng;
			nearestUnit = unit;
		}
		return nearestUnit;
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

		if(unit.PsiPoints < GameConstants.LivingLightningPsiCost)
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
		attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, nameof(LivingLightningEventSubview), GetType().Name);

		SHUnit firstTarget = tile.Unit;

		// Random.Next excludes its upper bound, so adding 1 yields 2, 3 or 4 targets.
		int targetsCount = Combat.Random.Next(TargetsNumberMin, TargetsNumberMax + 1);
		SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_LIVINGLIGHTNING_ROLLEDD3P1"), targetsCount));

		int gotTargets = 0;
		int penalty = FirstTargetPenalty;

		List<SHUnit> hitTargets = new List<SHUnit>();
		// The loop stops when the chain reaches targetsCount or no next unit is found; if the
		// chosen tile holds no unit, it does not run at all.
		while(firstTarget != null && gotTargets < targetsCount)
		{
			int rollWillpower;
			int diceFaceWillpower;
			bool unitFaintedWillpower = firstTarget.FailedWillpowerTest(penalty, out rollWillpower, out diceFaceWillpower);

			if(unitFaintedWillpower)
			{
				AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, firstTarget, false);
			}
			else
			{
				attackEvent.AddTarget(firstTarget, /*targetHit=*/false);
			}

			gotTargets++;
			penalty += TargetPenaltyIncrease;

			hitTargets.Add(firstTarget);
			firstTarget = FindNextTarget(firstTarget, hitTargets);
		}

		unit.PsiPoints -= GameConstants.LivingLightningPsiCost;
		unit.PsiPowerUsed = true;
		resultEvents.Add(attackEvent);
	}

	public override bool IsUndoable()
	{
		return true;
	}
}
}
