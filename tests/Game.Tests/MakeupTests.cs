/*
 * Exercises the makeup scene: wearing makeup items, the coins paid for a first wear, painting
 * along a drag onto a mesh's detail texture, the kit and brush chosen for each category, and the
 * tool tips. EnterMakeup loads the scene and returns the current character's controller. Painting
 * is set up either by tapping a category and item or by dispatching GameMakeupSetupSignal with a
 * mask texture. Results are read from the GenerateStarSingal payouts, the head and eye-shadow
 * meshes' _DetailTex layers, and GameData lists.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MakeupTests
	{
		const string Lipstick = "Gride_CategoryItems/makeup_lipstick_item_001_1";

		static GameCharacterController EnterMakeup()
		{
			Play.Enter(GameSceneId.MakeUp, 6f);
			return Play.Get<GamePlayerDressController>().mCurCharacterController;
		}

		static void Tap(string name)
		{
			GameHost.Click(name);
			Engine.Run(1f);
		}

		/// <summary>
		/// Only payouts made after this call are recorded, each entry as count then value.
		/// </summary>
		static List<int[]> Coins()
		{
			var coins = new List<int[]>();
			Play.Get<GenerateStarSingal>().AddListener((count, value) => coins.Add(new[] { count, value }));
			return coins;
		}

		static SkinnedMeshRenderer Mesh(GameCharacterController doll, AssetCategoryType category)
		{
			return doll.GetDressupStatusRef(category).targetSMRs[0];
		}

		/// <summary>
		/// Reads the texture named _DetailTex plus the layer number, for example _DetailTex1. The
		/// cheek test expects layer 1 to be null when only the cheek has been painted.
		/// </summary>
		static Texture2D Canvas(SkinnedMeshRenderer mesh, int layer)
		{
			return (Texture2D)mesh.material.GetTexture("_DetailTex" + layer);
		}

		/// <summary>
		/// A 2 by 1 mask whose left pixel is clear and right pixel white.
		/// </summary>
		static Texture2D HalfOpen()
		{
			var mask = new Texture2D(2, 1);
			mask.SetPixels(new[] { Color.clear, Color.white });
			return mask;
		}

		/// <summary>
		/// The lipstick mask is registered before the item is tapped, so the paint uses HalfOpen. A
		/// first wear has to pay once, 5 coins worth 35, which the score shows as 35/100 after
		/// twelve seconds. Painting targets the head with a brush of 50. After the 60 px drag from
		/// (512, 384), (256, 256) and (286, 270) are painted, while (250, 256) and (200, 256) to
		/// their left, (256, 300) above and (330, 256) past them stay clear. A second tap removes
		/// the lipstick and its highlight.
		/// </summary>
		[Fact]
		public void LipstickIsWornPaintedAlongTheDragAndTakenOff()
		{
			var doll = EnterMakeup();
			var coins = Coins();
			var makeup = Play.Get<GameMakeupController>();
			Resources.Register("Makeup/lipstick_mask", HalfOpen);

			Tap("Grid_Categories/Makeup_Lipstick");
			Tap(Lipstick);

			Assert.Equal(new[] { 5, 35 }, coins.Single());
			Engine.Run(12f);
			Assert.Equal("35/100", Play.Text("scoreText"));
			var head = Mesh(doll, AssetCategoryType.Basic_Head);
			Assert.Equal(head.transform, makeup.MakeupTargetTrans);
			Assert.Equal(50f, makeup.MakeupKit.CurrentBrush.Size);
			Input.mousePosition = new Vector3(512, 384, 0);
			GameHost.Drag("MainCharacter", 60, 0);
			var canvas = Canvas(head, 1);
			Assert.Equal(Color.white, canvas.GetPixel(256, 256));
			Assert.Equal(Color.white, canvas.GetPixel(286, 270));
			Assert.Equal(Color.clear, canvas.GetPixel(256, 300));
			Assert.Equal(Color.clear, canvas.GetPixel(330, 256));
			Assert.Equal(Color.clear, canvas.GetPixel(200, 256));
			Assert.Equal(Color.clear, canvas.GetPixel(250, 256));

			Tap(Lipstick);
			Assert.False(Play.Find(Lipstick).GetComponent<GameMakeupWearItemView>().mSelectObj.activeSelf);
			Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Makeup_Lipstick));
		}

		/// <summary>
		/// With no video ready, tapping the locked lipstick shows the lock, hides the free offer,
		/// opens the mini store and wears nothing.
		/// </summary>
		[Fact]
		public void ALockedItemWithoutAReadyVideoShowsItsLockAndOpensTheMiniStore()
		{
			var doll = EnterMakeup();
			const string Locked = "Gride_CategoryItems/makeup_lipstick_item_003_1";
			Tap("Grid_Categories/Makeup_Lipstick");
			Tap(Locked);

			var item = Play.Find(Locked).GetComponent<GameMakeupWearItemView>();
			Assert.True(item.mLockekObj.activeSelf);
			Assert.False(item.mGetFreeObj.activeSelf);
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Makeup_Lipstick));
		}

		/// <summary>
		/// Clearing changedDress before each visit makes every wear count as first again. Per
		/// visit, item 001 and item 003 pay 35 and 35 on visit 1, 13 and 25 on visit 2, 10 and 20
		/// on visit 3, then 5 and 18 on visits 4 and 5. The two extra taps on item 003 without
		/// clearing add no payout, and every payout is 5 coins.
		/// </summary>
		[Fact]
		public void CoinsFollowTheVisitAndTheDefaultLockOnceAnItem()
		{
			EnterMakeup();
			var coins = Coins();
			var record = Play.Get<GameRecordStateModel>();
			var dress = Play.Get<GamePlayerDressController>();
			Play.Own(GameProductId.AllItems);
			Tap("Grid_Categories/Makeup_Lipstick");

			for (int visit = 1; visit <= 5; visit++)
			{
				record.makeupSceneTimes = visit;
				dress.changedDress.Clear();
				Tap(Lipstick);
				Tap("Gride_CategoryItems/makeup_lipstick_item_003_1");
			}
			Tap("Gride_CategoryItems/makeup_lipstick_item_003_1");
			Tap("Gride_CategoryItems/makeup_lipstick_item_003_1");

			Assert.Equal(new[] { 35, 35, 13, 25, 10, 20, 5, 18, 5, 18 }, coins.Select(c => c[1]));
			Assert.All(coins, c => Assert.Equal(5, c[0]));
		}

		/// <summary>
		/// Eyeline and eye shadow both paint the eye-shadow mesh, eyeline with a brush of 65. Cheek
		/// paints the head with a brush of 100, on layer 2, and leaves layer 1 unset. Wearing and
		/// then tapping eye-shadow item 002 again keeps the same active eye-shadow mesh as the
		/// target. Painting and Eyecolor setups keep the kit that was already in place.
		/// </summary>
		[Fact]
		public void EachPaintedCategorySetsItsKitLayerAndBrush()
		{
			var doll = EnterMakeup();
			var makeup = Play.Get<GameMakeupController>();
			var setup = Play.Get<GameMakeupSetupSignal>();
			var eyeShadow = Mesh(doll, AssetCategoryType.Makeup_EyeShadow).transform;
			var head = Mesh(doll, AssetCategoryType.Basic_Head);

			setup.Dispatch(AssetCategoryType.Makeup_Eyeline, Texture2D.whiteTexture);
			Assert.Equal(eyeShadow, makeup.MakeupTargetTrans);
			Assert.Equal(65f, makeup.MakeupKit.CurrentBrush.Size);
			setup.Dispatch(AssetCategoryType.Makeup_EyeShadow, Texture2D.whiteTexture);
			Assert.Equal(eyeShadow, makeup.MakeupTargetTrans);

			setup.Dispatch(AssetCategoryType.Makeup_Cheek, Texture2D.whiteTexture);
			Assert.Equal(head.transform, makeup.MakeupTargetTrans);
			Assert.Equal(100f, makeup.MakeupKit.CurrentBrush.Size);
			GameHost.Drag("MainCharacter", 60, 0);
			Assert.Equal(Color.white, Canvas(head, 2).GetPixel(10, 0));
			Assert.Null(Canvas(head, 1));

			Tap("Grid_Categories/Makeup_EyeShadow");
			Tap("Gride_CategoryItems/makeup_eyeshadow_item_002_1");
			Assert.Equal("makeup_eyeshadow_item_002_1", doll.GetDressupStatusRef(AssetCategoryType.Makeup_EyeShadow).targetAssetId);
			Assert.Equal(eyeShadow, makeup.MakeupTargetTrans);
			Tap("Gride_CategoryItems/makeup_eyeshadow_item_002_1");
			Assert.Equal(eyeShadow, Mesh(doll, AssetCategoryType.Makeup_EyeShadow).transform);
			Assert.True(eyeShadow.gameObject.activeSelf);

			var eyeKit = makeup.MakeupKit;
			setup.Dispatch(AssetCategoryType.Makeup_Painting, Texture2D.whiteTexture);
			setup.Dispatch(AssetCategoryType.Makeup_Eyecolor, Texture2D.whiteTexture);
			Assert.Same(eyeKit, makeup.MakeupKit);
		}

		/// <summary>
		/// After moving to the Dress scene the kit is gone, and a drag leaves the lipstick canvas
		/// from before without a single white pixel.
		/// </summary>
		[Fact]
		public void AfterASceneChangeDragsPaintNothing()
		{
			var doll = EnterMakeup();
			Play.Get<GameMakeupSetupSignal>().Dispatch(AssetCategoryType.Makeup_Lipstick, Texture2D.whiteTexture);
			var canvas = Canvas(Mesh(doll, AssetCategoryType.Basic_Head), 1);

			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
			Engine.Run(6f);
			Input.mousePosition = new Vector3(512, 384, 0);
			GameHost.Drag("MainCharacter", 60, 0);

			Assert.Equal("Dressup", Play.Scene());
			Assert.Null(Play.Get<GameMakeupController>().MakeupKit);
			Assert.DoesNotContain(Color.white, canvas.GetPixels());
		}

		/// <summary>
		/// A tip shows for the tapped category and is replaced when another category is tapped, and
		/// a drag hides the open tip and records its category. A category that has been dragged
		/// shows no tip again. Wearing the first lipstick item leaves listMakeupOverCategory empty,
		/// and only the second item adds Lipstick to it.
		/// </summary>
		[Fact]
		public void EachTipShowsOnceUntilADragAndTheFirstCategoryOverIsIgnored()
		{
			EnterMakeup();
			var gameData = Play.Get<GameData>();

			Tap("Grid_Categories/Makeup_Lipstick");
			Assert.True(Play.Find("ToolTips/Makeup_Lipstick") != null);
			Tap("Grid_Categories/Makeup_Cheek");
			Assert.True(Play.Find("ToolTips/Makeup_Cheek") != null);
			Assert.Null(Play.Find("ToolTips/Makeup_Lipstick"));
			GameHost.Drag("MainCharacter", 20, 0);
			Assert.Null(Play.Find("ToolTips/Makeup_Cheek"));
			Assert.Equal(new[] { AssetCategoryType.Makeup_Cheek }, gameData.listTipCategoryDatas);
			Tap("Grid_Categories/Makeup_Lipstick");
			Tap("Grid_Categories/Makeup_Cheek");
			Assert.Null(Play.Find("ToolTips/Makeup_Cheek"));

			Tap("Grid_Categories/Makeup_Lipstick");
			Tap(Lipstick);
			Assert.Empty(gameData.listMakeupOverCategory);
			Tap("Gride_CategoryItems/makeup_lipstick_item_002_1");
			Assert.Equal(new[] { AssetCategoryType.Makeup_Lipstick }, gameData.listMakeupOverCategory);
		}
	}
}
