/*
 * Polls a web service for the current user's notifications and reports back the ids it has
 * received. ReadNotifications requests the list and parses each '#'-prefixed line. Notification
 * entries are queued on NotificationManager, and every news or notification entry is broadcast on
 * the MessageBroker. When ids were collected, ConfirmNotifications sends them as a comma list and
 * only then schedules the next read. Failed reads retry after the current interval, and failed
 * confirmations retry after the normal interval with the same ids. StartRead and StopRead restart
 * or end this chain and reset its state.
 */
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.Core;
using UnityEngine;

public class NotificationsReader : MonoBehaviour
{

    public static NotificationsReader Instance { get; private set; }

    /// <summary>
    /// The placeholders take the web server's host and port, filled in by StartRead.
    /// </summary>
    private readonly static string service = "http://{0}:{1}/notifications.jsp";
    private readonly static string confirmService = "http://{0}:{1}/confirmNotifications.jsp";
    /// <summary>
    /// Seconds to wait between polls. SetFastTimeout and SetNormalTimeout switch between these two
    /// values.
    /// </summary>
    private readonly static float normalInterval = 15f;
    private readonly static float fastInterval = 3f;

    private string url;
    private string confirmUrl;
    private string userName;
    /// <summary>
    /// Ids parsed from the latest response, waiting to be confirmed.
    /// </summary>
    private List<int> receivedIds = new List<int>();
    /// <summary>
    /// Set by TryStartRead even when the user name is empty, so later TryStartRead calls do
    /// nothing. Calling StartRead directly bypasses this flag.
    /// </summary>
    private bool started;
    private float currentTimeout = normalInterval;

    /// <summary>
    /// Applies from the next scheduled wait on. A WaitForSeconds already running keeps the length
    /// it was created with.
    /// </summary>
    public void SetFastTimeout()
    {
        Debug.Log(Debug.GetGroup("MULTIPLAYER"), "NotificationsReader: fast timeout applied");
        currentTimeout = fastInterval;
    }

    public void SetNormalTimeout()
    {
        Debug.Log(Debug.GetGroup("MULTIPLAYER"), "NotificationsReader: normal timeout applied");
        currentTimeout = normalInterval;
    }

    /// <summary>
    /// StopRead runs first so that only one polling chain exists. The URLs and user name are
    /// captured now, so a later change to the profile needs another StartRead.
    /// </summary>
    public void StartRead()
    {
        StopRead();

        url = string.Format(service, ConnectionData.Instance.GetHost(ServerType.Web), ConnectionData.Instance.GetPort(ServerType.Web));
        confirmUrl = string.Format(confirmService, ConnectionData.Instance.GetHost(ServerType.Web), ConnectionData.Instance.GetPort(ServerType.Web));
        userName = PlayerProfile.Instance.NetworkData.UserName;
        StartCoroutine(ReadNotifications());
    }

    public void StopRead()
    {
        receivedIds.Clear();
        // This stops every coroutine on this component, including pending retries and
        // confirmations.
        StopAllCoroutines();
        // Also empties the shared display queue and hides the current popup.
        NotificationManager.Clear();
    }

    void Awake()
    {
        Instance = this;
    }

    public void TryStartRead()
    {
        if (started)
        {
            return;
        }
        started = true;
        // With no user name, polling never starts.
        if (PlayerProfile.Instance.NetworkData.UserName != string.Empty)
        {
            StartRead();
        }
    }

