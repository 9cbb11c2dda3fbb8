// Stand-in hook (no part of the SmartFox client): in-process game-server stand-ins register here; without one, SmartFox.Connect tries the server stand-in program (ServerLink.cs).
using System.Collections.Generic;
using Sfs2X.Requests;

namespace Sfs2X
{
	/// <summary>
	/// A server stand-in. It answers with SmartFox.Deliver(new SFSEvent(...)) on the client it was given.
	/// </summary>
	public interface IServerStandIn
	{
		void ClientConnected(SmartFox client);
		void RequestReceived(SmartFox client, IRequest request);
		void ClientDisconnected(SmartFox client);
	}

	public static class ServerStandIns
	{
		private static readonly Dictionary<string, IServerStandIn> servers = new Dictionary<string, IServerStandIn>();

		public static void Register(string host, int port, IServerStandIn server)
		{
			lock (servers)
			{
				servers[Key(host, port)] = server;
			}
		}

		public static void Unregister(string host, int port)
		{
			lock (servers)
			{
				servers.Remove(Key(host, port));
			}
		}

		public static IServerStandIn Find(string host, int port)
		{
			lock (servers)
			{
				IServerStandIn server;
				servers.TryGetValue(Key(host, port), out server);
				return server;
			}
		}

		private static string Key(string host, int port)
		{
			return (host ?? string.Empty).ToLowerInvariant() + ":" + port;
		}
	}
}
