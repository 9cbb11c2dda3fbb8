using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Abilities in Mission 1 from the start: the space wolves' librarian (squad 2's leader) swapped into squad 1 at the hub,
/// deployed on 22 facing the corridor; in a marines' turn with a genestealer in sight it opens its psychic powers from the radial menu,
/// casts Smite on a tile the view highlights (4 psi points spent, the psychic attack played) and then prays (psi points back).</summary>
public class AbilitiesTests
{
	static readonly string[] ToDeployWithLibrarian = new[] { "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click SpaceWolvesButton",
		"click Normal", "wait 3", "click Reserve1", "click Unit1", "wait 1", "click Unit6SwapButton", "wait 1", "click 3 CampaignButton", "wait 1",
		"click SinOfDamnation", "click ConfirmButton", "wait 1" }.Concat(PlayMissionTests.ToDeploy.SkipWhile(c => c != "click Mission1/StoryMission(Clone)")).ToArray();

	static int Psi(string output) => int.Parse(Regex.Match(output.Substring(output.LastIndexOf("> show")), @"unit 1001 .*\(Librarian, .* psi (\d+)/").Groups[1].Value);

	/// <summary>Rounds (at most four) of ending the turn and opening the librarian's psychic powers until Smite is offered, cast on a tile its view
	/// highlights (4 psi points spent, the psychic attack played); the smite's output, or null.</summary>
	static string Smite(PlayMissionTests.Session s)
	{
		string smite = null;
		for (int round = 0; round < 4 && smite == null; round++)
		{
			string menu = s.Send("key T", "click YesButton", "wait 60", "click Squad1/Unit 1", "click PSI", "wait 1", "show");
			Assert.Contains("unit 1001 ", menu);
			// no psi list while the librarian has no AP left (or fell in the genestealers' turn): the next round
			if (!menu.Substring(menu.LastIndexOf("> show")).Contains("button 1: Smite")) continue;
			StartTests.AssertInOrder(menu.Substring(menu.LastIndexOf("> show")), "button 0: Prayer", "button 1: Smite (4 Psi)", "button 2: Force barrier (2 Psi)");
			if (menu.Contains("button 1: Smite (4 Psi) [inactive]")) continue;
			string view = s.Send("click 1", "wait 1", "show");
			string tile = Regex.Match(view, @"action SmiteActionView: tiles (\d+)").Groups[1].Value;
			if (tile.Length == 0) continue; // no target in reach this turn
			smite = s.Send("click tile " + tile, "click tile " + tile, "wait 6", "show");
			StartTests.AssertInOrder(smite, "last action SmiteAction: AttackEvent", "attack by 1001 with  on tile " + tile + ": ");
			Assert.Equal(Psi(view) - 4, Psi(smite));
			Assert.Contains("AttackEvent (AttackEventView", smite);
		}
		return smite;
	}

	/// <summary>A game with the librarian deployed in which Smite was cast, in at most three games (the librarian may fall before a genestealer
	/// comes in reach); the session and the smite's output.</summary>
	static string SmiteInAGame(out PlayMissionTests.Session session)
	{
		for (int game = 0; ; game++)
		{
			session = new PlayMissionTests.Session();
			session.Send(ToDeployWithLibrarian.Concat(PlayMissionTests.DeployFacingEast).ToArray());
			string smite = Smite(session);
			if (smite != null || game == 2) return smite;
			session.Dispose();
		}
	}

	[Fact]
	public void ALibrarianSmitesAChosenTargetThenPrays()
	{
		string smite = SmiteInAGame(out PlayMissionTests.Session game);
		using var s = game;
		Assert.NotNull(smite);
		// Prayer costs 4 AP (the marines' AP comes from rolls): it is offered once the smite left the points below their maximum
		if (PlayMissionTests.Session.Units(smite)[1001].AP < 4) return;
		string prayer = s.Send("click PSI", "wait 1", "show", "click 0", "wait 4", "show");
		StartTests.AssertInOrder(prayer, "button 0: Prayer", "button 1: Smite (4 Psi) [inactive]", "> click 0", "last action PrayerAction: PrayerEvent");
		Assert.True(Psi(prayer) > Psi(smite));
	}

