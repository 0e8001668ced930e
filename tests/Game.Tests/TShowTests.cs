/*
 * Drives the T-Show dance scene end to end through the test host: each test starts play, loads the
 * scene with EnterTShow, then clicks named objects, advances engine time and checks scene objects,
 * texts, animator states and game data. Scores hooks a list onto the send-score signal so a test
 * sees each value a button reports. Tap builds one dance button by hand, sets its ring to a chosen
 * scale and taps it to read the single score that results. Later tests dispatch signals directly
 * to check the score bar, falling, pause and the final verdict.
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
	public class TShowTests
	{
		/// <summary>
		/// Names of the tappable rhythm buttons; the tutorial-run test clicks whichever of them is
		/// present every quarter second.
		/// </summary>
		static readonly string[] RhythmButtons = { "Button_Dance", "Button_Dance1", "Button_Dance2", "Button_Camera" };

		/// <summary>Loads the T-Show; the doll has walked in and the first visit's tutorial waits.</summary>
		static GameData EnterTShow()
		{
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.TShow);
			Engine.Run(11f);
			return Play.Get<GameData>();
		}


		static Animator Doll() { return Play.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>(); }

		/// <summary>
		/// Subscribes a fresh list to the send-score signal and returns it. Call it before the
		/// action under test, because values dispatched earlier are not recorded.
		/// </summary>
		static List<int> Scores()
		{
			var scores = new List<int>();
			Play.Get<TShowSendScoreSignal>().AddListener(scores.Add);
			return scores;
		}

		/// <summary>
		/// Only active objects are counted, so a prefab that was closed but not yet destroyed is
		/// not counted.
		/// </summary>
		static int Count(string name) { return Engine.AllObjects().Count(g => g.name == name && g.activeInHierarchy); }

		[Fact]
		public void TutorialTapsPosesAndTheFinishShowTheTotalThenTheMapAndNoSecondTutorial()
		{
			Play.Start();
			var gameData = EnterTShow();
			Assert.NotNull(Play.Find("TShow_Turital_OK"));
			Assert.True(Play.Get<GameRecordStateModel>().nextDailyTime > DateTime.Now.AddHours(23));

			GameHost.Click("TShow_Turital_OK");
			Assert.Null(Play.Find("TShow_Turital_OK"));
			bool posed = false;
			// Taps every visible rhythm button each quarter second until the finish panel appears.
			// The 90-second cap makes a stuck show fail the test instead of looping forever.
			for (float t = 0; t < 90 && Play.Find("FinishPanel") == null; t += 0.25f)
			{
				foreach (var b in RhythmButtons.Where(b => Play.Find(b) != null)) GameHost.Click(b);
				// A camera-pose clone showing up at any point during the run is enough to count as
				// posed.
				posed |= Play.Find("DanceCameraButton(Clone)") != null;
				Engine.Run(0.25f);
			}

			Assert.True(posed);
			Assert.NotNull(Play.Find("FinishPanel"));
			Assert.True(gameData.TShowScore > 0);
			Assert.Equal(gameData.TShowScore.ToString(), Play.Text("Score"));

			GameHost.Click("TShow_Finish_OK");
			Engine.Run(6f);
			Assert.Equal("Map", Play.Scene());
			// Leaving for the map resets the stored score to zero.
			Assert.Equal(0, gameData.TShowScore);

			// A second visit skips the tutorial and starts spawning buttons under DanceButtonPos
			// by itself within three seconds.
			EnterTShow();
			Assert.Null(Play.Find("TShow_Turital_OK"));
			Engine.Run(3f);
			Assert.True(Play.Find("DanceButtonPos").transform.childCount > 0);
		}

		/// <summary>
		/// Instantiates the prefab under DanceButtonPos and sets it up as a single or a double
		/// button, depending on which component it carries; a double button's second half is placed
		/// at x 300. It then scales the named ring, clicks the named button and returns the one
		/// score sent within 0.6 seconds. Single throws if no score or more than one score was
		/// sent.
		/// </summary>
		static int Tap(string prefab, string ring, string button, float scale)
		{
			var scores = Scores();
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab), Play.Find("DanceButtonPos").transform);
			if (go.GetComponent<DanceSceneButton>() != null)
			{
				go.GetComponent<DanceSceneButton>().Init();
				go.GetComponent<DanceSceneButton>().SetButtonPosition(new CocoDanceOneButtonClickData(), true, Vector3.zero);
			}
			else
			{
				go.GetComponent<DanceSceneDoubleButton>().Init();
				go.GetComponent<DanceSceneDoubleButton>().setButtonPosition(new CocoDanceTwoButtonClickData { Button2PosX = 300 }, true, Vector3.zero);
			}
			go.transform.Find(ring).localScale = Vector3.one * scale;
			GameHost.Click(button);
			Engine.Run(0.6f);
			UnityEngine.Object.Destroy(go);
			return scores.Single();
		}

		[Fact]
		public void ATapScoresByTheRingsScale()
		{
			Play.Start();
			EnterTShow();
			// Closes the tutorial modal directly instead of clicking OK, then waits one second
			// before the hand-made buttons are tapped.
			Play.Find("TShow_Turital_Prefab(Clone)").GetComponent<AppModalView>().Close();
			Engine.Run(1f);
			var scales = new[] { 1f, 0.7f, 0.5f, 0.25f, 0.1f };

			// Scores peak at a ring scale of 0.5 and fall off evenly either side. A single button
			// gives 60, 70, 80, 70, 60 for scales 1, 0.7, 0.5, 0.25, 0.1, and one half of a double
			// button gives 40, 45, 50, 45, 40.
			Assert.Equal(new[] { 60, 70, 80, 70, 60 }, scales.Select(s => Tap("TShow/DanceButton", "Image - Button - BG", "Button_Dance", s)));
			Assert.Equal(new[] { 40, 45, 50, 45, 40 }, scales.Select(s => Tap("TShow/DanceDoubleButton", "Obj - Button - Dance - DoubleClick1/Image - Button - BG", "Button_Dance1", s)));
		}

		[Fact]
		public void AHalfTappedBeforeTheRingEndsIsScoredOnceAndOnlyTheOtherHalfMisses()
		{
			Play.Start();
			EnterTShow();
			Play.Find("TShow_Turital_Prefab(Clone)").GetComponent<AppModalView>().Close();
			Engine.Run(1f);
			var scores = Scores();
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TShow/DanceDoubleButton"), Play.Find("DanceButtonPos").transform);
			go.GetComponent<DanceSceneDoubleButton>().Init();
			go.GetComponent<DanceSceneDoubleButton>().setButtonPosition(new CocoDanceTwoButtonClickData { Button2PosX = 300 }, true, Vector3.zero);
			GameHost.Click("Button_Dance1");
			// 2.5 seconds is long enough for the untapped half's ring to run out, which sends a 0
			// after the 40.
			Engine.Run(2.5f);

			Assert.Equal(new[] { 40, 0 }, scores);
			// Every image under the tapped half ends up disabled.
			Assert.DoesNotContain(go.transform.Find("Obj - Button - Dance - DoubleClick1").GetComponentsInChildren<Image>(), i => i.enabled);
		}

		[Fact]
		public void AFullBarFiresOnceAndEachParagraphResetsIt()
		{
			Play.Start();
			var gameData = EnterTShow();
			int full = 0;
			Play.Get<ScoreBarFullSignal>().AddListener(() => full++);
			var send = Play.Get<TShowSendScoreSignal>();
			var bar = Play.Find("ScoreBar").GetComponent<Image>();

			// Three 60s make the full signal fire once, the fill stays at 1 and the total keeps
			// all 180.
			send.Dispatch(60);
			send.Dispatch(60);
			send.Dispatch(60);
			Assert.Equal(1, full);
			Assert.Equal(1f, bar.fillAmount);
			Assert.Equal(180, gameData.TShowScore);
			Assert.Equal("180", Play.Text("Score"));

			// Clicking the tutorial OK starts a paragraph, which empties the bar. Two more 60s
			// then fill it again and fire the signal a second time.
			GameHost.Click("TShow_Turital_OK");
			Engine.Run(1f);
			Assert.Equal(0f, bar.fillAmount);
			send.Dispatch(60);
			send.Dispatch(60);
			Assert.Equal(2, full);
		}

		[Fact]
		public void AMissedButtonSendsZeroAndAZeroWhileWalkingMakesHerFall()
		{
			Play.Start();
			EnterTShow();
			// A zero sent while the tutorial is still waiting does not make the doll fall.
			Play.Get<TShowSendScoreSignal>().Dispatch(0);
			Engine.Run(0.2f);
			Assert.DoesNotContain("Fall", Doll().CurrentState);

			GameHost.Click("TShow_Turital_OK");
			Engine.Run(2.6f);
			var scores = Scores();
			var button = Play.Find("DanceButtonPos").transform.GetChild(0).gameObject;
			// Sending onButtonShowEnd to the first spawned button acts as a miss, so it reports
			// only zeros and the doll plays one of the two fall states.
			button.SendMessage("onButtonShowEnd");
			Engine.Run(0.1f);

			Assert.NotEmpty(scores);
			Assert.All(scores, s => Assert.Equal(0, s));
			Assert.Contains(Doll().CurrentState, new[] { "Fall1", "Fall2" });
		}

		[Fact]
		public void PauseHoldsTimeOnceAndContinueOrMapBringItBack()
		{
			Play.Start();
			EnterTShow();
			GameHost.Click("TShow_Turital_OK");
			Engine.Run(1f);
			var doll = Play.Get<GamePlayerDressController>().mCharacterTrans;

			// A double click on pause opens only one pause panel. With timeScale at 0, the doll's
			// position does not change over two seconds.
			GameHost.Click("TShow_Pause");
			GameHost.Click("TShow_Pause");
			var held = doll.localPosition;
			Engine.Run(2f);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(1, Count("TShow_Pause_Prefab(Clone)"));
			Assert.Equal(held, doll.localPosition);

			GameHost.Click("TShow_Pause_Continue");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, Count("TShow_Pause_Prefab(Clone)"));
			Engine.Run(0.5f);
			Assert.NotEqual(held, doll.localPosition);

			GameHost.Click("TShow_Pause");
			// Going to the map from the pause panel restores timeScale to 1 at once, before the
			// scene change.
			GameHost.Click("TShow_Pause_Map");
			Assert.Equal(1f, Time.timeScale);
			Engine.Run(6f);
			Assert.Equal("Map", Play.Scene());
		}

		[Fact]
		public void TheVerdictPraisesATotalOf7000OrMore()
		{
			Play.Start();
			var gameData = EnterTShow();
			// Clones the finish panel's Verdict text 20 times for a given total and collects the
			// distinct texts after one engine step. With that many instances, every phrase
			// possible for that total should appear.
			var verdict = UnityEngine.Object.FindObjectOfType<GameTShowSceneManager>().mFinishObj.transform.Find("Verdict").gameObject;
			Func<int, string[]> verdicts = total =>
			{
				gameData.TShowScore = total;
				var texts = Enumerable.Range(0, 20).Select(i => UnityEngine.Object.Instantiate(verdict, Play.Find("Canvas_TShow").transform).GetComponent<Text>()).ToList();
				Engine.Step();
				return texts.Select(t => t.text).Distinct().OrderBy(t => t).ToArray();
			};

			// 7000 is the boundary: at 7000 only the two praise phrases appear, and at 6999 only
			// the other three.
			Assert.Equal(new[] { "Congratulations!", "Nice work!" }, verdicts(7000));
			Assert.Equal(new[] { "Nice try!", "Not bad!", "You can do better!" }, verdicts(6999));
		}
	}
}
