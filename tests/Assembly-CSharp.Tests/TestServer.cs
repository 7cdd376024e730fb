using System;
using System.Diagnostics;
using System.Threading;
using SpaceCommander.GameServer;
using UnityEngine;
using UnityEngine.Networking;

namespace GameTests
{
	// The game-server stand-in for a test: started on a free port of 127.0.0.1, its certificate trusted by the
	// UnityWebRequest stand-in, the game's server address (CloudSave_Config.URLtoServer) pointed at it.
	public static class TestServer
	{
		public static GameServer Start()
		{
			// Port 0 lets the system pick a free port.
			GameServer server = GameServer.Start(0);
			// The set is locked because requests may read it from other threads.
			lock (UnityWebRequest.TrustedServerCertificates)
				UnityWebRequest.TrustedServerCertificates.Add(server.Certificate);
			// Every game request to the server address now reaches this server.
			CloudSave_Config.URLtoServer = server.BaseUrl;
			return server;
		}

		// Runs frames of the player loop until done() holds (the server answers on other threads).
		public static void RunUntil(Func<bool> done, double seconds = 10)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				// This fails with a timeout instead of looping forever.
				if (clock.Elapsed.TotalSeconds > seconds)
					throw new TimeoutException("the game did not get there in " + seconds + " s");
				EngineHost.RunFrames(1);
				// The short sleep gives the server threads time to answer.
				Thread.Sleep(1);
			}
		}
	}
}
