/*
 * Holds the player's login credentials and account state in memory. SaveCredentials and
 * ClearCredentials set every field together and then call the save game system singleton's Save,
 * while the property setters change single fields without saving.
 */
using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class NetworkSettings
	{
		#region Methods (public)
		public NetworkSettings()
		{
		}

		public void SaveCredentials(string name, string pass, string nick, bool anon, int accountId)
		{
			userName = name;
			userPassword = pass;
			nickName = nick;
			anonymous = anon;
			this.accountId = accountId;
			// Save is called only after all five fields are assigned.
			GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
		}

		public void ClearCredentials()
		{
			userName = string.Empty;
			nickName = string.Empty;
			userPassword = string.Empty;
			anonymous = true;
			// Together with the emptied strings and anonymous set to true, this restores the field
			// defaults, so a cleared instance matches a new one.
			accountId = -1;
			GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
		}
		#endregion

		#region Properties
		public int AccountId
		{
			get { return accountId; }
			set { accountId = value; }
		}
		public bool Anonymous
		{
			get { return anonymous; }
			set { anonymous = value; }
		}

		public string NickName
		{
			get { return nickName; }
			set { nickName = value; }
		}

		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		public string CombinedUserName
		{
			// Computed on each read from the current userName rather than stored.
			get { return PlayerData.CombineUserName(userName); }
		}

		public string UserPassword
		{
			get { return userPassword; }
			set { userPassword = value; }
		}
		#endregion

		#region Fields
		private string userName = string.Empty;
		private string userPassword = string.Empty;
		private string nickName = string.Empty;
		private int accountId = -1;
		private bool anonymous = true;
		#endregion
	}
}
