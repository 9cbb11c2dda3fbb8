/*
 * Routes multiplayer network replies to whichever menu screen last started a request, through a
 * lazily created singleton that subscribes to the multiplayer message queue. Each public request
 * method first records the calling screen in currentScreen and sets the online flag, then forwards
 * the call to MultiplayerManager. OnMessage later sends each reply to a handler, which casts
 * currentScreen to concrete screen types to decide what to refresh, finish or report. A failure
 * shows a NetworkNotification whose continue callback clears the manager's error and may return to
 * the main menu. Reset restores the normal notification timeout and clears the screen, the online
 * flag and the pending game id.
 */
using dk.evtelio.sh.data;

using GarroTix.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.NetworkedCombatSystem;
using GarroTix;

public class MultiplayerMenuManager : IMessageSubscriber
{
    /// <summary>
    /// Created on the first read of Instance, never replaced afterwards.
    /// </summary>
    private static MultiplayerMenuManager instance;
    /// <summary>
    /// Mission keys rebuilt by CalculateMissionList just before StartGameRequest and
    /// AcceptInvitation pass them to MultiplayerManager.
    /// </summary>
    private ArrayList missionsList;

    /// <summary>
    /// Screen whose request is awaited; null means nothing is pending, so HandleStateChanged
    /// ignores every transition except those leaving the game.
    /// </summary>
    private GUIScreen currentScreen = null;

    /// <summary>
    /// Whether the pending request concerns an online game rather than a local one; it changes how
    /// the slot screen reacts to Ready, notifications and StartGame.
    /// </summary>
    private bool online = false;
    /// <summary>
    /// Game id taken from an accepted GameStarted notification, with -1 meaning none; Reset puts it
    /// back to -1.
    /// </summary>
    private int onlineGameStarted = -1;

    /// <summary>
    /// Private so only Instance can create it; subscribing here means replies start arriving once
    /// Instance is first read.
    /// </summary>
    private MultiplayerMenuManager()
    {
        SubscribeMessages();
    }

