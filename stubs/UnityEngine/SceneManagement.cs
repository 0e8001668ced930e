// Stand-in for the Unity engine's scene manager: a load is carried out at the start of the next
// frame by the builder the host registers.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string active;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() { return new Scene { name = active }; }
		public static void LoadScene(string name) { Engine.RequestScene(name); }
		internal static void RaiseLoaded(string name)
		{
			if (sceneLoaded != null) sceneLoaded(new Scene { name = name }, LoadSceneMode.Single);
		}
		internal static void Reset() { active = null; }
	}
}
