/*
 * Builds and shows the end-of-mission debriefing screen: heading, music, statistics, banners and
 * the buttons that lead on. Init must run first: it picks one Setup method by game type and combat
 * type, and that method fills the labels and stores the sub caption and narration path in two
 * fields. ShowDebriefing then activates the panel, selects the statistics tab and starts the Show
 * coroutine, which reads those two fields, runs the campaign and personal banner unlocks for
 * single-player games, and moves the battle log into the bottom-right area. Button clicks all
 * arrive at one handler, which either switches tabs or leaves the scene.
 */
using UnityEngine;
using System.Collections;
using EvteLio.SpaceHulk;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using System.Collections.Generic;
using System;
using EvteLio.Helpers;
using EvteLio.SpaceHulk.Multiplayer;

namespace EvteLio.SpaceHulk.GUI {
     /// <summary>
     /// Unity component for the debriefing screen; every serialized reference below must be
     /// assigned in the Inspector, since the setup methods use them without null checks.
     /// </summary>
     public class DebriefingPanel : MonoBehaviour {

          /// <summary>
          /// Resource folder prefix joined in front of the narration file name from the scene's
          /// debriefing data before Resources.Load.
          /// </summary>
          private const string PathToBriefingAudioFiles = "Audio/Briefings/";

          [SerializeField]
          UILabel headingUILabel;
          [SerializeField]
          UILabel subCaption;
          [SerializeField]
          MenuButton statsButton;
          [SerializeField]
          MenuButton unlocksButton;
          [SerializeField]
          MenuButton replayButton;
          [SerializeField]
          MenuButton nextMissionButton;
          [SerializeField]
          Transform buttonsContainer;
          [SerializeField]
          Transform debriefingPanelBottomRight;
          [SerializeField]
          GameObject campaignBanner;
          [SerializeField]
          PersonalBannerConfigurator[] leftPersonalBanners;
          [SerializeField]
          PersonalBannerConfigurator[] rightPersonalBanners;

          [SerializeField]
          StatisticsView statisticsView;
          [SerializeField]
          Multiplayer multiplayer;
          [SerializeField]
          UnlocksView unlocksView;

          [SerializeField]
          AudioClip victoryMusic;
          [SerializeField]
          AudioClip failureMusic;
          [SerializeField]
          GameObject bannerUnlockPfx;

          /// <summary>
          /// Narration file name set by a Setup method and read by Show; left empty, Show plays no
          /// narration.
          /// </summary>
          string audioPath = string.Empty;
          /// <summary>
          /// Caption text set by a Setup method and read by Show. It stays empty in VS and coop
          /// when the local player is not Faction1, so the caption is then cleared.
          /// </summary>
          string subCaptionText = string.Empty;

          /// <summary>
          /// Plays the debriefing audio, sets the sub caption, handles banner unlocks
          /// and moves the battle log into the debriefing panel
          /// </summary>
          IEnumerator Show() {
               // Waits one frame before doing any work, so the panel activated by ShowDebriefing
               // is live before the audio, caption and reparenting start.
               yield return 0;

               if (audioPath != string.Empty) {
                    PlayAudio(audioPath);
               }

               if (subCaptionText != string.Empty) {
                    subCaption.text = subCaptionText;
               } else {
                    subCaption.text = string.Empty;
               }

               // Banner unlocks run only for a single combat outside the P2P game type; the other
               // branches do nothing here.
               if (SHModel.Instance.CurrentGameType == GameType.P2P) {

               } else if (Combat.CombatType == CombatTypes.Single) {
                    MissionData currentMission = MissionController.Instance.GetMission(SHModel.Instance.LevelName);

                    // UnlockCampaignBanner returns whether an unlock took place; only then is the
                    // delayed notification and particle effect started.
                    if (MissionController.Instance.UnlockCampaignBanner(currentMission)) {
                         // Started by method name, so the string must match the coroutine below
                         // exactly.
                         StartCoroutine("UpdateCampaignBanner", currentMission.LocalizedName);
                    }

                    // Personal banner parts can be earned only when Faction1, the local side in
                    // single player, is the winner.
                    if (Combat.PlayerManager.GetWinner().Faction == UnitFaction.Faction1) {
                         PersonalBannerUnlockCheck(currentMission);
                    }
               } else if (Combat.CombatType == CombatTypes.Multiplayer) {
               }

               // The bottom-right area must be active before the battle log is moved into it, or
               // the reparented log would stay hidden.
               debriefingPanelBottomRight.gameObject.SetActive(true);
               IngameGUIManager.SetActive(BattleLogPanel.Instance.gameObject, true);
               BattleLogPanel.Instance.transform.parent = debriefingPanelBottomRight;
               // ScaleUI is turned off before the scale is forced to 1, so that the log keeps its
               // new scale and offset relative to the debriefing panel.
               BattleLogPanel.Instance.GetComponent<ScaleUI>().enabled = false;
               BattleLogPanel.Instance.transform.localScale = new Vector3(1, 1, 1);
               // Fixed local offset that places the log inside the bottom-right container.
               BattleLogPanel.Instance.transform.localPosition = new Vector3(42, -72, -10);
          }


