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
			{ "CoverPage", () => new[] {
				N("CoverPage", typeof(GameCoverPageManager)),
				N("Canvas", typeof(Canvas),
					N("PlayButton", typeof(Image), typeof(Button), typeof(GameLoadLevelButtonView), Set<GameLoadLevelButtonView>(v => v.targetSceneId = GameSceneId.Map)),
					ButtonTo<GameMusicSettingButtonView>("MusicButton", v => v.OnClick(), typeof(GameMusicSettingButtonView))),
			} },
			{ "Map", MapScene },
			{ "Home", () => new Node[0] },
			{ "Dressup", () => new Node[0] },
			{ "MakeUp", () => new Node[0] },
			{ "Spa", () => new Node[0] },
			{ "HairSalon", () => new Node[0] },
			{ "Clinic", () => new Node[0] },
			{ "Restaurant", () => new Node[0] },
			{ "TrainingRoom", () => new Node[0] },
			{ "PhotoStudio", () => new Node[0] },
			{ "Show", ShowScene },
		};

		static readonly Dictionary<string, Func<Node>> prefabs = new Dictionary<string, Func<Node>>
		{
			{ "doll", () => N("doll", typeof(Animator), typeof(GamePlayerShadowController), N("Bip001")) },
			{ "UI Scene Transition", () => N("UI Scene Transition", typeof(Animator)) },
			{ "UIPrefabs/RankBackground", RankBackground },
			{ "UIPrefabs/VideoBackground", VideoBackground },
			{ "PhoneMessage/MobileMessagePopup", PhoneMessagePopup },
			{ "MapStar", () => N("MapStar", typeof(Image), typeof(GameMapStarMove)) },
			{ "Show/ShowRecordVideoItemPrefab", VideoItem },
			{ "Show/ShowRecordVideoEmtyPrefab", () => N("ShowRecordVideoEmtyPrefab", typeof(Image)) },
			{ "UIPrefabs/RateUsPrefab", RateUsPrefab },
			{ "UIPrefabs/HomeEditNameUIPrefab", HomeEditNamePrefab },
			{ "UIPrefabs/MiniStorePrefab", () => N("MiniStorePrefab") },
			{ "UIPrefabs/NormalStorePrefab", () => N("NormalStorePrefab") },
			{ "UIPrefabs/SceneLockMaskPerfab", () => N("SceneLockMaskPerfab") },
		};
	}
}
