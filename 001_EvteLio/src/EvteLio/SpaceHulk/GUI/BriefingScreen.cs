/*
 * Shows a mission briefing before a game starts and decides what happens when the player leaves
 * it. RunBriefing starts the DoRunBriefing coroutine by name. The helper methods fill the text
 * labels, load a flattened mission-map prefab under an anchor, toggle scene objects through a name
 * cache and play audio from Resources. Reset clears the labels and destroys the cached objects and
 * the map; it runs on awake, at the start of the briefing and on either button. In single-player,
 * Continue sets isGameSetToStart so that Hide fades the screen and launches the level, while Back
 * clears that flag and returns to the screen the briefing came from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvteLio.Helpers;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Briefing screen class
    /// </summary>
    public class BriefingScreen : GUIScreen
    {
        #region Fields

        /// <summary>
        /// The main menu screen.
        /// </summary>
        [SerializeField]
        private GUIScreen mainMenuScreen;

        /// <summary>
        /// The header.
        /// </summary>
        [SerializeField]
        private UILabel header;

        /// <summary>
        /// The mainbrief.
        /// </summary>
        [SerializeField]
        private UILabel mainbrief;

        /// <summary>
        /// The objective.
        /// </summary>
        [SerializeField]
        private UILabel objective;

        /// <summary>
        /// The objective header.
        /// </summary>
        [SerializeField]
        private Transform objectiveHeader;

        /// <summary>
        /// The maptext.
        /// </summary>
        [SerializeField]
        private UILabel maptext;

        /// <summary>
        /// The mission map anchor.
        /// </summary>
        [SerializeField]
        private Transform missionMapAnchor;

        /// <summary>
        /// The back button.
        /// </summary>
        [SerializeField]
        private MenuButton backButton;

        [SerializeField]
        private AudioClip briefingMusic;

        private GUIScreen currentScreen;
        private MenuButton currentSelectedButton;

        #endregion Fields

        /// <summary>
        /// Objects toggled by ActivateObjects, keyed by the name passed to GameObject.Find. A
        /// lookup that found nothing is stored as null, so that name is not searched again until
        /// Reset replaces the dictionary.
        /// </summary>
        private Dictionary<string, GameObject> goCache;
        /// <summary>
        /// Instance of the map prefab created by LoadMissionMap, parented under missionMapAnchor
        /// and destroyed by Reset.
        /// </summary>
        private GameObject missionMap;

        #region Auxiliary Fieds

        /// <summary>
        /// Resources-relative folder prefixes to which PlayAudio and LoadMissionMap append the file
        /// name, so a map file "m1" is loaded from "Levels/Briefings/m1".
        /// </summary>
        private string PathToAudioFiles = "Audio/Briefings/";
        private string PathToMissionMapFiles = "Levels/Briefings/";

        /// <summary>
        /// Set only by the Continue button in single-player and cleared by Back; Hide reads it to
        /// decide whether to fade out and start the level.
        /// </summary>
        private bool isGameSetToStart;

        #endregion

        #region Protected

        /// <summary>
        /// Called when [awake].
        /// </summary>
        protected override void OnAwake()
        {
            // Global game setup runs before Reset, and Reset writes to every serialized label, so
            // all of them must be assigned.
            GameController.InitGlobal();

            Reset();
        }

        #endregion

        public override void Show()
        {
            base.Show();

            // The back button stays visible for single-player games and for multiplayer games that
            // are not online, and is hidden for an online multiplayer game.
            if (GameStartData.MPGame == null)
            {
                IngameGUIManager.SetActive(backButton.gameObject, true);
            } else
            {
                IngameGUIManager.SetActive(backButton.gameObject, !GameStartData.MPGame.Online);
            }
        }


        /// <summary>
        /// Reset this instance.
        /// </summary>
        private void Reset()
        {
            header.text = string.Empty;
            mainbrief.text = string.Empty;
            objective.text = string.Empty;
            maptext.text = string.Empty;

            // Destroys every cached object, including ones found in the scene rather than created
            // here, then starts a fresh cache so the next ActivateObjects call searches again.
            if (goCache != null && goCache.Count > 0)
            {
                foreach (GameObject go in goCache.Values)
                {
                    Destroy(go);
                }
            }
            goCache = new Dictionary<string, GameObject>();

            if (missionMap != null)
            {
                Destroy(missionMap);
            }
        }


        /// <summary>
        /// Plays the briefing
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoRunBriefing()
        {
            // Clears whatever a previous run left on screen; because RunBriefing starts this by
            // name, StopCoroutine with the same name can end it.
            Reset();

            yield break;
        }

        /// <summary>
        /// Loads the 3d model of the mission map.
        /// </summary>
        /// <param name="missionFile">The mission file.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="resetAxis">The reset axis.</param>
        private void LoadMissionMap(string missionFile, int scaleFactor, string resetAxis)
        {
            // Resources.Load returns null when no prefab of that name exists, which leads to the
            // error branch and leaves missionMap unchanged.
            GameObject go = Resources.Load(PathToMissionMapFiles + missionFile) as GameObject;
            if (go != null)
            {
                missionMap = Instantiate(go) as GameObject;
                // The map is parented before its local rotation, position and scale are set, so
                // those values are relative to the anchor.
                missionMap.transform.parent = missionMapAnchor;

                // zero out the rotation around the y axis
                missionMap.transform.localEulerAngles = new Vector3(missionMap.transform.localEulerAngles.x, 0, missionMap.transform.localEulerAngles.z);
                missionMap.transform.localPosition = Vector3.zero;
                // resetAxis is compared case-insensitively, flattening the map to 0.1 along that
                // axis while the other two take scaleFactor; for scaleFactor 3 and "Y" the scale
                // becomes (3, 0.1, 3). Any other value keeps the prefab's own scale, and a null
                // resetAxis throws.
                if (resetAxis.ToLower() == "y")
                {
                    missionMap.transform.localScale = new Vector3(scaleFactor, 0.1f, scaleFactor);
                }
                else if (resetAxis.ToLower() == "z")
                {
                    missionMap.transform.localScale = new Vector3(scaleFactor, scaleFactor, 0.1f);
                }
            }
            else
            {
                Debug.LogError("Not found map prefab " + PathToMissionMapFiles + missionFile);
            }
        }


        /// <summary>
        /// Show the specified text.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="text">The text.</param>
        private void ShowText(string target, string text)
        {
            // Unknown target names are ignored without an error.
            switch (target)
            {
                case "header":
                    header.text = text;
                    break;
                case "mainbrief":
                    mainbrief.text = text;
                    break;
                case "objective":
                    // The text is assigned first so TextSize measures the new content. The header
                    // then goes to the label's y plus that height plus 10: with the label at y =
                    // -120 and a 60-unit-high text, the header moves to y = -50.
                    objective.text = text;

                    // position the header depending on the objective text height
                    objectiveHeader.transform.localPosition = new Vector3(
                        objectiveHeader.transform.localPosition.x,
                        objective.transform.localPosition.y + objective.TextSize().y + 10,
                        objectiveHeader.transform.localPosition.z);

                    break;
                case "maptext":
                    maptext.text = text;
                    break;
            }
        }

        /// <summary>
        /// Pause the briefing for the given time in seconds
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        private IEnumerator Pause(string time)
        {
            // The string is parsed with the helpers' ParseFloat extension and the coroutine yields
            // a WaitForSeconds of that length, so a caller must yield this enumerator for the
            // pause to take effect.
            float pauseTime = time.ParseFloat();

            yield return new WaitForSeconds(pauseTime);
        }

        /// <summary>
        /// Activates the objects.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        private void ActivateObjects(string target, bool isActive)
        {
            GameObject go;
            // The first call for a name does a scene-wide GameObject.Find and caches the result,
            // found or not, and later calls reuse it. GameObject.Find only returns active objects,
            // so an object that is inactive at its first lookup is never found here.
            if (goCache.ContainsKey(target))
            { go = goCache[target]; }
            else
            {
                go = GameObject.Find(target);
                goCache.Add(target, go);
            }

            if (go != null)
            {
                go.SetActive(isActive);
            }
            else
            {
                Debug.LogError("Target for activation not found " + target);
            }
        }

        /// <summary>
        /// Plays an audio file.
        /// </summary>
        /// <param name="audioFile">The audio file.</param>
        private void PlayAudio(string audioFile)
        {
            AudioClip clip = Resources.Load(PathToAudioFiles + audioFile) as AudioClip;
            // A missing clip is logged and nothing plays.
            if (clip != null)
            {
                AudioHandler.Instance.PlayAudio(clip);
            }
            else
            {
                Debug.LogError("Missing briefing audiofile " + PathToAudioFiles + audioFile);
            }
        }

        /// <summary>
        /// Inits the SH model.
        /// </summary>
        private void InitSHModel()
        {
            // A new SHModel becomes the combat model, and Init is then called through
            // SHModel.Instance.
            Combat.Model = new SHModel();

            // Peer-to-peer games use the hotseat slot number and always Normal difficulty; every
            // other game type uses the difficulty from GameStartData and slot -1.
            if (GameStartData.StartGameType == GameType.P2P)
            {
                SHModel.Instance.Init(
                    GameStartData.LevelName,
                    GameStartData.StartGameType,
                    GameMode.Normal,
                    GameDifficulty.Normal,
                    SelectHotseatSlotScreen.SlotNum, false);
            }
            else
            {
                SHModel.Instance.Init(
                    GameStartData.LevelName,
                    GameStartData.StartGameType,
                    GameMode.Normal,
                    GameStartData.GameDifficulty,
                    -1, false);
            }
        }
        public override void Hide()
        {
            base.Hide();

            // Back also calls Hide with the flag cleared, so only the Continue path reaches the
            // fade and the game start.
            if (!isGameSetToStart)
            {
                return;
            }

            FadeScreenController.Instance.FadeOut();
            // The coroutine is hosted on the fade controller's MonoBehaviour rather than on this
            // screen, so it does not depend on this screen's GameObject after Hide.
            FadeScreenController.Instance.StartCoroutine(StartGameWhenFadedOut());
        }

        private IEnumerator StartGameWhenFadedOut()
        {

            // A fixed two-second wait, not linked to the fade's actual completion.
            yield return new WaitForSeconds(2f);

            // Only single-player games start here; a multiplayer game is joined from the Continue
            // button instead.
            if (GameStartData.MPGame == null)
            {
                // Each of the four tutorial level names turns the tutorial on with its matching
                // phase, 1 to 4, and generates the tutorial units before the level starts.
                if (GameStartData.LevelName == "Tutorial/Intro 1")
                {
                    WorldModel.Instance.TutorialOn = true;
                    WorldModel.Instance.TutorialPhase = 1;
                    WorldModel.Instance.GenerateUnitsTutorial();
                }
                if (GameStartData.LevelName == "Tutorial/Intro 2")
                {
                    WorldModel.Instance.TutorialOn = true;
                    WorldModel.Instance.TutorialPhase = 2;
                    WorldModel.Instance.GenerateUnitsTutorial();
                }
                if (GameStartData.LevelName == "Tutorial/Intro 3")
                {
                    WorldModel.Instance.TutorialOn = true;
                    WorldModel.Instance.TutorialPhase = 3;
                    WorldModel.Instance.GenerateUnitsTutorial();
                }
                if (GameStartData.LevelName == "Tutorial/Intro 4")
                {
                    WorldModel.Instance.TutorialOn = true;
                    WorldModel.Instance.TutorialPhase = 4;
                    WorldModel.Instance.GenerateUnitsTutorial();
                }
                // Difficulty is taken from the system settings' default index cast to
                // GameDifficulty, not from GameStartData.
                WorldModel.Instance.GameDifficulty = (GameDifficulty)SystemSettings.Instance.DefaultDifficultyIndex;

                GameController.StartSingleGame(GameStartData.LevelName);
            }
        }

        private IEnumerator StartMusic()
        {

            // The menu music starts one frame after the coroutine is started from the Back
            // handler.
            yield return null;

            MusicHandler.Instance.PlayMusic(MainMenuController.Instance.MainMenuMusic, true);
        }

        /// <summary>
        /// Runs the briefing.
        /// </summary>
        public void RunBriefing()
        {
            // Started by string name, which Unity requires for the StopCoroutine("DoRunBriefing")
            // calls in OnButtonClicked to stop it.
            StartCoroutine("DoRunBriefing");
        }

        /// <summary>
        /// Called when [button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "BackButton")
            {
                // Cleared before Hide is called below so that Hide does not start the game.
                isGameSetToStart = false;

                // On both buttons, audio stops, the briefing coroutine ends and the screen is
                // cleared before any navigation happens.
                AudioHandler.Instance.StopAll();
                StopCoroutine("DoRunBriefing");
                Reset();

                StartCoroutine(StartMusic());

                // if the briefing is from a mp invitation, go back to mp screen, not campaign
                if (GameStartData.MPScreen != null && GameStartData.MPScreen is InvitesScreen)
                {
                    // A briefing opened from the invites screen goes back to the multiplayer
                    // screen.
                    Hide();
                    MultiplayerScreen.Instance.Show();
                }
                else if (GameStartData.MPScreen != null && GameStartData.MPScreen is LobbyScreen)
                {
                    // A briefing opened from the lobby screen goes back to the lobby.
                    Hide();
                    MainMenuScreen.Instance.GotoLobbyScreen();
                }
                else
                {
                    // Otherwise the GUI state stack is popped, as for a campaign briefing.
                    GUIScreenManager.Instance.GotoPreviousState();
                }
            }
            else if (sender.name == "ContinueButton")
            {
                AudioHandler.Instance.StopAll();
                StopCoroutine("DoRunBriefing");
                Reset();

                // Single-player sets the flag and hides, which fades out and starts the level.
                // Multiplayer does not hide here; it passes the opening screen and the game to the
                // multiplayer manager to join.
                if (GameStartData.MPGame == null)
                {
                    isGameSetToStart = true;
                    Hide();
                }
                else
                {
                    MultiplayerMenuManager.Instance.JoinGame(GameStartData.MPScreen, GameStartData.MPGame);
                }
            }
        }

    }
}
