/*
 * Places a force barrier object on a chosen tile for a librarian. Execute runs the librarian,
 * psi-point and once-per-turn checks. Because placing a barrier needs no target, it then charges
 * GameConstants.ForceBarrierPsiCost with no further condition and reports the placement through a
 * ForceBarrierEvent.
 */
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
[System.Serializable]
public class ForceBarrierAction : BaseAction, ISerializable 
{
	protected ForceBarrierAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public ForceBarrierAction(SHUnit unit, SHTileModel tile) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		tileId = tile.Id;
	}

	private int unitId = -1;
	private int tileId = -1;

	public static readonly int PlaceRange = 6;

	public override void Execute()
	{
		SHUnit unit = SHModel.Instance.GetUnit(unitId);

		if(unit.ClassID != UnitClassID.Librarian)
		{
			Debug.LogError("Only librarian can use psi-powers !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		if(unit.PsiPoints < GameConstants.ForceBarrierPsiCost)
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
		unit.PsiPoints -= GameConstants.ForceBarrierPsiCost;
		unit.PsiPowerUsed = true;

		SHTileModel tile = SHModel.Instance.GetTile(tileId);

		ForceBarrier barrier = new ForceBarrier();
		// The barrier is registered with both the model and the tile. Its facing is set from
		// GameUnit.RandomDirection after registration, and a localized title and description are
		// written to the game log.
		SHModel.Instance.AddLevelObject(barrier);
		tile.AddLevelObject(barrier);
		barrier.Direction = GameUnit.RandomDirection;
		SHModel.Instance.GameLogMessage("[ffffff]" + Localizer.GetText("GAME_TEXT_FORCEBARRIER") + "[-]\n  " + Localizer.GetText("GAME_TEXT_FORCEBARRIER_DESC"));

		ForceBarrierEvent ev = new ForceBarrierEvent(unit, barrier);
		resultEvents.Add(ev);
	}

	public override bool IsUndoable()
	{
		return true;
	}
}
}
