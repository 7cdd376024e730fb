// Stand-in for the game's servers: the program. Starts the server, prints its address and the certificate file the game
// must trust, and runs until Ctrl+C (or a stop signal).
//   dotnet run --project stubs/GameServer [-- --port 5080] [--content <folder>] [--cert <pem path>] [--code CODE=SKU]...
using System;

namespace SpaceCommander.GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5080;
			string content = null, cert = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--content": content = args[i + 1]; break;
					case "--cert": cert = args[i + 1]; break;
					case "--code": break;
					default:
						Console.Error.WriteLine("unknown option " + args[i]);
						return 2;
				}
			}

			cert ??= System.IO.Path.Combine(System.IO.Path.GetTempPath(), "spacecommander-gameserver-" + port + ".pem");
			using GameServer server = GameServer.Start(port, content, cert);
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				int eq = args[i + 1].IndexOf('=');
				if (args[i] == "--code" && eq > 0)
					server.Store.AddCode(args[i + 1].Substring(0, eq), args[i + 1].Substring(eq + 1));
			}
			Console.WriteLine("GameServer listening on " + server.BaseUrl);
			Console.WriteLine("content folder: " + server.ContentFolder);
			Console.WriteLine("for the game:");
			Console.WriteLine("  export SPACECOMMANDER_SERVER_URL=" + server.BaseUrl);
			Console.WriteLine("  export SPACECOMMANDER_SERVER_CERT=" + server.CertificatePemPath);
			Console.WriteLine("Ctrl+C stops it.");

			server.Stopping.WaitHandle.WaitOne();
			return 0;
		}
	}
}
