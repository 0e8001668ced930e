// The table itself: each scene name and each prefab path the code loads.
using System;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		static readonly Dictionary<string, Func<Node[]>> scenes = new Dictionary<string, Func<Node[]>>
		{
		};

		static readonly Dictionary<string, Func<Node>> prefabs = new Dictionary<string, Func<Node>>
		{
			{ "UIPrefabs/RankBackground", () => N("RankBackground") },
			{ "UIPrefabs/VideoBackground", () => N("VideoBackground") },
			{ "UIPrefabs/MiniStorePrefab", () => N("MiniStorePrefab") },
			{ "UIPrefabs/NormalStorePrefab", () => N("NormalStorePrefab") },
			{ "UIPrefabs/SceneLockMaskPerfab", () => N("SceneLockMaskPerfab") },
		};
	}
}
