using System;
using UnityEngine;
using EvteLio.SpaceHulk.Multiplayer;
using EvteLio.Helpers;
using GarroTix.NetworkedCombatSystem.Model;
namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Builds one NetworkSlotButton per entry in MPData.Games, stacked downward in the scroll view.
    /// Releasing a button raises CurrentGameClick with the game whose id is stored on that button.
    /// </summary>
    public class CurrentGamesListPanel : MonoBehaviour
    {
        public delegate void CurrentGameClickDelegate(dk.evtelio.sh.data.GameData gameData);
        public event CurrentGameClickDelegate CurrentGameClick;
        [SerializeField]
        private UIScrollView currentGamesSlotList;
        [SerializeField]
        private NetworkSlotButton currentGameButtonPrefab;

        void Start()
        {
            UpdateList(true);
        }

        MultiplayerData mpData = null;

        public MultiplayerData MPData
        {
            private get { return mpData; }
            set
            {
                // The list is rebuilt here only while this object is active. An inactive panel is
                // filled by the UpdateList call in Start instead.
                mpData = value;
                if (gameObject.activeSelf)
                {
                    UpdateList(true);
                }
            }

        }
        public void UpdateList(bool resetPosition)
        {
            // An empty list always resets the scroll position, whatever the caller asked for, so a
            // first fill starts from the reset position.
            if (currentGamesSlotList.transform.childCount == 0)
            {
                resetPosition = true;
            }

            // Old buttons are destroyed before the null check, so setting MPData to null leaves
            // the list empty.
            TransformHelper.DestroyAllChildren(currentGamesSlotList.transform);
            if (mpData == null) 
                return;
            int i = 0;
            foreach (dk.evtelio.sh.data.GameData gameData in mpData.Games)
            {
                NetworkSlotButton currentGameButton = NGUITools.AddChild(currentGamesSlotList.gameObject, currentGameButtonPrefab.gameObject).GetComponent<NetworkSlotButton>();
                currentGameButton.gameObject.SetActive(true);

                // Start and Active both show as Running, but only Active has a turn marker.
                // Comparing the current turn player to this account's id picks YourTurn or
                // OtherTurn. Any state other than these and Finished keeps the prefab's display
                // defaults.
                if (gameData.State == dk.evtelio.sh.data.MultiplayerGameState.Start || gameData.State == dk.evtelio.sh.data.MultiplayerGameState.Active)
                {
                    currentGameButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Running;

                    if (gameData.State == dk.evtelio.sh.data.MultiplayerGameState.Active)
                    {
                        if (gameData.CurrentTurnPlayer.Id == PlayerProfile.Instance.NetworkData.AccountId)
                        {
                           
                            currentGameButton.TurnState = NetworkSlotButton.TurnStates.YourTurn;
                        }
                        else
                        {
                            
                            currentGameButton.TurnState = NetworkSlotButton.TurnStates.OtherTurn;
                        }
                    }
                    else
                    {
                        currentGameButton.TurnState = NetworkSlotButton.TurnStates.Empty;
                    }
                }
                else if (gameData.State == dk.evtelio.sh.data.MultiplayerGameState.Finished)
                {
                    currentGameButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                    currentGameButton.TurnState = NetworkSlotButton.TurnStates.Empty;
                }

                    // These checks run after the state switch and override it. If GetMyParticipant
                    // returns an AutoRevoked player, or the other participant has Dropped, the
                    // slot shows Finished with no turn marker, whatever the game state.
                    dk.evtelio.sh.data.PlayerData otherPlayer = gameData.GetMyParticipant();
                    if (otherPlayer != null)
                    {
                        if (otherPlayer.State == dk.evtelio.sh.data.ParticipantState.AutoRevoked)
                        {
                            currentGameButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                            currentGameButton.TurnState = NetworkSlotButton.TurnStates.Empty;
                        }
                    }

                    dk.evtelio.sh.data.PlayerData other_ = gameData.GetOtherParticipant();
                    if (other_ != null)
                    {
                        if (other_.State == dk.evtelio.sh.data.ParticipantState.Dropped)
                        {
                            currentGameButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                            currentGameButton.TurnState = NetworkSlotButton.TurnStates.Empty;
                        }
                    }

                MissionData mission = MissionController.Instance.GetMission(gameData.Mission);
                currentGameButton.MissionName = mission.LocalizedName;
                // iOS uses its own hint key. Both texts get the mission name as {0} and the
                // faction of this account's participant as {1}.
                currentGameButton.SetHintText(string.Format(Localizer.GetText(Application.platform == RuntimePlatform.IPhonePlayer ? "MENU_HINT_MP_IOS_CLICKPLAYMISSIONAS" : "MENU_HINT_MP_CLICKPLAYMISSIONAS"), mission.LocalizedName, SHUnit.GetFactionName(gameData.GetMyParticipant().Faction)));

                DateTime dateTime = gameData.Timestamp.ToLocalTime();
                currentGameButton.LastActivity = dateTime.ToShortTimeString() + " " + dateTime.ToShortDateString();

                currentGameButton.SlotId = gameData.Id;
                currentGameButton.OtherName = gameData.GetOtherParticipant().NickName;
                // Release is routed by name to OnButtonClicked on this panel, which finds the game
                // through the SlotId set above.
                currentGameButton.onReleasedEventHandler.FunctionName = "OnButtonClicked";
                currentGameButton.onReleasedEventHandler.Target = gameObject;
                currentGameButton.onReleasedEventHandler.Parameter = string.Empty;
                
                // Forwards hover from the button to the scroll view.
                UIForwardEvents forwardEvents = currentGameButton.gameObject.AddComponent<UIForwardEvents>();
                forwardEvents.target = currentGamesSlotList.gameObject;
                forwardEvents.onHover = true;

                // Rows are 85 units apart, so the third game (i = 2) sits at y = -170.
                currentGameButton.transform.localPosition = new Vector3(0, -85 * i, -1);
                i++;
            }
            if (resetPosition)
            {
                currentGamesSlotList.ResetPosition();
            }
        }
        /// <summary>
        /// The game is looked up by the button's SlotId in the current mpData. CurrentGameClick is
        /// invoked without a check, so it needs a subscriber before any button is released.
        /// </summary>
        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender != null)
            {
                NetworkSlotButton slotButton = sender.GetComponent<NetworkSlotButton>();
                if (slotButton != null)
                {
                    CurrentGameClick(mpData.GetGame(slotButton.SlotId));
                }
            }
        }
    }
}