	/// <summary>The librarian's second power: in the first turn the librarian raises a force barrier on a tile its view highlights (2 psi points spent,
	/// the barrier on the board, the tile no longer open to moves; gone from the board once the turns go on; the attack list then shows no psi
	/// cost); Smite in a later turn (one power a turn; at most three games).</summary>
	[Fact]
	public void AForceBarrierOnAChosenTileThenSmiteTheNextTurn()
	{
		for (int game = 0; ; game++)
		{
			using var s = new PlayMissionTests.Session();
			string menu = s.Send(ToDeployWithLibrarian.Concat(PlayMissionTests.DeployFacingEast).Concat(new[] { "click PSI", "wait 1", "show" }).ToArray());
			StartTests.AssertInOrder(menu.Substring(menu.LastIndexOf("> show")), "turn 2, Faction1 to play", "button 2: Force barrier (2 Psi)\n");
			string view = s.Send("click 2", "wait 1", "show");
			Assert.Matches(@"action ForceBarrierActionView: tiles .*\b32\b", view);
			string barrier = s.Send("click tile 32", "click tile 32", "wait 4", "show");
			StartTests.AssertInOrder(barrier, "last action ForceBarrierAction: ForceBarrierEvent", "force barrier ", " tile 32", "action MoveActionView");
			Assert.Equal(Psi(menu) - 2, Psi(barrier));
			Assert.DoesNotMatch(@"action MoveActionView: .*\b32\b", barrier);
			// the weapons, listed next on the buttons the powers had, carry no psi cost
			string attack = s.Send("click Attack", "wait 1", "show");
			StartTests.AssertInOrder(attack, "button 0: Storm bolter (1 AP)", "button 1: Force axe (1 AP)");
			Assert.DoesNotContain("Psi)", attack);
			string smite = Smite(s);
			// the barrier is cleared when the mission phase ends: the boards after the turn ends list it no more, with no error
			string later = s.All.ToString().Substring(s.All.ToString().IndexOf("> key T"));
			Assert.DoesNotContain("  force barrier ", later);
			Assert.DoesNotContain("wrong id", later);
			if (smite == null && game < 2) continue;
			Assert.NotNull(smite);
			return;
		}
	}

	/// <summary>Mission 2 (open once Mission 1 is won) with its static squad deployed: the apothecary on 31 facing the assault marine on 30, the
	/// sergeant on 21 facing the vital component on 22, the ranged marine on 23 (the console's action zone), the heavy marine on 20.</summary>
	static readonly string[] ToMission2 = EndgameTests.Win.Concat(new[] { "click Mission2/StoryMission(Clone)", "click ConfirmButton", "wait 3", "click PlayButton",
		"wait 2", "click ConfirmButton", "wait 10", "click tile 31", "wait 1", "click tile 31", "click tile 31", "click tile 30", "wait 1", "click Squad1/Unit 2",
		"click tile 21", "wait 1", "click tile 21", "click tile 21", "click tile 22", "wait 1", "click Squad1/Unit 3", "click tile 30", "click Squad1/Unit 4",
		"click tile 23", "click Squad1/Unit 5", "click tile 20", "wait 2", "click Squad1/Unit 1", "show" }).ToArray();

	/// <summary>The apothecary leads Mission 2's squad (its skills button in the radial menu); the genestealers' first turn stuns the assault
	/// marine (the level's trigger), and the apothecary revives it from the radial menu's Revive on the tile its view highlights (1 AP). At most
	/// three games (the apothecary may fall first).</summary>
	[Fact]
	public void TheApothecaryRevivesAStunnedMarine()
	{
		for (int game = 0; ; game++)
		{
			using var s = new PlayMissionTests.Session();
			string deployed = s.Send(ToMission2);
			StartTests.AssertInOrder(deployed.Substring(deployed.LastIndexOf("> show")), "board SinOfDamnation_SE/Mission 2", "unit 1001 Apothecary (Apothecary, Faction1) tile 31 facing West",
				"unit 1003 ", " tile 30 ", "button PSI: Apothecary skills");
			string fallen = s.Send("key T", "click YesButton", "wait 60", "click Squad1/Unit 1", "show");
			var units = PlayMissionTests.Session.Units(fallen);
			if ((units[1001].Dead || units[1003].Dead) && game < 2) continue;
			StartTests.AssertInOrder(fallen.Substring(fallen.LastIndexOf("> show")), "unit 1003 ", " tile 30 ", " AP 0 unconscious", "button Revive: Revive");
			string revived = s.Send("click Revive", "wait 1", "show", "click tile 30", "wait 1", "click tile 30", "wait 3", "show");
			StartTests.AssertInOrder(revived, "action UnitReviveActionView: tiles 30", "> click tile 30", "last action ReviveAction: UnitRevivedEvent");
			Assert.DoesNotContain("unconscious", revived.Substring(revived.LastIndexOf("> show")));
			Assert.Equal(units[1001].AP - 1, PlayMissionTests.Session.Units(revived)[1001].AP);
			return;
		}
	}

