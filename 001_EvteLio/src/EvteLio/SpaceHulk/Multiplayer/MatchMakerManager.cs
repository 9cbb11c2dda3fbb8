/*
 * Sends match-server requests such as slot refresh, game requests, invitations, buddy removal,
 * game revocation, game-server lookup and cloud save or load. A caller first stores the context a
 * request needs through the setters. It then sets the MultiplayerManager state and calls JoinRoom.
 * When the room is joined, HandleJoinedRoom picks the request that matches the state. Each request
 * checks its context and reports a network error with null data if that context is missing, then
 * sends an assured message. The reply callback handles failure the same way for every request. On
 * success it disconnects, parses the reply and raises one event.
 */
using Sfs2X.Entities.Data;
using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class MatchMakerManager
	{
		public static readonly string RequestSlots = "RequestSlots";
		public static readonly string RequestGame = "RequestGame";
		public static readonly string DeclineInvitation = "DeclineInvitation";
		public static readonly string AcceptInvitation = "AcceptInvitation";
		public static readonly string RemoveBuddy = "RemoveBuddy";
		public static readonly string RevokeGame = "RevokeGame";
		public static readonly string RequestGameServer = "RequestGameServer";
		public static readonly string SendToCloud = "SendToCloud";
		public static readonly string ReceiveFromCloud = "ReceiveFromCloud";
		
		/// <summary>
		/// SetGameRequest and SetGame each clear the other field, so at most one of gameRequest and
		/// gameData is non-null at a time; both start as null.
		/// </summary>
		private GameRequest gameRequest;
		private GameData gameData;
		private PlayerData buddy;
		private CloudData cloud;
		/// <summary>
		/// Sent as the "online" flag of the slot request and is false until SetOnlineFetchSlots is
		/// called.
		/// </summary>
		private bool onlineFetchSlots;
		
		public static string Host
		{
			get { return ConnectionData.Instance.GetHost(ServerType.Match);}
		}
		
		public static int Port
		{
			get { return ConnectionData.Instance.GetPort(ServerType.Match);}
		}
		
		public static string Zone
		{
			get { return ConnectionData.Instance.GetZone(ServerType.Match);}
		}
		
		public static string Room
		{
			get { return ConnectionData.Instance.GetRoom(ServerType.Match);}
		}
		
		public void SetGameRequest(GameRequest gameRequest)
		{
			this.gameRequest = gameRequest;
			this.gameData = null;
		}
		
		public void SetOnlineFetchSlots(bool online)
		{
			this.onlineFetchSlots = online;
		}
		
		public void SetGame(GameData gameData)
		{
			this.gameData = gameData;
			this.gameRequest = null;
		}
		
		public void SetBuddy(PlayerData buddy)
		{
			this.buddy = buddy;
		}
		
		public void SetCloudData(CloudData data)
		{
			this.cloud = data;
		}
		
		public void JoinRoom()
		{
			// Unlike the account server, the match server is joined with the profile's stored
			// combined user name and password.
			SFSManager.Instance.JoinRoom(Host, Port, Zone, Room, PlayerProfile.Instance.NetworkData.CombinedUserName, PlayerProfile.Instance.NetworkData.UserPassword);
		}
		
		public void HandleJoinedRoom()
		{
			// States not listed here make the join send nothing.
			if (MultiplayerManager.Instance.State == NetworkStates.RefreshingSlots)
			{
				SendSlotsRequest();				
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.RequestingGame)
			{
				SendGameRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.AcceptingInvitation)
			{
				SendAcceptInvitationRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.DecliningInvitation)
			{
				SendDeclineInvitationRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.RemovingBuddy)
			{
				SendRemoveBuddyRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.RevokingGame)
			{
				SendRevokeGameRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.StartingGame)
			{
				SendGameServerRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.SendingToCloud)
			{
				SendToCloudRequest();
			}
			else if (MultiplayerManager.Instance.State == NetworkStates.UpdatingFromCloud)
			{
				ReceiveFromCloudRequest();
			}
		}
		
		private void SendSlotsRequest()
		{
			ISFSObject outData = new SFSObject();
			outData.PutBool("online", this.onlineFetchSlots);
			
			SFSManager.Instance.SendAssured(RequestSlots, outData, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{	
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				// The whole reply object is wrapped in MultiplayerData; this method does not read
				// any field itself.
				MultiplayerData data = new MultiplayerData(receivedData);
				
				this.RequestSlotsSuccess.Invoke(data);
			});
		}
		
		private void SendRemoveBuddyRequest()
		{			
			// A missing buddy is reported with null data and nothing is sent; the connection
			// opened by JoinRoom is left as it is.
			if (buddy == null)
			{
				Debug.LogError("Buddy is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject data = new SFSObject();
			data.PutInt("buddyId", buddy.Id);
			
			SFSManager.Instance.SendAssured(RemoveBuddy, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				MultiplayerData inData = new MultiplayerData(receivedData);
				
				this.RemoveBuddySuccess.Invoke(inData);
			});
		}
		
		private void SendRevokeGameRequest()
		{			
			// When neither a game nor a pending request is set, the method returns before sending
			// anything and no error is reported.
			if (gameData == null && gameRequest == null)
			{
				return;
			}
			
			// The "game" flag tells the server which key follows: after SetGame(g) it sends
			// game=true and gameUUID=g.UUID, and after SetGameRequest(r) it sends game=false and
			// requestId=r.Id.
			bool isGame = gameData != null;
			
			ISFSObject data = new SFSObject();			
			data.PutBool("game", isGame);
			
			if (isGame)
			{
				data.PutUtfString("gameUUID", gameData.UUID);
			}
			else
			{
				data.PutInt("requestId", gameRequest.Id);
			}
			
			SFSManager.Instance.SendAssured(RevokeGame, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				MultiplayerData inData = new MultiplayerData(receivedData);				
				
				this.RevokeGameSuccess.Invoke(inData);
			});
		}
		
		private void SendToCloudRequest()
		{					
			if (cloud == null)
			{
				Debug.LogError("CloudData is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject data = new SFSObject();
			// The whole CloudData object is serialized as a class under "data".
			data.PutClass("data", cloud);
			
			SFSManager.Instance.SendAssured(SendToCloud, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
								
				SFSManager.Instance.Disconnect();
				
				this.SendToCloudSuccess.Invoke();
			});
		}

		private void ReceiveFromCloudRequest()
		{							
			// Uses the overload without a payload, because the server identifies whose cloud data
			// to return from the joined session.
			SFSManager.Instance.SendAssured(ReceiveFromCloud, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
								
				SFSManager.Instance.Disconnect();
				
				bool exist = receivedData.GetBool("exist");	
				
				// When "exist" is false, handlers get null, which stands for no saved cloud data.
				if (!exist)
				{
					this.ReceiveFromCloudSuccess.Invoke(null);
				}
				else
				{
					// Because the cast uses "as", a "data" value that is not a CloudData also
					// reaches handlers as null.
					CloudData data = receivedData.GetClass("data") as CloudData;
							
					this.ReceiveFromCloudSuccess.Invoke(data);
				}
			});
		}	
		
		private void SendGameServerRequest()
		{			
			if (gameData == null)
			{
				Debug.LogError("GameData is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject data = new SFSObject();
			data.PutUtfString("gameUUID", gameData.UUID);
			
			SFSManager.Instance.SendAssured(RequestGameServer, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				string host = receivedData.GetUtfString("host");
				int port = receivedData.GetInt("port");	
				
				// Hands the stored gameData to handlers together with the host and port from the
				// reply, so the caller can connect to that game server.
				this.RequestGameServerSuccess.Invoke(gameData, host, port);
			});
		}
		
		private void SendDeclineInvitationRequest()
		{			
			if (gameRequest == null)
			{
				Debug.LogError("GameRequest is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject data = new SFSObject();
			data.PutInt("requestId", gameRequest.Id);
			
			SFSManager.Instance.SendAssured(DeclineInvitation, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				this.DeclineInvitationSuccess.Invoke();
			});
		}
		
		private void SendGameRequest()
		{			
			if (gameRequest == null)
			{
				Debug.LogError("GameRequest is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject outData = new SFSObject();
			outData.PutClass("request", gameRequest);	
			
			SFSManager.Instance.SendAssured(RequestGame, outData, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				// The "start" flag decides the payload: when false, data wraps the reply and
				// startGame stays null; when true, startGame comes from "game" and data stays
				// null.
				bool start = receivedData.GetBool("start");
				
				MultiplayerData data = null;
				GameData startGame = null;
				
				if (!start)
				{
					data = new MultiplayerData(receivedData);
				}
				else
				{
					startGame = receivedData.GetClass("game") as GameData;
					
					// A start reply without a usable "game" object is reported as an error instead
					// of raising the event; the connection has already been closed at this point.
					if (startGame == null)
					{
						Debug.LogError("Got start game result but request not found !");
						MultiplayerManager.SendNetworkError(receivedData);
						return;
					}				
				}
				
				this.RequestGameResult(start, data, startGame);	
			});
		}
		
		private void SendAcceptInvitationRequest()
		{			
			if (gameRequest == null)
			{
				Debug.LogError("GameRequest is null !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			ISFSObject data = new SFSObject();
			data.PutClass("request", gameRequest);	
			// Unlike SendGameRequest, this request also sends the player's personal banner
			// configuration with the request.
			data.PutUtfString("banner", PlayerProfile.Instance.PersonalBannerConfig);			
			
			SFSManager.Instance.SendAssured(AcceptInvitation, data, delegate(ISFSObject receivedData)
			{            
				if (MultiplayerManager.Instance.CheckFailure(receivedData))
				{
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}
				
				SFSManager.Instance.Disconnect();
				
				// Every successful reply is expected to carry the started game, so there is no
				// start flag to check here.
				GameData startGame = receivedData.GetClass("game") as GameData;
					
				if (startGame == null)
				{
					Debug.LogError("Got start game result but request not found !");
					MultiplayerManager.SendNetworkError(receivedData);
					return;
				}			
				
				this.AcceptInvitationResult(startGame);	
			});
		}
		
		public event RequestSlotsSuccessDelegate RequestSlotsSuccess;
		/// <summary>
		/// RemoveBuddySuccess and RevokeGameSuccess reuse the slot delegate, so their handlers
		/// receive a MultiplayerData built from the whole reply.
		/// </summary>
		public event RequestSlotsSuccessDelegate RemoveBuddySuccess;
		public event RequestSlotsSuccessDelegate RevokeGameSuccess;
		public event RequestGameResultDelegate RequestGameResult;
		public event AcceptInvitationResultDelegate AcceptInvitationResult;
		public event RequestSuccessDelegate DeclineInvitationSuccess;
		public event RequestGameServerSuccessDelegate RequestGameServerSuccess;
		public event SendToCloudSuccessDelegate SendToCloudSuccess;
		public event ReceiveFromCloudSuccessDelegate ReceiveFromCloudSuccess;
		
		public delegate void RequestSlotsSuccessDelegate(MultiplayerData data);
		public delegate void RequestGameResultDelegate(bool start, MultiplayerData data, GameData startGame);
		public delegate void AcceptInvitationResultDelegate(GameData startGame);
		public delegate void RequestSuccessDelegate();
		public delegate void RequestGameServerSuccessDelegate(GameData gameData, string host, int port);
		public delegate void SendToCloudSuccessDelegate();
		public delegate void ReceiveFromCloudSuccessDelegate(CloudData data);
	}
}
