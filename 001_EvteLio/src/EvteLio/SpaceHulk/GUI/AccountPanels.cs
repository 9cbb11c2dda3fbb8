/*
 * Shows one of three account panels (login, create account, logged in) and drives login, account
 * creation, logout and cloud save sync from button clicks. Each click records nextAccountState and
 * nextFailureState before starting a request through LobbyManagerUtils, because the outcome is
 * handled later by separate callbacks. ShowNotification shows a result message and passes
 * RequestDone or FinishError as its callback. Those callbacks move currentAccountState to the
 * recorded state and call SwitchPanel. Input is checked locally before a request is sent.
 * RequestDone reads Cloud, and logout calls LobbyScreen, so other code must assign both
 * properties.
 */
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using UnityEngine;


namespace EvteLio.SpaceHulk.GUI
{
    public class AccountPanels : MonoBehaviour
    {
		[SerializeField]
		GameObject createAccountPanel;
		[SerializeField]
		GameObject loginPanel;
		[SerializeField]
		GameObject loggedInPanel;

		[SerializeField]
		UILabel loggedInUserName;
		[SerializeField]
		UIInput usernameInput;
		[SerializeField]
		UIInput passwordInput;
		[SerializeField]
		UIInput acountUsernameInput;
		[SerializeField]
		UIInput acountNicknameInput;
		[SerializeField]
		UIInput accountPassword1Input;
		[SerializeField]
		UIInput accountPassword2Input;

		/// <summary>
		/// CLOUD_TO and CLOUD_FROM have no case in SwitchPanel, so the visible panel stays
		/// unchanged while one is current; RequestDone uses them only to pick its message.
		/// </summary>
		enum AccountState
		{
			LOGIN,
			LOGGEDIN,
			CREATENEW,
            CLOUD_TO,
            CLOUD_FROM
		};

        /// <summary>
        /// currentAccountState is what SwitchPanel shows. nextAccountState is where RequestDone
        /// goes, and nextFailureState is where FinishError goes. Both must be set before a request
        /// starts, because the callbacks read them.
        /// </summary>
        AccountState currentAccountState;
        AccountState nextAccountState;
        AccountState nextFailureState;

        /// <summary>
        /// Runs each time the component is enabled, so the panel always matches the profile's
        /// current Anonymous flag rather than the last state shown.
        /// </summary>
        void OnEnable()
        {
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

        /// <summary>
        /// Refreshes the multiplayer screen's buttons first, then activates exactly one panel for
        /// LOGIN, LOGGEDIN or CREATENEW.
        /// </summary>
        void SwitchPanel()
        {
            ScreenReferences.Instance.MultiPlayerScreen.UpdateButtons();
            switch (currentAccountState)
            {
                case AccountState.CREATENEW:
                    createAccountPanel.SetActive(true);
                    loginPanel.SetActive(false);
					loggedInPanel.SetActive(false);
                    break;
                case AccountState.LOGGEDIN:
					createAccountPanel.SetActive(false);
					loginPanel.SetActive(false);
					loggedInPanel.SetActive(true);
					// Username and nickname go on two lines of the same label.
					loggedInUserName.text = PlayerProfile.Instance.NetworkData.UserName + "\n" + PlayerProfile.Instance.NetworkData.NickName;
                    break;
                case AccountState.LOGIN:
					createAccountPanel.SetActive(false);
					loginPanel.SetActive(true);
					loggedInPanel.SetActive(false);
                    break;
            }
        }

        public LobbyScreen LobbyScreen { private get; set; }
        /// <summary>
        /// Holds cloud data received from elsewhere. In CLOUD_FROM, RequestDone treats null as "no
        /// data" and otherwise applies it via UpdateCloudData.
        /// </summary>
        public CloudData Cloud { private get; set; }


        /// <summary>
        /// Dispatches on the clicked GameObject's name. An unrecognised name does nothing.
        /// </summary>
        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "LogoutButton")
			{
                // The panel does not change here. LOGIN takes effect only when RequestDone is
                // later invoked.
                nextAccountState = AccountState.LOGIN;
                LobbyScreen.HandleLogout();
				
			}
			else if (sender.name == "LoginButton")
			{
                nextAccountState = AccountState.LOGGEDIN;
				nextFailureState = AccountState.LOGIN;
				// If the check fails, CheckLogin has already shown its message, and FinishError
				// returns straight to LOGIN without sending a request.
				if (CheckLogin())
				{
					LobbyManagerUtils.Login(usernameInput.value, passwordInput.value);
                    // This waiting message stays up until RequestDone calls HideCurrent.
                    NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_WAITINGSTATE"), false, null);
				}
				else
				{
					FinishError();
				}
			}
			else if (sender.name == "CreateButton")
			{
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.CREATENEW;
				if (CheckAccount())
				{
					LobbyManagerUtils.CreateAccount(acountUsernameInput.value, acountNicknameInput.value, accountPassword1Input.value, accountPassword2Input.value);
                    NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_WAITINGSTATE"), false, null);
				}
				else
				{
					FinishError();
				}
			}
			else if (sender.name == "SyncToButton")
			{
                NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_WAITINGSTATE"), false, null);
                // The state is set before the request, so RequestDone can pick the "saved"
                // message. Success and failure both land back on LOGGEDIN.
                currentAccountState = AccountState.CLOUD_TO;
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.LOGGEDIN;
                CloudData data = SHSaveGameController.GetCloudData();
                LobbyManagerUtils.SendToCloud(data);
			}
			else if (sender.name == "SyncFromButton")
			{
                NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_WAITINGSTATE"), false, null);
                currentAccountState = AccountState.CLOUD_FROM;
                nextAccountState = AccountState.LOGGEDIN;
                nextFailureState = AccountState.LOGGEDIN;
                // The received data is expected in Cloud before RequestDone runs, since that is
                // where it is checked and applied.
                LobbyManagerUtils.ReceiveFromCloud();
			}
            else if (sender.name == "CreateAccountButton")
            {
                // This is a local panel change only: no request and no pending states.
                currentAccountState = AccountState.CREATENEW;
                SwitchPanel();
            }
        }