          /// <summary>
          /// Shows the Singleplayer debriefing screen
          /// - Single player: Shows campaign banner
          /// </summary>
          void SetupSinglePlayer() {
               // Hides every personal banner and shows the campaign banner; the single-player
               // layout uses no personal banners.
               ShowCampaignBanner(true);

               // Single player keeps the buttons at the origin, while all the other setups move
               // them 300 units to the right.
               buttonsContainer.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
               IngameGUIManager.SetActive(multiplayer.rootContainer, false);



               if (Combat.PlayerManager.GetWinner().Faction == UnitFaction.Faction1) {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_VICTORY");
                    MusicHandler.Instance.PlayMusic(victoryMusic);

                    subCaptionText = SceneManager.Instance.Info.Debriefing.GetWonText();
                    audioPath = SceneManager.Instance.Info.Debriefing.GetWonAudioPath();

                    // The next-mission button has three outcomes. With no next mission it is
                    // hidden. With a locked next mission it stays visible but inactive. With an
                    // unlocked next mission it is active.
                    MissionData nextMission = MissionController.Instance.GetNextMission(SHModel.Instance.LevelName);
                    if (nextMission != null && nextMission.IsUnlocked()) {
                         nextMissionButton.State = MenuButton.ButtonState.Active;
                    } else if (nextMission == null) {
                         nextMissionButton.State = MenuButton.ButtonState.Inactive;
                         nextMissionButton.gameObject.SetActive(false);
                    } else {
                         nextMissionButton.State = MenuButton.ButtonState.Inactive;
                    }
               } else {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_DEFEATED");
                    MusicHandler.Instance.PlayMusic(failureMusic);

                    subCaptionText = SceneManager.Instance.Info.Debriefing.GetLostText();
                    audioPath = SceneManager.Instance.Info.Debriefing.GetLostAudioPath();

                    // A defeat never offers the next mission, whether or not it is unlocked.
                    nextMissionButton.State = MenuButton.ButtonState.Inactive;
               }

               Player mePlayer = Combat.PlayerManager.GetMyPlayer();
               // Kills are the Faction2 units killed this game, written as a plain number.
               statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledGSCount;
               int total = SHModel.Instance.GetGameUnitsByPlayer(mePlayer).Count;
               // Survivors are derived as owned units minus Faction1 units killed. Example: 5
               // units with 2 killed shows "3/5".
               int survivors = total - SHModel.Instance.KilledSMCount;
               statisticsView.Survivors.text = string.Empty + survivors + "/" + total;
          }



          /// <summary>
          /// Handle showing and hiding of the campaignbanner and personal banner.
          /// Hides all personal banners and shows the campaign banner if requested.
          /// </summary>
          void ShowCampaignBanner(bool campaign) {
               // Every personal banner on both sides is hidden first. Callers that configure
               // personal banners must therefore call this method before they do so.
               for (int i = 0; i < leftPersonalBanners.Length; i++) {
                    leftPersonalBanners[i].gameObject.SetActive(false);
               }
               for (int i = 0; i < rightPersonalBanners.Length; i++) {
                    rightPersonalBanners[i].gameObject.SetActive(false);
               }

               campaignBanner.SetActive(campaign);
          }

