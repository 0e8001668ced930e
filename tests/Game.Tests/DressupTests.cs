/*
 * Exercises the dress-up scene: category tabs that fill the item grid, taps that wear and take off
 * pieces, locked items, coin drops on a first wear, colour swatches, turning and zooming the doll,
 * and the ring tab's popup. EnterDressup loads the scene and returns the main character's
 * controller. Worn, Item and Selected read the results back from the doll and from the grid under
 * Gride_CategoryItems. Most taps go through a Click that runs half a second, so animations and
 * grid rebuilds finish before the asserts.
 */
using System.IO;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DressupTests
	{
		/// <summary>
		/// The test on locked items shows LockedTutu as locked until AllItems is owned.
		/// </summary>
		const string Tutu1 = "dressup_tutus_item_001_1", Tutu2 = "dressup_tutus_item_002_1", LockedTutu = "dressup_tutus_item_003_1";

		static GameCharacterController EnterDressup()
		{
			Play.Enter(GameSceneId.Dress, 5f);
			return Play.Get<GamePlayerDressController>().mCharacterController;
		}

		static void Click(string name) { GameHost.Click(name); Engine.Run(0.5f); }

		static string Grid(string id) { return "Gride_CategoryItems/" + id; }

		static GameObject Item(string id) { return Play.Find(Grid(id)); }

		static bool Selected(string id) { return Item(id).transform.Find("mSelectObj").gameObject.activeSelf; }

		/// <summary>
		/// Gives null when the category has no dress status, so a taken-off piece reads as null
		/// instead of throwing.
		/// </summary>
		static string Worn(GameCharacterController doll, AssetCategoryType type)
		{
			var data = doll.GetDressupStatusRef(type);
			return data != null ? data.targetAssetId : null;
		}

		/// <summary>
		/// The default leotard is worn and highlighted on entry. Opening the tutu tab replaces the
		/// grid, one tap wears a tutu and a second removes it, and no SkinnedMeshRenderer of that
		/// tutu stays on the doll. Leaving through the map button must save the worn tutu, the name
		/// key and the avatar picture file.
		/// </summary>
		[Fact]
		public void TabsFillTheGridATapWearsASecondTakesOffAndLeavingSavesTheOutfit()
		{
			var doll = EnterDressup();
			Assert.Equal("Dressup", Play.Scene());
			Assert.Equal("MainCharacter", doll.name);
			Assert.Equal("dressup_leotards_item_001_1", Worn(doll, AssetCategoryType.Dressup_Leotards));
			Assert.True(Selected("dressup_leotards_item_001_1"));

			Click("Dressup_Tutus");
			Assert.NotNull(Item(Tutu2));
			Assert.Null(Item("dressup_leotards_item_001_1"));
			Click(Grid(Tutu2));
			Assert.Equal(Tutu2, Worn(doll, AssetCategoryType.Dressup_Tutus));
			Assert.True(Selected(Tutu2));
			Click(Grid(Tutu2));
			Assert.Null(Worn(doll, AssetCategoryType.Dressup_Tutus));
			Assert.False(Selected(Tutu2));
			Assert.DoesNotContain(doll.GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name == Tutu2);

			Click(Grid(Tutu1));
			Click("MapButton");
			Engine.Run(6f);
			Assert.Equal("Map", Play.Scene());
			var record = Play.Get<GameRecordStateModel>();
			Assert.Contains(Tutu1, record.GetCharacterRecordData.clothContent);
			Assert.True(record.HasStringKey(Play.Get<GameData>().characterNameKey));
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "characterAvatarImage.png")));
		}

		/// <summary>
		/// A tap on a locked item with no ad ready wears nothing, keeps the lock icon and opens the
		/// mini store. Once AllItems is owned and the refresh signal has run, the same tap wears
		/// it.
		/// </summary>
		[Fact]
		public void ALockedItemStaysLockedWithoutAWatchedAdUntilItsProductIsOwned()
		{
			var doll = EnterDressup();
			Click("Dressup_Tutus");
			Click(Grid(LockedTutu));
			Assert.Null(Worn(doll, AssetCategoryType.Dressup_Tutus));
			Assert.False(Item(LockedTutu).transform.Find("mGetFreeObj").gameObject.activeSelf);
			Assert.True(Item(LockedTutu).transform.Find("mLockekObj").gameObject.activeSelf);
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));

			Click("CloseButton");
			Play.Own(GameProductId.AllItems);
			Play.Get<RequestRefreshButtonRvSignal>().Dispatch();
			Click(Grid(LockedTutu));
			Assert.Equal(LockedTutu, Worn(doll, AssetCategoryType.Dressup_Tutus));
		}

		[Fact]
		public void AFirstWearDropsCoinsByVisitCountThatFlyToTheStarIcon()
		{
			EnterDressup();
			var record = Play.Get<GameRecordStateModel>();
			int collected = 0;
			Play.Get<GoldMoveFinishSignal>().AddListener(v => collected += v);
			// The coin values are sorted, so the checks do not depend on the order in which the
			// coin views were created.
			System.Func<int[]> coins = () => Play.Find("AnchorBottom").GetComponentsInChildren<GameRestaurantGoldMoveView>().Select(c => c.value).OrderByDescending(v => v).ToArray();

			// With dressSceneTimes at 1, a first wear drops five coins of 7. A short downward drag
			// collects one within 1.5 s, and a long drag takes another, after which dragging is
			// still allowed. Ten seconds later all five are in, 35 = 5 * 7. Taking Tutu2 off and
			// wearing it again drops nothing. On the second visit a first wear of Tutu1 drops 3,
			// 3, 3, 3, 1, which adds up to 13.
			Click("Dressup_Tutus");
			record.dressSceneTimes = 1;
			Click(Grid(Tutu2));
			Engine.Run(3.5f);
			Assert.Equal(new[] { 7, 7, 7, 7, 7 }, coins());
			GameHost.Drag("Gold", 0, -40);
			Engine.Run(1.5f);
			Assert.Equal(7, collected);
			Assert.Equal(new[] { 7, 7, 7, 7 }, coins());
			GameHost.Drag("Gold", 0, -800);
			Assert.Equal(new[] { 7, 7, 7 }, coins());
			Assert.True(Play.Get<GameData>().dressCanDrag);
			Engine.Run(10f);
			Assert.Empty(coins());
			Assert.Equal(35, collected);

			Click(Grid(Tutu2));
			Click(Grid(Tutu2));
			Engine.Run(3.5f);
			Assert.Empty(coins());

			record.dressSceneTimes = 2;
			Click(Grid(Tutu1));
			Engine.Run(3.5f);
			Assert.Equal(new[] { 3, 3, 3, 3, 1 }, coins());
		}

		/// <summary>
		/// The red swatch tints only the _Discolor of the open tutu category and leaves the leotard
		/// untouched.
		/// </summary>
		[Fact]
		public void ASwatchTintsOnlyTheOpenCategory()
		{
			var doll = EnterDressup();
			Click("Dressup_Tutus");
			Click(Grid(Tutu1));
			Click("Red");

			System.Func<AssetCategoryType, Color> tint = t => doll.GetDressupStatusRef(t).targetSMRs[0].materials[0].GetColor("_Discolor");
			Assert.Equal(Color.red, tint(AssetCategoryType.Dressup_Tutus));
			Assert.NotEqual(Color.red, tint(AssetCategoryType.Dressup_Leotards));
		}

		/// <summary>
		/// The shoes request comes while the tutu grid is still being built and is dropped. Tapping
		/// the tab that is already open keeps the same item object, so the grid is not rebuilt.
		/// </summary>
		[Fact]
		public void TabRequestsWhileBusyOrForTheOpenCategoryAreDropped()
		{
			EnterDressup();
			var groups = Play.Get<GameData>().SceneUIBigCategoryGroup;
			var signal = Play.Get<CreateUICategoryItemsSignal>();
			signal.Dispatch(groups.First(c => c.categoryName == "Dressup_Tutus"));
			signal.Dispatch(groups.First(c => c.categoryName == "Dressup_Shoes"));
			Engine.Run(1f);
			Assert.NotNull(Item(Tutu1));
			Assert.Null(Item("dressup_shoes_item_001_1"));

			var first = Item(Tutu1);
			Click("Dressup_Tutus");
			Assert.Same(first, Item(Tutu1));
		}

		/// <summary>
		/// Tapping a piece on the doll switches the open category to that piece's tab and fills the
		/// grid with its items.
		/// </summary>
		[Fact]
		public void TappingAWornPieceOpensItsTab()
		{
			EnterDressup();
			Click("Dressup_Tutus");
			Click("MainCharacter/dressup_leotards_item_001_1");
			Assert.Equal("Dressup_Leotards", Play.Get<GameData>().lastSceneUICategoryData.categoryName);
			Assert.NotNull(Item("dressup_leotards_item_002_1"));
		}

		[Fact]
		public void ADragOnTheDollTurnsItAndAPinchKeepsTheCameraOnItsZoomLine()
		{
			var doll = EnterDressup();
			float before = doll.transform.eulerAngles.y;
			GameHost.Drag("MainCharacter", 200, 0);
			// Adding 360 before % 360 folds the difference into 0 to 360, so a 200 px drag reads
			// as a 260 degree turn even when the angle wraps past zero.
			Assert.Equal(260f, (doll.transform.eulerAngles.y - before + 360f) % 360f, 1);

			var pinch = Play.Get<PinchGestureSignal>();
			var camera = Camera.main.transform;
			// The huge pinch deltas push past both ends of the zoom, so the camera has to sit
			// exactly on the two end points, which share y = 11.65.
			pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Started });
			pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = 100000f });
			Assert.Equal(new Vector3(0.96f, 11.65f, 13.65f), camera.localPosition);
			pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = -100000f });
			Assert.Equal(new Vector3(-0.81f, 11.65f, 28.01f), camera.localPosition);
		}

		/// <summary>
		/// One frame after the ring tab, the popup flag is set and the Mask is shown. Within a
		/// second the popup has to close by itself, clearing the flag and removing the Mask and the
		/// banner popup.
		/// </summary>
		[Fact]
		public void TheRingTabOpensAPopupThatClosesItselfAndClearsTheFlag()
		{
			EnterDressup();
			var gameData = Play.Get<GameData>();
			GameHost.Click("Dressup_Ring");
			Engine.Step();
			Assert.True(gameData.isADPopupOpen);
			Assert.NotNull(Play.Find("Mask"));

			Engine.Run(1f);
			Assert.False(gameData.isADPopupOpen);
			Assert.Null(Play.Find("Mask"));
			Assert.Null(Play.Find("AdsBannerPopupPrefab(Clone)"));
		}
	}
}