	/// <summary>In Mission 2 the sergeant walks onto the vital component (picked up), passes it from the radial menu to the ranged marine it
	/// faces, who fits it into the console from the action zone's button: the level's trigger sets the third objective. The sergeant's AP come
	/// from rolls: a new game (at most three) until it has the two it needs.</summary>
	[Fact]
	public void AnObjectPickedUpPassedAndUsedInTheActionZone()
	{
		for (int game = 0; ; game++)
		{
			using var s = new PlayMissionTests.Session();
			string deployed = s.Send(ToMission2.Concat(new[] { "click Squad1/Unit 2", "show" }).ToArray());
			StartTests.AssertInOrder(deployed.Substring(deployed.LastIndexOf("> show")), "unit 1002 Sergeant (Sergeant, Faction1) tile 21 facing East",
				"object 1006 VitalComponent tile 22", "3. Bring the vital component to the console: 0 of 1 used");
			if (PlayMissionTests.Session.Units(deployed)[1002].AP < 2 && game < 2) continue;
			string picked = s.Send("click tile 22", "click tile 22", "click tile 22", "wait 3", "show");
			StartTests.AssertInOrder(picked, "last action SHMoveAction: MoveOKEvent", "unit 1002 Sergeant (Sergeant, Faction1) tile 22 facing East AP ", " carries VitalComponent",
				"button PassObject: Pass the object");
			Assert.DoesNotContain("object 1006", picked);
			string passed = s.Send("click PassObject", "wait 3", "show");
			StartTests.AssertInOrder(passed, "last action PassObjectAction: ActionOKEvent", "unit 1004 Marine (RangedMarine, Faction1) tile 23 ", " carries VitalComponent");
			Assert.DoesNotMatch("unit 1002 .* carries", passed);
			string used = s.Send("click Squad1/Unit 4", "show", "click ActionZone", "wait 3", "show");
			StartTests.AssertInOrder(used, "button ActionZone: Fit the vital component into the console (1 AP)", "> click ActionZone", "last action CustomAction: ActionOKEvent",
				"3. Bring the vital component to the console: 1 of 1 used", "button ActionZone: Fit the vital component into the console (1 AP) [inactive]");
			Assert.DoesNotContain("carries", used.Substring(used.LastIndexOf("> show")));
			return;
		}
	}

	/// <summary>A Blood Angels game (their first-level kits: the assault marine's sentry gun, the ranged marines' servo skull) deployed facing the
	/// corridor: the sergeant on 21, the assault marine (1008) on 22, the ranged 1006 on 31, the heavy marine on 30; the assault marine selected.</summary>
	static readonly string[] ToKits = PlayMissionTests.ToDeploy.Select(c => c == "click UltraMarinesButton" ? "click BloodAngelsButton" : c).Concat(new[] {
		"click tile 21", "wait 1", "click tile 21", "click tile 21", "click tile 22", "wait 1", "click Squad1/Unit 5", "click tile 22", "wait 1", "click tile 22",
		"click tile 22", "click tile 23", "wait 1", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31", "wait 1", "click tile 31",
		"click tile 31", "click tile 32", "wait 1", "click Squad1/Unit 2", "click tile 30", "wait 2", "click Squad1/Unit 5" }).ToArray();

