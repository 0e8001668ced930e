/*
 * Drives the Dress scene's progress: coin values fill a 0 to 100 bar, the full bar records a star
 * and asks for the gift, the gift brings the Next button, and after the Show has been entered a
 * thought bubble cycles and leads on. Each test instance captures the engine log when it is built
 * and restores it in Dispose, which xUnit calls after each test, so Logged counts only that test's
 * lines. Logged counts lines holding "{" followed by the given text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests : IDisposable
	{
		readonly Play.LogCapture mLog = Play.CaptureLog();

		public void Dispose() { mLog.Dispose(); }

		static string Score() { return Play.Text("scoreText"); }

		/// <summary>
		/// A prefix such as "Scene_Thougth_Bubble_Impression" also counts lines that go on to list
		/// parameters.
		/// </summary>
		int Logged(string part) { return mLog.Count(l => l.Contains("{" + part)); }

		[Fact]
		public void CoinsFillTheBarThenTheGiftRecordsAStarAndBringsTheNextButton()
		{
			Play.Enter(GameSceneId.Dress, 5f);
			var record = Play.Get<GameRecordStateModel>();
			int stars = record.currentStar, times = record.dressSceneTimes;
			Assert.Equal("0/100", Score());
			Assert.False(Play.Find("Bubble").transform.Find("NextButton").gameObject.activeSelf);

			// After 15 seconds the bar reads full, a gift exists, one star is added and the
			// scene's completion is counted and logged once.
			Play.Get<GenerateStarSingal>().Dispatch(4, 100);
			Engine.Run(15f);

			Assert.Equal("100/100", Score());
			Assert.NotNull(Play.Find("Gift(Clone)"));
			Assert.Equal(stars + 1, record.currentStar);
			Assert.Contains(GameSceneId.Dress, Play.Get<GameData>().sceneIdList);
			Assert.Equal(1, record.GetSceneCompleteCount(GameSceneId.Dress));
			Assert.Equal(1, Logged("Scene_Completed_Dressup"));

			// Both clicks are needed to clear the gift; afterwards the Next button and
			// BubbleShowTip appear, and dressSceneTimes rises by one.
			GameHost.Click("Gift");
			GameHost.Click("Gift");
			Engine.Run(3f);

			Assert.Null(Play.Find("Gift(Clone)"));
			Assert.Null(Play.Find("Modal UIPrefabs/Gift"));
			Assert.NotNull(Play.Find("NextButton"));
			Assert.NotNull(Play.Find("BubbleShowTip"));
			Assert.Equal(1, Logged("End_Scene_PopUp"));
			Assert.Equal(times + 1, record.dressSceneTimes);
		}

		[Fact]
		public void TheBarCountsQueuedValuesInOrderCapsAtOneHundredAndAsksForTheGiftOnce()
		{
			Play.Enter(GameSceneId.Dress, 5f);
			var gameData = Play.Get<GameData>();
			var gifts = new List<GameSceneId>();
			Play.Get<GameRequestGiftSignal>().AddListener(gifts.Add);
			var coin = Play.Get<GoldMoveFinishSignal>();

			// Values are queued: 0.5 s after dispatching 30 then 50 the label is still between 1
			// and 30, so the first counts up before the second starts, and 3 s later it reads 80.
			coin.Dispatch(30);
			coin.Dispatch(50);
			Engine.Run(0.5f);
			Assert.InRange(float.Parse(Score().Split('/')[0]), 1, 30);
			Engine.Run(3f);
			Assert.Equal("80/100", Score());
			Assert.Equal(0.8f, Play.Find("BarImage").GetComponent<Image>().fillAmount, 3);

			// 80 + 40 would be 120, but the bar stops at 100 and the gift is asked for once; the
			// further 20s change nothing and ask no more.
			coin.Dispatch(40);
			Engine.Run(3f);
			Assert.Equal("100/100", Score());
			Assert.Equal(100f, gameData.GetSceneValue(GameSceneId.Dress));
			Assert.Equal(new[] { GameSceneId.Dress }, gifts);

			coin.Dispatch(20);
			coin.Dispatch(20);
			Engine.Run(3f);
			Assert.Equal("100/100", Score());
			Assert.Equal(100f, gameData.GetSceneValue(GameSceneId.Dress));
			Assert.Single(gifts);
		}

		static void EnterDressAfterTheShow()
		{
			Play.Enter(GameSceneId.Dress, 5f);
			// Marks the Show as entered, then leaves to the map and re-enters Dress, so Dress is
			// built with the flag already set.
			Play.Get<GameRecordStateModel>().SetFirstEnteredScene(GameSceneId.Show, false);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Map);
			Engine.Run(5f);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
			Engine.Run(5f);
		}

		[Fact]
		public void AfterTheShowWasEnteredTheBubbleLogsShowsHidesReturnsAndLeadsToItsScene()
		{
			EnterDressAfterTheShow();

			// With the Show entered, the gift's gold brings the thought bubble instead of
			// BubbleShowTip, and its first impression is logged with its source and target.
			Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			Engine.Run(1f);
			Assert.NotNull(Play.Find("BubbleBg"));
			Assert.Null(Play.Find("BubbleShowTip"));
			Assert.Equal(1, Logged("Scene_Thougth_Bubble_Impression : <From_Dress, For_MakeUp_unlocked>"));
			// The bubble hides after 10 seconds and is back within the next 20, logging a second
			// impression.
			Engine.Run(10f);
			Assert.Null(Play.Find("BubbleBg"));
			Engine.Run(20f);
			Assert.NotNull(Play.Find("BubbleBg"));
			Assert.Equal(2, Logged("Scene_Thougth_Bubble_Impression"));

			var loads = new List<GameSceneId>();
			Play.Get<GameLoadLevelSignal>().AddListener(loads.Add);
			// Clicking the bubble loads MakeUp exactly once and records the thought bubble as how
			// it was entered.
			GameHost.Click("BubbleBg");
			Engine.Run(5f);
			Assert.Equal(1, Logged("Scene_Thougth_Bubble_Clicked"));
			Assert.Equal(new[] { GameSceneId.MakeUp }, loads);
			Assert.Equal(GameSceneId.MakeUp, Play.Get<GameData>().currentSceneId);
			Assert.Equal(EnteySceneClickType.From_Thought_Bubble_Click, Play.Get<GameData>().ClickEnteySceneType);
		}

		[Fact]
		public void ACloseSignalStopsTheRunningBubbleCycleAndOnlyOneComesBack()
		{
			EnterDressAfterTheShow();
			var close = Play.Get<CloseBubbleTipSignal>();

			Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			Engine.Run(1f);
			// Closing mid-cycle is expected to bring one bubble back within 14 s and gone by 20 s
			// later, giving two impressions.
			close.Dispatch();
			Engine.Run(14f);
			Assert.NotNull(Play.Find("BubbleBg"));
			Engine.Run(20f);
			Assert.Null(Play.Find("BubbleBg"));
			Assert.Equal(2, Logged("Scene_Thougth_Bubble_Impression"));

			// A second close yields one more impression within 21 s.
			close.Dispatch();
			Engine.Run(21f);
			Assert.Equal(3, Logged("Scene_Thougth_Bubble_Impression"));
		}

		[Fact]
		public void TheButtonLogRecordsNothingForUnpairedNamesAndEndsTheCompletionFirstAtAFullBar()
		{
			Play.Enter(GameSceneId.Dress, 5f);
			Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			var button = Play.Find("NextButton").GetComponent<GameButtonFlurryView>();
			// With an empty parameter list the button only logs a count error and no event.
			button.parameterValues = new string[0];
			button.SendFlurryData();
			Assert.Equal(1, mLog.Count(l => l.Contains("NextButton Flurry Parameter Count Error")));
			Assert.Equal(0, Logged("Next_Button"));

			button.parameterValues = new[] { "Next" };
			Play.Get<GameData>().SetSceneValue(GameSceneId.Dress, 100);
			button.SendFlurryData();
			int end = mLog.FindIndex(l => l.Contains("LogEndEvent") && l.Contains("Dressup_After_Completed"));
			// end must be found and come before the Next-button event; if that event is missing
			// its index is -1, so the range is empty and the test fails.
			Assert.InRange(end, 0, mLog.FindIndex(l => l.Contains("Dressup_Next_Button")) - 1);
		}
	}
}
