/*
 * Drives the level editor through typed commands on a private copy of the game's Resources folder,
 * then checks the printed `show` snapshots in order with StartTests' AssertInOrder. Each test gets
 * its folder from Fresh and runs the editor with RunProgram's "editor" start. Tests that run the
 * editor twice on one folder check that saved levels and pieces load back. One test reads a saved
 * piece through ModulesGroup with Resources.RootPath pointed at the copy, restoring it in a
 * finally block. The last test saves a level under Levels and plays it through the game's own
 * start.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>The level editor's jobs, each run from the program's editor start (its own scene list) by typed commands,
/// on a copy of the game's data so that saved levels and pieces stay in the test's folder.</summary>
public class EditorTests
{
	/// <summary>
	/// Copies every file under the game's Resources tree into a new temporary folder, keeping each
	/// relative path, and returns that folder. Editor saves then land in the copy and never in the
	/// shared data.
	/// </summary>
	static string Fresh()
	{
		string dir = Directory.CreateTempSubdirectory("editor").FullName;
		// Walks four directories up from the test binary's folder to the game project's Resources
		// folder.
		string data = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "001_EvteLio", "Resources");
		foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(dir, "Resources", Path.GetRelativePath(data, file));
			// File.Copy does not create missing folders, so each file's folder is made first.
			// Repeated calls for an existing folder do nothing.
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			// No overwrite flag is passed; the temporary folder is new, so every target path is
			// free.
			File.Copy(file, copy);
		}
		return dir;
	}

	static string Editor(string dir, params string[] commands) { return RunProgram(dir, "editor", commands); }

	[Fact]
	public void BuildALevelPlaceSelectMoveRotateGroupDeleteWithUndoAndRedo()
	{
		// Floor dropped at 4.3 6.2 snaps to 5,0,7. It is then dragged to 11 7 and rotated, and the
		// door is shift-clicked so both are selected. After that the group, ungroup, delete, undo
		// and redo commands are each followed by a `show`.
		string output = Editor(Fresh(), "show", "click drag Floor to 4.3 6.2", "show", "click drag Door to 9 3", "show",
			"click viewport 5 7", "click drag 5 7 to 11 7", "show", "key LeftArrow", "show", "click UndoButton", "show", "click RedoButton", "show",
			"click viewport 9 3 shift", "show", "click GroupButton", "show", "click UndoButton", "show", "click RedoButton", "show",
			"click UngroupButton", "click UndoButton", "show", "click DeleteButton", "click UndoButton", "show", "click UndoButton", "show",
			"click viewport 9 3", "click DeleteButton", "show", "click UndoButton", "show", "click RedoButton", "show", "quit");
		// the group alone, its parts gone from the scene
		string group = "placed:\n  _2  group of Floor at 0,0, Door at -2,-4 at 11,0,7 rot 0 [selected]\n    TileComp  \n    DoorComp Door_2 Open=False Jammed=False Destroyed=False\nInspector";
		// Group offsets are relative to the group's position, 11,0,7, taken from the floor. The
		// door at 9,3 becomes -2,-4 (9−11, 3−7). One LeftArrow turns rotation 0 into 270.
		AssertInOrder(output, "scene editor", "Assets Panel: Floor (Floor), Door (Door)",
			"> show", "Floor_0 Floor at 5,0,7 rot 0 [selected]",
			"> show", "Door_1 Door at 9,0,3 rot 0 [selected]", "DoorComp Door_1",
			"> show", "Move/rotate object Floor", "Floor_0 Floor at 11,0,7 rot 0 [selected]",
			"> show", "Floor_0 Floor at 11,0,7 rot 270 [selected]",
			"> show", "Floor_0 Floor at 11,0,7 rot 0 [selected]",
			"> show", "Floor_0 Floor at 11,0,7 rot 270 [selected]",
			"> show", "Door_1 Door at 9,0,3 rot 0 [selected]", "Floor_0 Floor at 11,0,7 rot 270 [selected]",
			"> show", group,
			"> show", "placed:\n  Floor_0 Floor at 11,0,7 rot 270 [selected]", "Door_1 Door at 9,0,3 rot 0 [selected]",
			// a redo groups the parts the undo put back; an undo of an ungroup puts the group back in place of the parts
			"> show", group, "> click UndoButton", "> show", group,
			"> show", "Delete objects  - redoable  - stackCursor", "placed:\n  _2  group of Floor at 0,0, Door at -2,-4 at 11,0,7 rot 0 [selected]\n    TileComp",
			"> show", "placed:\n  Floor_0 Floor at 11,0,7 rot 270 [selected]\n    TileComp  \n  Door_1 Door at 9,0,3 rot 0 [selected]\n    DoorComp Door_2 Open=False Jammed=False Destroyed=False\nInspector",
			"> show", "Delete objects", "placed:", "Floor", "> click UndoButton",
			"> show", "Door at 9,0,3 rot 0 [selected]",
			"> show", "CanRedo: False");
		// Any exception text in the output fails the test, even when every snapshot matched.
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void DeployZoneDataSetInItsInspectorAndLinkedCopiesOfItAndOfATrigger()
	{
		// The second drag uses shift with ctrl and makes a linked copy. The later drag uses shift
		// alone and makes a plain copy. The trigger is copied the linked way too.
		string output = Editor(Fresh(), "click drag DeployZone to 3 3", "click viewport 3 3", "show",
			"click Squad 2", "click OneUnitOnly", "show", "click UndoButton", "show",
			"click drag 3 3 to 7 3 shift ctrl", "show", "click Squad 3", "show", "click OneSquadOnly", "click drag 7 3 to 11 3 shift", "show",
			"click Squad 1", "show", "click drag Trigger to 13 3", "click drag 13 3 to 15 3 shift ctrl", "show", "quit");
		// ForSquads reads squads 1 to 4 from left to right. Clicking Squad 2 turns 1111 into 1011,
		// and Squad 3 on a linked zone turns both zones into 1001.
		AssertInOrder(output, "DeployZoneMarker DeployZone_1 ForSquads=1111 OneUnitOnly=False", "DeployZoneCompEditor DeployZone_1", "checkbox Squad 2 [x]",
			"> show", "ForSquads=1011 OneUnitOnly=True", "checkbox Squad 2 [ ]", "checkbox OneUnitOnly [x]",
			"> show", "ForSquads=1011 OneUnitOnly=False",
			"> show", "DeployZone_1 ForSquads=1011 OneUnitOnly=False OneSquadOnly=False linked DeployZone_1,DeployZone_2",
			"Deploy zone_1 Deploy zone at 7,0,3 rot 0 [selected]", "DeployZone_2 ForSquads=1011 OneUnitOnly=False OneSquadOnly=False linked DeployZone_1,DeployZone_2",
			"> show", "DeployZone_1 ForSquads=1001", "linked", "DeployZone_2 ForSquads=1001", "linked",
			// a plain copy of a linked zone starts at its values, outside its links: a change on it stays on it
			"> show", "DeployZone_2 ForSquads=1001 OneUnitOnly=False OneSquadOnly=True linked DeployZone_1,DeployZone_2",
			"Deploy zone_2 Deploy zone at 11,0,3 rot 0 [selected]\n    DeployZoneMarker DeployZone_3 ForSquads=1001 OneUnitOnly=False OneSquadOnly=True\n",
			"> show", "DeployZone_1 ForSquads=1001 OneUnitOnly=False OneSquadOnly=True", "DeployZone_2 ForSquads=1001", "DeployZone_3 ForSquads=0001 OneUnitOnly=False OneSquadOnly=True\n",
			// the trigger's inspector has no fields (no trigger editor class in the code); a linked copy shares its data
			"> show", "TriggerMarker Trigger_1 OnTrigger=OnMissionStart Effect=False; Condition=False; IsEnabled=True linked Trigger_1,Trigger_2",
			"Trigger at 15,0,3 rot 0 [selected]", "linked Trigger_1,Trigger_2", "EmptyCompEditor Trigger_2");
		// The link checks only hold if no exception was printed along the way.
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void SaveThroughTheFileBrowserLoadBackAfterARestartAndBakeUnderTheLevelsFolder()
	{
		string dir = Fresh();
		// Two saves: one into the default LevelSaves folder, one reached by going up with /.. into
		// Levels/SinOfDamnation_SE.
		string first = Editor(dir, "click drag Floor to 1 1", "key LeftArrow", "click drag DeployZone to 5 3", "click Squad 4",
			"click SaveAsButton", "show", "click FileName", "type level1", "click OKButton", "show",
			"click SaveAsButton", "click /..", "click /Levels", "click /SinOfDamnation_SE", "show", "click FileName", "type Mission 1", "click OKButton", "quit");
		AssertInOrder(first, "window Save level", "item /..: /..", "> show", "file: Resources/Data/LevelSaves/level1,",
			"window Save level", "item Mission 1.xml: Mission 1");
		// The first save writes level1.xml under Data/LevelSaves of the copied folder.
		Assert.True(File.Exists(Path.Combine(dir, "Resources", "Data", "LevelSaves", "level1.xml")));
		// Saving under Levels also leaves a "-dist.bytes" file beside the level, which is checked
		// here.
		Assert.True(File.Exists(Path.Combine(dir, "Resources", "Data", "Levels", "SinOfDamnation_SE", "Mission 1-dist.bytes")));

		string second = Editor(dir, "show", "click LoadButton", "show", "click level1.xml", "click OKButton", "show", "quit");
		// Right after the restart the placed list is empty, since "placed:" is directly followed
		// by the next command's echo. Squad 4 clicked before the save shows as 1110 once loaded.
		AssertInOrder(second, "placed:\n> click LoadButton", "window Load level", "item level1.xml: level1",
			"> show", "file: Resources/Data/LevelSaves/level1,", "Floor_0 Floor at 1,0,1 rot 270",
			"Deploy zone_1 Deploy zone at 5,0,3 rot 0", "DeployZoneMarker DeployZone_1 ForSquads=1110");
	}

	[Fact]
	public void LevelWithAGroupAndLinkedComponentsLoadsBackAfterARestart()
	{
		string dir = Fresh();
		// The level holds a linked deploy-zone pair, a linked trigger pair, a GS entry, a rotated
		// floor, a floor-and-door group and a loose floor. These cover every kind of object the
		// loader must rebuild.
		string first = Editor(dir, "click drag DeployZone to 3 3", "click viewport 3 3", "click Squad 2", "click drag 3 3 to 5 3 shift ctrl",
			"click drag Trigger to 7 1", "click drag 7 1 to 9 1 shift ctrl", "click drag GSEntry to 1 3", "click drag Floor to 1 1", "key LeftArrow",
			"click drag Floor to 11 5", "click drag Door to 13 5", "click viewport 11 5", "click viewport 13 5 shift", "click GroupButton",
			"click drag Floor to 15 5", "show", "click SaveAsButton", "click FileName", "type bastion_deck", "click OKButton", "quit");
		string second = Editor(dir, "click LoadButton", "click bastion_deck.xml", "click OKButton", "show", "click viewport 5 3", "click Squad 3", "show", "quit");
		// Cuts the placed list out of the first snapshot, ending at the next command echo or at
		// the inspector, and strips the selection markers. The list before saving and the list
		// after loading can then be compared directly.
		Func<string, string> placed = o => o.Substring(o.IndexOf("placed:\n")).Split("\n> ")[0].Split("Inspector")[0].Replace(" [selected]", "").TrimEnd();
		// Floor at 11,5 and door at 13,5 grouped: the door's offset is 2,0 (13−11, 5−5).
		Assert.Contains("group of Floor at 0,0, Door at 2,0 at 11,0,5 rot 0\n    TileComp  \n    DoorComp Door_2", placed(first));
		Assert.Equal(placed(first), placed(second));
		// the links are live again: a change on the copy follows on the source
		AssertInOrder(second, "file: Resources/Data/LevelSaves/bastion_deck,", "linked DeployZone_1,DeployZone_2", "linked Trigger_1,Trigger_2",
			"> click Squad 3", "DeployZone_1 ForSquads=1001", "linked DeployZone_1,DeployZone_2", "DeployZone_2 ForSquads=1001");
		Assert.DoesNotContain("Exception", first + second);
	}

	[Fact]
	public void DeleteWithNothingSelectedAndLoadingAFileThatIsNotALevel()
	{
		string dir = Fresh();
		// A well-formed XML file that is not a level, placed where the load dialog lists it.
		File.WriteAllText(Path.Combine(dir, "Resources", "Data", "LevelSaves", "settings.xml"), "<settings><music volume=\"1\" /></settings>");
		// Clicking the empty tile 15 15 clears the selection, so the following Delete has nothing
		// to act on.
		string output = Editor(dir, "click drag Floor to 1 1", "click viewport 15 15", "click DeleteButton", "show",
			"click LoadButton", "click settings.xml", "click OKButton", "show", "quit");
		// The undo list records only the placement and the selection change, with no delete, and
		// the floor stays. Loading the non-level file leaves no file name, an empty undo stack and
		// nothing placed.
		AssertInOrder(output, "> click DeleteButton", "> show", "Place object  - redoable, Selection cleared  - redoable,   - stackCursor", "Floor_0 Floor at 1,0,1 rot 0\n",
			"> click OKButton", "> show", "file: [unknown]", "undo:   - stackCursor; CanUndo: False", "placed:\n> quit");
	}

	[Fact]
	public void PieceLoadedChangedSavedAndLoadedBackIsReadByTheEndlessModeBuilder()
	{
		string dir = Fresh();
		// the piece's type is the piece file's PieceData type (the editor has no control for it): a designer's edit
		string piece = Path.Combine(dir, "Resources", "EndlessMode", "PieceData", "Room.xml");
		// Switches the piece's type in its data file so that the later reads can tell Normal from
		// the default Corridor.
		File.WriteAllText(piece, File.ReadAllText(piece).Replace("type=\"Corridor\"", "type=\"Normal\""));
		// The new connector gets two LeftArrow presses, 0 to 270 to 180. The existing connector at
		// 7 3 is deleted, and a linked deploy-zone pair is added before saving the piece.
		string first = Editor(dir, "click LoadPieceButton", "show", "click Room.prefab", "click OKButton", "show",
			"click drag Connector to 3 1", "key LeftArrow", "key LeftArrow", "click viewport 7 3", "click DeleteButton",
			"click drag DeployZone to 5 1", "click drag 5 1 to 5 3 shift ctrl", "click SavePieceButton", "quit");
		AssertInOrder(first, "window Load piece", "item Room.prefab: Room", "> show", "mode Piece, piece Room (Normal)",
			"Connector_1 Connector at 1,0,3 rot 270", "ConnectorType=Entrance", "Connector_2 Connector at 7,0,3 rot 90", "ConnectorType=Exit");

		string second = Editor(dir, "click LoadPieceButton", "click Room.prefab", "click OKButton", "show", "quit");
		// After reloading, the new connector keeps its rotation of 180 and type Any, and the
		// deleted Connector_2 does not come back.
		AssertInOrder(second, "> show", "mode Piece, piece Room (Normal)", "Connector_1 Connector at 1,0,3 rot 270", "ConnectorType=Entrance",
			"Connector_3 Connector at 3,0,1 rot 180", "ConnectorType=Any",
			"DeployZone_1 ForSquads=1111 OneUnitOnly=False OneSquadOnly=False linked DeployZone_1,DeployZone_2", "DeployZone_2 ForSquads=1111 OneUnitOnly=False OneSquadOnly=False linked DeployZone_1,DeployZone_2");
		Assert.DoesNotContain("Connector_2", second);

		// the endless mode's builder reads its piece groups through EndlessModeManager from Resources/EndlessMode/PieceData
		string root = Resources.RootPath;
		// The endless mode builder reads pieces relative to Resources.RootPath, so it is pointed
		// at the copy. The finally block restores it for the other tests, which share the process.
		Resources.RootPath = Path.Combine(dir, "Resources");
		try
		{
			XmlDocument profile = new XmlDocument();
			profile.LoadXml("<Group id='Rooms'><Piece>Room</Piece></Group>");
			// The group element names a single piece, Room, so Modules holds exactly one
			// definition.
			ModulesGroup group = new ModulesGroup(profile.DocumentElement);
			PieceDefinition room = group.Modules.Single();
			Assert.Equal(PieceType.Normal, group.PieceType);
			Assert.Equal("Room 3x4", room.Name + " " + room.M + "x" + room.N);
			// Only two connectors remain in the saved piece, the entrance and the Any connector,
			// which confirms the delete reached the piece data.
			Assert.Equal("4 1:0 West, 9 2:1 South", string.Join(", ", room.AllConnectors.Select(t => t.Id + " " + t.IPos + ":" + t.JPos + " " + t.Direction)));
			Assert.Equal(4, room.GetConnectors(ConnectorType.Entrance).Single().Id);
			Assert.Equal(9, room.GetConnectors(ConnectorType.Any).Single().Id);
			// The Exit connector was the one deleted in the editor.
			Assert.Empty(room.GetConnectors(ConnectorType.Exit));
		}
		finally { Resources.RootPath = root; }
	}

	[Fact]
	public void LevelSavedUnderTheLevelsFolderIsPlayedByTheGameThroughItsOwnPath()
	{
		string dir = Fresh();
		Editor(dir, "click drag Floor to 1 1", "click drag Floor to 3 1", "click drag Floor to 5 1", "click drag Floor to 1 3", "click drag DeployZone to 3 1",
			"click drag GSEntry to 1 3", "click SaveAsButton", "click /..", "click /Levels", "click /SinOfDamnation_SE", "click FileName", "type Mission 1", "click OKButton", "quit");
		string level = Path.Combine(dir, "Resources", "Data", "Levels", "SinOfDamnation_SE", "Mission 1.xml");
		string saved = File.ReadAllText(level);
		// The GS entry dropped at 1 3 is saved as a spawn point on tile 0.
		Assert.Contains("<Meta ID=\"GSSpawnpoint_1\" enabled=\"True\" tileId=\"0\"", saved);
		// the editor has no squad setup dialog (GUIPrefabs.SpaceMarineSquadSetupPrefab names no class) and no tool that
		// gives a zone its tiles: the designer's edit of the file gives the squad and the deploy zone's two tiles
		Assert.Contains("<Squads />", saved);
		// Fills the empty Squads and Offsets elements so that the level has a squad and a deploy
		// zone of two tiles.
		File.WriteAllText(level, saved.Replace("<Squads />", "<Squads><Squad><Unit uniqueID=\"_0\" /></Squad></Squads>")
			.Replace("<Offsets />", "<Offsets><tile tileId=\"4\" /><tile tileId=\"5\" /></Offsets>"));

		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		// Reaches the campaign hub, then starts Mission 1 of the Sin of Damnation campaign. This
		// mission is the level file just saved.
		string output = Run(dir, NewGameTests.ToHub.Concat(new[] { "click Mission1/StoryMission(Clone)", "click ConfirmButton", "wait 3", "click PlayButton",
			"wait 2", "click ConfirmButton", "wait 10", "show", "click tile 4", "wait 2", "show", "quit" }).ToArray());
		// Placement offers exactly the two tiles written at 409, and the sergeant placed on tile 4
		// gets moves drawn from the editor-built floor.
		AssertInOrder(output, "> show", "board SinOfDamnation_SE/Mission 1: Game", "action PlaceUnitActionView: tiles 4 5\n", "lurk zone tile 0: 2 blips",
			"> show", "unit 1001", "(Sergeant, Faction1) tile 4", "action MoveActionView: tiles 0 3 4 5\n");
	}
}