          IEnumerator UpdateCampaignBanner(string missionName) {
               // A fixed 3-second delay before the unlock notification and effect.
               yield return new WaitForSeconds(3);
               GlobalNotification.Queue(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_CAMPAIGNUNLOCK"), missionName, null, GlobalNotification.NotificationType.Unlock);

               if (bannerUnlockPfx != null) {
                    // The effect is parented to the campaign banner at local origin so it plays
                    // over the banner. Every ParticleSystem in its children is started by hand.
                    GameObject pfx = Instantiate(bannerUnlockPfx) as GameObject;
                    pfx.transform.parent = campaignBanner.transform;
                    pfx.transform.localPosition = Vector3.zero;

                    foreach (ParticleSystem pfxSystem in pfx.GetComponentsInChildren<ParticleSystem>()) {
                         pfxSystem.Play();
                    }
               }
          }

          /// <summary>
          /// Picks a random banner category that still has unlocks left, or NONE when no category
          /// qualifies. NONE itself is never a candidate, and BACKGROUND is a candidate only on
          /// Hard difficulty.
          /// </summary>
          PersonalBannerUnlocks.BannerUnlockCategory GetUnlockCategory() {
               List<PersonalBannerUnlocks.BannerUnlockCategory> choices = new List<PersonalBannerUnlocks.BannerUnlockCategory>();
               // Enum.GetValues lists every declared category, so a newly added category joins the
               // candidates with no change here.
               Array values = System.Enum.GetValues(typeof(PersonalBannerUnlocks.BannerUnlockCategory));

               foreach (PersonalBannerUnlocks.BannerUnlockCategory category in values) {
                    if (category == PersonalBannerUnlocks.BannerUnlockCategory.NONE) {
                         continue;
                    }

                    if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(category)) {
                         if (
                             (category == PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND ||
                              category == PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND ||
                              category == PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND) &&
                              SHModel.Instance.CurrentGameDifficulty != GameDifficulty.Hard) {

                              continue;
                         }

                         choices.Add(category);
                    }
               }

               // With no candidates the caller receives NONE and unlocks nothing.
               if (choices.Count == 0) {
                    return PersonalBannerUnlocks.BannerUnlockCategory.NONE;
               }

               // The integer overload of Random.Range excludes its upper bound. With 3 candidates
               // the index is 0, 1 or 2, each with equal chance.
               return choices[UnityEngine.Random.Range(0, choices.Count)];
          }

