using System;
using System.IO;
using UnityEngine;

namespace GameTests
{
	// A fresh engine for each test: empty scene, own PlayerPrefs folder.
	public static class TestWorld
	{
		public static void Fresh()
		{
			string dir = Path.Combine(Path.GetTempPath(), "spacecommander-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			EngineHost.SetPersistentDataPath(dir);
			EngineHost.Reset();
		}
	}
}
