using UnityEngine;
using Xunit;

namespace GameTests
{
	public class StartApplicationTests
	{
		// StartApplication as the first scene runs it (as example/ does): flags set, then the cloud-save scene.
		[Fact]
		public void StartUpAsksForTheCloudSaveSceneOrMenu()
		{
			TestWorld.Fresh();
			GameObject holder = new GameObject("StartApplication");
			// The references are set while the holder is inactive, so start-up runs with them only
			// at activation.
			holder.SetActive(false);
			StartApplication start = holder.AddComponent<StartApplication>();
			start.loadingText = new GameObject("LoadingText");
			start.steamNotInitializedWindow = new GameObject("SteamNotInitializedWindow");
			start.steamNotInitializedWindow.SetActive(false);
			holder.SetActive(true);

			// Twenty frames give start-up time to set its flags and ask for the first scene.
			EngineHost.RunFrames(20);

			Assert.Equal(1f, Time.timeScale);
			Assert.True(Platform.PC);
			Assert.False(Platform.steam);
			// cloud saves are on for this platform, so the cloud-save scene comes first
			Assert.Equal(new[] { CloudSave_Config.cloudSaveSceneName }, EngineHost.SceneLoads.ToArray());
		}
	}
}
