/*
 * A GUIScreen version of the account UI that shows the login, create-account or logged-in panel
 * according to the same state fields. Its inputs are found by child path when it wakes rather than
 * serialized. Each button hands the request to MultiplayerMenuManager, passing this screen, after
 * recording the state to use next. The public RequestDone and FinishError then move to those
 * recorded states and redraw through SwitchPanel. No input checks are done here. Received cloud
 * data is read from MultiplayerManager.Instance.
 */
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using UnityEngine;


namespace EvteLio.SpaceHulk.GUI
{
    public class AccountScreen : GUIScreen
    {
        [SerializeField]
        GameObject createNewAccountPanel;
        [SerializeField]
        GameObject loginPanel;
		[SerializeField]
		GameObject loggedInPanel;

		/// <summary>
		/// Not serialized; OnAwake fills these, so they are unset before it runs.
		/// </summary>
		UILabel loggedInUserName;
		UIInput usernameInput;
		UIInput passwordInput;
		UIInput acountUsernameInput;
		UIInput acountNicknameInput;
		UIInput accountPassword1Input;
		UIInput accountPassword2Input;


		enum AccountState
		{
			LOGIN, 
			LOGGEDIN, 
			CREATENEW,
            CLOUD_TO,
            CLOUD_FROM
		};

        AccountState currentAccountState;
        AccountState nextAccountState;
        AccountState nextFailureState;

        #region From MonoBehaviour

		/// <summary>
		/// Each path must match the child hierarchy under this screen. Renaming or moving an object
		/// under MiddlePanel breaks the lookup.
		/// </summary>
		protected override void OnAwake()
		{
			loggedInUserName = transform.FindChild("MiddlePanel/LoggedIn/UsernameLabel").GetComponent<UILabel>();
			usernameInput = transform.FindChild("MiddlePanel/Login/UsernameInput").GetComponent<UIInput>();
			passwordInput = transform.FindChild("MiddlePanel/Login/PasswordInput").GetComponent<UIInput>();
			acountUsernameInput = transform.FindChild("MiddlePanel/CreateAccount/EmailInput").GetComponent<UIInput>();
			acountNicknameInput = transform.FindChild("MiddlePanel/CreateAccount/ProfileNameInput").GetComponent<UIInput>();
			accountPassword1Input = transform.FindChild("MiddlePanel/CreateAccount/PasswordInput").GetComponent<UIInput>();
			accountPassword2Input = transform.FindChild("MiddlePanel/CreateAccount/Password2Input").GetComponent<UIInput>();
		}

        void Start()
        {
           
        }

        void SwitchPanel()
        {
            ScreenReferences.Instance.MultiPlayerScreen.UpdateButtons();
            switch (currentAccountState)
            {
                case AccountState.CREATENEW:
                    createNewAccountPanel.SetActive(true);
                    loginPanel.SetActive(false);
					loggedInPanel.SetActive(false);
                    break;
                case AccountState.LOGGEDIN:
					createNewAccountPanel.SetActive(false);
					loginPanel.SetActive(false);
					loggedInPanel.SetActive(true);
					loggedInUserName.text = PlayerProfile.Instance.NetworkData.UserName + "\n" + PlayerProfile.Instance.NetworkData.NickName;
                    break;
                case AccountState.LOGIN:
					createNewAccountPanel.SetActive(false);
					loginPanel.SetActive(true);
					loggedInPanel.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// The state is re-derived from the Anonymous flag every time the screen is shown, after
        /// base.Show.
        /// </summary>
        public override void Show()
        {
            base.Show();

            if (PlayerProfile.Instance.NetworkData.Anonymous)
            {
                currentAccountState = AccountState.LOGIN;
            }
            else
            {
                currentAccountState = AccountState.LOGGEDIN;
            }
            SwitchPanel();
        }

        #endregion

        public void OnButtonClicked(MonoBehaviour sender)
        {
            // As with the other buttons, only the success state is recorded here. The panel
            // changes when RequestDone is invoked.
            if (sender.name == "LogoutButton")
			{
				nextAccountState = AccountState.LOGIN;
                MultiplayerMenuManager.Instance.Logout(this);
			}
			else if (sender.name == "LoginButton")
			{
                nextAccountState = AccountState.LOGGEDIN;
				nextFailureState = AccountState.LOGIN;
                MultiplayerMenuManager.Instance.Login(this, usernameInput.value, passwordInput.value);
			}
			else if (sender.name == "CreateButton")
			{
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.CREATENEW;
                MultiplayerMenuManager.Instance.CreateAccount(this, acountUsernameInput.value, acountNicknameInput.value, accountPassword1Input.value, accountPassword2Input.value);
			}
			else if (sender.name == "SyncToButton")
			{
                // The current state is set before the call, so RequestDone shows the "saved"
                // message. Both outcomes return to LOGGEDIN.
                currentAccountState = AccountState.CLOUD_TO;
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.LOGGEDIN;
                MultiplayerMenuManager.Instance.SyncToCloud(this);
			}
			else if (sender.name == "SyncFromButton")
			{
                currentAccountState = AccountState.CLOUD_FROM;
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.LOGGEDIN;
                MultiplayerMenuManager.Instance.SyncFromCloud(this);
			}
            else if(sender.name == "CreateAccountButton")
            {
                currentAccountState = AccountState.CREATENEW;
                SwitchPanel();
            }
        }


        public void RequestDone()
        {
            NetworkNotification.HideCurrent();

            if (currentAccountState == AccountState.CLOUD_TO)
            {
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_SAVED"));
            }
            else if (currentAccountState == AccountState.CLOUD_FROM && MultiplayerManager.Instance.Cloud != null)
            {
                MultiplayerMenuManager.Instance.UpdateCloudData();
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_LOADED"));
            }
            else if (currentAccountState == AccountState.CLOUD_FROM)
            {
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_NODATA"));
            }
			
			// This runs after the message is chosen, because the switch overwrites the CLOUD state
			// the message depends on.
			currentAccountState = nextAccountState;
            SwitchPanel();
        }

        public void FinishError()
        {
            currentAccountState = nextFailureState;
            SwitchPanel();
        }

    }
}
