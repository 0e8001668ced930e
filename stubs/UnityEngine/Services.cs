// Stand-in for the Unity engine's static services: Time, Input, Debug, Application, Screen,
// SystemInfo, PlayerPrefs and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Returns the raw deltaTime unchanged; Unity's smoothDeltaTime is a smoothed average over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Advances only by the steps passed to Advance, so it follows unscaled game time rather
		/// than the wall clock, as Unity's realtimeSinceStartup does.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale = 1f;
		internal static void Advance(float step) { unscaledDeltaTime = step; deltaTime = step * timeScale; time += deltaTime; unscaledTime += step; }
		internal static void Reset() { time = 0; deltaTime = 0; unscaledTime = 0; unscaledDeltaTime = 0; timeScale = 1; }
	}

	public enum KeyCode { None, Escape, Space, Return, Backspace, Tab, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1 }

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		/// <summary>The characters the keys down this frame type: letters in lower case, digits, space, backspace as '\b'.</summary>
		public static string inputString
		{
			get
			{
				return string.Concat(down.Select(k => k >= KeyCode.A && k <= KeyCode.Z ? ((char)('a' + (k - KeyCode.A))).ToString()
					: k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 ? ((char)('0' + (k - KeyCode.Alpha0))).ToString()
					: k == KeyCode.Space ? " " : k == KeyCode.Backspace ? "\b" : ""));
			}
		}
		/// <summary>Holds a key for the next frame; the host's "key" command.</summary>
		public static void Press(KeyCode k) { down.Add(k); held.Add(k); }
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		/// <summary>
		/// An unknown key name gives false here, whereas Unity's string overloads throw an
		/// ArgumentException.
		/// </summary>
		public static bool GetKey(string k) { KeyCode c; return Enum.TryParse(k, true, out c) && GetKey(c); }
		public static bool GetKeyDown(string k) { KeyCode c; return Enum.TryParse(k, true, out c) && GetKeyDown(c); }
		public static bool GetMouseButtonDown(int b) { return down.Contains(KeyCode.Mouse0 + b); }
		/// <summary>
		/// Clearing held together with down makes GetKey true only in the frame of Press, while
		/// Unity's GetKey stays true for as long as the key is held.
		/// </summary>
		internal static void EndFrame() { down.Clear(); held.Clear(); }
		internal static void Reset() { EndFrame(); mousePosition = Vector3.zero; }
	}

	public static class Debug
	{
		public static void Log(object m) { Engine.Log("" + m); }
		public static void Log(object m, Object context) { Log(m); }
		public static void LogWarning(object m) { Engine.Log("warning: " + m); }
		public static void LogWarning(object m, Object context) { LogWarning(m); }
		public static void LogError(object m) { Engine.Log("error: " + m); }
		public static void LogError(object m, Object context) { LogError(m); }
		public static void LogException(Exception e) { Engine.Log("exception: " + e); }
		/// <summary>
		/// The Draw methods do nothing here; in Unity they draw lines in the editor's scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 b) { }
		public static void DrawRay(Vector3 a, Vector3 b, Color c, float duration) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Russian, Spanish, ChineseSimplified, ChineseTraditional, Unknown }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>A desktop platform: the game's non-mobile branches run.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.game.dressup"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>The folder GAME_DATA_PATH names, else a folder under the system's temporary folder.</summary>
		public static string persistentDataPath { get { return Folder("GAME_DATA_PATH", "data"); } }
		/// <summary>The folder GAME_CACHE_PATH names, else a folder under the system's temporary folder.</summary>
		public static string temporaryCachePath { get { return Folder("GAME_CACHE_PATH", "cache"); } }
		public static bool quitRequested { get; private set; }
		/// <summary>
		/// Only sets quitRequested and logs; unlike a Unity player, nothing shuts down.
		/// </summary>
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
		internal static string Folder(string variable, string fallback)
		{
			var path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "dressup-game", fallback);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 160f;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Desktop"; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File)
						? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
						: new Dictionary<string, string>();
				return values;
			}
		}
		/// <summary>Forgets the values read, so the next read comes from the current data folder.</summary>
		public static void Reload() { values = null; }
		public static int GetInt(string k, int d = 0) { string v; int i; return Values.TryGetValue(k, out v) && int.TryParse(v, out i) ? i : d; }
		public static float GetFloat(string k, float d = 0) { string v; float f; return Values.TryGetValue(k, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : d; }
		public static string GetString(string k, string d = "") { string v; return Values.TryGetValue(k, out v) ? v : d; }
		/// <summary>
		/// Each setter writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		public static void SetInt(string k, int v) { Values[k] = v.ToString(); Save(); }
		public static void SetFloat(string k, float v) { Values[k] = v.ToString(System.Globalization.CultureInfo.InvariantCulture); Save(); }
		public static void SetString(string k, string v) { Values[k] = v; Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, System.Text.Json.JsonSerializer.Serialize(Values)); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Names the asset a path loads.</summary>
		public static void Register(string path, Func<Object> make) { assets[path] = make; }
		/// <summary>Names the prefab a path loads: each instance is built afresh, inactive, then woken.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			assets[path] = () =>
			{
				var template = new GameObject(Path.GetFileName(path));
				Engine.roots.Remove(template);
				template.activeSelf_ = false;
				template.builder = build;
				return template;
			};
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Func<Object> make;
			if (assets.TryGetValue(path, out make))
			{
				var o = make();
				return type.IsInstanceOfType(o) ? o : null;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || type.IsAbstract || typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogWarning("Resources.Load: nothing at " + path);
				return null;
			}
			// For a path with nothing registered and a concrete non-component type, this returns a
			// new blank object named after the file, where Unity returns null.
			var blank = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type);
			blank.name = Path.GetFileName(path);
			return blank;
		}
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object o) { }
	}
}
