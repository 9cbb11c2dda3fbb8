/*
 * Submits endless-mode scores to per-seed Steam leaderboards, using a finite state machine to
 * order the asynchronous Steam calls. Init sets up the seed list and the Steam callbacks, then
 * moves the machine from None to Ready. SubmitScore asks Steam for the seed's leaderboard.
 * OnLeaderboardFound uploads the stored score, and OnScoreUploaded records whether it became a new
 * best. An I/O failure in either callback moves the machine to Error, and ResetFailure brings it
 * back to Ready. Each step checks the expected state first, so only one submission can be in
 * flight at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using ManagedSteam;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.MissionControlSystem;

public class EndlessModeLeaderboard
{
    public enum States
    {
        None,
        Ready,
        Error,
        GettingLeaderboard,
        SubmittingScore
    }

    public enum Transitions
    {
        Init,
        GetLeaderboard,
        SubmitScore,
        DoneSubmitScore,
        Error,
        AfterError
    }

    /// <summary>
    /// Static switch read by GetLeaderboardName: while true, scores go to "TestSecret_"
    /// leaderboards instead of "seed_" ones.
    /// </summary>
    public static bool TestMode = false;

    private static EndlessModeLeaderboard instance;
    /// <summary>
    /// Lazily creates the single instance and runs Init on it once. If Init returns early (no Steam
    /// stats or no valid seeds), the machine stays in None, and every later SubmitScore is refused
    /// by AssertState.
    /// </summary>
    public static EndlessModeLeaderboard Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EndlessModeLeaderboard();
                instance.Init();
            }

            return instance;
        }
    }

    private FiniteStateMachine fsm;
    private int score;
    private List<int> seeds;
    /// <summary>
    /// Set to false when each SubmitScore starts and to true only when the upload callback reports
    /// a changed score, so it is meaningful once State is back to Ready.
    /// </summary>
    private bool submittedNewScore;

    public States State
    {
        get { return (States)fsm.GetCurrentState(); }
    }

    public bool SubmittedNewScore
    {
        get { return submittedNewScore; }
    }

    private EndlessModeLeaderboard()
    {
        fsm = new FiniteStateMachine();
        fsm.AddStates(typeof(States));
        
        // The normal cycle is None → Ready → GettingLeaderboard → SubmittingScore → Ready. The
        // Error group transition is registered only from the two waiting states, and AfterError is
        // the only way out of Error.
        fsm.AddStateTransition(States.None, States.Ready, Transitions.Init);
        fsm.AddStateTransition(States.Ready, States.GettingLeaderboard, Transitions.GetLeaderboard);
        fsm.AddStateTransition(States.GettingLeaderboard, States.SubmittingScore, Transitions.SubmitScore);
        fsm.AddStateTransition(States.SubmittingScore, States.Ready, Transitions.DoneSubmitScore);
        fsm.AddGroupTransition(Transitions.Error, States.Error, States.GettingLeaderboard, States.SubmittingScore);
        fsm.AddStateTransition(States.Error, States.Ready, Transitions.AfterError);

        fsm.SetCurrentState(States.None);
    }

    public void Init()
    {
            if (SHSteamStats.Instance.Stats == null)
            {
                Debug.LogError("EnldessMode leaderboards are not initialized: no connection with Steam");
                return;
            }

            if (!LoadSeeds())
            {
                Debug.LogError("Cannot load seeds");
                return;
            }

            // These callbacks drive the second half of the submission flow. They are attached
            // before the Init transition, so any request made from Ready already has its handler.
            SHSteamStats.Instance.Stats.LeaderboardFindResult += OnLeaderboardFound;
            SHSteamStats.Instance.Stats.LeaderboardScoreUploaded += OnScoreUploaded;            

            fsm.ApplyTransition(Transitions.Init);
    }

    public void SubmitScore(int seed, int score)
    {
        // Cleared before the checks, so a refused call (wrong state or unknown seed) also reads as
        // "no new score".
        submittedNewScore = false;

        if (!AssertState("SubmitScore", States.Ready))
        {
            return;
        }

        if (!seeds.Contains(seed))
        {
            Debug.LW("Will not submit score for seed " + seed + " as this seed is not included in the LeaderboardSeeds.xml");
            return;
        }

            // The transition comes before the Steam request so that OnLeaderboardFound finds the
            // machine in GettingLeaderboard. The score is kept in a field until the leaderboard
            // handle arrives.
            fsm.ApplyTransition(Transitions.GetLeaderboard);
            this.score = score;
            SHSteamStats.Instance.Stats.FindOrCreateLeaderboard(GetLeaderboardName(seed),
                ManagedSteam.SteamTypes.LeaderboardSortMethod.Descending,
                ManagedSteam.SteamTypes.LeaderboardDisplayType.Numeric);
    }

    public void ResetFailure()
    {
        // Valid only from Error, after a failed Steam callback. It returns the machine to Ready so
        // the next SubmitScore is accepted.
        fsm.ApplyTransition(Transitions.AfterError);
    }

    private void HandleSubmitScore(SteamTypes.LeaderboardHandle leaderboard)
    {
        if (!AssertState("HandleSubmitScore", States.GettingLeaderboard))
        {
            return;
        }

        fsm.ApplyTransition(Transitions.SubmitScore);

        Debug.LW("Uploading leaderboard " + leaderboard);
        // KeepBest leaves Steam's stored entry alone when the new score is not higher. The score
        // is also sent as a one-element details array.
        SHSteamStats.Instance.Stats.UploadLeaderboardScore(leaderboard,
            ManagedSteam.SteamTypes.LeaderboardUploadScoreMethod.KeepBest,
            score,
            new[] { score });
    }

    private void HandleScoreSubmitted(ManagedSteam.CallbackStructures.LeaderboardScoreUploaded value)
    {
        if (!AssertState("HandleScoreSubmitted", States.SubmittingScore))
        {
            return;
        }

        fsm.ApplyTransition(Transitions.DoneSubmitScore);

        // A nonzero ScoreChanged from Steam means the uploaded score replaced the previous entry.
        if (value.ScoreChanged != 0)
        {
            Debug.LW("Submitted new score: " + value.Score);
            submittedNewScore = true;
        }
        else
        {
            Debug.LW("Old score is bigger or the same as " + value.Score);
            submittedNewScore = false;
        }
    }

    /// <summary>
    /// For example, seed 42 gives "seed_42", or "TestSecret_42" while TestMode is on.
    /// </summary>
    private string GetLeaderboardName(int seed)
    {
        if (TestMode)
        {
            return "TestSecret_" + seed;
        }

        return "seed_" + seed;
    }

    private bool AssertState(string methodName, States state)
    {
        if (State != state)
        {
            Debug.LogError("Called EndlessModeLeaderboard:" + methodName + " while state is " + State + "; Expected: " + state);
            return false;
        }

        return true;
    }

    private void OnLeaderboardFound(ManagedSteam.CallbackStructures.LeaderboardFindResult value, bool ioFailure)
    {
        // After an I/O failure the machine stays in Error and refuses further submissions until
        // ResetFailure is called.
        if (ioFailure)
        {
            fsm.ApplyTransition(Transitions.Error);
            return;
        }
        HandleSubmitScore(value.Leaderboard);
    }

    private void OnScoreUploaded(ManagedSteam.CallbackStructures.LeaderboardScoreUploaded value, bool ioFailure)
    {
        if (ioFailure)
        {
            fsm.ApplyTransition(Transitions.Error);
            return;
        }
        HandleScoreSubmitted(value);
    }

    /// <summary>
    /// Reads Seeds/Seed elements from the LeaderboardSeeds resource. For example,
    /// &lt;Seeds&gt;&lt;Seed&gt;12&lt;/Seed&gt;&lt;Seed&gt;x&lt;/Seed&gt;&lt;/Seeds&gt; yields [12]
    /// and returns true. A missing asset, malformed XML, or no integer seeds returns false, which
    /// stops Init.
    /// </summary>
    private bool LoadSeeds()
    {
        TextAsset asset = Resources.Load<TextAsset>(EndlessModeEditor.ProfilesDataPath + "/LeaderboardSeeds");

        if (asset == null)
        {
            return false;
        }

        XmlDocument document = new XmlDocument();

        try
        {
            document.LoadXml(asset.text);
        }
        catch
        {
            return false;
        }

        var nodes = document.SelectNodes("/Seeds/Seed");

        seeds = new List<int>(nodes.Count);

        foreach (XmlNode node in nodes)
        {
            int seed;

            if (!int.TryParse(node.InnerText, out seed))
            {
                continue;
            }

            seeds.Add(seed);
        }

        return seeds.Count > 0;
    }
}
