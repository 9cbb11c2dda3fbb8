// The renderer's stand-in for the game scene: what the board view shows, as text (the turn, the units with side, tile,
// facing, AP and state (a genestealer hidden or only noted), the blips, the doors, and the tiles the current action highlights).
using System.Collections;
using System.IO;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Writes the board as text lines and ends by handing the same writer to BoardViews.Show, so the
/// camera view, lurk zones, played events, sounds and the mission's outcome follow the board's
/// lines.
/// </summary>
static class BoardText
{
	public static void Show(TextWriter output)
	{
		SHModel model = SHModel.Instance;
		// With no turn controller, the null-conditional reads leave the header at "turn 0" with no
		// side named to play.
		Player player = Combat.TurnController?.GetCurrentPlayer();
		output.WriteLine("board " + model.LevelName + ": " + model.State + ", turn " + (Combat.TurnController?.TurnsCount ?? 0)
			+ (player != null ? ", " + player.Faction + " to play" : ""));
		// Only the event the EventManager plays now is named here; events a unit still plays after
		// its view handed them over show up in BoardViews' played list instead.
		IResultEvent playing = EventManager.Instance != null ? EventManager.Instance.GetCurrentEvent() : null;
		output.WriteLine("  input: " + StateManager.State + (playing != null ? ", playing " + playing.GetType().Name : ""));
		// the last action the model performed and the result events its views played (or play)
		IAction last = Combat.ActionResolver?.CurrentAction;
		if (last != null)
		{
			output.WriteLine("  last action " + last.GetType().Name + ": " + string.Join(" ", Combat.ActionResolver.ResultEvents.Select(e => e.GetType().Name)));
			// an attack's result as the renderer shows it: the rolls (the game log's lines since the action began), the targets hit, killed or defended, or a miss
			var rolls = model.GameLog.Skip(BoardViews.ActionLogStart).Where(l => l.Contains(": Rolled ")).Select(l => l.Substring(l.IndexOf(": Rolled ") + 2));
			foreach (AttackEvent attack in Combat.ActionResolver.ResultEvents.OfType<AttackEvent>())
				output.WriteLine("    " + Attack(attack) + " (" + string.Join("; ", rolls) + ")");
		}
		if (model.CurrentGameMode == GameMode.Endless && model.EndlessModel is EndlessModeModel e)
			output.WriteLine("  endless " + e.ProfileName + " seed " + e.FirstSeed + ", " + e.M + "x" + e.N + ": " + string.Join(", ", e.Pieces.Select(p => p.Id + " " + p.Definition.Name + " " + p.IPos + ":" + p.JPos + " " + p.Direction))
				+ "; exit tiles " + string.Join(" ", model.Zones.Where(z => z.Name.Contains("_ExitZone_")).SelectMany(z => z.Tiles).Select(t => t.Id)));
		if (CameraManager.Instance != null) output.WriteLine("  camera " + CameraManager.Instance.GetActiveCameraType());
		// Only units placed on a tile (SafeTileId 0 or more) or dead are listed, so units not yet
		// on the board stay out while the dead still show.
		foreach (SHUnit unit in model.Units.OfType<SHUnit>().Where(u => u.SafeTileId >= 0 || u.IsDead()))
		{
			SHWeapon weapon = unit.SelectedWeapon;
			// "exited" wins over "dead". Heat shows only for a weapon whose Overheat is above
			// zero, ammo only for one whose Ammo is above zero, psi only for librarians and
			// apothecaries, and the lowercased visibility only for Faction2 units that are not
			// Visible.
			string state = (unit.ExitedMap ? " exited" : unit.IsDead() ? " dead" : "") + (unit.Unconscious ? " unconscious" : "") + (unit.GetMissionItem() != null ? " carries " + unit.GetMissionItem().Id : "") + (unit.OverwatchMode ? " overwatch" : "") + (unit.GuardMode ? " guard" : "")
				+ (weapon != null && weapon.Overheat > 0 ? " heat " + weapon.Heat + "/" + weapon.Overheat : "")
				+ (weapon != null && weapon.Ammo > 0 ? " ammo " + weapon.LoadedAmmo + "/" + weapon.Ammo + " clips " + weapon.RemainClips : "")
				+ (unit.ClassID == UnitClassID.Librarian || unit.ClassID == UnitClassID.Apothecary ? " psi " + unit.PsiPoints + "/" + unit.MaxPsiPoints : "")
				+ (unit.Faction == UnitFaction.Faction2 && unit.Visibility != UnitVisibility.Visible ? " " + unit.Visibility.ToString().ToLowerInvariant() : "");
			string kind = unit.ClassID == UnitClassID.Blip ? "blip" : "unit";
			output.WriteLine("  " + kind + " " + unit.Id + " " + unit.Name + " (" + unit.ClassID + ", " + unit.Faction + ") tile " + unit.SafeTileId
				+ " facing " + unit.Direction + " AP " + unit.AP + state);
		}
		foreach (SHUnit o in model.ObjectUnits.OfType<SHUnit>().Where(u => u.SafeTileId >= 0))
			output.WriteLine("  object " + o.Id + " " + o.GetObjectId() + " tile " + o.SafeTileId + " facing " + o.Direction + (o.OverwatchMode ? " overwatch" : "")
				+ (o.SHID == UnitSHID.ServoSkullScanner ? " scanning " + o.PerceptionRange + " tiles" : ""));
		// Lists only living, placed Faction1 units; the line is written even when none qualify,
		// and then ends after "command points ".
		output.WriteLine("  command points " + string.Join(", ", model.Units.OfType<SHUnit>().Where(u => u.Faction == UnitFaction.Faction1 && u.SafeTileId >= 0 && !u.IsDead()).Select(u => u.Id + " CP " + u.CP)));
		// Level objects other than doors and force barriers that are not free are skipped; a
		// crashed door reads "destroyed" whatever its open flag says.
		foreach (LevelObject o in model.LevelObjects.Values)
			if (o is SHDoor door)
				output.WriteLine("  door " + o.Id + " tile " + o.Tile?.Id + (door.Crashed ? " destroyed" : door.Opened ? " open" : " closed"));
			else if (o is ForceBarrier && !o.IsFree()) output.WriteLine("  force barrier " + o.Id + " tile " + o.Tile?.Id);
		var flamed = model.Grid.Tiles.OfType<SHTileModel>().Where(t => t.Flamed).ToList();
		if (flamed.Count > 0) output.WriteLine("  flames on tiles " + string.Join(" ", flamed.Select(t => t.Id + " (" + t.FlameType + ")")));
		ActionView view = ActionManager.Instance is ActionManager actions ? actions.CurrentActionView : null;
		if (view != null)
		{
			ArrayList tiles = view.UsableTiles;
			// The highlighted tiles are deduplicated and ordered by id, so a tile listed twice in
			// UsableTiles prints once; entries that are not TileModels are dropped.
			output.WriteLine("  action " + view.GetType().Name + (tiles.Count > 0 ? ": tiles " + string.Join(" ", tiles.OfType<TileModel>().Select(t => t.Id).Distinct().OrderBy(i => i)) : ""));
		}
		BoardViews.Show(output);
	}

	/// <summary>An attack's result: by whom, with what, on which tile, hit or miss and what became of each target.</summary>
	public static string Attack(AttackEvent attack)
	{
		// "hit" when any target was killed or wounded, otherwise "miss", even if a target
		// defended; each target then takes the first of killed, defended, wounded or "not hit"
		// that holds, e.g. ", hit, unit 4 killed, unit 7 defended".
		return (attack.CloseAttack ? "melee" : "attack") + " by " + attack.Attacker?.Id + " with " + attack.Weapon?.Name + " on tile " + attack.TargetTile?.Id + ": "
			+ (attack.Targets.Any(t => t.Killed || t.Wounded) ? "hit" : "miss") + string.Concat(attack.Targets.Select(t => ", " + (t.IsDoor() ? "door " + t.Door.Id : "unit " + t.Unit.Id)
			+ (t.Killed ? " killed" : t.Defended ? " defended" : t.Wounded ? " wounded" : " not hit"))) + (attack.Jammed ? ", jammed" : "");
	}
}