    public static MultiplayerMenuManager Instance 
    { 
        get
        {
            if (instance == null)
            {
                instance = new MultiplayerMenuManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// These six ids match exactly the message kinds OnMessage tests for.
    /// </summary>
    private void SubscribeMessages()
    {
        List<int> msgs = new List<int>();
        msgs.Add((int)MultiplayerMessages.StartGame);
        msgs.Add((int)MultiplayerMessages.MultiplayerStateChanged);
        msgs.Add((int)MultiplayerMessages.LoginResult);
        msgs.Add((int)MultiplayerMessages.NotificationReceived);
        msgs.Add((int)MultiplayerMessages.CreateAccountResult);
        msgs.Add((int)MultiplayerMessages.JoinLobbyResult);
        MessageBroker.Instance.AddSubscriber(CombatViewQueues.MultiplayerQueue, this, msgs);
    }

    /// <summary>
    /// Copies each multiplayer mission's key, in order, into a fresh ArrayList, so three missions
    /// give a list of three keys.
    /// </summary>
    private void CalculateMissionList()
    {
        List<MissionData> missions = MissionController.Instance.GetMultiplayerMissions();

        missionsList = new ArrayList();

        foreach (MissionData cm in missions)
        {
            missionsList.Add(cm.MissionKey);
        }
    }

    /// <summary>
    /// Re-fetches the missions on each call instead of using missionsList, so the answer does not
    /// depend on CalculateMissionList having run; an empty list gives false.
    /// </summary>
    public bool CheckMissionInList(string missionKey)
    {
        List<MissionData> missions = MissionController.Instance.GetMultiplayerMissions();

        foreach (MissionData cm in missions)
        {
            if (cm.MissionKey == missionKey) return true;
        }

        return false;
    }

    /// <summary>
    /// Transitions out of the game are handled even with no pending screen; every other transition
    /// needs one. From there Ready finishes the request, Failure reports an error, Game resets,
    /// Lobby completes a join, and any other target shows the waiting notice in local mode.
    /// </summary>
    private void HandleStateChanged(NetworkStates from, NetworkStates to)
    {
        // Leaving the game, only a failure is handled here
        if (from == NetworkStates.Game)
        {
            if (to == NetworkStates.Failure)
            {
                MPFailure();
            }
            return;
        }

        // No request is pending, so menu-side state changes are not routed anywhere.
        if (currentScreen == null) return;

        if (to == NetworkStates.Ready)
        {
            HandleRequestFinish();
        }
        else if (to == NetworkStates.Failure)
        {
            MPFailure();
        }
        else if (to == NetworkStates.Game) // to game
        {
            // Entering the game clears the pending screen and restores the normal timeout.
            Reset();
        }
        else if (to == NetworkStates.Lobby) // to lobby connection
        {
            ResetLobby();
        }
        else
        {
            // In online mode intermediate states show no waiting notice.
            if (!online)
            {
                SetWaitingState();
            }
        }

    }

    /// <summary>
    /// Checks the screen types in order and acts on the first match; only the account screen is
    /// reset, so the other screens stay current and keep receiving notifications.
    /// </summary>
    private void HandleRequestFinish()
    {
        SelectMultiplayerSlotScreen slotsScreen = currentScreen as SelectMultiplayerSlotScreen;
        if (slotsScreen != null)
        {
            if (!online)
            {
                // The fast timeout stays in effect until Reset switches back to the normal one.
                NotificationsReader.Instance.SetFastTimeout();
                slotsScreen.UpdateMPSlots();
            }
            else
            {
                NotificationsReader.Instance.SetFastTimeout();
                // Passes the id recorded from a GameStarted notification, or -1 if none has
                // arrived.
                SelectMission.CheckOnlineGameAccepted(onlineGameStarted);
            }
            return;
        }

        InvitesScreen invitesScreen = currentScreen as InvitesScreen;
        if (invitesScreen != null)
        {
            NotificationsReader.Instance.SetFastTimeout();
            invitesScreen.UpdateInvites();
            return;
        }

        FriendslistScreen friendsScreen = currentScreen as FriendslistScreen;
        if (friendsScreen != null)
        {
            // Unlike the other screens, the friends list leaves the notification timeout
            // unchanged.
            friendsScreen.UpdateFriends();
            return;
        }

        AccountScreen accountScreen = currentScreen as AccountScreen;
        if (accountScreen != null)
        {
            accountScreen.RequestDone();
            Reset();
            return;
        }
    }

    private void ResetLobby()
    {
        // Set before the type check, so the timeout changes even when the current screen is not a
        // lobby.
        NotificationsReader.Instance.SetFastTimeout();

        LobbyScreen lobbyScreen = currentScreen as LobbyScreen;
        if (lobbyScreen != null)
        {
            lobbyScreen.JoinLobbyRequestDone();
            return;
        }
    }

    #region Error feedback handling

    /// <summary>
    /// The error is shown only while an account screen is waiting; otherwise it is dropped.
    /// </summary>
    private void LoginFailure(string error)
    {
        AccountScreen accountScreen = currentScreen as AccountScreen;
        if (accountScreen == null) return;

        NetworkNotification.Show(error, true, ContinueAfterAccountError);
    }

    /// <summary>
    /// Order of precedence: game or loading scene, then account screen, then friend-not-found, then
    /// bad zone name, then a generic connection error.
    /// </summary>
    private void MPFailure()
    {
        Debug.LW("Loaded level name: " + UnityEngine.Application.loadedLevelName);
        // In game
        if (Scenes.IsLoaded(Scenes.Game,Scenes.Loading))
        {
            NetworkNotification.Show(
                Localizer.GetText("MENU_TEXT_MP_MANAGER_CONNECTIONERROR"),
                true, ContinueAfterGameError
            );

            return;
        }

        // Account screens get no message here; LoginFailure shows the error from failed
        // LoginResult and CreateAccountResult messages instead.
        AccountScreen accountScreen = currentScreen as AccountScreen;
        if (accountScreen != null)
        {
            return;
        }

        // The text after the first colon is appended, so a message of the form "prefix:name" shows
        // "name"; anything after a second colon is cut off.
        if (MultiplayerManager.Instance.ErrorMessage.
            StartsWith(MultiplayerManager.FriendNotFoundError))
        {
            NetworkNotification.Show(
                Localizer.GetText("MENU_TEXT_MP_MANAGER_EMAILNOTFOUND") + ":\n" +
                MultiplayerManager.Instance.
                ErrorMessage.Split(':')[1],
                true, ContinueAfterFriendError
            );
        }
        else if (MultiplayerManager.Instance.ErrorCode == MultiplayerManager.LOGIN_BAD_ZONENAME)
        {
            // Shows the server's message as it stands, and ContinueAfterAccountError then sends
            // this case to the main menu.
            NetworkNotification.Show( MultiplayerManager.Instance.ErrorMessage, true, ContinueAfterAccountError);
        }
        else
        {
            NetworkNotification.Show(
                Localizer.GetText("MENU_TEXT_MP_MANAGER_CONNECTIONERROR"),
                true, ContinueAfterError
            );
        }
    }

    /// <summary>
    /// Ignores the error text and shows the generic connection message, and only when a lobby
    /// screen is waiting.
    /// </summary>
    private void JoinLobbyFailure(string error)
    {
        LobbyScreen lobby = currentScreen as LobbyScreen;
        if (lobby == null) return;

        NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_CONNECTIONERROR"), true, ContinueAfterError);
    } 

    /// <summary>
    /// BackToMainMenu also calls Reset, so no pending request survives the error.
    /// </summary>
    private void ContinueAfterError()
    {
        MultiplayerManager.Instance.FinishError();

        // Go to main menu if we are at another screen
        BackToMainMenu();
    }

    /// <summary>
    /// Friend errors keep the player on the slot screen instead of leaving to the main menu.
    /// </summary>
    private void ContinueAfterFriendError()
    {
        SelectMultiplayerSlotScreen multiplayerScreen = currentScreen as
            SelectMultiplayerSlotScreen;

        MultiplayerManager.Instance.FinishError();
        if (multiplayerScreen != null)
        {
            multiplayerScreen.FinishError();
        }
    }

    /// <summary>
    /// In the game only the manager's error is cleared; no menu navigation happens.
    /// </summary>
    private void ContinueAfterGameError()
    {
        MultiplayerManager.Instance.FinishError();
    }

    private void ContinueAfterAccountError()
    {
        MultiplayerManager.Instance.FinishError();

        // ErrorCode is read after FinishError has run.
        if (MultiplayerManager.Instance.ErrorCode == MultiplayerManager.LOGIN_BAD_ZONENAME)
        {
            BackToMainMenu();
            return;
        }

        AccountScreen accountScreen = currentScreen as AccountScreen;
        if (accountScreen != null)
        {
            accountScreen.FinishError();
            Reset();
        }
    }
    #endregion

    /// <summary>
    /// In local mode a notification refetches the slots; in online mode only an accepted
    /// GameStarted or an online InviteDeclined is acted on.
    /// </summary>
    private void HandleNotification(
        NotificationMessage notification)
    {
        // Only process notifications in the main menu
        if (MultiplayerManager.Instance.State != NetworkStates.Ready)
            return;

        SelectMultiplayerSlotScreen slotScreen = currentScreen as
            SelectMultiplayerSlotScreen;

        if (slotScreen != null)
        {
            if (!online)
            {
                // Local game mode, block updates in other screens
                if (!slotScreen.InputState) return;

                RefreshSlots(slotScreen, false);
            }
            else
            {
                // For arguments such as ["42", "True"] the id 42 is stored and the slots are
                // refetched in online mode; bool.Parse accepts "True" or "true".
                if (notification.Type == NotificationMessageType.GameStarted
                    && bool.Parse(notification.Arguments[1]))
                {
                    onlineGameStarted = notification.Arguments[0].ParseInt();
                    RefreshSlots(slotScreen, true);
                }
                else if (notification.Type == NotificationMessageType.InviteDeclined)
                {
                    // This local hides the field of the same name, and only the third argument
                    // decides whether the decline is passed on.
                    bool online = bool.Parse(notification.Arguments[2]);
                    if (online)
                    {
                        SelectMission.CheckOnlineGameDeclined();
                    }
                }
            }

            return;
        }

        InvitesScreen invitesScreen = currentScreen as InvitesScreen;
        if (invitesScreen != null)
        {
            if (!invitesScreen.InputState) return;

            // Refetching this way also makes the invites screen current and switches to local
            // mode.
            RefreshSlots(invitesScreen, false);
        }
    }

    /// <summary>
    /// Nothing happens unless a slot or invites screen is waiting.
    /// </summary>
    private void HandleStartGame(GameData gameData)
    {
        SelectMultiplayerSlotScreen slotScreen = currentScreen as SelectMultiplayerSlotScreen;
        if (slotScreen != null)
        {
            if (!online)
            {
                // Start the async game session creation and begin load
                SetWaitingState();
            
                slotScreen.StartMPBriefing(gameData);
            } else
            {
                // The online path goes through SelectMission and shows no waiting notice.
                SelectMission.StartMPBriefing(gameData);
            }
            return;
        }

        InvitesScreen invitesScreen = currentScreen as InvitesScreen;
        if (invitesScreen != null)
        {
            // Start the async game session creation and begin load
            SetWaitingState();

            invitesScreen.StartMPBriefing(gameData);
        }
    }

    /// <summary>
    /// Screen and mode are recorded before the fetch, so the Ready state it produces is routed to
    /// this screen.
    /// </summary>
    public void RefreshSlots(GUIScreen screen, bool online)
    {
        currentScreen = screen;
        this.online = online;

        MultiplayerManager.Instance.FetchSlots(online);
    }

    /// <summary>
    /// The slot screen singleton becomes current whoever calls this; RevokeGame does the same.
    /// </summary>
    public void RevokeRequest(GameRequest request)
    {
        currentScreen = SelectMultiplayerSlotScreen.Instance;
        online = false;
        MultiplayerManager.Instance.RevokeRequest(request);
    }

    public void RevokeGame(GameData game)
    {
        currentScreen = SelectMultiplayerSlotScreen.Instance; 
        online = false;
        MultiplayerManager.Instance.RevokeGame(game);
    }

    public void JoinGame(GUIScreen screen, GameData data)
    {
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.JoinGame(data);
    }

    /// <summary>
    /// The mission list is rebuilt on each request, so MultiplayerManager gets the current set of
    /// keys.
    /// </summary>
    public void StartGameRequest(string friendName, string missionName, UnitFaction faction, int revokeMinutes, bool online)
    {
        CalculateMissionList();
        currentScreen = SelectMultiplayerSlotScreen.Instance;
        this.online = online;
        MultiplayerManager.Instance.RequestVSGame(faction, friendName, missionName, missionsList, revokeMinutes, online);
    }

    public void AcceptInvitation(InvitesScreen screen, GameRequest invite)
    {
        CalculateMissionList();
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.AcceptInvitation(invite, missionsList);
    }

    public void RejectInvitation(InvitesScreen screen, GameRequest invite)
    {
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.DeclineInvitation(invite);
    }
    
    public void RemoveFriend(FriendslistScreen screen, PlayerData data)
    {
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.RemoveBuddy(data);
    }

    public void Login(AccountScreen screen, string userName, string password)
    {
        currentScreen = screen;
        online = false;

        MultiplayerManager.Instance.Login(userName, password);
    }

    public void CreateAccount(AccountScreen screen, string userName, string nickName,
        string password1, string password2)
    {
        currentScreen = screen;
        online = false;

        MultiplayerManager.Instance.CreateAccount(userName, nickName, password1, password2);
    }

    public void Logout(AccountScreen screen)
    {
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.Logout();
    }

    /// <summary>
    /// Sends the local save's cloud data; the reverse path is SyncFromCloud followed by
    /// UpdateCloudData.
    /// </summary>
    public void SyncToCloud(AccountScreen screen)
    {
        currentScreen = screen;
        online = false;
        
        CloudData data = SHSaveGameController.GetCloudData();
        MultiplayerManager.Instance.SendToCloud(data);
    }

    public void SyncFromCloud(AccountScreen screen)
    {
        currentScreen = screen;
        online = false;
        MultiplayerManager.Instance.ReceiveFromCloud();
    }

    /// <summary>
    /// Writes MultiplayerManager.Cloud into the save, saves it, refreshes the banner and frees
    /// memory, without touching the pending screen.
    /// </summary>
    public void UpdateCloudData()
    {
        SHSaveGameController.SetCloudData(MultiplayerManager.Instance.Cloud);
        GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
        UpdateBanner();
        GameController.CleanMemory();
    }

    public void JoinLobby(GUIScreen screen)
    {
        currentScreen = screen;
        online = false;

        MultiplayerManager.Instance.JoinLobby();
    }

    /// <summary>
    /// Leaves the online flag and pending game id as they are.
    /// </summary>
    public void SetCurrentScreen(GUIScreen screen)
    {
        currentScreen = screen;
    }

    public void UpdateBanner()
    {
        // Looks the banner object up by name on each call.
        UnityEngine.GameObject.Find("Banner_Personal").GetComponent<PersonalBannerConfigurator>().SetConfiguration(
            PlayerProfile.Instance.PersonalBannerConfig, false);
    }

    public void BackToMainMenu()
    {
        // Pending state is cleared before the screens are torn down and the main menu shown.
        Reset();
        
        GUIScreenManager.Instance.ClearAllScreens(false);
        MainMenuScreen.Instance.Show();
    }

    public void Reset()
    {
        NotificationsReader.Instance.SetNormalTimeout();
        
        online = false; 
        onlineGameStarted = -1;
        currentScreen = null;
    }

    public void SetWaitingState()
    {
        // Passes false and no callback, unlike the error messages, which pass true with a continue
        // handler.
        NetworkNotification.Show(
            Localizer.GetText("MENU_TEXT_MP_MANAGER_WAITINGSTATE"),
            false, null
        );
    }

    public void ShowMaxSlotsMessage(NetworkNotification.OnContinueDelegate onFinish)
    {
        NetworkNotification.Show(
            Localizer.GetText("MENU_TEXT_MP_MANAGER_MAXSLOTS"),
            true, onFinish
        );
    }

    public void ShowCampaignNotDownloadedMessage(NetworkNotification.OnContinueDelegate onFinish, string campaignName)
    {
        // The campaign name is filled into the localized text with string.Format.
        NetworkNotification.Show(
            string.Format(Localizer.GetText("MENU_TEXT_MP_MANAGER_CAMPAIGN_NOT_DOWNLOADED"), campaignName),
            true, onFinish
        );
    }

    /// <summary>
    /// Messages from any other queue are ignored.
    /// </summary>
    public void OnMessage(string queueName, Message message)
    {
        if (queueName != CombatViewQueues.MultiplayerQueue) return;

        if (message.Is(MultiplayerMessages.MultiplayerStateChanged))
        {
            Hashtable table = message.MessageObject as Hashtable;

            // A missing key reads as Failure, so an incomplete state message is treated as a
            // failure.
            NetworkStates from = table.Read("from", NetworkStates.Failure);
            NetworkStates to = table.Read("to", NetworkStates.Failure);

            HandleStateChanged(from, to);
        }
        else if (message.Is(MultiplayerMessages.LoginResult))
        {
            Hashtable table = message.MessageObject as Hashtable;

            // A result without "success" counts as failed and, lacking "error", reports "unknown
            // error".
            bool success = table.Read("success", false);
            string error = table.Read("error", "unknown error");

            if (!success)
            {
                LoginFailure(error);
            }
        }
        else if (message.Is(MultiplayerMessages.CreateAccountResult))
        {
            Hashtable table = message.MessageObject as Hashtable;

            bool success = table.Read("success", false);
            string error = table.Read("error", "unknown error");

            if (!success)
            {
                LoginFailure(error);
            }
        }
        else if (message.Is(MultiplayerMessages.NotificationReceived))
        {
            // A payload of another type becomes null through the as cast before it reaches the
            // handler.
            HandleNotification(message.MessageObject as NotificationMessage);
        }
        else if (message.Is(MultiplayerMessages.StartGame))
        {
            HandleStartGame(message.MessageObject as GameData);
        }
        else if (message.Is(MultiplayerMessages.JoinLobbyResult))
        {
            Hashtable table = message.MessageObject as Hashtable;

            bool success = table.Read("success", false);
            string error = table.Read("error", "unknown error");

            if (!success)
            {
                JoinLobbyFailure(error);
            }
        }
    }
}
