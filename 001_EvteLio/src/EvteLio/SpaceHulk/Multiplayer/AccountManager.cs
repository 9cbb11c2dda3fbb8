/*
 * Handles the account-server exchange: JoinRoom connects to the account room, and once the room is
 * joined HandleJoinedRoom sends the one request that matches the shared MultiplayerManager state.
 * Each request sends an assured message and handles the reply in a callback. A failed reply is
 * passed to SendNetworkError. A successful reply has its fields read, the connection closed, and
 * the matching success event raised. For the create-account and login states, the caller must fill
 * UserName, NickName and Password before joining, because the requests read them when they are
 * sent.
 */
using Sfs2X.Entities.Data;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class AccountManager
	{
		/// <summary>
		/// Command names passed to SendAssured; the server uses them to tell the three request
		/// kinds apart.
		/// </summary>
		public static readonly string RequestId = "RequestId";
		public static readonly string CreateAccount = "CreateAccount";
		public static readonly string Login = "Login";
		
		/// <summary>
		/// Looked up from ConnectionData on every read, using the Account server type, so the
		/// settings are never cached here.
		/// </summary>
		public static string Host
		{
			get { return ConnectionData.Instance.GetHost(ServerType.Account);}
		}
		
		public static int Port
		{
			get { return ConnectionData.Instance.GetPort(ServerType.Account);}
		}
		
		public static string Zone
		{
			get { return ConnectionData.Instance.GetZone(ServerType.Account);}
		}
		
		public static string Room
		{
			get { return ConnectionData.Instance.GetRoom(ServerType.Account);}
		}
		
		public string UserName
		{
			get;
			set;
		}
		
		public string NickName
		{
			get;
			set;
		}
		
		public string Password
		{
			get;
			set;
		}
		
		public void JoinRoom()
		{
			// Joins with empty user name and password, so this path works before any account
			// credentials are stored.
			SFSManager.Instance.JoinRoom(Host, Port, Zone, Room, string.Empty, string.Empty);
		}
		
		public void HandleJoinedRoom()
		{
			// The state must be set before JoinRoom is called; any state not listed here makes the
			// join send nothing.
			if (MultiplayerManager.Instance.State == NetworkStates.RequestingId)
			{
				SendIdRequest();			
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.CreatingAccount)
			{
				SendCreateAccountRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.LoggingIn)
			{
				SendLoginRequest();
			}
		}
		
		private void SendIdRequest()
		{
			ISFSObject data = new SFSObject();
			data.PutUtfString("language", Localizer.Language);
			
			SFSManager.Instance.SendAssured(RequestId, data, delegate(ISFSObject receivedData)
			{            
				// On failure the connection is not closed here and no success event is raised.
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				string userName = receivedData.GetUtfString("userName");
				string userPassword = receivedData.GetUtfString("userPassword");
				int accountId = receivedData.GetInt("accountId");
				
				// Disconnects before raising the event, so handlers run after the account
				// connection has already been closed.
				SFSManager.Instance.Disconnect();
				
				// Passes the server-issued name, password and id to handlers, which decide how
				// they are stored.
				IdRequestSuccess.Invoke(userName, userPassword, accountId);
			});
		}
		
		private void SendCreateAccountRequest()
		{
			ISFSObject data = new SFSObject();
			data.PutUtfString("language", Localizer.Language);
			data.PutUtfString("userName", UserName);
			data.PutUtfString("nickName", NickName);
			data.PutUtfString("password", Password);			
			
			SFSManager.Instance.SendAssured(CreateAccount, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				int accountId = receivedData.GetInt("accountId");
				
				SFSManager.Instance.Disconnect();
				
				CreateAccountSuccess.Invoke(accountId);
			});
		}
		
		/// <summary>
		/// Unlike account creation, login sends no language and gets the nickname back from the
		/// server.
		/// </summary>
		private void SendLoginRequest()
		{
			ISFSObject data = new SFSObject();
			data.PutUtfString("userName", UserName);
			data.PutUtfString("password", Password);		
			
			SFSManager.Instance.SendAssured(Login, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				int accountId = receivedData.GetInt("accountId");
				string nickName = receivedData.GetUtfString("nickName");
				
				SFSManager.Instance.Disconnect();
				
				LoginSuccess.Invoke(accountId, nickName);
			});
		}	
		
		public event IdRequestSuccessDelegate IdRequestSuccess;
		public event AccountSuccessDelegate CreateAccountSuccess;
		public event LoginSuccessDelegate LoginSuccess;
		
		public delegate void IdRequestSuccessDelegate(string name, string pass, int accountId);
		public delegate void AccountSuccessDelegate(int id);
		public delegate void LoginSuccessDelegate(int id, string nickName);
	}
}
