// Stand-in for the publisher framework's application object and its scene manager, over the
// engine stand-in's scene loading.
using System;

namespace TabTale
{
	public class GameApplication
	{
		static GameApplication instance;
		public static GameApplication Instance { get { return instance ?? (instance = new GameApplication()); } }
		public readonly AppSceneManager SceneManager = new AppSceneManager();
	}

	public class AppSceneManager
	{
		public event Action<string> SceneLoaded;

		public AppSceneManager()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (SceneLoaded != null) SceneLoaded(scene.name); };
		}

		public void SwitchScene(string name)
		{
			UnityEngine.Debug.Log("SwitchScene " + name);
			UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		}
	}
}
