// Stand-in for the engine's scene manager: a load destroys what DontDestroyOnLoad does not keep and builds the scene (EngineHost).
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(EngineHost.activeSceneName); }
		// The load happens at the end of the frame, as the engine's does.
		public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
	}
}