    private IEnumerator ReadNotifications()
    {
        string requestUrl = url;
        Dictionary<string, string> requestParameters = new Dictionary<string, string>()
        {
            {"userName", userName}
        };
        SHWebRequest request = new SHWebRequest(requestUrl, requestParameters);
        request.Run();
        yield return StartCoroutine(request.Wait());
        // Nothing is parsed on failure. The whole read is repeated after the current interval.
        if (request.Error != null)
        {
            Debug.LogWarning(Debug.GetGroup("MULTIPLAYER"), "Error reading notifications: " + request.Error.Message + " " + request.Error.StackTrace);
            StartCoroutine(ReadAgain());
            yield break;
        }
        // Cleared before parsing, so only this response's ids are confirmed.
        receivedIds.Clear();
        ParseNotifications(request.Result);
        if (receivedIds.Count > 0)
        {
            // Joins the ids with commas, so [5, 9, 12] becomes "5,9,12".
            string ids = string.Empty;
            int i = 0;
            while (i < receivedIds.Count)
            {
                ids += receivedIds[i].ToString();
                if (i < receivedIds.Count - 1)
                {
                    ids += ",";
                }
                i++;
            }
            // The read cycle continues from ConfirmNotifications rather than here, so no new read
            // starts until the confirmation succeeds.
            StartCoroutine(ConfirmNotifications(ids));
        }
        else
        {
            StartCoroutine(ReadAgain());
        }
    }

    private IEnumerator ConfirmNotifications(string ids)
    {
        string requestUrl = confirmUrl;
        Dictionary<string, string> requestParameters = new Dictionary<string, string>()
        {
            {"userName", userName},
            {"ids", ids}
        };
        SHWebRequest request = new SHWebRequest(requestUrl, requestParameters);
        request.Run();
        yield return StartCoroutine(request.Wait());
        if (request.Error != null)
        {
            Debug.LogWarning(Debug.GetGroup("MULTIPLAYER"), "Error confirming notifications: " + request.Error.Message + " " + request.Error.StackTrace);
            StartCoroutine(ConfirmAgain(ids));
            yield break;
        }
        receivedIds.Clear();
        StartCoroutine(ReadAgain());
    }

    private IEnumerator ReadAgain()
    {
        yield return new WaitForSeconds(currentTimeout);
        StartCoroutine(ReadNotifications());
    }

    /// <summary>
    /// Retries always wait the normal interval, whatever the current read interval is.
    /// </summary>
    private IEnumerator ConfirmAgain(string ids)
    {
        yield return new WaitForSeconds(normalInterval);
        StartCoroutine(ConfirmNotifications(ids));
    }

    /// <summary>
    /// Each entry starts just after a '#' and runs to the next newline or to the end of the text,
    /// and any text outside these spans is ignored. For example,
    /// "#not:12:TurnStarted:34\n#news:Hello" yields the entries "not:12:TurnStarted:34" and
    /// "news:Hello".
    /// </summary>
    private void ParseNotifications(string input)
    {
        string message = input.Trim();
        while (true)
        {
            int markerIndex = message.IndexOf('#') + 1;
            if (markerIndex == 0)
            {
                break;
            }
            message = message.Substring(markerIndex, message.Length - markerIndex);
            int endOfEntry = message.IndexOf('\n');
            int entryLing = endOfEntry;
            if (endOfEntry == -1)
            {
                entryLing = message.Length;
            }
            string entry = message.Substring(0, entryLing);
            // Fields are split on ':', so no field can contain a colon.
            string[] splitEntry = entry.Split(':');
            ParseEntry(splitEntry);
            if (endOfEntry == -1)
            {
                break;
            }
            // The remaining text starts at the newline, and the next search skips ahead to the
            // following '#'.
            message = message.Substring(endOfEntry, message.Length - endOfEntry);
        }
    }

    /// <summary>
    /// The first field selects the handling. A news entry forwards only its second field, so news
    /// text is cut at its first colon, and entries with other tags are ignored.
    /// </summary>
    private void ParseEntry(string[] splitText)
    {
        string messageSwitch = splitText[0].Trim();
        if (messageSwitch == "news")
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.NewsLineReceived, splitText[1]);
        }
        else
        {
            if (messageSwitch == "not")
            {
                NotificationMessage notification = NotificationMessage.FromStringArray(splitText);
                Debug.Log(Debug.GetGroup("MULTIPLAYER"), "Received notification: " + notification.ToString());
                // The id is recorded for confirmation, and the notification is both queued for
                // display and broadcast.
                receivedIds.Add(notification.Id);
                NotificationManager.AddNotification(notification);
                MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this,MultiplayerMessages.NotificationReceived, notification);
            }
        }
    }
}