        /// <summary>
        /// A null or empty notification shows nothing and invokes neither callback, so the current
        /// state and panel are left as they are.
        /// </summary>
        public void ShowNotification(bool ok, string notification)
        {
            if (!string.IsNullOrEmpty(notification))
            {
                if (ok)
                {
                    NetworkNotification.Show(notification, true, RequestDone);
                }
                else
                {
                    NetworkNotification.Show(notification, true, FinishError);
                }
            }
        }

        /// <summary>
        /// The message is chosen from currentAccountState before it is overwritten. For example,
        /// after SyncFromButton with Cloud null, it shows the no-data text and then switches to
        /// LOGGEDIN.
        /// </summary>
        public void RequestDone()
        {
            NetworkNotification.HideCurrent();

            if (currentAccountState == AccountState.CLOUD_TO)
            {
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_SAVED"));
            }
            else if (currentAccountState == AccountState.CLOUD_FROM && Cloud != null)
            {
                UpdateCloudData();
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_LOADED"));
            }
            else if (currentAccountState == AccountState.CLOUD_FROM)
            {
                NetworkNotification.Show(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_MP_CLOUD_NODATA"));
            }

			currentAccountState = nextAccountState;
            SwitchPanel();
        }

        public void FinishError()
        {
            currentAccountState = nextFailureState;
            SwitchPanel();
        }

        #region Utility Functions

		/// <summary>
		/// Cloud data is applied before Save, so the written save includes it. The banner is then
		/// refreshed from the updated data.
		/// </summary>
		void UpdateCloudData()
        {
            SHSaveGameController.SetCloudData(Cloud);
            GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
            MultiplayerMenuManager.Instance.UpdateBanner();
            GameController.CleanMemory();
        }

		/// <summary>
		/// Checks run in order and stop at the first failure, showing that message. The username
		/// must pass the email check, so "bob" fails there even with a password filled in.
		/// </summary>
		bool CheckLogin()
		{
			if (usernameInput.value == string.Empty)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_USERNAMEEMPTY"));
				return false;
			}

			if (passwordInput.value == string.Empty)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_PASSWORDEMPTY"));
				return false;
			}

			if (!RegexUtilities.Instance.IsValidEmail(usernameInput.value))
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_USERNAMEINVALID"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The order decides which message appears. An empty nickname is reported before a password
		/// mismatch. An empty second password is caught as a mismatch when the first is filled. The
		/// email check runs last.
		/// </summary>
		bool CheckAccount()
		{
			if (acountUsernameInput.value == string.Empty)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_USERNAMEEMPTY"));
				return false;
			}
			if (acountNicknameInput.value == string.Empty)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_NICKEMPTY"));
				return false;
			}
			if (accountPassword1Input.value == string.Empty)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_PASSWORDEMPTY"));
				return false;
			}
			if(accountPassword1Input.value != accountPassword2Input.value)
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_PASSWORDDONTMATCH"));
				return false;
			}
			if (!RegexUtilities.Instance.IsValidEmail(acountUsernameInput.value))
			{
                NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_USERNAMEINVALID"));
				return false;
			}
			return true;
		}

        #endregion
    } 
}
