/*
 * Runs an endless-mode game as a chain of generated levels. Start begins a new run, either with a
 * random chapter and fresh units or with a squad copied from a given model, and Continue builds
 * the next level from the seeds in the stored game model. Both go through Generate, which picks
 * the next profile and builds the level, and then through StartGame, which hands the builder's
 * model to the game controller. The static fields carry state across scene loads.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

public class EndlessModeContinue : MonoBehaviour
{
    public enum ContinueMode
    {
        None,
        Continue,
        Stop,
    }

    public static WorldModel Model;
    public static SHModel ModelGame;
    public static ContinueMode ContinueSignal = ContinueMode.None;

    void Awake()
    {
        // Only a Continue signal resumes the run here; None and Stop leave the scene unchanged.
        if (ContinueSignal == ContinueMode.Continue)
        {
            Continue();
        }
    }

    public static void Start(int seed, int currentSquad, WorldModel squadSource)
    {
        // Generate sets the static isLast that StartGame later copies into Model.Complete, so it
        // must run before StartGame. On a false return the main menu is already loading and
        // nothing here runs. A new run starts from the first profile, not after a finished run's.
        ModelGame = null;
        if (!Generate(seed, seed, out isLast))
            return;
        WorldModel.Instance.Reset();
        WorldModel.Instance.GameDifficulty = GameDifficulty.Normal;
        WorldModel.Instance.CurrentCampaignKey = "EndlessModeCampaign";

        // A negative squad index means a fresh run with a random chapter and new units; any other
        // value reuses squadSource's chapter, layout and units.
        if (currentSquad < 0)
        {
            WorldModel.Instance.Chapter = WorldModel.GetRandomChapter();
            SystemSettings.Instance.Chapter = WorldModel.Instance.Chapter;
            WorldModel.Instance.EndlessModeSquadIndex = 0;
            WorldModel.Instance.GenerateUnits();
        }
        else
        {
            WorldModel.Instance.EndlessModeSquadIndex = currentSquad;
            WorldModel.Instance.Chapter = squadSource.Chapter;
            SystemSettings.Instance.Chapter = WorldModel.Instance.Chapter;
            WorldModel.Instance.SquadLayout = squadSource.SquadLayout;
            WorldModel.Instance.Units = squadSource.Units;
        }
        StartGame();
    }

    public static void Continue()
    {
        // ModelGame must be set here, since its stored seeds are read directly; FirstSeed passes
        // through unchanged as the level's first seed.
        if (!Generate(ModelGame.EndlessModel.NextSeed, ModelGame.EndlessModel.FirstSeed, out isLast))
            return;

        EndlessModeBuilder.Instance.Model.CopyPreviousMissionScores(ModelGame.EndlessModel);
        WorldModel.SetInstanceAfterLoad(Model);
        StartGame();
    }

    static bool Generate(int seed, int firstSeed, out bool isLast)
    {
        string profile = string.Empty;
        // Given a finished game, the profile after its own is asked for; an empty name asks for
        // the first one.
        if (ModelGame != null)
        {
            profile = EndlessModeManager.Instance.GetNextProfile(ModelGame.EndlessModel.ProfileName, out isLast);
        }
        else
        {
            profile = EndlessModeManager.Instance.GetNextProfile(string.Empty, out isLast);
        }

        if (string.IsNullOrEmpty(profile))
        {
            // An empty profile ends the run, and the Stop signal keeps Awake from resuming it.
            ContinueSignal = ContinueMode.Stop;
            Application.LoadLevel(Scenes.MainMenu);
            return false;
        }

        EndlessModeManager.Instance.LoadProfile(profile);
        EndlessModeBuilder.Instance.GenerateLevel(seed, firstSeed);
        return true;
    }

    static bool isLast;

    static void StartGame()
    {
        // This carries Generate's isLast result into the model that is handed to the game.
        EndlessModeBuilder.Instance.Model.Complete = isLast;
        GameStartData.LevelName = string.Empty;
        GameController.StartEndlessModeGame(EndlessModeBuilder.Instance.Model);
    }
}
