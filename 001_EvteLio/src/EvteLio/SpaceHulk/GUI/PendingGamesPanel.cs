/*
 * Builds a scrollable list of joinable multiplayer games in the lobby and reports which one the
 * player clicks. UpdateList runs on every enable and can also be called from outside. It discards
 * all existing slot buttons and walks LobbyManagerUtils.PendingGameList. Games are dropped by the
 * current PendingGamesFilter, by chapter ownership or by IsMultiplayerMissionAvailable, and one
 * button is created for each game that remains. Each button is wired back to OnButtonClicked with
 * its room id, which then raises PendingGameClick. The started flag, set in Start, tells
 * UpdateList whether the scroll view may be repositioned yet.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using System;
    using EvteLio.Helpers;
    using EvteLio.SpaceHulk.Multiplayer;
    using Sfs2X.Entities;
    using UnityEngine;

    public class PendingGamesPanel : MonoBehaviour
    {
        /// <summary>
        /// Handler signature for PendingGameClick; it receives the RoomId stored on the clicked
        /// game's slot button.
        /// </summary>
        public delegate void PendingGameClickDelegate(int roomId);
        [SerializeField]
        private UIScrollView pendingGamesSlotList;

        [SerializeField]
        private PendingGameSlotButton pendingGameButtonPrefab;

        /// <summary>
        /// Stays false until Start runs. Unity calls OnEnable before Start on first activation, so
        /// the first UpdateList sees it false and leaves the scroll position alone.
        /// </summary>
        private bool started;

        public event PendingGameClickDelegate PendingGameClick;

        private void Start()
        {
            this.started = true;
        }

        private void OnEnable()
        {
            this.UpdateList(true);
        }

        /// <summary>
        /// Converts the game name to a human readable one.
        /// </summary>
        /// <returns>
        /// The game name.
        /// </returns>
        /// <param name='gameName'>
        /// The Game name, e.g. m_gelt_alpha
        /// </param>
        private string ConvertGameName(string gameName)
        {
            // Strips a leading "m_" in any letter case, so "M_gelt_alpha" becomes "gelt_alpha". A
            // name that is exactly "m_" is returned unchanged, and null or empty gives an empty
            // string.
            if (string.IsNullOrEmpty(gameName))
            {
                return string.Empty;
            }

            if (gameName.StartsWith("m_", StringComparison.InvariantCultureIgnoreCase))
            {
                if (gameName.Length > 2)
                {
                    return gameName.Substring(2);
                }
            }

            return gameName;
        }

        /// <summary>
        /// True only when the key resolves to a mission, that mission has a campaign, and
        /// MissionController reports that campaign as unlocked and downloaded for multiplayer; any
        /// missing link yields false.
        /// </summary>
        private static bool IsMultiplayerMissionUnlockedDownloaded(string missionKey)
        {
            MissionData missionData = MissionController.Instance.GetMission(missionKey);
            if (missionData == null)
            {
                return false;
            }

            CampaignData campaignData = missionData.Campaign;
            if (campaignData == null)
            {
                return false;
            }

            if (!MissionController.Instance.IsMultiplayerCampaignUnlockedDownloaded(campaignData))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Random missions are judged by their squad count: 1 or 2 is always allowed, 3 needs
        /// HasMultiplayerSquads3, and anything outside 1 to 3 is rejected. Every other key must
        /// pass IsMultiplayerMissionUnlockedDownloaded.
        /// </summary>
        public static bool IsMultiplayerMissionAvailable(string missionKey)
        {
            if (LobbyManagerUtils.IsMissionRandom(missionKey))
            {
                int squadCount = LobbyManagerUtils.GetMissionRandomSquadCount(missionKey);

                if (squadCount < 1 || squadCount > 3)
                {
                    return false;
                }

                if (squadCount == 3 && !MissionController.Instance.HasMultiplayerSquads3())
                {
                    return false;
                }
            }
            else
            {
                if (!IsMultiplayerMissionUnlockedDownloaded(missionKey))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Read on every UpdateList pass; setting it does not rebuild the list by itself, so
        /// UpdateList has to be called afterwards.
        /// </summary>
        public PendingGamesFilter PendingGamesFilter { get; set; }

        public void UpdateList(bool resetPosition)
        {
            // Skipped while the panel is inactive or the connection is not in the Lobby state,
            // which leaves any previously built buttons in place.
            if (!gameObject.activeSelf || MultiplayerManager.Instance.State != NetworkStates.Lobby)
            {
                return;
            }

            // An empty list before the rebuild always resets the scroll view, whatever the caller
            // asked.
            if (this.pendingGamesSlotList.transform.childCount == 0)
            {
                resetPosition = true;
            }

            // Checked after the empty-list rule, so it overrides it: before Start has run, the
            // scroll view is never reset.
            if (!this.started)
            {
                resetPosition = false;
            }

            // Every old slot button is removed first, so the list is rebuilt from scratch on each
            // call.
            this.pendingGamesSlotList.transform.DestroyAllChildren();

            bool isSWDLC = ChapterScreen.SpaceWolvesChapterUnlocked();

            // Create new ones
            int i = 0;
            foreach (PendingGame room in LobbyManagerUtils.PendingGameList)
            {
                // Friends keeps only rooms that are not Open, Vs keeps only versus rooms, and Coop
                // keeps only non-versus rooms; None shows them all.
                if (this.PendingGamesFilter != PendingGamesFilter.None)
                {
                    if (this.PendingGamesFilter == PendingGamesFilter.Friends && room.Open)
                    {
                        continue;
                    }

                    if (this.PendingGamesFilter == PendingGamesFilter.Vs && !room.Vs)
                    {
                        continue;
                    }

                    if (this.PendingGamesFilter == PendingGamesFilter.Coop && room.Vs)
                    {
                        continue;
                    }
                }

                // Filter out chapters the player does not have
                if (room.Chapter != (int)GarroTix.NetworkedCombatSystem.Model.UnitChapter.BloodAngels && !isSWDLC)
                {
                    // A Blood Angels room always passes this check, while any other chapter passes
                    // only when the Space Wolves chapter is unlocked.
                    continue;
                }

                if (!IsMultiplayerMissionAvailable(room.MissionKey))
                {
                    continue;
                }

                // Add pending game slot button
                PendingGameSlotButton pendingGameSlotButton = NGUITools.AddChild(this.pendingGamesSlotList.gameObject, this.pendingGameButtonPrefab.gameObject).GetComponent<PendingGameSlotButton>();
                pendingGameSlotButton.gameObject.SetActive(true);
                pendingGameSlotButton.CampaignName = CreateGameScreen.GetCampaignName(room.MissionKey);
                pendingGameSlotButton.MissionName = CreateGameScreen.GetMissionName(room.MissionKey);
                pendingGameSlotButton.PlayerName = room.OwnerName;
                pendingGameSlotButton.GameMode = room.Vs ? Localizer.GetText("MENU_LIST_MP_NEWGAME_VERSUS") : Localizer.GetText("MENU_LIST_MP_NEWGAME_COOP");
                // For example, 2 players in a room for 4 gives "Players: 2/4".
                pendingGameSlotButton.PlayerCount = "Players: " + room.PlayersNum + "/" + room.PlayersMax;
                pendingGameSlotButton.RoomId = room.RoomId;
                // Releasing the button calls OnButtonClicked on this panel by name, and the room
                // id also goes along as its string parameter.
                pendingGameSlotButton.onReleasedEventHandler.FunctionName = "OnButtonClicked";
                pendingGameSlotButton.onReleasedEventHandler.Target = this.gameObject;
                pendingGameSlotButton.onReleasedEventHandler.Parameter = room.RoomId.ToString();

                UIForwardEvents forwardEvents = pendingGameSlotButton.GetComponent<UIForwardEvents>();
                // Points the button's forwarded input events at the scroll view object, so the
                // list also receives them.
                forwardEvents.target = this.pendingGamesSlotList.gameObject;
                // Buttons are stacked 85 units apart by the count of buttons actually added, not
                // by list position. Filtered rooms therefore leave no gaps, and the third shown
                // button sits at y = -170.
                pendingGameSlotButton.transform.localPosition = new Vector3(0.0f, -85 * i, -1.0f);
                i++;
            }

            if (resetPosition)
            {
                this.pendingGamesSlotList.ResetPosition();
            }
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender != null)
            {
                PendingGameSlotButton pendingGameSlotButton = sender.GetComponent<PendingGameSlotButton>();
                if (pendingGameSlotButton != null)
                {
                    // Raises PendingGameClick with the clicked button's room id; a sender without
                    // a PendingGameSlotButton is ignored.
                    this.PendingGameClick(pendingGameSlotButton.RoomId);
                }
            }
        }
    }
}
