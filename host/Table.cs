// The table itself: each scene name and each prefab path the code loads.
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Maps each scene name to a builder of its root nodes. Each value is a function, so every
		/// lookup builds fresh nodes. Most scenes point at builder methods written elsewhere in
		/// this partial class, and a few are inline lambdas.
		/// </summary>
		static readonly Dictionary<string, Func<Node[]>> scenes = new Dictionary<string, Func<Node[]>>
		{
			{ "CoverPage", () => new[] {
				N("CoverPage", typeof(GameCoverPageManager)),
				N("Canvas", typeof(Canvas),
					LoadButton("PlayButton", GameSceneId.Map),
					ButtonTo<GameMusicSettingButtonView>("MusicButton", v => v.OnClick(), typeof(GameMusicSettingButtonView)),
					PrivacyButton()),
				AgeGate(),
			} },
			{ "Map", MapScene },
			{ "Home", HomeScene },
			{ "Dressup", () => new[] {
				N("Camera_UI", typeof(Camera)),
				N("Canvas_SceneBg_Texture", typeof(RawImage)),
				N("Canvas", typeof(Canvas), typeof(GameDressupSceneManager),
					N("Grid_Categories"),
					ItemPanel(),
					N("ColorGroup", typeof(Image),
						Swatch("White", Color.white, ChangeColorType.White),
						Swatch("Red", Color.red),
						Swatch("Blue", Color.blue)),
					N("Mask", typeof(Image), "inactive"),
					N("AnchorBottom"),
					StatesBar(GameSceneId.Dress),
					LoadButton("MapButton", GameSceneId.Map),
					Bubble(GameSceneId.Dress, GameSceneId.Map, GameSceneId.MakeUp, typeof(GameFlurryClickEnterSceneType),
						Set<GameFlurryClickEnterSceneType>(v => { v.mType = EnteySceneClickType.From_Thought_Bubble_Click; v.handleClick = true; })),
					CrossPromoButton(),
					Stars(7, 200),
					Set<GameDressupSceneManager>(v =>
					{
						// Bubble/NextButton is the path the Bubble helper gives its Next button.
						// ItemPanel and Mask are direct children of this Canvas.
						v.nextButton = v.transform.Find("Bubble/NextButton").gameObject;
						v.mItemParentObj = v.transform.Find("ItemPanel").gameObject;
						v.mMaskObj = v.transform.Find("Mask").gameObject;
					})),
			} },
			{ "MakeUp", () => new[] {
				N("Camera_UI", typeof(Camera)),
				N("Canvas", typeof(Canvas),
					CrossPromoButton(),
					N("Grid_Categories"),
					ItemPanel(),
					N("ToolTips", typeof(GameToolTipView),
						N("Makeup_Lipstick", typeof(Image)), N("Makeup_Lipgloss", typeof(Image)), N("Makeup_Cheek", typeof(Image)), N("Makeup_Eyeline", typeof(Image)), N("Makeup_EyeShadow", typeof(Image))),
					N("AnchorBottom"),
					StatesBar(GameSceneId.MakeUp),
					LoadButton("Button_Next_Spa", GameSceneId.Spa),
					LoadButton("Button_Next_TShow", GameSceneId.TShow),
					LoadButton("MapButton", GameSceneId.Map),
					Stars(5, 200)),
				N("MakeUp", typeof(GameMakeupSceneManager)),
			} },
			{ "Spa", SpaScene },
			{ "HairSalon", SalonScene },
			{ "Clinic", ClinicScene },
			{ "Restaurant", RestaurantScene },
			{ "TrainingRoom", TrainingScene },
			{ "PhotoStudio", PhotoScene },
			{ "Show", ShowScene },
			{ "CoverShoot", CoverShootScene },
			{ "TShow", TShowScene },
		};

		/// <summary>
		/// Maps a resource path to a texture builder. AvatarMask is a new 80 by 80 texture left as
		/// created, while the brush and makeup masks come from White.
		/// </summary>
		static readonly Dictionary<string, Func<UnityEngine.Object>> assets = new Dictionary<string, Func<UnityEngine.Object>>
		{
			{ "brush/AvatarMask", () => new Texture2D(80, 80) { name = "AvatarMask" } },
			{ "brush/brush", () => White("brush") },
			{ "Makeup/lipstick_mask", () => White("lipstick_mask") },
			{ "Makeup/cheek_mask", () => White("cheek_mask") },
			{ "Makeup/eyeline_mask", () => White("eyeline_mask") },
			{ "Makeup/eyeshadow_mask", () => White("eyeshadow_mask") },
		};

		/// <summary>
		/// Makes a named 64 by 64 white texture, used here for brush, makeup and spa masks.
		/// </summary>
		static Texture2D White(string name)
		{
			// The size here must agree with the pixel count filled on the next line.
			var texture = new Texture2D(64, 64) { name = name };
			// SetPixels takes one colour per pixel, so 64 * 64 = 4096 white entries. The count
			// must change together with the texture size.
			texture.SetPixels(Enumerable.Repeat(Color.white, 64 * 64).ToArray());
			return texture;
		}

		static Node Swatch(string name, Color color, ChangeColorType type = default(ChangeColorType))
		{
			// Without a type argument, the swatch gets default(ChangeColorType), the enum's zero
			// value. Red and Blue rely on that, while White passes its type explicitly.
			return N(name, typeof(Image), typeof(GameDressupChangeColorView), Set<GameDressupChangeColorView>(v => { v.targetColorType = type; v.targetChangeColor = color; }));
		}

		/// <summary>
		/// Maps a Resources path to a builder of the prefab loaded from it. The keys must equal the
		/// strings passed to Resources.Load, as AgeGateItem and the three TShow dance buttons do.
		/// Popup entries close through ClosesPopup on their buttons.
		/// </summary>
		static readonly Dictionary<string, Func<Node>> prefabs = new Dictionary<string, Func<Node>>
		{
			{ "doll", () => N("doll", typeof(Animator), typeof(GameMorphController), typeof(GameAnimtorController), typeof(GamePlayerShadowController), N("Bip001")) },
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
			{ "UIPrefabs/SceneLockMaskPerfab", () => N("SceneLockMaskPerfab", typeof(GameSceneLockMaskView), ButtonTo<GameSceneLockMaskView>("grayBg", v => v.OnLockClick()),
				N("scaleParent", LoadButton("mapButton", GameSceneId.Map)),
				Set<GameSceneLockMaskView>(v => v.mapButton = v.transform.Find("scaleParent/mapButton").gameObject)) },
			{ "UIPrefabs/DressupCategoryButton", () => ButtonTo<GameDressupCategoryView>("DressupCategoryButton", v => v.OnClick(), typeof(GameDressupCategoryView), Set<Image>(i => i.sprite = new Sprite { name = "tab" })) },
			{ "UIPrefabs/DressupItemButton", () => N("DressupItemButton", typeof(Image), typeof(GameDressupItemView), N("mTargetImage", typeof(Image))) },
			{ "UIPrefabs/MakeupItemButton", () => N("MakeupItemButton", typeof(Image), typeof(GameMakeupWearItemView), N("mTargetImage", typeof(Image))) },
			{ "UIPrefabs/AdsBannerPopupPrefab", () => N("AdsBannerPopupPrefab", typeof(GameAdsBannerPopupView), N("grayBg", typeof(Image))) },
			{ "UIPrefabs/CoverShoot_SelectCover_Prefab", CoverShootCoverPrefab },
			{ "UIPrefabs/CoverShoot_SelectPhoto_Prefab", CoverShootPhotoPrefab },
			{ "UIPrefabs/Home_Items_Face", () => HomeItems(DesignFaceStep.Face) },
			{ "UIPrefabs/Home_Items_Eye", () => HomeItems(DesignFaceStep.Eye) },
			{ "UIPrefabs/Home_Items_Nose", () => HomeItems(DesignFaceStep.Nose) },
			{ "UIPrefabs/Home_Items_Mouth", () => HomeItems(DesignFaceStep.Mouth) },
			{ "UIPrefabs/Home_Items_Skin", () => HomeItems(DesignFaceStep.Skin) },
			{ "UIPrefabs/PhotoStudio_Photo_Prefab", PhotoPrefab },
			{ "UIPrefabs/ShowAlertViewUIPrefab", AlertPrefab },
			{ "UIPrefabs/Gold", () => N("Gold", N("Gold", typeof(Image), typeof(Animation), typeof(BoxCollider), typeof(GameRestaurantGoldMoveView))) },
			{ "UIPrefabs/little_foam", () => N("little_foam", typeof(Image), typeof(Animation), Set<Image>(i => i.color = new Color(1, 1, 1, 0))) },
			{ "UIPrefabs/SpaCategoryButton", () => N("SpaCategoryButton", typeof(Image), typeof(GameSpaCategoryView), Set<Image>(i => i.sprite = new Sprite { name = "tab" })) },
			{ "Spa/Plate_Mask", SpaDropPlate },
			{ "Spa/Plate_Nosestrip", SpaNoseStripPlate },
			{ "Spa/Plate_Steam", () => SpaDragPlate("Plate_Steam", "Steam", AssetCategoryType.Spa_Steam) },
			{ "Spa/Plate_Perfume", () => SpaDragPlate("Plate_Perfume", "Perfume", AssetCategoryType.Spa_Perfume) },
			{ "UIPrefabs/Gift", () => N("Gift", N("Gift", N("Gift", typeof(Image), typeof(GameGiftView)))) },
			{ "UIPrefabs/TrainingSelectPrefab", TrainingSelectPrefab },
			{ "UIPrefabs/TrainingFinishedPrefab", TrainingFinishedPrefab },
			{ "UIPrefabs/ScoreParent", () => N("ScoreParent", N("Score", typeof(Text), Set<Text>(t => t.text = "+1"))) },
			{ "UIPrefabs/TShow_Turital_Prefab", TShowTuritalPrefab },
			{ "UIPrefabs/TShow_Pause_Prefab", TShowPausePrefab },
			{ "TShow/DanceButton", () => DanceButtonPrefab<DanceSceneButton>("DanceButton", "Button_Dance", (v, b) => v.mButtonObj = b) },
			{ "TShow/DanceCameraButton", () => DanceButtonPrefab<DanceSceneCameraButton>("DanceCameraButton", "Button_Camera", (v, b) => v.mButtonObj = b) },
			{ "TShow/DanceDoubleButton", DanceDoubleButtonPrefab },
			{ "UIPrefabs/ShowEnterLimitUIPrefab", ShowLimitPopup },
			{ "UIPrefabs/ShowPauseUIPrefab", () => N("ShowPauseUIPrefab", typeof(Image), NameButton("ShowPauseClose", ClosesPopup), NameButton("ShowPauseHome")) },
			{ "UIPrefabs/ShowViewVideoUIPrefab", ShowViewVideoPopup },
			{ "UIPrefabs/ShowFinalScoreUIPrefab", ShowFinalScorePopup },
			{ "UIPrefabs/Show_Items_Bgs", () => Menu("Show_Items_Bgs", DanceStep.DesignStage, stageCategories.SelectMany(c => new[] { c + 2, c + 3 }), false) },
			{ "UIPrefabs/Show_Items_Particles", () => Menu("Show_Items_Particles", DanceStep.PlayDance, particleEffects, true) },
			{ "UIPrefabs/Show_Items_Characters", () => Menu("Show_Items_Characters", DanceStep.PlayDance, characterEffects, true) },
			{ "UIPrefabs/Show_Items_Lights", () => Menu("Show_Items_Lights", DanceStep.PlayDance, lightEffects, true) },
			{ "UIPrefabs/Show_Items_Viewers", () => Menu("Show_Items_Viewers", DanceStep.PlayDance, viewerEffects, true) },
			{ "Show/ShowRecordCamera", () => N("ShowRecordCamera", N("Camera", typeof(Camera))) },
			{ "Show/ShowCameraAnimParent", () => N("ShowCameraAnimParent", N("CameraAnim", typeof(Animator), N("camera"), N("cameratarget"))) },
			{ "Show/Rose", () => N("Rose", typeof(BoxCollider)) },
			{ "Show/ShowPlayDanceEffects", () => N("ShowPlayDanceEffects", new object[] { N("RosePartile") }.Concat(Effects()).ToArray()) },
			{ "ModelPrefabs/doll_yinying", () => N("doll_yinying", typeof(MeshRenderer)) },
			{ "ClinicStarPar", () => N("ClinicStarPar", typeof(Image), typeof(ParticleSystem)) },
			{ "AgeGateItem", () => N("AgeGateItem", typeof(Image), typeof(GameAgeGateDragView), N("Text", typeof(Text))) },
		};

		/// <summary>A venue's scene bar with its gift.</summary>
		static Node StatesBar(GameSceneId scene)
		{
			// GameAddValueView and GameShowGift both look up the statesIcon child, so it must keep
			// that name.
			return N("StatesBar", typeof(GameAddValueView), typeof(GameShowGift),
				Set<GameAddValueView>(v => { v.sceneId = scene; v.starAnima = v.transform.Find("statesIcon").GetComponent<Animation>(); }),
				Set<GameShowGift>(v => v.StarPrefab = v.transform.Find("statesIcon").gameObject),
				N("BarImage", typeof(Image)), N("scoreText", typeof(Text)), N("statesIcon", typeof(Image), typeof(Animation)), N("Effect", "inactive"));
		}

		/// <summary>A venue's Next button and thought bubble; the items go on the bubble's button.</summary>
		static Node Bubble(GameSceneId scene, GameSceneId next, GameSceneId bubble, params object[] bubbleItems)
		{
			// Passes an empty array of Next items, so every extra item goes to the bubble's
			// button.
			return Bubble(scene, next, bubble, new object[0], bubbleItems);
		}

		/// <summary>A venue's Next button and thought bubble, with items on each button.</summary>
		static Node Bubble(GameSceneId scene, GameSceneId next, GameSceneId bubble, object[] nextItems, params object[] bubbleItems)
		{
			// The view's setter finds NextButton, BubbleBg and BubbleShowTip by the names of the
			// three children below. The Next button always loads next and reports a Next_Button
			// event with Click set to Next for scene. The bubble button loads bubble and carries
			// the caller's items.
			return N("Bubble", typeof(GameBubbleView),
				Set<GameBubbleView>(v => { v.next = v.transform.Find("NextButton").gameObject; v.bubbleTip = v.transform.Find("BubbleBg").gameObject; v.bubbleShowTip = v.transform.Find("BubbleShowTip").gameObject; }),
				N("NextButton", new object[] { typeof(Image), typeof(GameButtonFlurryView), typeof(Button), typeof(GameLoadLevelButtonView),
					Set<GameLoadLevelButtonView>(v => v.targetSceneId = next),
					Set<GameButtonFlurryView>(v => { v.sceneId = scene; v.needSceneId = true; v.eventName = "Next_Button"; v.parameterNams = new[] { "Click" }; v.parameterValues = new[] { "Next" }; }) }.Concat(nextItems).ToArray()),
				LoadButton("BubbleBg", bubble, new object[] { typeof(GameBubbleClickFlurryView), Set<GameBubbleClickFlurryView>(v => v.sceneId = scene) }.Concat(bubbleItems).ToArray()),
				N("BubbleShowTip", typeof(Image), "inactive", N("gray", typeof(Image), Set<Image>(i => i.enabled = false))));
		}

		/// <summary>A button that loads the scene id.</summary>
		static Node LoadButton(string name, GameSceneId id, params object[] items)
		{
			// The fixed components come first and items are appended, so callers can add
			// components, setters or children to any load button.
			return N(name, new object[] { typeof(Image), typeof(Button), typeof(GameLoadLevelButtonView), Set<GameLoadLevelButtonView>(v => v.targetSceneId = id) }.Concat(items).ToArray());
		}

		/// <summary>The stars a venue hands out, on a diagonal ending at (count - 1) steps right of -300 and at 300 up.</summary>
		static Node Stars(int count, float y)
		{
			// Seven stars use a step of 90; any other count uses 120.
			var step = count == 7 ? 90 : 120;
			// Star i sits at x = -300 + i * step and y = 300 - (count - 1 - i) * step. Five stars
			// give (-300, -180), (-180, -60), (-60, 60), (60, 180) and (180, 300). Seven run from
			// (-300, -240) to (240, 300), and one star sits at (-300, 300).
			return N("GameGenerateStarView", typeof(GameGenerateStarView),
				Set<GameGenerateStarView>(v => { v.starRange = Enumerable.Range(0, count).Select(i => new Vector2(-300 + i * step, 300 - (count - 1 - i) * step)).ToArray(); v.y = y; }));
		}

		static Node ItemPanel()
		{
			// The item grid has two columns. Dressup's manager finds this node by the name
			// ItemPanel.
			return N("ItemPanel", typeof(Image),
				N("ScrollRect", typeof(ScrollRect),
					N("Gride_CategoryItems", typeof(GridLayoutGroup), Set<GridLayoutGroup>(g => g.constraintCount = 2))));
		}

		/// <summary>A button's persistent listener closing the popup it sits in.</summary>
		static readonly Action<GameObject> ClosesPopup = g => g.GetComponent<Button>().onClick.AddPersistentListener(() => g.GetComponentInParent<AppModalView>().Close());
	}
}
