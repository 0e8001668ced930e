/*
 * Shared helpers for starting the game through the host. Each start makes a new temp folder and
 * points GAME_DATA_PATH and GAME_CACHE_PATH at it before PlayerPrefs reload, so runs do not share
 * saved state. Parallel test runs are disabled because these variables, Engine.Log and the first
 * injection context are shared by the whole process. StartWithRecord writes a save file before the
 * host starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using strange.extensions.context.impl;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game through the host in a fresh data folder.</summary>
	public static class Play
	{
		public static string NewDataFolder()
		{
			var path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(path, "data"));
			Environment.SetEnvironmentVariable("GAME_CACHE_PATH", Path.Combine(path, "cache"));
			PlayerPrefs.Reload();
			return path;
		}

		public static void Start()
		{
			NewDataFolder();
			GameHost.Start();
		}

		/// <summary>Starts from a saved record (the JSON members of GameRecordStateModel).</summary>
		public static void StartWithRecord(string record)
		{
			var folder = NewDataFolder();
			Directory.CreateDirectory(Path.Combine(folder, "data", "DB"));
			// The record text becomes the members of the GameRecordStateModel object, so it must
			// be comma-separated members without braces; an empty string gives an empty object.
			File.WriteAllText(Path.Combine(folder, "data", "DB", "game.db"), "{\"GameRecordStateModel\":{" + record + "}}");
			GameHost.Start();
		}

		/// <summary>Starts, runs <paramref name="before"/>, loads the scene and waits.</summary>
		public static void Enter(GameSceneId scene, float wait, Action before = null)
		{
			Start();
			// The hook runs after the host starts but before the scene loads, so it can preset
			// saved values the scene reads.
			if (before != null) before();
			Get<GameLoadLevelSignal>().Dispatch(scene);
			Engine.Run(wait);
		}

		public static void Own(GameProductId product)
		{
			Get<InventoryStateModel>().SetQuantity(Get<GameData>().GetProductBundleIdentifier(product), 1);
		}

		public static void RunUntil(Func<bool> done, float maxSeconds)
		{
			// Steps one frame at a time until done holds or the frame steps add up to maxSeconds;
			// the final assert fails the test on timeout.
			for (float t = 0; t < maxSeconds && !done(); t += Engine.FrameStep)
				Engine.Step();
			Assert.True(done());
		}

		/// <summary>Collects the engine log until disposed, then puts the old log back.</summary>
		public static LogCapture CaptureLog() { return new LogCapture(); }

		public sealed class LogCapture : List<string>, IDisposable
		{
			/// <summary>
			/// Field initialisers run before the constructor body, so the previous log is captured
			/// before the constructor replaces it.
			/// </summary>
			readonly Action<string> mOld = Engine.Log;

			public LogCapture() { Engine.Log = Add; }

			public void Dispose() { Engine.Log = mOld; }
		}

		public static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

		public static string Text(string name) { return Find(name).GetComponent<UnityEngine.UI.Text>().text; }

		/// <summary>
		/// Resolves from the first context's injection binder, so the same instances the game uses
		/// are returned.
		/// </summary>
		public static T Get<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

		public static GameObject Find(string name) { return GameHost.Find(name); }
	}
}
