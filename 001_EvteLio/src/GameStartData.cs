using EvteLio.SpaceHulk.GUI;

/// <summary>
/// What the menus have chosen for the next game: the level, the difficulty and the game type, and
/// for a multiplayer game its data and the screen it was started from (the briefing's Back returns
/// there).
/// </summary>
public static class GameStartData
{
    public static string LevelName;
    public static GameDifficulty GameDifficulty = GameDifficulty.Normal;
    public static GameType StartGameType = GameType.Single;
    public static dk.evtelio.sh.data.GameData MPGame;
    public static GUIScreen MPScreen;

    /// <summary>
    /// A single player game; clears what a multiplayer game left.
    /// </summary>
    public static void SetSingleMode()
    {
        StartGameType = GameType.Single;
        MPGame = null;
        MPScreen = null;
    }

    /// <summary>
    /// An online game; MPGame and MPScreen are set once a game is joined.
    /// </summary>
    public static void SetNetworkMode()
    {
        StartGameType = GameType.NetworkVS;
        MPGame = null;
        MPScreen = null;
    }

    /// <summary>
    /// Two players on this computer.
    /// </summary>
    public static void SetHotseatMode()
    {
        StartGameType = GameType.P2P;
        MPGame = null;
        MPScreen = null;
    }
}