	/// <summary>The assault marine's sentry gun from the radial menu's equipment, placed on a tile its view highlights (an overwatch object
	/// on the board); the ranged marine's servo skull sent to the tile it faces, scanning 8 tiles (no genestealer there stays hidden); the alien turns until the sentry's heavy bolter fires at a
	/// genestealer (at most three).</summary>
	[Fact]
	public void ASentryGunPlacedFiresInTheAlienTurnAndAServoSkullSent()
	{
		using var s = new PlayMissionTests.Session();
		string view = s.Send(ToKits.Concat(new[] { "click Equipment", "wait 1", "show", "click 0", "wait 1", "show" }).ToArray());
		StartTests.AssertInOrder(view, "button 0: Sentry gun (1 AP)", "> show", "action ActivateItemActionView: tiles 23 24 33 34");
		string sentry = s.Send("click tile 24", "wait 1", "click tile 24", "wait 3", "show");
		StartTests.AssertInOrder(sentry, "last action ActivateItemAction: ObjectUnitActivatedEvent", "object 1009 TarantulaSentryGun tile 24 facing East overwatch");
		Assert.Equal(PlayMissionTests.Session.Units(view)[1008].AP - 1, PlayMissionTests.Session.Units(sentry)[1008].AP);
		string skull = s.Send("click Squad1/Unit 4", "click Equipment", "wait 1", "show", "click 0", "wait 1", "show", "click tile 32", "wait 1", "click tile 32", "wait 3", "show");
		StartTests.AssertInOrder(skull, "button 0: Servo skull (1 AP)", "action ActivateItemActionView: tiles 32", "> click tile 32",
			"last action ActivateItemAction: ObjectUnitActivatedEvent", "object 1005 ServoSkullScanner tile 32 facing East scanning 8 tiles", "object 1009 TarantulaSentryGun tile 24");
		string fired = null;
		for (int turn = 0; turn < 3 && fired == null; turn++)
		{
			string alien = s.Send("key T", "click YesButton", "wait 60", "show");
			// the skull's scan (8 tiles from 32: the whole corridor and side room) leaves no genestealer on the board hidden: noted at least
			Assert.DoesNotMatch(@"unit 2\d+ .*tile \d+ .* hidden", alien.Substring(alien.LastIndexOf("> show")));
			if (alien.Substring(alien.LastIndexOf("> show")).Contains("Heavy bolter: Rolled ")) fired = alien;
		}
		Assert.NotNull(fired);
	}

	/// <summary>The proximity mine (the Blood Angels sergeant's first-level kit): deployed on 22 facing the corridor, the sergeant sets it on 23,
	/// the tile its view offers (1 AP); armed from the next turn, it blasts when a genestealer comes next to it in an alien turn (at most three):
	/// its attack played, the mine gone from the board.</summary>
	[Fact]
	public void AProximityMineBlastsInTheAlienTurn()
	{
		using var s = new PlayMissionTests.Session();
		string view = s.Send(PlayMissionTests.ToDeploy.Select(c => c == "click UltraMarinesButton" ? "click BloodAngelsButton" : c).Concat(PlayMissionTests.DeployFacingEast)
			.Concat(new[] { "click Equipment", "wait 1", "show", "click 0", "wait 1", "show" }).ToArray());
		StartTests.AssertInOrder(view, "unit 1001 ", "(Sergeant, Faction1) tile 22 facing East", "button 0: Frag mine (1 AP)", "> show", "action ActivateItemActionView: tiles 23\n");
		string mine = s.Send("click tile 23", "wait 1", "click tile 23", "wait 3", "show");
		StartTests.AssertInOrder(mine, "last action ActivateItemAction: ObjectUnitActivatedEvent", "object 1002 ProximityMineFrag tile 23");
		Assert.Equal(PlayMissionTests.Session.Units(view)[1001].AP - 1, PlayMissionTests.Session.Units(mine)[1001].AP);
		string blast = null;
		for (int turn = 0; turn < 3 && blast == null; turn++)
		{
			string alien = s.Send("key T", "click YesButton", "wait 60", "show");
			if (alien.Contains("AttackEvent (AttackEventView ") && Regex.IsMatch(alien, @"s\): attack by 1002 with  on tile 23: ")) blast = alien.Substring(alien.LastIndexOf("> show"));
		}
		Assert.NotNull(blast);
		Assert.DoesNotContain("object 1002 ", blast);
	}

	/// <summary>The flamer: the Blood Angels' heavy marine takes the heavy flamer at the hub (its wargear), deployed on 22 facing the corridor it
	/// burns a tile its attack view highlights (2 AP): the flames on the board.</summary>
	[Fact]
	public void TheHeavyFlamerBurnsATile()
	{
		string[] hub = NewGameTests.ToHub.Select(c => c == "click UltraMarinesButton" ? "click BloodAngelsButton" : c).ToArray();
		using var s = new PlayMissionTests.Session();
		string view = s.Send(hub.Concat(new[] { "click Unit2", "wait 1", "click Slot1", "wait 1", "click Item2", "wait 1", "click 6 MissionsButton", "wait 1" })
			.Concat(PlayMissionTests.ToDeploy.Skip(hub.Length)).Concat(new[] { "click tile 21", "click Squad1/Unit 2", "click tile 22", "wait 1", "click tile 22",
			"click tile 22", "click tile 23", "wait 1", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5",
			"click tile 30", "wait 2", "click Squad1/Unit 2", "click Attack", "wait 1", "show", "click 0", "wait 1", "show" }).ToArray());
		StartTests.AssertInOrder(view, "unit 1003 ", "(HeavyMarine, Faction1) tile 22 facing East", "button 0: Heavy flamer (2 AP)", "> show",
			"action ActivateItemActionView: tiles 23 24 25");
		string burnt = s.Send("click tile 25", "wait 1", "click tile 25", "wait 4", "show");
		StartTests.AssertInOrder(burnt, "input: UserInput", "last action ActivateItemAction: AttackEvent", "attack by 1003 with Heavy flamer on tile 25", "flames on tiles 25 (Normal)");
		Assert.Equal(PlayMissionTests.Session.Units(view)[1003].AP - 2, PlayMissionTests.Session.Units(burnt)[1003].AP);
	}

