using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StoreTests
	{
		static List<string> Logged()
		{
			var lines = new List<string>();
			Engine.Log = lines.Add;
			return lines;
		}

		static string[] ActiveBuyButtons()
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<GameBuyButtonView>() != null).Select(g => g.name).ToArray();
		}

		static void EnterSpa()
		{
			Play.Start();
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Spa);
			Engine.Run(5f);
		}

		[Fact]
		public void LockedSpaShowsTheMaskThenTheMiniStoreWhoseCloseBringsTheMaskBack()
		{
			EnterSpa();
			Assert.Null(Play.Find("SceneLockMaskPerfab(Clone)"));
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Equal(new[] { "BuySpa" }, ActiveBuyButtons());
			var db = File.ReadAllText(StateModel<InventoryData>.DbPath);

			GameHost.Click("BuySpa");
			Assert.Equal(db, File.ReadAllText(StateModel<InventoryData>.DbPath));
			Assert.True(Play.Get<GameMainController>().getCurSceneLock);

			GameHost.Click("CloseButton");
			GameHost.Click("GoStore");
			Engine.Run(1f);
			Assert.Null(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Null(Play.Find("NormalStorePrefab(Clone)"));
			Assert.NotNull(Play.Find("SceneLockMaskPerfab(Clone)"));
			Engine.Run(2f);
			Assert.Null(Play.Find("MiniStorePrefab(Clone)"));

			GameHost.Click("mapButton");
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
		}

		[Fact]
		public void ATestPaidSpaBuyRelabelsClosesAndUnlocks()
		{
			EnterSpa();
			var lines = Logged();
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
			EnterSpa();
			GameHost.Click("CloseButton");
			Engine.Run(1f);
			GameHost.Click("mapButton");
			GameHost.Click("GoStore");
			Engine.Run(1f);
			Assert.NotNull(Play.Find("NormalStorePrefab(Clone)"));
			Assert.Null(Play.Find("GodIAPButton"));
			Assert.Null(Play.Find("GodResetButton"));

			GameHost.Click("TestButton");
			GameHost.Click("TestButton");
			Assert.Equal(4, Play.Get<InventoryStateModel>().GetQuantity("GoldRoger_02"));

			var lines = Logged();
			GameHost.Execute("key Escape");
			Engine.Run(1f);
			Assert.Contains("analytics Store_PopUp {Button: Close}", lines);
			Assert.Null(Play.Find("NormalStorePrefab(Clone)"));
		}

		[Fact]
		public void GodThenResetDeletesTheSaveAndSaysRestart()
		{
			Play.Start();
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Store);
			Engine.Run(3f);
			Play.Get<InventoryStateModel>().SetQuantity("GoldRoger_02", 2);
			var god = Engine.AllObjects().Select(g => g.GetComponent<GameBuyGodResetButtonView>()).First(v => v != null);
			Assert.False(god.gameObject.activeSelf);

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
		public void PurchaseRequestOwnsTheProductAndItsItemsAfterTwoSeconds()
		{
			Play.Start();
			var results = new List<int>();
			Play.Get<ResultPurchaseProductSignal>().AddListener((id, n) => results.Add(n));
			Play.Get<RequestPurchaseProductSignal>().Dispatch(GameProductId.Clinic);
			Engine.Run(1.5f);
			Assert.Empty(results);
			Engine.Run(1f);
			Assert.Equal(new[] { 1 }, results);
			Assert.False(Play.Get<GameMainController>().GetSceneIsLocked(GameSceneId.Clinic));
		}

		[Fact]
		public void AgeGateReportsTheCentredAgeOrElevenOnSkipAndDashesBlockOk()
		{
			var year = System.DateTime.Now.Year;
			Play.Start();
			var lines = Logged();
			GameHost.Click("AgeGateOK");
			Engine.Run(1f);
			Assert.DoesNotContain(lines, l => l.StartsWith("psdk birth year"));

			GameHost.Click("AgeGateDown");
			Engine.Run(1f);
			GameHost.Click("AgeGateUp");
			GameHost.Click("AgeGateUp");
			Engine.Run(1f);
			GameHost.Click("AgeGateOK");
			Engine.Run(1f);
			Assert.Contains("psdk birth year " + (year - 1), lines);
			Assert.Null(Play.Find("AgeGate"));

			GameHost.Start();
			Engine.Run(1f);
			GameHost.Click("age_skip");
			Engine.Run(1f);
			Assert.Contains("psdk birth year " + (year - 11), lines);
			Assert.Equal(2, lines.Count(l => l.StartsWith("psdk birth year")));
		}

		[Fact]
		public void PrivacyButtonShowsAndCrossPromoStaysHidden()
		{
			Play.Start();
			var lines = Logged();
			GameHost.Click("PrivacyButton");
			Assert.Contains("psdk privacy settings", lines);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
			Engine.Run(5f);
			Assert.NotNull(Engine.AllObjects().FirstOrDefault(g => g.GetComponent<GameCrossPromotionalView>() != null));
			Assert.Null(Play.Find("CrossPromoButton"));
		}

		[Fact]
		public void EnterSceneTypeIsSetOnClickOnlyWhenItHandlesClicks()
		{
			Play.Start();
			var gameData = Play.Get<GameData>();
			var view = new GameObject("Bubble").AddComponent<GameFlurryClickEnterSceneType>();
			view.mType = EnteySceneClickType.From_Thought_Bubble_Click;
			view.OnPointerClick(null);
			Assert.Equal(EnteySceneClickType.From_Other, gameData.ClickEnteySceneType);
			view.handleClick = true;
			view.OnPointerClick(null);
			Assert.Equal(EnteySceneClickType.From_Thought_Bubble_Click, gameData.ClickEnteySceneType);
		}

		[Fact]
		public void EffectScriptsKeepTheirTimings()
		{
			Play.Start();
			var target = new GameObject("target");
			target.SetActive(false);
			var active = new GameObject("auto").AddComponent<AutoActive>();
			active.autoAutoTarget = target;
			var destroy = new GameObject("destroy").AddComponent<AutoDestroySelfTool>();
			var particle = new GameObject("particle").AddComponent<ParticleSystem>();
			particle.gameObject.AddComponent<GameParticleItemView>();
			particle.Play();
			Engine.Run(0.4f);
			Assert.False(target.activeSelf);
			Assert.True(particle.gameObject != null);
			Engine.Run(0.2f);
			Assert.True(target.activeSelf);
			Assert.True(destroy != null);
			particle.Stop();
			Engine.Run(0.5f);
			Assert.True(destroy == null);
			Assert.True(particle == null);
		}
	}
}
