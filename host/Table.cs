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
					ButtonTo<GameMusicSettingButtonView>("MusicButton", v => v.OnClick(), typeof(GameMusicSettingButtonView)),
					PrivacyButton()),
				AgeGate(),
			} },
			{ "Map", MapScene },
			{ "Home", () => new Node[0] },
			{ "Dressup", () => new[] { N("Canvas", typeof(Canvas), CrossPromoButton()) } },
			{ "MakeUp", () => new[] { N("Canvas", typeof(Canvas), CrossPromoButton()) } },
			{ "Spa", () => new Node[0] },
			{ "HairSalon", () => new[] { N("Canvas", typeof(Canvas), CrossPromoButton()) } },
			{ "Clinic", () => new Node[0] },
			{ "Restaurant", () => new Node[0] },
			{ "TrainingRoom", () => new[] { N("Canvas", typeof(Canvas), CrossPromoButton()) } },
			{ "PhotoStudio", () => new Node[0] },
			{ "Show", () => new Node[0] },
		};

		static readonly Dictionary<string, Func<Node>> prefabs = new Dictionary<string, Func<Node>>
		{
			{ "doll", () => N("doll", typeof(Animator)) },
			{ "UI Scene Transition", () => N("UI Scene Transition", typeof(Animator)) },
			{ "UIPrefabs/RankBackground", RankBackground },
			{ "UIPrefabs/VideoBackground", VideoBackground },
			{ "PhoneMessage/MobileMessagePopup", PhoneMessagePopup },
			{ "MapStar", () => N("MapStar", typeof(Image), typeof(GameMapStarMove)) },
			{ "Show/ShowRecordVideoItemPrefab", VideoItem },
			{ "Show/ShowRecordVideoEmtyPrefab", () => N("ShowRecordVideoEmtyPrefab", typeof(Image)) },
			{ "UIPrefabs/RateUsPrefab", RateUsPrefab },
			{ "UIPrefabs/HomeEditNameUIPrefab", HomeEditNamePrefab },
			{ "UIPrefabs/MiniStorePrefab", () => N("MiniStorePrefab", typeof(GameMiniStoreManager), N("grayBg", typeof(Image)),
				N("scaleParent", StoreButtons(StoreType.Mini, ButtonTo<GameMiniStoreManager>("CloseButton", v => v.popupViewDisAppear())))) },
			{ "UIPrefabs/NormalStorePrefab", () => N("NormalStorePrefab", typeof(GameStorePopupView), N("grayBg", typeof(Image)),
				N("scaleParent", StoreButtons(StoreType.Normal, DebugButtons(),
					ButtonTo<GameStorePopupView>("CloseButton", v => v.popupViewDisAppear(), typeof(GameButtonFlurryView), typeof(GameBackButtonHandleView),
						Set<GameButtonFlurryView>(v => { v.eventName = "Store_PopUp"; v.parameterNams = new[] { "Button" }; v.parameterValues = new[] { "Close" }; }))))) },
			{ "UIPrefabs/SceneLockMaskPerfab", () => N("SceneLockMaskPerfab", typeof(GameSceneLockMaskView), N("grayBg", typeof(Image)),
				N("scaleParent", ButtonTo<GameSceneLockMaskView>("mapButton", v => v.OnLockClick())),
				Set<GameSceneLockMaskView>(v => v.mapButton = v.transform.Find("scaleParent/mapButton").gameObject)) },
		};
	}
}
