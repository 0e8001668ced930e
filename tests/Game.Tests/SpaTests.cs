/*
 * Tests the spa scene by dispatching its signals and pointer events, then reading pixels from the
 * face's detail textures. Layer picks the _DetailTex texture with the given number from the makeup
 * target's material, so a worked area reads Color.clear and an untouched one Color.white. EnterSpa
 * can grant the spa product during entry. Coins subscribes a listener that stores each star payout
 * as a count and value pair. The tests check payouts, SPAScore, which category tab is selected
 * next, and how cucumbers, perfume, steam and the nose strip behave.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SpaTests
	{
		/// <summary>
		/// Six uv points on layer 7 that the cleanser test sprays one by one.
		/// </summary>
		static readonly Vector2[] CheckPoints = { new Vector2(0.4492f, 0.584f), new Vector2(0.7402f, 0.584f), new Vector2(0.5566f, 0.4375f), new Vector2(0.3809f, 0.3047f), new Vector2(0.7363f, 0.3145f), new Vector2(0.5488f, 0.1836f) };

		/// <summary>
		/// With pOwned false the spa stays unowned and opens locked, showing the mini store.
		/// </summary>
		static GameData EnterSpa(bool pOwned = true)
		{
			Play.Enter(GameSceneId.Spa, 6f, () => { if (pOwned) Play.Own(GameProductId.Spa); });
			return Play.Get<GameData>();
		}

		static void Tab(string name)
		{
			GameHost.Click("Grid_Categories/" + name);
			Engine.Run(1f);
		}

		/// <summary>
		/// A category tab counts as selected when its Image shows the sprite named selectSprite.
		/// </summary>
		static bool Selected(string name)
		{
			return Play.Find("Grid_Categories/" + name).GetComponent<Image>().sprite.name == "selectSprite";
		}

		/// <summary>
		/// Only payouts dispatched after this call are recorded.
		/// </summary>
		static List<int[]> Coins()
		{
			var coins = new List<int[]>();
			Play.Get<GenerateStarSingal>().AddListener((count, value) => coins.Add(new[] { count, value }));
			return coins;
		}

		/// <summary>
		/// uv is scaled by 512 to pick the pixel, so uv 0.5, 0.5 reads pixel 256, 256.
		/// </summary>
		static Color Layer(int layer, Vector2 uv)
		{
			var face = Play.Get<GameMakeupController>().MakeupTargetTrans;
			var canvas = (Texture2D)face.GetComponent<Renderer>().material.GetTexture("_DetailTex" + layer);
			return canvas.GetPixel((int)(uv.x * 512), (int)(uv.y * 512));
		}

		/// <summary>The nozzle sprays where its tip points: 120 pixels left of and 50 above the finger.</summary>
		static void Spray(Vector2 uv)
		{
			// The finger position is uv scaled to the screen, moved 120 right and 50 down so the
			// tip lands on uv. For example, uv 0.5, 0.5 on a 1024 by 768 screen gives 632, 334.
			Play.Get<MoveModelByPosSignal>().Dispatch(Play.Find("nozzle"), new Vector3(uv.x * Screen.width + 120, uv.y * Screen.height - 50, 0));
		}

		static void ReleaseNozzle()
		{
			// Sends Vector3.back as the position to let go of the nozzle, then waits 1 second.
			Play.Get<MoveModelByPosSignal>().Dispatch(Play.Find("nozzle"), Vector3.back);
			Engine.Run(1f);
		}

		static PointerEventData At(float x, float y)
		{
			// Builds a pointer event at a screen position, so the drag item views' handlers can be
			// called directly.
			return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
		}

		[Fact]
		public void CleanserRinsedAtItsSixPointsPaysAndOpensTheMask()
		{
			var gameData = EnterSpa();
			var coins = Coins();
			Assert.Equal("towel_towel_item", Play.Get<GamePlayerDressController>().mCurCharacterController.GetDressupStatusRef(AssetCategoryType.Towel).targetAssetId);

			Tab("Spa_Cleanser");
			// All six points start painted. Spraying them pays nothing yet; the payout arrives
			// only after a further spray and the release.
			Assert.All(CheckPoints, p => Assert.Equal(Color.white, Layer(7, p)));
			foreach (var p in CheckPoints)
				Spray(p);
			Assert.Empty(coins);
			Spray(new Vector2(0.5f, 0.5f));
			ReleaseNozzle();

			// The six points are cleared while a far corner stays painted. The one payout is count
			// 5 with value 13, SPAScore becomes 300, and the mask tab opens with a cucumber on the
			// plate.
			Assert.All(CheckPoints, p => Assert.Equal(Color.clear, Layer(7, p)));
			Assert.Equal(Color.white, Layer(7, new Vector2(0.05f, 0.95f)));
			Assert.Equal(new[] { 5, 13 }, coins.Single());
			Assert.Equal(300, gameData.SPAScore);
			Assert.True(Selected("Spa_Mask"));
			Assert.NotNull(Play.Find("Plate/Spa_Mask/Cucumber1"));
		}

		[Fact]
		public void NotOwnedItIsBuiltAndPaintedUnderTheLockMask()
		{
			// Unowned, the scene still builds and paints its layers. The mini store shows, the tab
			// click selects nothing and the scene reports locked.
			EnterSpa(false);

			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Equal(Color.white, Layer(7, new Vector2(0.5f, 0.5f)));
			Tab("Spa_Mask");
			Assert.False(Selected("Spa_Mask"));
			Assert.True(Play.Get<GameMainController>().GetSceneIsLocked(GameSceneId.Spa));
		}

		[Fact]
		public void ACategoryPaysOncePimplesMarkEachOtherTheScoreStopsAt2400AndDryPaysNothing()
		{
			var gameData = EnterSpa();
			var coins = Coins();
			var over = Play.Get<SpaCategoryOverSignal>();

			// A category pays only once, so the second Cleanser adds nothing. Pimple and
			// PimpleSwab together give one payout, and SPAScore reaches 600.
			over.Dispatch(AssetCategoryType.Spa_Cleanser);
			over.Dispatch(AssetCategoryType.Spa_Cleanser);
			Assert.Single(coins);
			over.Dispatch(AssetCategoryType.Spa_Pimple);
			over.Dispatch(AssetCategoryType.Spa_PimpleSwab);
			Assert.Equal(2, coins.Count);
			Assert.Equal(600, gameData.SPAScore);

			// Dry is neither paid nor added to listSpaOverCategory.
			over.Dispatch(AssetCategoryType.Spa_Dry);
			Assert.Equal(2, coins.Count);
			Assert.DoesNotContain(AssetCategoryType.Spa_Dry, gameData.listSpaOverCategory);

			foreach (var type in new[] { AssetCategoryType.Spa_Mask, AssetCategoryType.Spa_Nosestrip, AssetCategoryType.Spa_Steam, AssetCategoryType.Spa_Perfume, AssetCategoryType.Spa_Pouch, AssetCategoryType.Spa_Concealer, AssetCategoryType.Makeup_Cheek })
				over.Dispatch(type);
			// The seven further categories bring the payouts to 9. At 300 each the score would
			// exceed 2400, but it stops there.
			Assert.Equal(9, coins.Count);
			Assert.Equal(2400, gameData.SPAScore);
		}

		[Fact]
		public void CucumbersSnapToTheNearestFreeSlotAndTheNozzleSendsThemHomeOrHidesThem()
		{
			var gameData = EnterSpa();
			Tab("Spa_Mask");
			var first = Play.Find("Cucumber1").transform;
			var second = Play.Find("Cucumber2").transform;

			Input.mousePosition = new Vector3(200, 300, 0);
			GameHost.Drag("Cucumber1", 12, 100);
			Engine.Run(0.5f);
			// Dragged from 200, 300, the cucumber snaps to the slot at -385, 335 and marks a drop
			// item as in use.
			Assert.Equal(new Vector3(-385, 335, 0), first.localPosition);
			Assert.True(gameData.spaDropItemInUse);

			Spray(new Vector2(0.5f, 0.5f));
			// A spray with one cucumber placed sends it back to -300, -250 and clears the in-use
			// flag.
			Assert.Equal(new Vector3(-300, -250, 0), first.localPosition);
			Assert.False(gameData.spaDropItemInUse);
			ReleaseNozzle();

			Input.mousePosition = new Vector3(400, 300, 0);
			GameHost.Drag("Cucumber1", 0, 100);
			Input.mousePosition = new Vector3(400, 300, 0);
			GameHost.Drag("Cucumber2", 0, 100);
			Engine.Run(0.5f);
			// Both drags start at 400, 300. Cucumber1 takes the slot at -190, 335 and Cucumber2,
			// finding that one taken, gets -385, 335.
			Assert.Equal(new Vector3(-190, 335, 0), first.localPosition);
			Assert.Equal(new Vector3(-385, 335, 0), second.localPosition);

			Spray(new Vector2(0.5f, 0.5f));
			// A spray with both cucumbers placed shrinks each to zero scale instead of sending
			// them back.
			Assert.Equal(Vector3.zero, first.localScale);
			Assert.Equal(Vector3.zero, second.localScale);
		}

		[Fact]
		public void TheNoseStripOnErasesItsLayerAndOffEndsTheCategoryOnce()
		{
			EnterSpa();
			var coins = Coins();
			Tab("Spa_Nosestrip");
			Assert.NotNull(Play.Find("ToolTips/Spa_Nosestrip"));
			Assert.Equal(Color.white, Layer(2, new Vector2(0.5f, 0.5f)));

			// Clicking puts the strip on: the tooltip goes and layer 2 is cleared at the centre,
			// but nothing is paid until the strip is taken off.
			GameHost.Click("NoseStrip");
			Engine.Run(1f);
			Assert.Null(Play.Find("ToolTips/Spa_Nosestrip"));
			Assert.Equal(Color.clear, Layer(2, new Vector2(0.5f, 0.5f)));
			Assert.Empty(coins);

			// Two drags take the strip off, giving one payout and moving on to the Steam tab.
			GameHost.Drag("NoseStrip", 100, 0);
			GameHost.Drag("NoseStrip", 100, 0);
			Engine.Run(1f);
			Assert.Single(coins);
			Assert.True(Selected("Spa_Steam"));
		}

		[Fact]
		public void PerfumeMustBeHeldAndSteamFillsOnlyOverTheFace()
		{
			var gameData = EnterSpa();
			var coins = Coins();
			Tab("Spa_Perfume");
			var perfume = Play.Find("Perfume").GetComponent<GameSpaDragItemView>();
			var bar = Play.Find("Perfume").transform.Find("Bar").gameObject;

			// The bar shows only while the perfume is held, and letting go hides it.
			perfume.OnPointerDown(At(512, 300));
			Engine.Run(1f);
			Assert.True(bar.activeSelf);
			perfume.OnPointerUp(At(512, 300));
			Assert.False(bar.activeSelf);
			perfume.OnPointerDown(At(512, 300));
			Engine.Run(1f);
			// A second 1 second hold leaves the bar under half full and pays nothing.
			Assert.True(bar.GetComponent<Image>().fillAmount < 0.5f);
			perfume.OnPointerUp(At(512, 300));
			Assert.Empty(coins);

			// Holding for 2.7 seconds pays and leaves the Plate with no children.
			perfume.OnPointerDown(At(512, 300));
			Engine.Run(2.7f);
			perfume.OnPointerUp(At(512, 300));
			Engine.Run(0.5f);
			Assert.Single(coins);
			Assert.Empty(Play.Find("Plate").transform.GetChildren());

			Tab("Spa_Steam");
			var steam = Play.Find("Steam").GetComponent<GameSpaDragItemView>();
			var steamBar = Play.Find("Steam").transform.Find("Bar").GetComponent<Image>();
			// Pressed at y 700, the steam stays at 0.001 fill. Once dragged to y 300 it fills to
			// between 0.5 and 0.7 in 2 seconds, with layer 4 still painted.
			steam.OnPointerDown(At(512, 700));
			Engine.Run(2f);
			Assert.Equal(0.001f, steamBar.fillAmount);
			steam.OnDrag(At(512, 300));
			Engine.Run(2f);
			Assert.InRange(steamBar.fillAmount, 0.5f, 0.7f);
			Assert.Equal(Color.white, Layer(4, new Vector2(0.5f, 0.5f)));
			// Two more seconds clear layer 4 and pay; after release the Perfume tab is selected
			// and Steam is recorded as done.
			Engine.Run(2f);
			Assert.Equal(Color.clear, Layer(4, new Vector2(0.5f, 0.5f)));
			Assert.Equal(2, coins.Count);
			steam.OnPointerUp(At(512, 300));
			Engine.Run(0.5f);
			Assert.True(Selected("Spa_Perfume"));
			Assert.Contains(AssetCategoryType.Spa_Steam, gameData.listSpaOverCategory);
		}

		[Fact]
		public void LeavingAnUnfinishedCleanserRepaintsItAndEachCleanWorksOnTheSetupsLayer()
		{
			var gameData = EnterSpa();
			// One point is cleared, then switching to the mask tab leaves the cleanser unfinished,
			// and layer 7 is painted again at that point.
			Spray(CheckPoints[0]);
			ReleaseNozzle();
			Assert.Equal(Color.clear, Layer(7, CheckPoints[0]));
			Tab("Spa_Mask");
			Assert.Equal(Color.white, Layer(7, CheckPoints[0]));

			// The first random pimple position is painted on layers 1 and 101.
			Assert.Equal(Color.white, Layer(1, gameData.mRandPimplePos[0]));
			Assert.Equal(Color.white, Layer(101, gameData.mRandPimplePos[0]));
			// The layer that each category's clean signal works on; true clears that layer at the
			// centre.
			var layers = new Dictionary<AssetCategoryType, int> { { AssetCategoryType.Spa_Cleanser, 7 }, { AssetCategoryType.Spa_Mask, 3 }, { AssetCategoryType.Spa_Nosestrip, 2 }, { AssetCategoryType.Spa_Steam, 4 }, { AssetCategoryType.Spa_Pouch, 5 }, { AssetCategoryType.Spa_Concealer, 6 } };
			var center = new Vector2(0.5f, 0.5f);
			foreach (var item in layers)
			{
				Assert.Equal(Color.white, Layer(item.Value, center));
				Play.Get<SpaCleanMainPaintSignal>().Dispatch(item.Key, true);
				Assert.Equal(Color.clear, Layer(item.Value, center));
			}
			// Sending false for the mask paints layer 3 again.
			Play.Get<SpaCleanMainPaintSignal>().Dispatch(AssetCategoryType.Spa_Mask, false);
			Assert.Equal(Color.white, Layer(3, center));
		}
	}
}
