/*
 * Queues notifications and shows them to the player one at a time through GlobalNotification.
 * Producers call the static AddNotification overloads, either with a Hashtable describing a popup
 * or with a parsed NotificationMessage. StartReading begins a loop in which ReadNextNotification
 * takes the oldest item and shows it. It passes itself as the popup's continue callback, so the
 * next item is read only after the current one is dismissed. When the queue is empty, a coroutine
 * polls every frame until an item arrives. Multiplayer messages about the game being played are
 * dropped without display, and Clear empties the queue and hides the current popup.
 */
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Multiplayer;
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and set to null in OnDestroy, so it refers to the most recently awakened
    /// manager.
    /// </summary>
    public static NotificationManager Instance { get; private set; }

    /// <summary>
    /// The list is static, so items added while no manager exists stay queued and are shown once a
    /// manager starts reading. It holds Hashtables and NotificationMessages. Any other object is
    /// logged as an error and discarded.
    /// </summary>
    private static List<object> notifications = new List<object>();

    /// <summary>
    /// Set once by StartReading and never reset, so each manager starts the read loop at most once.
    /// </summary>
    private bool reading = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Items are taken in arrival order. Each item is removed before it is shown, so a popup's
    /// continue callback always moves on to a new item.
    /// </summary>
    private void ReadNextNotification()
    {
        if (notifications.Count > 0)
        {
            object notificationData = notifications[0];
            notifications.RemoveAt(0);
            Hashtable notification = notificationData as Hashtable;
            if (notification != null)
            {
                ShowNotification(notification);
            }
            else
            {
                NotificationMessage notificationMessage = notificationData as NotificationMessage;
                if (notificationMessage == null)
                {
                    Debug.LogError("Unhandled notification type: " + notificationData);
                    // An unrecognised item, like a current-game message below, is skipped straight
                    // to the next item without waiting for any popup.
                    ReadNextNotification();
                }
                else
                {
                    // These messages are dropped without display.
                    if (IsCurrentGameRelated(notificationMessage))
                    {
                        ReadNextNotification();
                    }
                    else
                    {
                        ShowNotification(notificationMessage);
                    }
                }
            }
        }
        else
        {
            // With an empty queue the loop does not end. It hands over to WaitForNotification,
            // which resumes reading when something is added.
            StartCoroutine(WaitForNotification());
        }
    }

    /// <summary>
    /// Yielding a plain value makes Unity resume the coroutine on the next frame, so the queue is
    /// checked once per frame.
    /// </summary>
    private IEnumerator WaitForNotification()
    {
        while (notifications.Count == 0)
        {
            yield return 1;
        }
        ReadNextNotification();
    }

    /// <summary>
    /// Returns true only when a multiplayer game is running, meaning the model, game manager and
    /// game data exist, the network state is Game and the combat type is Multiplayer. The type must
    /// also be outside the six listed below, and its first argument must equal the current game's
    /// id. For example, in game 34 a TurnStarted with argument "34" returns true and is skipped,
    /// while one with "35" returns false and is shown.
    /// </summary>
    private bool IsCurrentGameRelated(NotificationMessage notification)
    {
        if (SHModel.Instance == null)
        {
            return false;
        }
        if (MPGameManager.Instance == null)
        {
            return false;
        }
        if (MultiplayerManager.Instance.State != NetworkStates.Game)
        {
            return false;
        }
        if (MPGameManager.Instance.GameData == null)
        {
            return false;
        }
        if (Combat.CombatType != CombatTypes.Multiplayer)
        {
            return false;
        }
        // Forfeit, timeout and invite messages are always shown, even when they refer to the
        // current game.
        if (notification.Type == NotificationMessageType.AutoRevoked)
        {
            return false;
        }
        if (notification.Type == NotificationMessageType.PlayerRevoked)
        {
            return false;
        }
        if (notification.Type == NotificationMessageType.TeammateRevoked)
        {
            return false;
        }
        if (notification.Type == NotificationMessageType.InviteDeclined)
        {
            return false;
        }
        if (notification.Type == NotificationMessageType.InviteReceived)
        {
            return false;
        }
        if (notification.Type == NotificationMessageType.InviteRevoked)
        {
            return false;
        }
        // Arguments always has at least one element, so index 0 exists here.
        int notificationGameDataId = DataHelper.ParseInt(notification.Arguments[0]);
        return MPGameManager.Instance.GameData.Id == notificationGameDataId;
    }

    /// <summary>
    /// Maps each handled type to localized heading, subheading and description keys, with no icon
    /// name. Each call passes ReadNextNotification as the continue callback, which keeps the queue
    /// loop going.
    /// </summary>
    private void ShowNotification(NotificationMessage notification)
    {
        if (notification.Type == NotificationMessageType.TurnStarted)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_YOURTURN"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_YOURTURN_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
        }
        else if (notification.Type == NotificationMessageType.GameFinished)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMEFINISHED"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMEFINISHED_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
        }
        else if (notification.Type == NotificationMessageType.GameStarted)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMESTARTED"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMESTARTED_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            // Victory music accompanies game start, a received invite and a win by forfeit.
            // Failure music accompanies a declined invite, a revoked invite and a loss by forfeit.
            // TurnStarted, GameFinished and AutoRevoked play no music.
            PlayVictoryMusic();
        }
        else if (notification.Type == NotificationMessageType.InviteDeclined)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMEINVITE"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVDECLINED"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVDECLINED_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            PlayFailureMusic();
        }
        else if (notification.Type == NotificationMessageType.PlayerRevoked)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_WINBYFORFEIT"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_WINBYFORFEIT_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            PlayVictoryMusic();
        }
        else if (notification.Type == NotificationMessageType.TeammateRevoked)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_LOSEBYFORFEIT"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_LOSEBYFORFEIT_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            PlayFailureMusic();
        }
        else if (notification.Type == NotificationMessageType.InviteReceived)
        {
            // The first argument is formatted into the description text.
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMEINVITE"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVRECEIVED"), string.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVRECEIVEDFROM_DESC"), notification.Arguments[0]), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            PlayVictoryMusic();
        }
        else if (notification.Type == NotificationMessageType.InviteRevoked)
        {
            // This type reads the second argument, so its message must carry at least two
            // comma-separated arguments. Otherwise indexing throws ArgumentOutOfRangeException.
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAMEINVITE"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVREVOKED"), string.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_INVREVOKEDBY_DESC"), notification.Arguments[1]), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
            PlayFailureMusic();
        }
        else if (notification.Type == NotificationMessageType.AutoRevoked)
        {
            GlobalNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_GAME"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_TIMEOUTLOSS"), Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_TIMEOUTLOSS_DESC"), string.Empty, GlobalNotification.NotificationType.MultiplayerMessage, new GlobalNotification.OnContinueDelegate(this.ReadNextNotification));
        }
    }

    /// <summary>
    /// Reads the keys heading, subHeading, description, iconName and iconType, passing a fallback
    /// value for each. The fallback is empty text, and Unlock for the icon type.
    /// </summary>
    private void ShowNotification(Hashtable data)
    {
        GlobalNotification.Show(data.Read<string>("heading", string.Empty), data.Read<string>("subHeading", string.Empty), data.Read<string>("description", string.Empty), data.Read<string>("iconName", string.Empty), data.Read<GlobalNotification.NotificationType>("iconType", GlobalNotification.NotificationType.Unlock), new GlobalNotification.OnContinueDelegate(ReadNextNotification));
    }

    private void PlayVictoryMusic()
    {
        // Music plays only while a MainMenuController exists. Anywhere else the popup is silent.
        if (MainMenuController.Instance != null)
        {
            AudioHandler.Instance.PlayAudio(MainMenuController.Instance.victoryMusic, false);            
        }
    }

    private void PlayFailureMusic()
    {
        if (MainMenuController.Instance != null)
        {
            AudioHandler.Instance.PlayAudio(MainMenuController.Instance.failureMusic, false);            
        }
    }

    /// <summary>
    /// Only queues the item. Display happens through the read loop once StartReading has been
    /// called on a manager.
    /// </summary>
    public static void AddNotification(NotificationMessage notification)
    {
        notifications.Add(notification);
    }

    public static void AddNotification(Hashtable data)
    {
        notifications.Add(data);
    }

    /// <summary>
    /// Does not reset the reading flag. A waiting coroutine keeps polling and shows the next item
    /// added after the clear.
    /// </summary>
    public static void Clear()
    {
        notifications.Clear();
        GlobalNotification.HideCurrent();
    }

    /// <summary>
    /// Repeated calls are ignored, so only one read loop runs per manager.
    /// </summary>
    public void StartReading()
    {
        if (reading)
        {
            return;
        }
        reading = true;
        ReadNextNotification();
    }

    protected void OnDestroy()
    {
        Instance = null;
    }
}
