/*
 * Holds connection settings for the account, match, lobby, game and web servers. Each starts from
 * a hard-coded default and is overwritten from Connection.xml the first time Instance is read. The
 * lazy singleton's constructor runs LoadFromXml once, and the Get methods then map a ServerType to
 * the stored host, port, zone or room. Load errors are logged and swallowed, so fields assigned
 * before a failure keep their file values and the rest keep their defaults.
 */
using System;
using System.IO;
using System.Xml;
using GarroTix.Core;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class ConnectionData
	{
		/// <summary>
		/// Relative path, so it resolves against the process's current working directory, not the
		/// assembly location.
		/// </summary>
		private readonly string path = "Connection.xml";

		//defatult values
		private string accountHost = "127.0.0.1";
		private int accountPort = 9933;
		private string accountZone = "SpaceHulkAccount";
		private string accountRoom = "Lobby";
		
		private string matchHost = "127.0.0.1";
		private int matchPort = 9933;
		private string matchZone = "SpaceHulkMatch";
		private string matchRoom = "Lobby";

		private string lobbyHost = "127.0.0.1";
		private int lobbyPort = 9933;
		private string lobbyZone = "SpaceHulkLobby";
		private string lobbyRoom = "Lobby";
		
		private string webHost = "127.0.0.1";
		private int webPort = 8080;
		
		private string gameZone = "SpaceHulkGame";
		private string gameRoom = "Lobby";

		/// <summary>
		/// Private, so the only way to get an instance is through Instance, and the file is read
		/// once per instance.
		/// </summary>
		private ConnectionData()
		{
			LoadFromXml();
		}

		private static ConnectionData instance = null;
		
		public static ConnectionData Instance
		{
			get
			{
				if(instance == null)
					instance = new ConnectionData();
				
				return instance;
			}
		}

		private void LoadFromXml()
		{
			try
			{
				//in the editor mode copy the prod connection file on the fly
				if(UnityEngine.Application.isEditor && !File.Exists(path))
				{
					// Runs only in the editor and only when the file is missing, so an existing
					// local file is never overwritten.
					Debug.LW(path + " not found. Copying Connection.prod.xml to the root");
					// If the source file is missing, File.Copy throws; the catch below logs it and
					// every field keeps its default.
					File.Copy("Assets/Common/Settings/Connection.prod.xml", path);
				}
				
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				
				//account	
				{
					// The "//" XPath finds the first element with this name anywhere in the
					// document; SelectSingleNode returns null when there is none.
					XmlNode connectData = doc.SelectSingleNode("//AccountServer");

					accountHost = XmlHelper.GetAttribute<string>(connectData, "host");
					accountPort = XmlHelper.GetAttribute<int>(connectData, "port");
					accountZone = XmlHelper.GetAttribute<string>(connectData, "zone");
					accountRoom = XmlHelper.GetAttribute<string>(connectData, "room");
				}

				//match
				{
					XmlNode connectData = doc.SelectSingleNode("//MatchServer");
					
					matchHost = XmlHelper.GetAttribute<string>(connectData, "host");
					matchPort = XmlHelper.GetAttribute<int>(connectData, "port");
					matchZone = XmlHelper.GetAttribute<string>(connectData, "zone");
					matchRoom = XmlHelper.GetAttribute<string>(connectData, "room");
				}

				//lobby
				{
					XmlNode connectData = doc.SelectSingleNode("//LobbyServer");
					
					lobbyHost = XmlHelper.GetAttribute<string>(connectData, "host");
					lobbyPort = XmlHelper.GetAttribute<int>(connectData, "port");
					lobbyZone = XmlHelper.GetAttribute<string>(connectData, "zone");
					lobbyRoom = XmlHelper.GetAttribute<string>(connectData, "room");
				}
				
				//game
				{
					// Only zone and room are read for the game server, which is why GetHost and
					// GetPort have no Game case.
					XmlNode connectData = doc.SelectSingleNode("//GameServer");
					gameZone = XmlHelper.GetAttribute<string>(connectData, "zone");
					gameRoom = XmlHelper.GetAttribute<string>(connectData, "room");
				}
				
				//web
				{
					XmlNode connectData = doc.SelectSingleNode("//WebServer");

					webHost = XmlHelper.GetAttribute<string>(connectData, "host");
					webPort = XmlHelper.GetAttribute<int>(connectData, "port");
				}
			}
			catch(Exception ex)
			{
				// Nothing is rethrown, so callers get whatever mix of loaded and default values
				// existed at the failure point.
				Debug.LogError("Error loading / parsing network settings file " + path + ". If you don't have it," + 
				               " take one from Assets/Common/Settings and put it to the root project level." +
					" Exception: " + ex.Message + " " + ex.StackTrace);
			}
		}
		
		public string GetHost(ServerType server)
		{
			switch (server)
			{
			case ServerType.Account: 
				return accountHost;
			case ServerType.Match: 
				return matchHost;
			case ServerType.Web: 
				return webHost;
			case ServerType.Lobby: 
				return lobbyHost;
			}
			
			// Game reaches this throw, because no game host is stored.
			throw new ArgumentException("Server type unsupported: " + server);
		}
		
		public int GetPort(ServerType server)
		{
			switch (server)
			{
			case ServerType.Account: 
				return accountPort;
			case ServerType.Match: 
				return matchPort;
			case ServerType.Web: 
				return webPort;
			case ServerType.Lobby: 
				return lobbyPort;
			}
			
			// Game reaches this throw, because no game port is stored.
			throw new ArgumentException("Server type unsupported: " + server);
		}
		
		public string GetZone(ServerType server)
		{
			switch (server)
			{
			case ServerType.Account: 
				return accountZone;
			case ServerType.Match: 
				return matchZone;
			case ServerType.Game: 
				return gameZone;
			case ServerType.Lobby: 
				return lobbyZone;
			}
			
			// Web reaches this throw, because the web server has no zone.
			throw new ArgumentException("Server type unsupported: " + server);
		}
		
		public string GetRoom(ServerType server)
		{
			switch (server)
			{
			case ServerType.Account: 
				return accountRoom;
			case ServerType.Match: 
				return matchRoom;
			case ServerType.Game: 
				return gameRoom;
			case ServerType.Lobby: 
				return lobbyRoom;
			}

			// Web reaches this throw, because the web server has no room.
			throw new ArgumentException("Server type unsupported: " + server);
		}
	}
}
