using System;
using UnityEngine;

// The start of the game outside Unity: plays the engine's part for the first scene only.
// It creates the first scene's script (StartApplication) with the fields the scene sets, runs the player loop
// and prints the game's log (Debug goes to the console) and the scene the game asks for.
public static class Program
{
	public static int Main(string[] args)
	{
		EngineHost.Reset();
		GameObject holder = new GameObject("StartApplication");
		holder.SetActive(false);
		StartApplication start = holder.AddComponent<StartApplication>();
		start.loadingText = new GameObject("LoadingText");
		start.steamNotInitializedWindow = new GameObject("SteamNotInitializedWindow");
		start.steamNotInitializedWindow.SetActive(false);
		holder.SetActive(true);
		for (int frame = 0; frame < 60 && EngineHost.SceneLoads.Count == 0 && !EngineHost.QuitRequested; frame++)
			EngineHost.RunFrames(1);
		if (EngineHost.SceneLoads.Count == 0) {
			Console.WriteLine("No scene was asked for" + (EngineHost.QuitRequested ? " (the game quit)." : "."));
			return 1;
		}
		Console.WriteLine("Scene asked for: " + EngineHost.SceneLoads[0]);
		return 0;
	}
}
