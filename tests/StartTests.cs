using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>Runs the start program (its own scene list) twice on a fresh profile: intro, first-start language, main
/// menu, options, music volume lowered and applied, the video defaults (full screen), back; after the restart (no_movie)
/// the menu comes at once and the options show the applied volume and full screen.</summary>
public class StartTests
{
	[Fact]
	public void IntroMenuOptionsVolumeKeptAfterRestart()
	{
		string dir = Directory.CreateTempSubdirectory("start").FullName;
		string first = Run(dir, "show", "wait 53", "show", "click LanguageButtonUS", "show", "click OptionsButton", "show",
			"click MusicSlider", "key LeftArrow", "click ApplyButton", "click VideoButton", "show", "click DefaultButton", "click BackButton", "show", "quit");
		AssertInOrder(first, "scene intromovie, 0.5 s", "scene MainMenu", "button LanguageButtonUS: English", "MainMenuScreen",
			"button OptionsButton: Options", "OptionsScreen", "slider MusicSlider: Music volume = 0.80", "> show", "button fullScreenCheckBox: Fullscreen [ ]",
			"> show", "MainMenuScreen");

		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string second = Run(dir, "show", "click OptionsButton", "show", "click VideoButton", "show", "click BackButton", "show");
		AssertInOrder(second, "scene MainMenu, 0.5 s", "button OptionsButton: Options", "slider MusicSlider: Music volume = 0.70",
			"> show", "button fullScreenCheckBox: Fullscreen [x]", "> show", "MainMenuScreen");
	}

	/// <summary>First start in German: the main menu, the new game screens and the hub show the German texts; after a
	/// restart the menu comes in German at once.</summary>
	[Fact]
	public void GermanChosenOnFirstStartIsKeptAfterRestart()
	{
		string dir = Directory.CreateTempSubdirectory("german").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string first = Run(dir, "click LanguageButtonDE", "show", "click NewGameButton", "click NoButton", "show", "click UltraMarinesButton",
			"show", "click Normal", "wait 3", "click SinOfDamnation", "click ConfirmButton", "wait 1", "show", "quit");
		AssertInOrder(first, "MainMenuScreen", "button NewGameButton: Neues Spiel", "button OptionsButton: Optionen", "NewGameScreen",
			"label titlePanelLabel: Wähle deinen Orden", "label titlePanelLabel: Wähle den Schwierigkeitsgrad", "button Hard: Schwer",
			"button 6 MissionsButton: Missionen", "Mission1/StoryMission(Clone): Mission 1: Das Entern",
			"label campaignObjectiveLabel: Entere das Wrack und säubere es von den Symbionten.");
		Assert.DoesNotContain("Localization file not found", first);

		string second = Run(dir, "show", "quit");
		AssertInOrder(second, "scene MainMenu", "MainMenuScreen", "button NewGameButton: Neues Spiel", "button ContinueLatestGameButton: Fortsetzen");
	}

	internal static string Run(string dir, params string[] commands) { return RunProgram(dir, "", commands); }

	/// <summary>Runs the program with its command line arguments; a Resources folder in dir is the game's data (and dir its data path).
	/// The engine's log (standard error, where exceptions are printed) follows the standard output.</summary>
	internal static string RunProgram(string dir, string arguments, params string[] commands)
	{
		string program = Path.Combine(AppContext.BaseDirectory, "Start.dll");
		ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + program + "\" " + arguments)
		{ WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		start.Environment["ENGINE_PERSISTENT_DATA_PATH"] = dir;
		start.Environment["XDG_CONFIG_HOME"] = dir;
		if (Directory.Exists(Path.Combine(dir, "Resources"))) start.Environment["ENGINE_RESOURCES_PATH"] = Path.Combine(dir, "Resources");
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(string.Join("\n", commands) + "\n");
			process.StandardInput.Close();
			var log = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + "\n" + log.Result;
		}
	}

	internal static void AssertInOrder(string output, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int found = output.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(found >= 0, "'" + part + "' missing after position " + at + " in:\n" + output);
			at = found + part.Length;
		}
	}
}
