/*
 * Drives the clinic scene through the game host and checks what it shows, plays, logs and stores.
 * EnterClinic loads the map, builds the main character, optionally owns the clinic product, asks
 * for the clinic by signal and runs six seconds. Drag and Treat then move the pointer from a
 * tool's resting place to its spot places, while several tests dispatch ClinicPlayAniSignal
 * directly to skip the dragging. Results are read back from the patient's Animator, the captured
 * log lines, game signals and GameData.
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
	public class ClinicTests : IDisposable
	{
		/// <summary>
		/// The seven tools other than Spray, in the order the win test treats them; Perspective
		/// comes last, so the test checks the win one frame after it instead of waiting.
		/// </summary>
		static readonly GameClinicItemId[] Others = { GameClinicItemId.Stethoscope, GameClinicItemId.Termomete, GameClinicItemId.Injector, GameClinicItemId.Pill, GameClinicItemId.IceBag, GameClinicItemId.Corron, GameClinicItemId.Perspective };

		/// <summary>
		/// xUnit builds a new instance of the class for each test, so each test reads only the log
		/// lines of its own run, and Dispose ends the capture.
		/// </summary>
		readonly Play.LogCapture mLog = Play.CaptureLog();

		public void Dispose() { mLog.Dispose(); }

		/// <summary>
		/// The order matters: the main character exists before the clinic loads, and the product is
		/// owned before the load. With pOwned false the clinic opens locked, which the lock test
		/// relies on.
		/// </summary>
		static GameClinicSceneManager EnterClinic(bool pOwned = true)
		{
			Play.Enter(GameSceneId.Map, 5f);
			Play.Get<GamePlayerDressController>().CreateMainCharacter(true);
			if (pOwned)
				Play.Own(GameProductId.Clinic);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Clinic);
			Engine.Run(6f);
			return Play.Find("Canvas").GetComponent<GameClinicSceneManager>();
		}

		/// <summary>
		/// Scene places are measured from the screen centre; with a 1024 by 768 screen, for
		/// example, the place (0, 0) becomes the pointer position (512, 384).
		/// </summary>
		static Vector3 OnScreen(Vector3 pPlace) { return pPlace + new Vector3(Screen.width / 2f, Screen.height / 2f, 0); }

		/// <summary>Presses the tool, then drags it to each place in turn, one press a place.</summary>
		static void Drag(GameClinicItemId pId, params Vector3[] pPlaces)
		{
			// The pointer starts on the tool's resting place, so the first drag picks the tool up.
			Input.mousePosition = OnScreen(SceneTable.ClinicToolPlace(pId));
			foreach (var p in pPlaces)
			{
				// The move is measured from Input.mousePosition at that moment, so a later place
				// is reached only if the previous drag left the pointer at its own end.
				var tMove = OnScreen(p) - Input.mousePosition;
				GameHost.Drag(pId.ToString(), tMove.x, tMove.y);
			}
		}

		static void Treat(GameClinicItemId pId)
		{
			// Spray and Corron are swept along the row of their first spot, from x = -400 to 400,
			// and every other tool is dropped onto its first spot.
			if (pId == GameClinicItemId.Spray || pId == GameClinicItemId.Corron)
			{
				var tRow = SceneTable.ClinicSpotPlaces(pId)[0].y;
				Drag(pId, new Vector3(-400, tRow, 0), new Vector3(400, tRow, 0));
			}
			else
				Drag(pId, SceneTable.ClinicSpotPlaces(pId)[0]);
		}

		/// <summary>
		/// The animator state of the patient object, which the tests compare with "Win".
		/// </summary>
		static string State() { return Play.Find("Stooge_0").GetComponent<Animator>().CurrentState; }

		/// <summary>
		/// The listener stores the value only for payouts of five stars and -1 for any other count,
		/// so Repeat(13, 8) requires eight payouts of 5 stars worth 13 each. The 104 coins after
		/// fifteen seconds are those eight payouts of 13. Leaving by the map button has to remove
		/// the patient, show the doll again and clear the spray state and the clinic's scene value.
		/// </summary>
		[Fact]
		public void EightTreatmentsPayTheirCoinsEndInTheWinAndLeavingResetsTheClinic()
		{
			var scene = EnterClinic();
			var doll = Play.Get<GamePlayerDressController>().mCharacterTrans.gameObject;
			// The dressed main character is hidden while the clinic is open.
			Assert.False(doll.activeSelf);
			var pays = new List<int>();
			Play.Get<GenerateStarSingal>().AddListener((count, value) => pays.Add(count == 5 ? value : -1));
			var coins = new List<int>();
			Play.Get<GoldMoveFinishSignal>().AddListener(coins.Add);
			Treat(GameClinicItemId.Spray);
			Engine.Run(4f);
			foreach (var id in Others)
			{
				Treat(id);
				if (id != GameClinicItemId.Perspective)
					Engine.Run(5f);
			}
			Assert.All(scene.ItemCompleteState.Values, Assert.True);
			Assert.Equal(Enumerable.Repeat(13, 8), pays);
			Engine.Step();
			Assert.Equal("Win", State());
			Assert.True(Play.Find("TowelAnim").GetComponent<Animation>().IsPlaying("prop_maojin_shengli"));
			// Subset passes when all four sound lines appear somewhere in the log, in any order
			// and any number of times.
			Assert.Subset(new HashSet<string>(mLog), new HashSet<string> { "AudioSource.Play 2.10", "AudioSource.Play 2.15", "AudioSource.Play 2.16", "AudioSource.Play 2.17" });

			Engine.Run(15f);
			Assert.Equal(104, coins.Sum());
			GameHost.Click("MapButton");
			Engine.Run(6f);
			Assert.Equal("Map", Play.Scene());
			Assert.Null(Play.Find("Stooge_0"));
			Assert.True(doll.activeSelf);
			Assert.False(Play.Get<GameData>().GetClinicItemState(GameClinicItemId.Spray));
			Assert.Equal(0f, Play.Get<GameData>().GetSceneValue(GameSceneId.Clinic));
		}

		/// <summary>
		/// Single requires the IceBag clip to log sound 2.10 exactly once within the second after
		/// it is entered. After the main layer is muted, the Injection clip must not log 2.16.
		/// </summary>
		[Fact]
		public void AClipEnteredBetweenFramesPlaysItsSoundOnceButNotWhileTheMainLayerIsMuted()
		{
			EnterClinic();
			var animator = Play.Find("Stooge_0").GetComponent<Animator>();
			animator.Play("IceBag");
			Engine.Run(1f);
			Assert.Single(mLog, "AudioSource.Play 2.10");

			Play.Get<SoundManager>().MuteLayer(SoundLayer.Main);
			// One frame passes between the mute and the next clip.
			Engine.Step();
			animator.Play("Injection");
			Engine.Run(1f);
			Assert.DoesNotContain("AudioSource.Play 2.16", mLog);
		}

		/// <summary>
		/// The alpha of this colour is what the spray fades.
		/// </summary>
		static Color Scar(string pSpot) { return Play.Find(pSpot + "/SpineObj").GetComponent<Renderer>().material.color; }

		/// <summary>
		/// The first 60 px drag is one frame, and the spot's alpha has to drop to 1 - 9 * deltaTime
		/// (0.85 at a 1/60 s frame), checked to four decimals. Each cured spot leaves a star at its
		/// own place. The first two cures replay the spray animation, while the third only marks
		/// Spray done and dispatches ClinicPlayAniSignal for Spray once, which is why replays stays
		/// at 2.
		/// </summary>
		[Fact]
		public void SprayFadesItsSpotsByItsSpeedEachFrameAndTheThirdCureMarksItDone()
		{
			EnterClinic();
			var replays = 0;
			Play.Get<PlaySparyAnimSingal>().AddListener(() => replays++);
			var treated = new List<GameClinicItemId>();
			Play.Get<ClinicPlayAniSignal>().AddListener(treated.Add);
			var spots = SceneTable.ClinicSpotPlaces(GameClinicItemId.Spray);

			Input.mousePosition = OnScreen(spots[0] - new Vector3(100, 0, 0));
			GameHost.Drag("Spray", 60, 0);
			Assert.Equal(1f - 3 * 3 * Time.deltaTime, Scar("SpraySpot1").a, 4);
			GameHost.Drag("Spray", 160, 0);
			Assert.Null(Play.Find("SpraySpot1"));
			var star = Play.Find("Spots").transform.Cast<Transform>().Single(t => t.name.StartsWith("ClinicStarPar"));
			Assert.True(Vector3.Distance(spots[0], star.localPosition) < 0.01f);
			Assert.Equal(1, replays);

			GameHost.Drag("Spray", 240, 0);
			Assert.Null(Play.Find("SpraySpot2"));
			Assert.Equal(2, replays);
			Assert.False(Play.Get<GameData>().GetClinicItemState(GameClinicItemId.Spray));
			Assert.Empty(treated);
			GameHost.Drag("Spray", 240, 0);
			Assert.Null(Play.Find("SpraySpot3"));
			Assert.Equal(2, replays);
			Assert.True(Play.Get<GameData>().GetClinicItemState(GameClinicItemId.Spray));
			Assert.Equal(new[] { GameClinicItemId.Spray }, treated);
		}

		/// <summary>
		/// A sweep along the cotton row at y = 110 must leave all three cotton spots at full alpha
		/// and Corron not done, so the spray fades only its own spots.
		/// </summary>
		[Fact]
		public void SprayOverTheCottonSpotsFadesNothing()
		{
			EnterClinic();
			Drag(GameClinicItemId.Spray, new Vector3(-400, 110, 0), new Vector3(400, 110, 0));
			Assert.All(new[] { "CorronSpot1", "CorronSpot2", "CorronSpot3" }, s => Assert.Equal(1f, Scar(s).a));
			Assert.False(Play.Get<GameData>().GetClinicItemState(GameClinicItemId.Corron));
		}

		/// <summary>
		/// The IceBag request arrives while the stethoscope treatment is still running, so after
		/// six seconds only the stethoscope is complete.
		/// </summary>
		[Fact]
		public void ATreatmentAskedForDuringAnotherIsDropped()
		{
			var scene = EnterClinic();
			var treat = Play.Get<ClinicPlayAniSignal>();
			treat.Dispatch(GameClinicItemId.Stethoscope);
			treat.Dispatch(GameClinicItemId.IceBag);
			Engine.Run(6f);
			Assert.True(scene.ItemCompleteState[GameClinicItemId.Stethoscope]);
			Assert.False(scene.ItemCompleteState[GameClinicItemId.IceBag]);
		}

		/// <summary>
		/// Seven Perspective treatments, each followed by 90 frames without a win, then the eighth
		/// gives "Win" after one frame, so the win counts treatments and not different tools.
		/// </summary>
		[Fact]
		public void TheWinComesWithTheEighthTreatmentEvenOfOneTool()
		{
			EnterClinic();
			var treat = Play.Get<ClinicPlayAniSignal>();
			for (int i = 0; i < 7; i++)
			{
				treat.Dispatch(GameClinicItemId.Perspective);
				for (int f = 0; f < 90; f++, Engine.Step())
					Assert.NotEqual("Win", State());
			}
			treat.Dispatch(GameClinicItemId.Perspective);
			Engine.Step();
			Assert.Equal("Win", State());
		}

		/// <summary>
		/// The counts after each treatment must read 0, 0, 0, 1, 2, 3, 4, 4: no tray signal after
		/// Corron, IceBag and Spray, one each after Perspective, Injector, Termomete and Pill, none
		/// after the eighth. Every move has to be Down.
		/// </summary>
		[Fact]
		public void TheDownTraySignalFollowsTheFourLowerToolsButNotTheEighth()
		{
			EnterClinic();
			var moves = new List<MoveType>();
			Play.Get<ClinicItemUpDownStateSignal>().AddListener(moves.Add);
			var treat = Play.Get<ClinicPlayAniSignal>();
			var order = new[] { GameClinicItemId.Corron, GameClinicItemId.IceBag, GameClinicItemId.Spray, GameClinicItemId.Perspective,
				GameClinicItemId.Injector, GameClinicItemId.Termomete, GameClinicItemId.Pill, GameClinicItemId.Stethoscope };
			var counts = new List<int>();
			foreach (var id in order)
			{
				treat.Dispatch(id);
				Engine.Run(6f);
				counts.Add(moves.Count);
			}
			Assert.Equal(new[] { 0, 0, 0, 1, 2, 3, 4, 4 }, counts);
			Assert.All(moves, m => Assert.Equal(MoveType.Down, m));
		}

		/// <summary>
		/// Looks up a gauge image under the tool's TargetGameObject child.
		/// </summary>
		static Image Gauge(string pTool, string pName) { return Play.Find("Tools/" + pTool).transform.Find("TargetGameObject/" + pName).GetComponent<Image>(); }

		/// <summary>
		/// The injector gauge must drop below full as soon as the injector lands, while the
		/// thermometer gauge stays at 0.2 during the six seconds the thermometer is not out. After
		/// the thermometer lands, termomete_03 is hidden, and the fill is still 0.2 at 0.8 s but
		/// above it by 1.3 s.
		/// </summary>
		[Fact]
		public void GaugesMoveOnlyWithTheirToolOutAfterASecondButTheInjectorsAtOnce()
		{
			EnterClinic();
			Drag(GameClinicItemId.Injector, SceneTable.ClinicSpotPlaces(GameClinicItemId.Injector)[0]);
			Assert.True(Gauge("Injector", "injector_01").fillAmount < 1f);
			Engine.Run(6f);
			Assert.Equal(0.2f, Gauge("Termomete", "termomete_01").fillAmount);

			Drag(GameClinicItemId.Termomete, SceneTable.ClinicSpotPlaces(GameClinicItemId.Termomete)[0]);
			Assert.False(Gauge("Termomete", "termomete_03").enabled);
			Engine.Run(0.8f);
			Assert.Equal(0.2f, Gauge("Termomete", "termomete_01").fillAmount);
			Engine.Run(0.5f);
			Assert.True(Gauge("Termomete", "termomete_01").fillAmount > 0.2f);
		}

		/// <summary>
		/// Unowned, the clinic opens the lock mask modal and starts only the locked timing. Owning
		/// the product and running two seconds must end the locked timing once and start the
		/// unlocked one once.
		/// </summary>
		[Fact]
		public void ANewUsersClinicIsLockedUntilItsProductIsOwned()
		{
			EnterClinic(false);
			Assert.Contains("modal open UIPrefabs/SceneLockMaskPerfab", mLog);
			Assert.Contains("analytics Clinic_duration_locked (timed)", mLog);
			Assert.DoesNotContain("analytics Clinic_duration_unlocked (timed)", mLog);

			Play.Own(GameProductId.Clinic);
			Engine.Run(2f);
			Assert.Single(mLog, "analytics end Clinic_duration_locked");
			Assert.Single(mLog, "analytics Clinic_duration_unlocked (timed)");
		}
	}
}
