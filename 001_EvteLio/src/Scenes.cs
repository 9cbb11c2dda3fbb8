using UnityEngine;

/// <summary>
/// Class to define scene names
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Intro movie level
	/// </summary>
	public static readonly string Intro = "intromovie";

	/// <summary>
	/// Game level
	/// </summary>
	public static readonly string Game = "game";

	/// <summary>
	/// Main menu level
	/// </summary>
	public static readonly string MainMenu = "MainMenu";

	/// <summary>
	/// Empty level
	/// </summary>
	public static readonly string Empty = "empty";

	/// <summary>
	/// Loading level
	/// </summary>
	public readonly static string Loading = "loadingProgress";

	/// <summary>
	/// Gets the loaded scene.
	/// </summary>
	/// <value>
	/// The loaded scene.
	/// </value>
	public static string LoadedScene
	{
		get;
		private set;
	}

	/// <summary>
	/// Loads the level with empty.
	/// </summary>
	/// <param name="levelName">Name of the level.</param>
	public static void LoadLevelWithEmpty(string levelName)
	{
		// LoadedScene is set before loading so IsLoaded can report the requested level while it
		// arrives additively on top of the empty scene.
		LoadedScene = levelName;
		// Loading the empty scene first drops everything from the previous level, so
		// UnloadUnusedAssets can free its assets before the next level loads.
		Application.LoadLevel(Empty);
		Resources.UnloadUnusedAssets();
		Application.LoadLevelAdditive(levelName);
	}

	/// <summary>
	/// Loads the empty level.
	/// </summary>
	public static void LoadOnlyEmptyLevel()
	{
		// Cleared so IsLoaded matches no level once only the empty scene remains.
		LoadedScene = string.Empty;
		Application.LoadLevel(Empty);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Loads the level.
	/// </summary>
	/// <param name="levelName">Name of the level.</param>
	public static void LoadLevel(string levelName)
	{
		LoadedScene = levelName;
		Application.LoadLevel(levelName);
	}

	/// <summary>
	/// Determines whether [is loaded any of scenes] [the specified scenes].
	/// </summary>
	/// <param name="scenes">The scenes.</param>
	/// <returns>
	///   <c>true</c> if [is loaded any of scenes] [the specified scenes]; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsLoaded(params string[] scenes)
	{
		foreach (string name in scenes) {
			// Checks both names because after an additive load Unity's loaded level name is still
			// the empty scene.
			if (Application.loadedLevelName == name || LoadedScene == name)
			{
				return true;
			}
		}

		return false;
	}
}
