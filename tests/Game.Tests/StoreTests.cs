/*
 * Covers the locked spa's mini store and lock mask, buys made through BillingService, the normal
 * store's coin button and closing it with Escape, the hidden god and reset button, the full
 * version grant, the age gate, and the privacy and cross promotion buttons. ActiveBuyButtons lists
 * the names of active objects that carry GameBuyButtonView, so a test can tell which products a
 * store offers. Log lines gathered with Play.CaptureLog are matched against analytics and psdk
 * messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using TabTale;
using TabTale.Plugins.PSDK;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StoreTests
	{
		static string[] ActiveBuyButtons()
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<GameBuyButtonView>() != null).Select(g => g.name).ToArray();
		}

		[Fact]
		public void LockedSpaShowsTheMaskThenTheMiniStoreWhoseCloseBringsTheMaskBack()
		{
			Play.Enter(GameSceneId.Spa, 5f);
			Assert.Null(Play.Find("SceneLockMaskPerfab(Clone)"));
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Equal(new[] { "BuySpa" }, ActiveBuyButtons());
			// The inventory database text is kept so the test can show that BuySpa without a
			// purchase writes nothing and leaves the scene locked.
			var db = File.ReadAllText(StateModel<InventoryData>.DbPath);

			GameHost.Click("BuySpa");
			Assert.Equal(db, File.ReadAllText(StateModel<InventoryData>.DbPath));
			Assert.True(Play.Get<GameMainController>().getCurSceneLock);

			// Closing the mini store and pressing GoStore leaves neither store open and brings
			// back the lock mask. The mini store does not return after 2 more seconds; it returns
			// only when grayBg is clicked.
			GameHost.Click("CloseButton");
			GameHost.Click("GoStore");
			Engine.Run(1f);
			Assert.Null(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Null(Play.Find("NormalStorePrefab(Clone)"));
			Assert.NotNull(Play.Find("SceneLockMaskPerfab(Clone)"));
			Engine.Run(2f);
			Assert.Null(Play.Find("MiniStorePrefab(Clone)"));

			GameHost.Click("grayBg");
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			GameHost.Click("CloseButton");
			Engine.Run(1.5f);
			GameHost.Click("mapButton");
			Engine.Run(3f);
			Assert.Equal("Map", Play.Scene());
		}

		[Fact]
		public void ATestPaidSpaBuyRelabelsClosesAndUnlocks()
		{
			Play.Enter(GameSceneId.Spa, 5f);
			using var lines = Play.CaptureLog();
			((BillingService)Play.Get<IBillingService>()).MarkPurchased(Play.Get<GameData>().GetProductBundleIdentifier(GameProductId.Spa));
			GameHost.Click("BuySpa");
			Assert.Equal("Unlocked", Play.Find("BuySpa").GetComponentInChildren<Text>().text);
			Engine.Run(2f);

			Assert.Null(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Null(Play.Find("SceneLockMaskPerfab(Clone)"));
			Assert.False(Play.Get<GameMainController>().getCurSceneLock);
			Assert.Contains(lines, l => l.StartsWith("analytics On_Purchase"));
		}

		[Fact]
		public void NormalStoreHidesTheGodButtonsCountsCoinsAndClosesOnEscape()
		{
			Play.Enter(GameSceneId.Spa, 5f);
			// Closing the mini store, reopening it through grayBg and pressing GoStore reaches the
			// normal store, where neither god button exists.
			GameHost.Click("CloseButton");
			Engine.Run(1f);
			GameHost.Click("grayBg");
			GameHost.Click("GoStore");
			Engine.Run(1f);
			Assert.NotNull(Play.Find("NormalStorePrefab(Clone)"));
			Assert.Null(Play.Find("GodIAPButton"));
			Assert.Null(Play.Find("GodResetButton"));

			GameHost.Click("TestButton");
			GameHost.Click("TestButton");
			Assert.Equal(4, Play.Get<InventoryStateModel>().GetQuantity("GoldRoger_02"));

			using var lines = Play.CaptureLog();
			// Escape closes the normal store and logs the Store_PopUp close event.
			GameHost.Execute("key Escape");
			Engine.Run(1f);
			Assert.Contains("analytics Store_PopUp {Button: Close}", lines);
			Assert.Null(Play.Find("NormalStorePrefab(Clone)"));
		}

		[Fact]
		public void GodThenResetDeletesTheSaveAndSaysRestart()
		{
			Play.Enter(GameSceneId.Store, 3f);
			Play.Get<InventoryStateModel>().SetQuantity("GoldRoger_02", 2);
			// Searched among all objects because the god reset view's object starts inactive.
			var god = Engine.AllObjects().Select(g => g.GetComponent<GameBuyGodResetButtonView>()).First(v => v != null);
			Assert.False(god.gameObject.activeSelf);

			// Called directly with a null event. The first click relabels the button Reset, and
			// the second relabels it Restart and removes the inventory state from the database
			// file.
			god.OnPointerClick(null);
			Assert.Equal("Reset", god.GetComponentInChildren<Text>(true).text);
			god.OnPointerClick(null);
			Assert.Equal("Restart", god.GetComponentInChildren<Text>(true).text);
			Assert.DoesNotContain("InventoryStateModel", File.ReadAllText(StateModel<InventoryData>.DbPath));
		}

		[Fact]
		public void FullVersionGrantsEveryProductAndALimitedShowStoreOffersItsProductAlone()
		{
			Play.Start();
			var gameData = Play.Get<GameData>();
			// With the limited show flags set, the mini store offers only the DanceMoves buy
			// button.
			gameData.isLimitShowScene = true;
			gameData.LimitShowSceneProductId = GameProductId.DanceMoves;
			Play.Get<GameShowMiniStoreSignal>().Dispatch(false);
			Engine.Run(1f);
			Assert.Equal(new[] { "BuyDanceMoves" }, ActiveBuyButtons());

			gameData.isLimitShowScene = false;
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Store);
			Engine.Run(3f);
			((BillingService)Play.Get<IBillingService>()).MarkPurchased(gameData.GetProductBundleIdentifier(GameProductId.FullVersion));
			GameHost.Click("BuyFullVersion");
			var inventory = Play.Get<InventoryStateModel>();
			Assert.All(gameData.GetGameProductIdsDic.Values, id => Assert.True(inventory.HasItem(id)));
		}

		[Fact]
		public void AgeGateReportsTheCentredAgeOrElevenOnSkipAndDashesBlockOk()
		{
			// The year is read before starting, so the expected birth years are computed against
			// it.
			var year = System.DateTime.Now.Year;
			Play.Start();
			using var lines = Play.CaptureLog();
			// OK with the gate untouched reports no birth year.
			GameHost.Click("AgeGateOK");
			Engine.Run(1f);
			Assert.DoesNotContain(lines, l => l.StartsWith("psdk birth year"));

			// One Down and two Up presses, then OK, log a birth year of year - 1 and close the
			// gate.
			GameHost.Click("AgeGateDown");
			Engine.Run(1f);
			GameHost.Click("AgeGateUp");
			GameHost.Click("AgeGateUp");
			Engine.Run(1f);
			GameHost.Click("AgeGateOK");
			Engine.Run(1f);
			Assert.Contains("psdk birth year " + (year - 1), lines);
			Assert.Null(Play.Find("AgeGate"));

			// After a host restart, skipping logs year - 11, so exactly two birth year lines are
			// logged in all.
			GameHost.Start();
			Engine.Run(1f);
			GameHost.Click("age_skip");
			Engine.Run(1f);
			Assert.Contains("psdk birth year " + (year - 11), lines);
			Assert.Equal(2, lines.Count(l => l.StartsWith("psdk birth year")));
		}

		[Fact]
		public void AnAgeGateWithNoScaleParentScalesItselfAndSkips()
		{
			// The sceneLoaded handler clears the gate's scaleParent while the start is loading,
			// and finally removes the handler again so it cannot act on later loads.
			Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> unset = (s, m) => Play.Find("AgeGate").GetComponent<GameAgeGateManagerView>().scaleParent = null;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += unset;
			try { Play.Start(); }
			finally { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= unset; }
			using var lines = Play.CaptureLog();
			GameHost.Click("age_skip");
			Engine.Run(1f);
			Assert.Contains("psdk birth year " + (DateTime.Now.Year - 11), lines);
			Assert.Null(Play.Find("AgeGate"));
		}

		[Fact]
		public void PrivacyButtonShowsAndCrossPromoShowsOnlyOnceItsLocationLoads()
		{
			Play.Start();
			GameHost.Click("age_skip");
			Engine.Run(0.5f);
			using var lines = Play.CaptureLog();
			GameHost.Click("PrivacyButton");
			Assert.Contains("psdk privacy settings", lines);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
			Engine.Run(5f);
			// After the Dress load the cross promotion view exists, but its button stays absent.
			Assert.NotNull(Engine.AllObjects().FirstOrDefault(g => g.GetComponent<GameCrossPromotionalView>() != null));
			Assert.Null(Play.Find("CrossPromoButton"));

			// Reads PsdkEventSystem's private onLocationLoadedEvent delegate by reflection and
			// invokes it for BUTTON_PAGEABLE, which makes the button appear.
			var loaded = (Action<string, long>)typeof(PsdkEventSystem).GetField("onLocationLoadedEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PsdkSingleton<PsdkEventSystem>.Instance);
			loaded("BUTTON_PAGEABLE", 0);
			Assert.NotNull(Play.Find("CrossPromoButton"));
		}
	}
}
