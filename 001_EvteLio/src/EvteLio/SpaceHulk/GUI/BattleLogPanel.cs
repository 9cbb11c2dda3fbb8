/*
 * Shows one scrollable text panel that holds either chat lines or the combat game log, and which
 * one is drawn is decided by the shared currentMode field (0 chat, 1 log). In a non-multiplayer
 * combat the chat button is hidden and the panel stays on the log. In multiplayer it starts on
 * chat, and while it is enabled a coroutine refreshes the turn status every half second and the
 * opponents' online lines every two seconds. Chat lines are always stored, even while the log is
 * shown, so switching back to chat redraws everything collected so far.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using EvteLio.SpaceHulk.Multiplayer;
using dk.evtelio.sh.data;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class BattleLogPanel : Panel
    {
        #region

        /// <summary>
        /// Called from the base Panel.Awake, so Instance is set before any Start runs and other
        /// scripts can reach the panel as soon as the scene starts.
        /// </summary>
        protected override void OnAwake()
        {
            Instance = this;
        }

        protected override void OnStart()
        {

            // Without multiplayer there is nobody to chat with, so the chat button is hidden and
            // log mode is forced.
            if (Combat.CombatType != CombatTypes.Multiplayer)
            {
                IngameGUIManager.SetActive(chatButton.gameObject, false);
                SetModeToLog();
            }
            else
                SetModeToChat();

        }

        /// <summary>
        /// NGUI colour markup put in front of the speaker's name; AddChatLine closes it with "[-]"
        /// so that only the name is coloured.
        /// </summary>
        private const string playerColorMe = "[6CffB7]";
        private const string playerColorOpponent = "[870000]";
        public enum PlayerColors { Me, Opponent }

        #endregion

        #region STATIC PUBLIC MEMBERS

        public static BattleLogPanel Instance { get; private set; }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Redraws only in log mode; while chat is shown the new log entries are picked up later,
        /// when SetModeToLog reloads the game log.
        /// </summary>
        public void UpdateLog()
        {
            if (currentMode == 1) //log
            {
                scrollView.SetLines(GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.GameLog);
                scrollView.Redraw();
            }
        }

        private void OnEnable()
        {
            // With no quit button object the status coroutine is not started either.
            if (quitButton.gameObject == null)
                return;

            // Server & Quit button is always empty/hidden in the beginning
            IngameGUIManager.SetActive(quitButton.gameObject, false);

            // The coroutine loops while the component is enabled, so disabling the panel ends it.
            if (Combat.CombatType == CombatTypes.Multiplayer)
                StartCoroutine(UpdateNetworkStatus());

            
            UpdateAddFriendButton();
        }

        /// <summary>
        /// Builds the markup line, for example color Me, name "P1", text "hi" gives "[6CffB7]P1:[-]
        /// hi". The line is always added to chatlines, but it is only redrawn in chat mode. When
        /// send is true, only the plain text (without name or colour) goes out over the chat.
        /// </summary>
        public void AddChatLine(string text, string name, PlayerColors color, bool send)
        {
            UpdateAddFriendButton();

            string colortext = string.Empty;
            if (color == PlayerColors.Me)
                colortext = playerColorMe;
            else
                colortext = playerColorOpponent;
            colortext += name + ":[-] " + text;
            chatlines.Add(colortext);
            if (currentMode == 0)
            {
                scrollView.SetLines(chatlines);
                scrollView.Redraw();
            }
            if (send)
                MPGameManager.Instance.Chat.SendChatMessage(text);
        }

        public void ClearChat()
        {
            // A new list is assigned, not cleared in place, and it is handed to the scroll view
            // again only when chat is visible; SetModeToChat passes it again on the next switch.
            chatlines = new List<string>();
            if (currentMode == 0) 
            {
                scrollView.SetLines(chatlines);
                scrollView.Redraw();
            }
        }

        #endregion

        #region PRIVATE & PROTECTED METHODS

        /// <summary>
        /// Resets LineIndex to 0 so the view starts at the first line, and sets currentMode before
        /// Redraw so that later AddChatLine calls target chat.
        /// </summary>
        private void SetModeToChat()
        {
            UpdateAddFriendButton();
            chatButton.Selected = true;
            logButton.Selected = false;
            IngameGUIManager.SetActive(chatOnly, true);
            scrollView.SetLines(chatlines);
            scrollView.LineIndex = 0;
            currentMode = 0;
            scrollView.Redraw();
        }

        /// <summary>
        /// The mirror of SetModeToChat: it also hides the chatOnly objects (such as input) because
        /// the log is read-only.
        /// </summary>
        private void SetModeToLog()
        {
            logButton.Selected = true;
            chatButton.Selected = false;
            IngameGUIManager.SetActive(chatOnly, false);
            currentMode = 1;
            scrollView.SetLines(GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.GameLog);
            scrollView.LineIndex = 0;
            scrollView.Redraw();
        }

        /// <summary>
        /// The status text and quit button are refreshed on every half-second pass. The opponent
        /// lines are refreshed only when the counter drops below 1: starting at 0 it refreshes, is
        /// set to 4 and decremented to 3, and the next passes see 3, 2, 1. The fourth pass sees 0
        /// again, so the refresh happens every 4 × 0.5 s = 2 s.
        /// </summary>
        private IEnumerator UpdateNetworkStatus()
        {
            var toCheckOnlineStatus = 0;

            while (enabled)
            {
                string result = string.Empty;
                // Once combat leaves the Game state, the finished text is shown and quitting
                // through this button is no longer offered.
                if (Combat.State != CombatState.Game)
                {
                    result = Localizer.GetText("GAME_TEXT_BATTLELOG_GAMEFINISHED");
                    IngameGUIManager.SetActive(quitButton.gameObject, false);
                }
                else
                {
                    // The quit button is shown only while waiting for an opponent's turn.
                    if (SHTurnController.Instance.GetCurrentPlayer().BelongsToMe())
                    {
                        result = Localizer.GetText("GAME_TEXT_BATTLELOG_YOURTURN");
                        IngameGUIManager.SetActive(quitButton.gameObject, false);
                    }
                    else
                    {
                        result = Localizer.GetText("GAME_TEXT_BATTLELOG_WAITINGFOROPPONENT");
                        IngameGUIManager.SetActive(quitButton.gameObject, true);
                    }
                }

                PlayerData opponentData;

                networkStatusLabel.text = result;

                if (toCheckOnlineStatus < 1)
                {
                    var participants = GetOtherParticipants();
                    // Label index i shows participant i in the order GetOtherParticipants returns,
                    // so otherPlayersNetworkStatusLabels needs at least as many entries as there
                    // are opponents.
                    for (int index = 0; index < participants.Count; ++index)
                    {
                        opponentData = participants[index];
                        string opponentOnlineText = MPGameManager.Instance.IsOnline(opponentData) ? Localizer.GetText("GAME_TEXT_BATTLELOG_ONLINE") : Localizer.GetText("GAME_TEXT_BATTLELOG_OFFLINE");
                        string opponentOnlineData = Localizer.GetText("GAME_TEXT_BATTLELOG_OPPONENT") + " (" + opponentOnlineText + ") : " + opponentData.NickName;

                        otherPlayersNetworkStatusLabels[index].text = opponentOnlineData;
                    }

                    toCheckOnlineStatus = 4;
                }
                toCheckOnlineStatus--;

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Every participant whose Id differs from the local account id is included, in the order
        /// of the game data. The AddAsFriend buttons and the status labels rely on this order.
        /// </summary>
        private List<PlayerData> GetOtherParticipants()
        {
            var participants = new List<PlayerData>();
            foreach (var participant in MPGameManager.Instance.GameData.Participants)
            {
                if (participant.Id != PlayerProfile.Instance.NetworkData.AccountId)
                    participants.Add(participant);
            }

            return participants;
        }

        private void UpdateAddFriendButton()
        {
        }
        private void OnButtonClicked(ForwardEvent.SenderParameters param)
        {
            // The parameter string comes from the clicked button and selects the action.
            // AddAsFriendN picks the participant at index N-1 of the other participants, so that
            // button is only valid when at least N opponents exist.
            if (param.Parameter == "ChatButton")
                SetModeToChat();
            else if (param.Parameter == "LogButton")
                SetModeToLog();

            else if (param.Parameter == "AddAsFriend1")
            {
                // The clicked button is hidden before the request, so a second click cannot send
                // it again.
                IngameGUIManager.SetActive(param.Sender.gameObject, false);
                
                var opponent = GetOtherParticipants()[0];
                MPGameManager.Instance.Chat.AddAssFriend(opponent.UserName);
            }
            else if (param.Parameter == "AddAsFriend2")
            {
                IngameGUIManager.SetActive(param.Sender.gameObject, false); 
                var opponent = GetOtherParticipants()[1];
                MPGameManager.Instance.Chat.AddAssFriend(opponent.UserName);
            }
            else if (param.Parameter == "AddAsFriend3")
            {
                IngameGUIManager.SetActive(param.Sender.gameObject, false);
                var opponent = GetOtherParticipants()[2];
                MPGameManager.Instance.Chat.AddAssFriend(opponent.UserName);
            }
        }

       
        private void OnSubmit()
        {
            // The local player's message is shown under the localized "me" label and sent; the
            // input is then emptied for the next message.
            AddChatLine(inputField.value, Localizer.GetText("GAME_TEXT_BATTLELOG_ME"), PlayerColors.Me, true);
            inputField.value = string.Empty;  
        }

        [SerializeField]
        private Button[] otherPlayersAddFriendButtons;

        [SerializeField]
        private GameObject[] otherPlayersStatus;

        /// <summary>
        /// Indexed in step with GetOtherParticipants, as UpdateNetworkStatus fills them.
        /// </summary>
        [SerializeField]
        private UILabel[] otherPlayersNetworkStatusLabels;


        [SerializeField]
        private ScrollView scrollView;

        [SerializeField]
        private Button chatButton;

        [SerializeField]
        private Button logButton;

        [SerializeField]
        private GameObject chatOnly;

        [SerializeField]
        private UIInput inputField;

        [SerializeField]
        private GameObject scrollUp;

        [SerializeField]
        private GameObject scrollDown;

        [SerializeField]
        private GameObject frame;

        [SerializeField]
        private GameObject frameSeperator;


        [SerializeField]
        private UILabel networkStatusLabel;

        [SerializeField]
        private MenuButton quitButton;

        [SerializeField]
        private IngameMenu optionsPanel;

        private List<string> chatlines = new List<string>();
        private int currentMode; //0 = chat, 1 = log

        /// <summary>
        /// The options panel is activated first so that GoToQuitMenu works on an active object.
        /// </summary>
        void OnQuitButtonClicked(MonoBehaviour sender)
        {
            optionsPanel.gameObject.SetActive(true);
            optionsPanel.GoToQuitMenu();
        }

        protected void OnDestroy()
        {
            // Clears the static reference so that no destroyed panel is reached through Instance.
            Instance = null;
        }
        #endregion
    }
}