          /// <summary>
          /// Runs after a single-player win. It grants a fixed first-mission border, then rolls
          /// once for a random part by difficulty, and saves the game when a random part is
          /// granted.
          /// </summary>
          void PersonalBannerUnlockCheck(MissionData currentMission) {
               //Special case ( First mission award )
               switch (currentMission.MissionKey) {
                    // Only this mission key grants the border. It is granted only if the border is
                    // still locked, so replaying the mission does not repeat the notification.
                    case "SinOfDamnation/Intro 1":
                         if (!PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.BORDER)) {
                              PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.BORDER);
                              GlobalNotification.Queue(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_PERSONALUNLOCK"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_BORDERUNLOCKED"), null, GlobalNotification.NotificationType.Unlock);
                         }
                         break;
               }

               // Random.Range with floats includes both ends, so the roll is from 0 to 1. The
               // unlock chance is 10% on Easy, 25% on Normal and 50% on Hard. For example, a roll
               // of 0.2 unlocks on Normal and Hard but not on Easy. Any other difficulty never
               // unlocks.
               float random = UnityEngine.Random.Range(0.0f, 1.0f);
               bool doWeUnlockSomething = false;
               if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Easy && random <= 0.1f) {
                    doWeUnlockSomething = true;
               } else if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Normal && random <= 0.25f) {
                    doWeUnlockSomething = true;
               } else if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Hard && random <= 0.50f) {
                    doWeUnlockSomething = true;
               }

               if (doWeUnlockSomething) {
                    PersonalBannerUnlocks.BannerUnlockCategory category = GetUnlockCategory();
                    // A winning roll still yields nothing when every eligible category is used up,
                    // and then no notification and no save take place.
                    if (category == PersonalBannerUnlocks.BannerUnlockCategory.NONE) {
                         return;
                    }

                    string unlockMsg = string.Empty;
                    // Each case unlocks one part of the chosen category and picks the localized
                    // message key for it. The unlock count is checked again before each unlock.
                    switch (category) {
                         case PersonalBannerUnlocks.BannerUnlockCategory.COLOR:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.COLOR)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.COLOR);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWCOLOR");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.POLE:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.POLE)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.POLE);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWPOLE");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWSHAPE");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.TOP:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.TOP)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.TOP);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWIMAGES");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.MAIN_PATTERN:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.MAIN_PATTERN)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.MAIN_PATTERN);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWMAINIMAGEPATTERNS");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.MAIN:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.MAIN)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.MAIN);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWMAINIMAGES");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.BORDER:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.BORDER)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.BORDER);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWBORDERS");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.LOWER_LEFT:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_LEFT)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_LEFT);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWLLIMAGES");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.LOWER_CENTER:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_CENTER)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_CENTER);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWLCIMAGES");
                              }
                              break;
                         case PersonalBannerUnlocks.BannerUnlockCategory.LOWER_RIGHT:
                              if (PersonalBannerUnlocks.Instance.HasUnlocksLeft(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_RIGHT)) {
                                   PersonalBannerUnlocks.Instance.Unlock(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_RIGHT);
                                   unlockMsg = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_NEWLRIMAGES");
                              }
                              break;
                    }

                    // The notification uses the same title and heading keys as the first-mission
                    // border award, with the part-specific message as its body.
                    GlobalNotification.Queue(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_BANNER_PERSONALUNLOCK"), unlockMsg, null, GlobalNotification.NotificationType.Unlock);

                    // Bonus: save after unlocking personal banner parts! To make sure the player is safe :-)
                    GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
               }
          }

          /// <summary>
          /// Shows the Multiplayer debriefing 
          /// - Multiplayer VS: shows loser and winner
          /// </summary>
          void SetupMultiplayerVS() {
               // VS hides the campaign banner and all personal banners before showing one banner
               // per player. Replay and next mission are hidden, because a networked match cannot
               // be restarted or continued from here.
               ShowCampaignBanner(false);
               ConfigurePersonalBannersVS();
               buttonsContainer.localPosition = new Vector3(300.0f, 0.0f, 0.0f);
               replayButton.gameObject.SetActive(false);
               nextMissionButton.gameObject.SetActive(false);


               Player marinePlayer = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1);
               Player mePlayer = Combat.PlayerManager.GetMyPlayer();

               // Win or loss is decided by comparing the winner with the local player object
               // itself, not by faction.
               if (Combat.PlayerManager.GetWinner() == mePlayer) {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_VICTORY");
                    // MusicHandler is checked for null in the network setups before use.
                    if (MusicHandler.Instance != null) {
                         MusicHandler.Instance.PlayMusic(victoryMusic);
                    }

                    // Only a Faction1 player gets the mission's debriefing text and narration. A
                    // Faction2 player keeps the empty defaults, so Show clears the caption and
                    // plays nothing.
                    if (mePlayer.Faction == UnitFaction.Faction1) {
                         subCaptionText = SceneManager.Instance.Info.Debriefing.GetWonText();
                         audioPath = SceneManager.Instance.Info.Debriefing.GetWonAudioPath();
                    }
               } else {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_DEFEATED");
                    if (MusicHandler.Instance != null) {
                         MusicHandler.Instance.PlayMusic(failureMusic);
                    }

                    if (mePlayer.Faction == UnitFaction.Faction1) {
                         subCaptionText = SceneManager.Instance.Info.Debriefing.GetLostText();
                         audioPath = SceneManager.Instance.Info.Debriefing.GetLostAudioPath();
                    }
               }

               // Make sure you always see your own statistics
               if (mePlayer.Faction == UnitFaction.Faction1) {
                    // statisticsView >>> Terminators
                    statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledGSCount;

                    // Same survivor formula as single player: Faction1's units minus Faction1
                    // units killed.
                    int total = SHModel.Instance.GetGameUnitsByPlayer(marinePlayer).Count;
                    int survivors = total - SHModel.Instance.KilledSMCount;
                    statisticsView.Survivors.text = string.Empty + survivors + "/" + total;
               } else {
                    // statisticsView >>> Genestealers
                    int total = SHModel.Instance.GetGameUnitsByPlayer(marinePlayer).Count;
                    // A Faction2 player sees how many Faction1 units were killed out of Faction1's
                    // total, such as "3/5", and survivors show as not applicable.
                    statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledSMCount + "/" + total;
                    statisticsView.Survivors.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_SURVIVORS_NA");
               }


               IngameGUIManager.SetActive(multiplayer.rootContainer, true);
               // Names come from the match participant data, not from the local profile.
               multiplayer.mePlayerName.text = MPGameManager.Instance.GameData.GetMyParticipant().NickName;
               multiplayer.otherPlayerName.text = MPGameManager.Instance.GameData.GetOtherParticipant().NickName;
          }

          void ConfigurePersonalBannersVS() {
               // Both sides use slot 1, the same slot coop uses when a side has one player.
               int myOffset = 1;
               int otherOffset = 1;

               // The local banner comes from the local profile, the opponent's from the
               // participant data of the match.
               ConfigurePersonalBanner(leftPersonalBanners[myOffset], PlayerProfile.Instance.PersonalBannerConfig);
               ConfigurePersonalBanner(rightPersonalBanners[otherOffset], MPGameManager.Instance.GameData.GetOtherParticipant().Banner);
          }

          void ConfigurePersonalBanner(PersonalBannerConfigurator bannerConfigurator, string banner) {
               // The banner object must be made active here, since ShowCampaignBanner hid every
               // slot earlier.
               bannerConfigurator.gameObject.SetActive(true);
               bannerConfigurator.SetConfiguration(banner, true);
          }

          /// <summary>
          /// Shows the Multiplayer debriefing - Coop
          /// </summary>
          void SetupMultiplayerCoop() {
               Debug.LW("SetupMultiplayerCoop");
               ShowCampaignBanner(false);
               ConfigurePersonalBannersCoop();
               buttonsContainer.localPosition = new Vector3(300.0f, 0.0f, 0.0f);
               replayButton.gameObject.SetActive(false);
               nextMissionButton.gameObject.SetActive(false);

               Player mePlayer = Combat.PlayerManager.GetMyPlayer();

               // Coop compares factions rather than player objects, so every player on the winning
               // faction sees victory.
               if (Combat.PlayerManager.GetWinner().Faction == mePlayer.Faction) {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_VICTORY");
                    if (MusicHandler.Instance != null) {
                         MusicHandler.Instance.PlayMusic(victoryMusic);
                    }

                    if (mePlayer.Faction == UnitFaction.Faction1) {
                         subCaptionText = SceneManager.Instance.Info.Debriefing.GetWonText();
                         audioPath = SceneManager.Instance.Info.Debriefing.GetWonAudioPath();
                    }
               } else {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_DEFEATED");
                    if (MusicHandler.Instance != null) {
                         MusicHandler.Instance.PlayMusic(failureMusic);
                    }

                    if (mePlayer.Faction == UnitFaction.Faction1) {
                         subCaptionText = SceneManager.Instance.Info.Debriefing.GetLostText();
                         audioPath = SceneManager.Instance.Info.Debriefing.GetLostAudioPath();
                    }
               }

               // Make sure you always see your own statistics
               if (mePlayer.Faction == UnitFaction.Faction1) {
                    // statisticsView >>> Terminators
                    statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledCount(mePlayer.Id);

                    int total = SHModel.Instance.GetGameUnitsByPlayer(mePlayer).Count;
                    // Survivors are counted from units still alive, not derived from the killed
                    // total as in the other setups.
                    int survivors = SHModel.Instance.GetGameAliveUnitsByPlayer(mePlayer).Count;
                    statisticsView.Survivors.text = string.Empty + survivors + "/" + total;

                    // In coop the name labels show the faction slot names instead of player
                    // nicknames, with the local side always on the left.
                    multiplayer.mePlayerName.text = Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS");
                    multiplayer.otherPlayerName.text = Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS");
               } else {
                    // statisticsView >>> Genestealers
                    int total = SHModel.Instance.GetGameUnitsByFaction(UnitFaction.Faction1).Count;
                    statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledSMCount + "/" + total;
                    statisticsView.Survivors.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_SURVIVORS_NA");

                    multiplayer.mePlayerName.text = Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS");
                    multiplayer.otherPlayerName.text = Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS");
               }

               IngameGUIManager.SetActive(multiplayer.rootContainer, true);
          }

          /// <summary>
          /// Left banners show the local player's faction and right banners the other faction. The
          /// other faction is found by flipping between Faction1 and Faction2.
          /// </summary>
          void ConfigurePersonalBannersCoop() {
               UnitFaction myFaction = Combat.PlayerManager.GetMyPlayer().Faction;
               UpdatePersonalBanners(leftPersonalBanners, myFaction);

               UnitFaction otherFaction = myFaction == UnitFaction.Faction1 ? UnitFaction.Faction2 : UnitFaction.Faction1;
               UpdatePersonalBanners(rightPersonalBanners, otherFaction);
          }

          void UpdatePersonalBanners(PersonalBannerConfigurator[] personalBanners, UnitFaction faction) {
               List<dk.evtelio.sh.data.PlayerData> factionPlayers = GetFactionPlayers(faction);
               // A faction with no participants leaves its side's banners hidden.
               if (factionPlayers.Count == 0) {
                    return;
               }

               // Centering offset for the banner slots. Three players fill slots 0 to 2, two fill
               // slots 1 and 2, and one fills slot 1 only. Four or more would run past a
               // three-slot array.
               int offset = factionPlayers.Count == 3 ? 0 : 1;

               for (int index = 0; index < factionPlayers.Count; index++) {
                    ConfigurePersonalBanner(personalBanners[index + offset], factionPlayers[index].Banner);
               }
          }

          /// <summary>
          /// Keeps participant order from the match data, which sets the order of banners on each
          /// side.
          /// </summary>
          List<dk.evtelio.sh.data.PlayerData> GetFactionPlayers(UnitFaction faction) {
               List<dk.evtelio.sh.data.PlayerData> result = new List<dk.evtelio.sh.data.PlayerData>();
               foreach (dk.evtelio.sh.data.PlayerData participant in MPGameManager.Instance.GameData.Participants) {
                    if (participant.Faction == faction) {
                         result.Add(participant);
                    }
               }
               return result;
          }

          /// <summary>
          /// Shows the Multiplayer debriefing
          /// - Hotseat: without prestige
          /// </summary>
          void SetupHotseatPlayer() {
               // Hotseat uses neither the multiplayer name area nor any banners, and hides replay
               // and next mission.
               ShowCampaignBanner(false);
               buttonsContainer.localPosition = new Vector3(300.0f, 0.0f, 0.0f);
               replayButton.gameObject.SetActive(false);
               nextMissionButton.gameObject.SetActive(false);
               IngameGUIManager.SetActive(multiplayer.rootContainer, false);

               // Hotseat always plays the victory music, whichever side won.
               MusicHandler.Instance.PlayMusic(victoryMusic);

               // Statistics are taken from the Faction1 player, not from whoever is at the
               // machine.
               Player mePlayer = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1);

               if (Combat.PlayerManager.GetWinner().Faction == UnitFaction.Faction1) {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_VICTORY");
                    
                    // Same statistics as single player when Faction1 wins. Otherwise both fields
                    // show the not-applicable text.
                    statisticsView.Kills.text = string.Empty + SHModel.Instance.KilledGSCount;

                    int total = SHModel.Instance.GetGameUnitsByPlayer(mePlayer).Count;
                    int survivors = total - SHModel.Instance.KilledSMCount;
                    statisticsView.Survivors.text = string.Empty + survivors + "/" + total;

                    subCaptionText = SceneManager.Instance.Info.Debriefing.GetWonText();
                    audioPath = SceneManager.Instance.Info.Debriefing.GetWonAudioPath();
               } else {
                    headingUILabel.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_VICTORY");

                    statisticsView.Kills.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_SURVIVORS_NA");
                    statisticsView.Survivors.text = Localizer.GetText("GAME_TEXT_DEBRIEFING_SURVIVORS_NA");

                    subCaptionText = SceneManager.Instance.Info.Debriefing.GetLostText();
                    audioPath = SceneManager.Instance.Info.Debriefing.GetLostAudioPath();
               }
          }

          /// <summary>
          /// Loads the clip by name from the briefing resource folder. A missing clip only logs an
          /// error, so the debriefing still shows without narration.
          /// </summary>
          void PlayAudio(string audioFile) {
               AudioClip briefingAudio = Resources.Load(PathToBriefingAudioFiles + audioFile) as AudioClip;
               if (briefingAudio != null) {
                    AudioHandler.Instance.PlayAudio(briefingAudio);
               } else {
                    Debug.LogError("Missing briefing audiofile " + PathToBriefingAudioFiles + audioFile);
               }
          }

          #region Public

          /// <summary>
          /// Set at the end of Init, even when the game type matched no setup branch.
          /// </summary>
          public bool Initted { get; private set; }

          public void Init() {
               // Turn count and duration are filled before the game-type branch, so every setup
               // shows them.
               statisticsView.Turns.text = string.Empty + SHTurnController.Instance.CurrentTurn;
               statisticsView.CompletionTime.text = StringUtil.TimeToString(SHModel.Instance.GameDuration);

               // Order matters: P2P is tested before the single combat type, so a hotseat game
               // always gets the hotseat layout. The network VS and coop types are checked only
               // after those.
               if (SHModel.Instance.CurrentGameType == GameType.P2P) {
                    SetupHotseatPlayer();
               } else if (Combat.CombatType == CombatTypes.Single) {
                    SetupSinglePlayer();
               } else if (SHModel.Instance.CurrentGameType == GameType.NetworkVS) {
                    SetupMultiplayerVS();
               } else if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP) {
                    SetupMultiplayerCoop();
               } else {
                    Debug.LogError("Game type does not exist!");
               }

               Initted = true;
          }

          /// <summary>
          /// Call after Init. The stats tab is selected by sending the stats button through the
          /// click handler, and then Show runs one frame later.
          /// </summary>
          public void ShowDebriefing() {
               IngameGUIManager.SetActive(this.gameObject, true);
               OnButtonClicked(statsButton);
               StartCoroutine(Show());
          }

          #endregion Public

          #region Eventhandlers

          /// <summary>
          /// Receives clicks from the panel's buttons. Every exit path deactivates the panel and
          /// the bottom-right area before leaving the scene.
          /// </summary>
          void OnButtonClicked(MonoBehaviour sender) {
               // The main menu button is matched by its GameObject name, because the panel holds
               // no field for it.
               if (sender.name == "MainMenuButton") {
                    gameObject.SetActive(false);
                    debriefingPanelBottomRight.gameObject.SetActive(false);

                    GameManager.Exit(true);
               } else if (sender == replayButton) {
                    gameObject.SetActive(false);
                    debriefingPanelBottomRight.gameObject.SetActive(false);

                    GameManager.Restart();
               } else if (sender == nextMissionButton) {
                    gameObject.SetActive(false);
                    debriefingPanelBottomRight.gameObject.SetActive(false);

                    // Before exiting, the next mission key and the current difficulty are handed
                    // to the main menu controller. This needs GetNextMission to return a mission
                    // here, as it does whenever the single-player setup leaves the button shown.
                    MainMenuController.StartBriefingThisMission = (MissionController.Instance.GetNextMission(SHModel.Instance.LevelName).MissionKey);
                    MainMenuController.StartBriefingDifficulty = SHModel.Instance.CurrentGameDifficulty;

                    GameManager.Exit(true);
               } else if (sender == statsButton) {
                    // The two tab buttons behave as a pair: the chosen one becomes Selected, the
                    // other Active, and only the matching content root stays visible.
                    statsButton.State = MenuButton.ButtonState.Selected;
                    unlocksButton.State = MenuButton.ButtonState.Active;

                    IngameGUIManager.SetActive(statisticsView.rootContainer, true);
                    IngameGUIManager.SetActive(unlocksView.rootContainer, false);
               } else if (sender == unlocksButton) {
                    statsButton.State = MenuButton.ButtonState.Active;
                    unlocksButton.State = MenuButton.ButtonState.Selected;

                    IngameGUIManager.SetActive(statisticsView.rootContainer, false);
                    IngameGUIManager.SetActive(unlocksView.rootContainer, true);
               }
          }

          #endregion

          #region Mono

          /// <summary>
          /// While the panel is enabled, mouse events are captured for this object. OnDisable
          /// releases them, and every exit path disables the panel.
          /// </summary>
          private void OnEnable() {
               CaptureMouseEvents.EnableFor(this.gameObject);
               IngameGUIManager.Instance.SetActive(true);
          }

          private void OnDisable() {
               CaptureMouseEvents.Disable();
          }

          #endregion

          #region Classes

          /// <summary>
          /// Serializable groups of labels and roots, so the Inspector shows each view's references
          /// together.
          /// </summary>
          [Serializable]
          public class StatisticsView {
               public UILabel CompletionTime;
               public UILabel Kills;
               public UILabel Survivors;
               public UILabel Turns;
               public GameObject rootContainer;
          }

          [Serializable]
          public class Multiplayer {
               public UILabel mePlayerName;
               public UILabel otherPlayerName;
               /// <summary>
               /// addFriendButton is assigned in the Inspector but not used by this class.
               /// </summary>
               public MenuButton addFriendButton;
               public GameObject rootContainer;
          }

          [Serializable]
          public class UnlocksView {
               public GameObject rootContainer;
          }

          #endregion
     }
}
