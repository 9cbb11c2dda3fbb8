/*
 * Two setters drive the button's look. SlotDisplayState switches between the empty and the game
 * content and, for an empty slot, resets TurnState through its own setter. TurnState lights at
 * most one of the two turn sprites. The text properties are write-only and pass their value
 * straight to their labels.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Menu button for one multiplayer or hotseat game slot. An empty slot shows only its empty
    /// content; a pending, running or finished one shows the mission, the other player, the last
    /// activity and whose turn it is.
    /// </summary>
    public class NetworkSlotButton : MenuButton
    {
        public enum SlotDisplayStates
        {
            Empty,
            Pending,
            Running,
            Finished
        }

        public enum TurnStates
        {
            Empty,
            YourTurn,
            OtherTurn
        }

        [SerializeField]
        private GameObject emptyContent;

        [SerializeField]
        private GameObject gameContent;

        [SerializeField]
        private UILabel missionNameLabel;

        [SerializeField]
        private UILabel otherNameLabel;

        [SerializeField]
        private UILabel lastActivityLabel;

        [SerializeField]
        private UISprite yourTurnSprite;

        [SerializeField]
        private UISprite otherTurnSprite;

        private SlotDisplayStates slotDisplayState;
        private TurnStates turnState;

        public int SlotId { get; set; }

        public SlotDisplayStates SlotDisplayState
        {
            get { return slotDisplayState; }
            set
            {
                // Empty shows emptyContent and hides gameContent; Pending, Running and Finished
                // all show gameContent and look the same here.
                slotDisplayState = value;
                bool empty = value == SlotDisplayStates.Empty;
                if (emptyContent != null)
                {
                    emptyContent.SetActive(empty);
                }
                if (gameContent != null)
                {
                    gameContent.SetActive(!empty);
                }
                // Going through the TurnState property, not the field, also switches both turn
                // sprites off. A non-empty state leaves the turn state untouched, so a slot that
                // is set to Empty loses any turn state set before.
                if (empty)
                {
                    TurnState = TurnStates.Empty;
                }
            }
        }

        public TurnStates TurnState
        {
            get { return turnState; }
            set
            {
                turnState = value;
                // TurnStates.Empty matches neither comparison, so both sprites end up disabled.
                if (yourTurnSprite != null)
                {
                    yourTurnSprite.enabled = value == TurnStates.YourTurn;
                }
                if (otherTurnSprite != null)
                {
                    otherTurnSprite.enabled = value == TurnStates.OtherTurn;
                }
            }
        }

        public string MissionName
        {
            set { missionNameLabel.text = value; }
        }

        public string OtherName
        {
            set { otherNameLabel.text = value; }
        }

        public string LastActivity
        {
            set { lastActivityLabel.text = value; }
        }
    }
}
