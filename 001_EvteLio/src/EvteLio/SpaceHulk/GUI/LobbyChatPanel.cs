/*
 * A chat panel that keeps a list of formatted chat lines and shows it in a scroll view, redrawing
 * whenever the list is replaced, cleared or updated. ColorChatLine builds each line by putting a
 * colored username ahead of the message. Text typed in the input field goes to the OnInputSubmit
 * callback. Pressing Enter while the field is unfocused gives it focus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class LobbyChatPanel : MonoBehaviour
    {
        public enum ChatColors
        {
            Me, Opponent, OpponentMatch, OpponentPrivate, Lobby
        }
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
        private Button addAsFriendButton;

        /// <summary>
        /// The list the scroll view shows. The ChatLines setter replaces this reference, so the
        /// panel and the caller then share one list.
        /// </summary>
        private List<string> chatlines = new List<string>();

        /// <summary>
        /// Each tag is put ahead of the username. ColorChatLine closes it with "[-]", so the
        /// message text keeps the default color.
        /// </summary>
        private static readonly string chatColorMe = "[6CffB7]";
        private static readonly string chatColorOpponent = "[008700]";
        private static readonly string chatColorOpponentMatch = "[1AD61A]";
        private static readonly string chatColorOpponentPrivate = "[870000]";
        private static readonly string chatColorLobby = "[DBB069]";

        private void OnEnable()
        {
            SetModeToChat();
        }        

        /// <summary>
        /// Runs on every enable. It shows at most 22 lines, starting again from index 0, and clears
        /// any text left over from before.
        /// </summary>
        private void SetModeToChat()
        {
            scrollView.MaxLinesShown = 22;
            scrollView.SetLines(chatlines);
            scrollView.LineIndex = 0;
            scrollView.Redraw();
            inputField.value = string.Empty;
        }

        private void SetScrollViewLines(List<string> lines)
        {
            scrollView.SetLines(lines);
            scrollView.Redraw();
        }

        public string InputField
        {
            get
            {
                return inputField.value;
            }
            set
            {
                inputField.value = value;
            }
        }

        public Action<string> OnInputSubmit
        {
            private get;
            set;
        }

        public List<string> ChatLines
        {
            get
            {
                return chatlines;
            }
            set
            {
                chatlines = value;
                SetScrollViewLines(chatlines);
            }
        }

        /// <summary>
        /// Colors without their own branch, which here is only Lobby, use the lobby color. For
        /// example, ("hi", "Bob", Me) gives chatColorMe + "Bob:[-] hi".
        /// </summary>
        public static string ColorChatLine(string text, string username, ChatColors color)
        {
            string userColor = string.Empty;

            if (color == ChatColors.Me)
            {
                userColor = chatColorMe;
            }
            else if (color == ChatColors.Opponent)
            {
                userColor = chatColorOpponent;
            }
            else if (color == ChatColors.OpponentPrivate)
            {
                userColor = chatColorOpponentPrivate;
            }
            else if (color == ChatColors.OpponentMatch)
            {
                userColor = chatColorOpponentMatch;
            }
            else
            {
                userColor = chatColorLobby;
            }

            return userColor + username + ":[-] " + text;
        }

        /// <summary>
        /// The line goes into the given collection, but UpdateChat redraws from the panel's own
        /// list. The new line shows only when the collection is that list.
        /// </summary>
        public void AddChatLine(ICollection<string> chatLines, string text, string username, ChatColors color)
        {
            string addText = ColorChatLine(text, username, color);
            chatLines.Add(addText);
            UpdateChat();
        }

        public void ClearChat()
        {
            chatlines.Clear();
            SetScrollViewLines(chatlines);
        }

        public void UpdateChat()
        {
            SetScrollViewLines(chatlines);
        }

        /// <summary>
        /// The text is passed to the callback before the field is cleared. Clearing first would
        /// hand the callback an empty string.
        /// </summary>
        private void OnSubmit()
        {
            this.OnInputSubmit(inputField.value);
            inputField.value = string.Empty;
        }

        private void Update()
        {
            // Enter is checked only while the field is unfocused, so pressing Enter while typing
            // doesn't refocus it here.
            if (!inputField.isSelected)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    inputField.isSelected = true;
                }
            }
        }
    }
}