	/// <summary>A mistake: the sentry gun's view refuses a tile it does not highlight (the sergeant's): the click drops the kit's view, nothing is
	/// placed, no AP is spent.</summary>
	[Fact]
	public void Mistake_AKitOnARefusedTileIsRefused()
	{
		using var s = new PlayMissionTests.Session();
		string view = s.Send(ToKits.Concat(new[] { "click Equipment", "wait 1", "click 0", "wait 1", "show" }).ToArray());
		Assert.Contains("action ActivateItemActionView: tiles 23 24 33 34", view);
		string refused = s.Send("click tile 21", "wait 1", "click tile 21", "wait 2", "show");
		string board = refused.Substring(refused.LastIndexOf("> show"));
		Assert.DoesNotContain("ActivateItemAction", board);
		Assert.DoesNotContain("object 1009", board);
		Assert.Equal(PlayMissionTests.Session.Units(view), PlayMissionTests.Session.Units(refused));
	}

	static Dictionary<int, int> CP(string output) => Regex.Matches(output.Substring(output.LastIndexOf("> show")).Split("  command points ")[1].Split('\n')[0], @"(\d+) CP (\d+)")
		.ToDictionary(m => int.Parse(m.Groups[1].Value), m => int.Parse(m.Groups[2].Value));

	/// <summary>In the marines' turn the squad's command points are shown; attacks are played until one fails (at most six), then the squad panel's
	/// re-roll asks for the command points again: the RetryCPAction regenerates them, back to those the turn began with (nobody moved).</summary>
	[Fact]
	public void AFailedRollThenTheCommandPointsReRolled()
	{
		using var s = new PlayMissionTests.Session();
		string start = s.Send(PlayMissionTests.ToDeploy.Concat(PlayMissionTests.DeployFacingEast).Concat(new[] { "key T", "click YesButton", "wait 60", "show" }).ToArray());
		Dictionary<int, int> turn = CP(start);
		Assert.NotEmpty(turn);
		string attack = null;
		for (int i = 0; i < 6 && (attack == null || !attack.Contains(": miss")); i++) attack = PlayMissionTests.Attack(s, false, false) ?? attack;
		Dictionary<int, int> spent = CP(s.Send("show"));
		Assert.All(spent, m => Assert.True(m.Value <= turn[m.Key]));
		string reroll = s.Send("click rerollButton", "wait 2", "show");
		StartTests.AssertInOrder(reroll, "> click rerollButton", "last action RetryCPAction: CommandPointsGeneratedEvent");
		Assert.Equal(turn.Where(m => spent.ContainsKey(m.Key)), CP(reroll).Where(m => spent.ContainsKey(m.Key)));
	}

	/// <summary>A mistake: a second Smite in the turn (the power used, the points spent) is offered inactive; clicking it is refused and nothing changes.</summary>
	[Fact]
	public void Mistake_APowerWithoutThePointsIsRefused()
	{
		string smite = SmiteInAGame(out PlayMissionTests.Session game);
		using var s = game;
		Assert.NotNull(smite);
		string refused = s.Send("click PSI", "wait 1", "show", "click 1", "wait 2", "show");
		// the psi list is offered while the librarian has AP left; where it shows, Smite is inactive
		Assert.DoesNotMatch(@"button 1: Smite \(4 Psi\)\r?\n", refused);
		StartTests.AssertInOrder(refused.Substring(refused.LastIndexOf("> show")), "last action SmiteAction: AttackEvent");
		Assert.DoesNotContain("action SmiteActionView", refused.Substring(refused.LastIndexOf("> show")));
		Assert.Equal(Psi(smite), Psi(refused));
		Assert.Equal(PlayMissionTests.Session.Units(smite), PlayMissionTests.Session.Units(refused));
	}
}
