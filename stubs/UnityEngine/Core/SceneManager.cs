// Stand-in for UnityEngine.SceneManagement (Unity engine): scene loads are recorded by EngineHost; the old scene's objects go at the end of the frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		internal static string activeSceneName = "";

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene(activeSceneName);

		public static void LoadScene(string sceneName)
		{
			activeSceneName = sceneName;
			EngineHost.QueueSceneLoad(sceneName);
		}

		internal static void Activate(string name)
		{
			activeSceneName = name;
			Time.LevelLoaded();
			sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single);
		}
	}
}
