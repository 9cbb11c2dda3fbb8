/*
 * Moves the current unit along the ladder it stands on, going to the tile above if there is one,
 * else the tile below. It is available when the unit is not free, the destination can take a unit,
 * and the unit has the AP cost. PerformAction pans the overview camera to the destination and
 * sends an SHMoveAction without a turn.
 */
using System.Collections;

using GarroTix.NetworkedCombatSystem;
using Game.Model.Actions;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model.Phases;

public class UseLadderActionView : ActionView
{
	public UseLadderActionView ()
	{
	}

	public override bool IsAvaliable (params object[] args)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		if (unit.IsFree())
			return false;
		SHTileModel ladderTile = unit.SafeTile;
		if (!ladderTile.IsLadder())
			return false;
		// A tile above takes priority; the tile below is used only when there is none above.
		SHTileModel dest = ladderTile.UpTile ?? ladderTile.DownTile;
		if (!dest.CanPlaceUnit())
			return false;
		// A Faction1 unit needs 2 AP to climb and any other unit needs 1, so a Faction1 unit with
		// 1 AP cannot use the ladder.
		int apCost = (unit.Faction == UnitFaction.Faction1) ? 2 : 1;
		if (unit.AP < apCost)
			return false;
		return true;
	}

	public override void SelectAction (params object[] args)
	{
	}

	void SelectTiles() {
	}
	
	public override void PerformAction (Hashtable actionData)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		SHTileModel ladderTile = unit.SafeTile;
		SHTileModel dest = ladderTile.UpTile ?? ladderTile.DownTile;
		CameraManager.Instance.OverviewCamera.PanTo(dest.View.GetObjectPosition(), false);
		ActionManager.Instance.PerformAction(new SHMoveAction(unit, dest, TurnType.None));
	}

	public override bool CanDefault ()
	{
		return false;
	}

	public override bool IsImmediate()
	{
		return true;
	}
}
