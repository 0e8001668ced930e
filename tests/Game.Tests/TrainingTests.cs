/*
 * Drives the training room's rope-jump game through the test host, capturing the log for each test
 * and releasing it in Dispose. EnterTraining loads the room with the first-time tip flag set as
 * requested, and the rope helpers read the rope's animation clips. TapBeforeTheWindow waits until
 * the rope02 clip is between 0.2 and 0.3 of its length, taps the doll, then waits for that clip to
 * stop. Tests check jump counts, coins paid, the timer, the finish panel, and how a full bar,
 * another exercise or the first-time tip change the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class TrainingTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with its own empty
		/// capture.
		/// </summary>
		readonly Play.LogCapture mLog = Play.CaptureLog();

		public void Dispose() { mLog.Dispose(); }

		static GameRecordStateModel EnterTraining(bool pTipShowed)
		{
			// Passing false makes the first-time tip appear during the jump game.
			Play.Enter(GameSceneId.TrainingRoom, 5f, () => Play.Get<GameRecordStateModel>().firstTrainingJumpingTipShowed = pTipShowed);
			return Play.Get<GameRecordStateModel>();
		}

		static Animation Rope() { return Play.Find("JumpTraining").transform.Find("rope").GetComponent<Animation>(); }

		/// <summary>
		/// Progress through the rope02 clip as a fraction of its length; a missed turn puts it back
		/// at 0.
		/// </summary>
		static float Rope02() { return Rope()["rope02"].normalizedTime; }


		static string DollState() { return Play.Find("MainCharacter").GetComponent<Animator>().CurrentState; }

		/// <summary>
		/// The tests use this count of marker log lines as the number of accepted taps.
		/// </summary>
		int Jumps() { return mLog.Count(l => l.Contains("6.01")); }

		static void TapBeforeTheWindow()
		{
			// Each wait is capped at 12 seconds. A tap while rope02 is between 0.2 and 0.3 of its
			// length is accepted as a jump.
			Play.RunUntil(() => Rope().IsPlaying("rope02") && Rope02() > 0.2f && Rope02() < 0.3f, 12f);
			GameHost.Click("MainCharacter");
			Play.RunUntil(() => !Rope().IsPlaying("rope02"), 12f);
		}

		[Fact]
		public void ThreeTimedTapsCountPayCoinsOfTwentyThenTheTimeOutBringsTheFinishedPanel()
		{
			EnterTraining(true);
			var coins = new List<int>();
			Play.Get<GoldMoveFinishSignal>().AddListener(coins.Add);
			int timeOuts = 0;
			Play.Get<TimeOutSignal>().AddListener(() => timeOuts++);
			Assert.NotNull(Play.Find("TrainingSelectPrefab(Clone)"));

			GameHost.Click("Training_Jumping");
			Assert.Null(Play.Find("TrainingSelectPrefab(Clone)"));
			// Three in-window taps give a count of 3 and three score objects. Eight seconds later
			// each has paid 20 coins, so the bar reads 60/100.
			for (int i = 0; i < 3; i++)
				TapBeforeTheWindow();
			Assert.Equal("3", Play.Text("JumpCountText"));
			Assert.Equal(3, Play.Find("scoreParentTrans").transform.Cast<Transform>().Count(t => t.name == "ScoreParent(Clone)"));
			Engine.Run(8f);
			Assert.Equal(new[] { 20, 20, 20 }, coins);
			Assert.Equal("60/100", Play.Text("scoreText"));

			// When the timer reaches 0, a TimeOut object shows for about two seconds before the
			// finished panel replaces it. The time-out signal fires once and the rope is gone.
			Play.RunUntil(() => Play.Find("TimeOut") != null, 30f);
			Assert.Equal("0", Play.Text("Timer"));
			Assert.Null(Play.Find("TrainingFinishedPrefab(Clone)"));
			Engine.Run(2.1f);
			Assert.Null(Play.Find("TimeOut"));
			Assert.NotNull(Play.Find("TrainingFinishedPrefab(Clone)"));
			Engine.Run(5f);
			Assert.Equal(1, timeOuts);
			Assert.Null(Play.Find("rope"));

			GameHost.Click("TrainingFinishedPrefab(Clone)/MapButton");
			Engine.Run(6f);
			Assert.Equal("Map", Play.Scene());
			Assert.Null(Play.Find("TrainingFinishedPrefab(Clone)"));
		}

		[Fact]
		public void AMissedTurnFallsDoesNotCountAndTheRopeStartsOver()
		{
			EnterTraining(true);
			GameHost.Click("Training_Jumping");
			// With no tap, reaching rope03 means the turn was missed. The doll falls, rope02 is
			// back at 0 and the rope restarts at rope01 without adding to the count.
			Play.RunUntil(() => Rope().IsPlaying("rope03"), 12f);
			Engine.Step();
			Assert.Equal("Jump_Fall", DollState());
			Assert.Equal(0f, Rope02());
			Play.RunUntil(() => Rope().IsPlaying("rope01"), 3f);
			Assert.Equal("0", Play.Text("JumpCountText"));
			Assert.Equal(1, mLog.Count(l => l.Contains("AudioSource.Play 2.13")));
		}

		[Fact]
		public void TapsAreIgnoredBeforeTheStartWhileFallingAndOverTheUI()
		{
			EnterTraining(true);
			// Taps made before the exercise is chosen, during its first second, over the count
			// text or while falling add no jump. Only the later in-window tap counts.
			GameHost.Click("MainCharacter");
			GameHost.Click("Training_Jumping");
			Engine.Run(1f);
			GameHost.Click("MainCharacter");
			Play.RunUntil(() => Rope().IsPlaying("rope02") && Rope02() > 0.2f, 12f);
			GameHost.Click("JumpCountText");
			Assert.Equal(0, Jumps());

			Play.RunUntil(() => Rope().IsPlaying("rope03"), 12f);
			GameHost.Click("MainCharacter");
			Assert.Equal(0, Jumps());
			Assert.Equal("Jump_Fall", DollState());

			TapBeforeTheWindow();
			Assert.Equal(1, Jumps());
			Assert.Equal("1", Play.Text("JumpCountText"));
		}

		[Fact]
		public void CoinValuesFollowTheVisitCountWhichTheGiftRaisesOnlyForTheRope()
		{
			var record = EnterTraining(true);
			var values = new List<int>();
			Play.Get<GenerateTraningStarSignal>().AddListener(values.Add);
			// The gift adds one to ropeJumpSceneTimes: it reads 1 here, and 5 after the loop
			// leaves it at 4.
			Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			Assert.Equal(1, record.ropeJumpSceneTimes);

			GameHost.Click("Training_Jumping");
			foreach (int times in new[] { 1, 2, 3, 4 })
			{
				record.ropeJumpSceneTimes = times;
				TapBeforeTheWindow();
			}
			// The coin value per tap falls as the visit count rises: 20, 17, 9 and 5 for counts 1
			// to 4.
			Assert.Equal(new[] { 20, 17, 9, 5 }, values);
			Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			Assert.Equal(5, record.ropeJumpSceneTimes);
		}

		[Fact]
		public void AFullBarStopsTheGameHoldsTheTimerAndRecordsTheScene()
		{
			EnterTraining(true);
			GameHost.Click("Training_Jumping");
			TapBeforeTheWindow();
			// Sending 100 fills the bar and ends the game. The scene is recorded in sceneIdList,
			// the timer stops, the rope is removed and further taps add no jump.
			Play.Get<GoldMoveFinishSignal>().Dispatch(100);
			Play.RunUntil(() => Play.Get<GameData>().sceneIdList.Contains(GameSceneId.TrainingRoom), 5f);
			string time = Play.Text("Timer");
			Engine.Run(6f);
			Assert.Equal(time, Play.Text("Timer"));
			Assert.Null(Play.Find("rope"));
			GameHost.Click("MainCharacter");
			Assert.Equal(1, Jumps());
		}

		[Fact]
		public void AnotherExerciseDuringTheCountdownCallsTheRopeGameOff()
		{
			EnterTraining(true);
			int timings = 0;
			Play.Get<StartTimingSignal>().AddListener(() => timings++);
			GameHost.Click("Training_Jumping");
			Engine.Run(1f);
			// Choosing another exercise during the countdown means timing never starts, the timer
			// stays at 30 and the rope is removed.
			Play.Get<GameCommonNameButtonSignal>().Dispatch("Training_Other");
			Engine.Run(6f);
			Assert.Equal(0, timings);
			Assert.Equal("30", Play.Text("Timer"));
			Assert.Null(Play.Find("rope"));
		}

		[Fact]
		public void TheFirstTimeTipHoldsTheRopeAndTheTimerUntilATap()
		{
			var record = EnterTraining(false);
			GameHost.Click("Training_Jumping");
			// With the flag false, the tip appears and sets the flag, and the rope and timer stay
			// frozen while it is up. The first tap closes it, counts as a jump and lets the timer
			// run again.
			Play.RunUntil(() => Play.Find("Tip") != null, 12f);
			Assert.True(record.firstTrainingJumpingTipShowed);
			float held = Rope02();
			string time = Play.Text("Timer");
			Engine.Run(3f);
			Assert.Equal(held, Rope02());
			Assert.Equal(time, Play.Text("Timer"));
			Assert.True(Rope().IsPlaying("rope02"));

			GameHost.Click("MainCharacter");
			Assert.Null(Play.Find("Tip"));
			Assert.Equal(1, Jumps());
			Engine.Run(1.5f);
			Assert.NotEqual(time, Play.Text("Timer"));
			Assert.Equal("1", Play.Text("JumpCountText"));
		}
	}
}
