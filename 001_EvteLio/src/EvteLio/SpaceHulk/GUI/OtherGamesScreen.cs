/*
 * Shows a column of buttons, each tied to its own detail panel. Choosing a button marks it
 * selected and shows its panel while hiding the previous one. The currentSelectedButton and
 * currentPanel fields hold that single selection. OnAwake and OnEnable both reset it to the first
 * button and panel, so the screen opens on that pair each time it is enabled. OnButtonClicked
 * matches the sender against serialized references, while OnSeeMore matches object names and opens
 * a store page in the system browser. Back, clicked or pressed as Escape, returns to the previous
 * GUI state.
 */
using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class OtherGamesScreen: GUIScreen
    {
        [SerializeField]
        private GameObject spaceHulkScreen;
        [SerializeField]
        private GameObject jafScreen;
        [SerializeField]
        private GameObject talismanScreen;
        [SerializeField]
        private GameObject cwScreen;
        [SerializeField]
        private GameObject killteamScreen;
        [SerializeField]
        private GameObject sovScreen;
        [SerializeField]
        private GameObject bloodbowlScreen;
        [SerializeField]
        private GameObject whqScreen;
        [SerializeField]
        private MenuButton spaceHulkButton;
        [SerializeField]
        private MenuButton jafButton;
        [SerializeField]
        private MenuButton talismanButton;
        [SerializeField]
        private MenuButton cwButton;
        [SerializeField]
        private MenuButton killteamButton;
        [SerializeField]
        private MenuButton sovButton;
        [SerializeField]
        private MenuButton bloodbowlButton;
        [SerializeField]
        private MenuButton whqButton;
        [SerializeField]
        private GameObject backButton;
        [SerializeField]
        private UIGrid buttonsGrid;
        [SerializeField]
        private UIPanel leftPanel;
        [SerializeField]
        private UIPanel rightPanel;
        /// <summary>
        /// The panel shown now; SwitchSelectedPanel hides it before showing the next one.
        /// </summary>
        private GameObject currentPanel;
        private MenuButton currentSelectedButton;
        /// <summary>
        /// Right panel transform captured in OnAwake and written back in OnEnable. Any move or
        /// rotation made while the screen was open therefore does not carry over to the next
        /// opening.
        /// </summary>
        private Vector3 rightPanelLocalPosition;
        private Quaternion rightPanelLocalRotation;

        protected override void OnAwake()
        {
            SwitchSelectedButton(spaceHulkButton);
            SwitchSelectedPanel(spaceHulkScreen);
            rightPanelLocalPosition = rightPanel.transform.localPosition;
            rightPanelLocalRotation = rightPanel.transform.localRotation;
        }

        private void Update()
        {
            // Escape is handled only while State is In, so a press during a transition is ignored.
            if (State == ScreenStates.In)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    OnBackButtonPressed();
                }
            }
        }

        private void HideAll()
        {
            // Panels are turned off in turn. An exception, such as from a null or destroyed
            // reference, is logged and skips the remaining deactivations.
            try
            {
                spaceHulkScreen.SetActive(false);
                jafScreen.SetActive(false);
                talismanScreen.SetActive(false);
                cwScreen.SetActive(false);
                killteamScreen.SetActive(false);
                sovScreen.SetActive(false);
                bloodbowlScreen.SetActive(false);
                whqScreen.SetActive(false);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception in LibrariumScreen:HideAll: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the previous button to Active before marking the new one Selected, so this
        /// method leaves only the newest button Selected. The null check covers the first call,
        /// when nothing is selected yet.
        /// </summary>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }
            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        private void SwitchSelectedPanel(GameObject newPanel)
        {
            if (currentPanel != null)
            {
                currentPanel.SetActive(false);
            }
            currentPanel = newPanel;
            currentPanel.SetActive(true);
        }

        /// <summary>
        /// HideAll turns off every panel, including currentPanel. SwitchSelectedPanel then
        /// deactivates the old panel again and activates the first one.
        /// </summary>
        private void OnEnable()
        {
            HideAll();
            leftPanel.gameObject.SetActive(true);
            backButton.SetActive(true);
            rightPanel.transform.localPosition = rightPanelLocalPosition;
            rightPanel.transform.localRotation = rightPanelLocalRotation;
            SwitchSelectedButton(spaceHulkButton);
            SwitchSelectedPanel(spaceHulkScreen);
        }

        /// <summary>
        /// The back button is compared by GameObject because it is stored as one; game buttons are
        /// compared as MenuButton components. A sender that matches nothing is ignored.
        /// </summary>
        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.gameObject == backButton)
            {
                OnBackButtonPressed();     
            }
            else if (sender == spaceHulkButton)
            {
                SwitchSelectedButton(spaceHulkButton);
                SwitchSelectedPanel(spaceHulkScreen);
            }
            else if (sender == jafButton)
            {
                SwitchSelectedButton(jafButton);
                SwitchSelectedPanel(jafScreen);
            }
            else if (sender == talismanButton)
            {
                SwitchSelectedButton(talismanButton);
                SwitchSelectedPanel(talismanScreen);
            }
            else if (sender == cwButton)
            {
                SwitchSelectedButton(cwButton);
                SwitchSelectedPanel(cwScreen);
            }
            else if (sender == killteamButton)
            {
                SwitchSelectedButton(killteamButton);
                SwitchSelectedPanel(killteamScreen);
            }
            else if (sender == sovButton)
            {
                SwitchSelectedButton(sovButton);
                SwitchSelectedPanel(sovScreen);
            }
            else if (sender == bloodbowlButton)
            {
                SwitchSelectedButton(bloodbowlButton);
                SwitchSelectedPanel(bloodbowlScreen);
            }
            else if (sender == whqButton)
            {
                SwitchSelectedButton(whqButton);
                SwitchSelectedPanel(whqScreen);
            }
        }

        /// <summary>
        /// The page is chosen by the sender's object name, so each link works only while its
        /// button's name matches one below exactly. Unknown names do nothing.
        /// </summary>
        private void OnSeeMore(MonoBehaviour sender)
        {
            if (sender.name == "SHGameButton")
            {                
                Application.OpenURL("http://store.steampowered.com/app/242570/");
            } else if (sender.name == "JAFGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/256010/");
            }
            else if (sender.name == "TGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/247000/");
            }
            else if (sender.name == "CWGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/251710/");
            }
            else if (sender.name == "KTGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/275610/");
            }
            else if (sender.name == "SOVGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/254650/");
            }
            else if (sender.name == "BBGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/58520/");
            }
            else if (sender.name == "WHQGameButton")
            {
                Application.OpenURL("http://store.steampowered.com/app/326670/");
            }
        }

        private void OnBackButtonPressed()
        {
            GUIScreenManager.Instance.GotoPreviousState();            
        }

        /// <summary>
        /// Hides every panel; currentPanel still points at the old panel until OnEnable selects
        /// again.
        /// </summary>
        private void OnDisable()
        {
            HideAll();
        }

        /// <summary>
        /// Sets the scale back to one once the transition in finishes, so the screen rests at
        /// normal size whatever scale the transition used.
        /// </summary>
        protected override void OnTransitionInFinishHandler()
        {
            transform.localScale = Vector3.one;
        }
    }
}
