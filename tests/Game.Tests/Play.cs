using System;
using System.IO;
using System.Linq;
using Host;
using strange.extensions.context.impl;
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

		public static T Get<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

		public static GameObject Find(string name) { return GameHost.Find(name); }
	}
}
