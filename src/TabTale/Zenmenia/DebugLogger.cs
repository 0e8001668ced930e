using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The game's log: the engine's console.
	/// </summary>
	public static class DebugLogger
	{
		public static void Log(object pMessage)
		{
			Debug.Log(pMessage);
		}

		public static void LogError(object pMessage)
		{
			Debug.LogError(pMessage);
		}
	}
}
