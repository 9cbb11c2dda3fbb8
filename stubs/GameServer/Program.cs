// Stands in for the game's servers (no part of the project): `dotnet run --project stubs/GameServer [port] [webPort]`
// serves the SmartFox zones on 127.0.0.1:port (default 9933) and the web service on 127.0.0.1:webPort (8080), with all
// state in memory, until it is stopped.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 9933;
			int webPort = args.Length > 1 ? int.Parse(args[1]) : 8080;
			Server server = new Server();
			server.Listen(port);
			server.ListenWeb(webPort);
			Console.WriteLine("Server stand-in listening on 127.0.0.1:" + port + ", web on 127.0.0.1:" + webPort);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
