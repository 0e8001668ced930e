/*
 * Loads the theatre scene from seeded save records and checks the entry gate, prop scoring, the
 * dance move slots, recording and voting, the star bands of the final score, and playback of a
 * saved show. EnterShow passes a fragment of JSON members to Play.StartWithRecord, dispatches the
 * Show level load and waits 10 seconds. The tests then move through the DanceStep values on
 * GameData by tapping named objects. Entering with Stars passes the gate; a bare maxStar of 3
 * leaves it shut. The last two tests watch the clip on the character's Animation component after A
 * key presses.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using LitJson;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ShowTests
	{
		/// <summary>
		/// Record members that set the current and maximum stars to 3 and showTeachStep to 1;
		/// entering with them starts at DesignStage.
		/// </summary>
		const string Stars = "\"currentStar\":3,\"maxStar\":3,\"showTeachStep\":1";

		/// <summary>Starts from a saved record (JSON members) and loads the theatre.</summary>
		static GameData EnterShow(string record)
		{
			Play.StartWithRecord(record);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Show);
			Engine.Run(10f);
			return Play.Get<GameData>();
		}

		static void Tap(string name, float wait = 0.5f)
		{
			GameHost.Click(name);
			Engine.Run(wait);
		}

		/// <summary>Moves 0-5, then 0 and 3 again: 3 is advanced.</summary>
		static void FillSlots(int count)
		{
			// Each tap puts the move into the next empty slot. With 8 taps all eight entries of
			// designDanceDataArray are filled, and move 0 and move 3 appear twice.
			foreach (var n in new[] { 0, 1, 2, 3, 4, 5, 0, 3 }.Take(count)) Tap("Move_0" + n);
		}

		/// <summary>
		/// The OK button counts as open when its Image takes raycasts.
		/// </summary>
		static bool OkOpen() { return Play.Find("SwitchToPlayDance").GetComponent<Image>().raycastTarget; }

		/// <summary>
		/// Parses the saved show string at index i as JSON.
		/// </summary>
		static JsonData Record(int i) { return JsonMapper.ToObject(Play.Get<GameRecordStateModel>().ShowRecordList[i]); }

		[Fact]
		public void GateShutOffersTheStoreAndOpensWhenATestGrantsTheProduct()
		{
			// With no current star the gate reads 0/3, and the design button leaves the step at
			// Start.
			var gameData = EnterShow("\"maxStar\":3");
			Assert.Equal(DanceStep.Start, gameData.curDanceStep);
			Assert.Equal("0/3", Play.Text("needStarText"));
			Tap("SwitchToDesignDance");
			Assert.Equal(DanceStep.Start, gameData.curDanceStep);

			// Going to the store from the gate flags a limited show for UltimateDance and opens
			// the mini store; the step does not move.
			Tap("LimitGoStore");
			Assert.True(gameData.isLimitShowScene);
			Assert.Equal(GameProductId.UltimateDance, gameData.LimitShowSceneProductId);
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
			Assert.Equal(DanceStep.Start, gameData.curDanceStep);

			// Granting the product closes the gate popup and moves straight to DesignStage.
			Play.Own(GameProductId.UltimateDance);
			Engine.Run(0.5f);
			Assert.Null(Play.Find("ShowEnterLimitUIPrefab(Clone)"));
			Assert.Equal(DanceStep.DesignStage, gameData.curDanceStep);
		}

		[Fact]
		public void LeavingAtTheGateAndComingBackWithStarsOpensTheStage()
		{
			var gameData = EnterShow("\"maxStar\":3");
			// Closing the gate returns to the map with no dance step. After setting currentStar to
			// 3 and loading again, entry lands on DesignStage.
			Tap("ShowLimitClose", 8f);
			Assert.Equal("Map", Play.Scene());
			Assert.Equal(DanceStep.None, gameData.curDanceStep);

			Play.Get<GameRecordStateModel>().currentStar = 3;
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Show);
			Engine.Run(10f);
			Assert.Equal(DanceStep.DesignStage, gameData.curDanceStep);
		}

		[Fact]
		public void APropSwapsAndScores80OncePerCategoryUpToTheCap()
		{
			var gameData = EnterShow(Stars);
			Assert.Equal(DanceStep.DesignStage, gameData.curDanceStep);

			// A prop tap puts the prop in place as the Curtain's first child, with an Animator,
			// and adds 80 for the category. A second curtain swaps the prop but does not score
			// again.
			Tap("opera_stage_curtain_02");
			Assert.Equal("opera_stage_curtain_02", Play.Find("Curtain").transform.GetChild(0).name);
			Assert.NotNull(Play.Find("Curtain").GetComponentInChildren<Animator>());
			Assert.Equal(80, gameData.StageScore);

			Tap("opera_stage_curtain_03");
			Assert.Equal("opera_stage_curtain_03", Play.Find("Curtain").transform.GetChild(0).name);
			Assert.Equal(80, gameData.StageScore);

			// With the score at 380, the 80 for the music category is cut off at 400.
			gameData.StageScore = 380;
			Tap("opera_stage_music_02");
			Assert.Equal(400, gameData.StageScore);
		}

		[Fact]
		public void MovesFillTheSlotsAndOkOpensOnlyWhenAllAreFull()
		{
			var gameData = EnterShow(Stars);
			Tap("SwitchToDesignDance", 1f);
			Assert.Equal(DanceStep.DesignDance, gameData.curDanceStep);

			// Move_06 is locked: tapping it flags a limited show for DanceMoves and fills no slot.
			Tap("Move_06");
			Assert.True(gameData.isLimitShowScene);
			Assert.Equal(GameProductId.DanceMoves, gameData.LimitShowSceneProductId);
			Assert.All(gameData.designDanceDataArray, i => Assert.Equal(-1, i));
			Tap("CloseButton");

			// The drag offset is DanceSlot0's screen point minus the current mouse position, so
			// Move_04 is dropped exactly on slot 0.
			var slot = Play.Find("Camera_UI").GetComponent<Camera>().WorldToScreenPoint(Play.Find("DanceSlot0").transform.position) - Input.mousePosition;
			GameHost.Drag("Move_04", slot.x, slot.y);
			Engine.Run(0.5f);
			// This drag misses every slot; it leaves a targetMoveObj under Move_01 but fills
			// nothing, and the array below shows move 1 only where FillSlots put it.
			GameHost.Drag("Move_01", 0, -300);
			Engine.Run(0.5f);
			Assert.NotNull(Play.Find("Move_01/targetMoveObj"));
			FillSlots(6);
			Assert.Equal(new[] { 4, 0, 1, 2, 3, 4, 5, -1 }, gameData.designDanceDataArray);
			Assert.Equal("move_04", Play.Find("DanceSlot0").GetComponent<Image>().sprite.name);
			// With the last slot still -1, OK stays closed and switching to play does nothing.
			Assert.False(OkOpen());
			Tap("SwitchToPlayDance");
			Assert.Equal(DanceStep.DesignDance, gameData.curDanceStep);

			Tap("Move_03");
			Assert.True(OkOpen());
			Tap("SwitchToPlayDance");
			Assert.Equal(DanceStep.PlayDance, gameData.curDanceStep);
			// Only after the eighth slot is filled does OK open and play start, with a dance score
			// of 900.
			Assert.Equal(900, gameData.DanceScore);
		}

		[Fact]
		public void TheShowIsSavedWithItsPictureThenVotingAddsFans()
		{
			var gameData = EnterShow(Stars);
			var record = Play.Get<GameRecordStateModel>();
			Tap("opera_stage_music_02");
			Tap("SwitchToDesignDance", 1f);
			FillSlots(8);
			// The music prop's 80 and the full eight slots feed the total checked below.
			Tap("SwitchToPlayDance", 8f);
			Tap("ParticlesTab", 1f);
			Tap("Particle_bubble_01", 6f);
			Tap("ParticlesTab", 1f);
			Tap("Particle_bubble_01");
			// The two particle uses add up to an effects score of 40.
			Assert.Equal(40, gameData.EffectsScore);

			Engine.Run(90f);
			Assert.Equal(DanceStep.Finished, gameData.curDanceStep);
			Assert.Single(record.ShowRecordList);
			// The record's showName 1_0 is also part of the picture's file name checked below.
			Assert.Equal("1_0", (string)Record(0)["showName"]);
			Assert.Contains("opera_stage_music_02", (string)Record(0)["sceneModels"]);
			Assert.Equal(2, ((string)Record(0)["danceEffectData"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ShowRecordTexture_1_0.png")));

			Tap("ViewVideoClose");
			// Playing back the record for voting sets isPlayingRecord; finishing the vote clears
			// it and moves to ShowFinalScore.
			Tap("VotingPlayButton", 60f);
			Assert.True(gameData.isPlayingRecord);
			Tap("VotingStar3");
			Tap("VotingStarFinished", 8f);
			Assert.False(gameData.isPlayingRecord);
			Assert.Equal(DanceStep.ShowFinalScore, gameData.curDanceStep);
			// The fans gained equal the stage, dance and effects scores plus the three scores from
			// the other scenes, and Total_Score shows the same number.
			int total = 80 + 900 + 40 + gameData.DressUpScore + gameData.MakeUpScore + gameData.HairSalonScore;
			Assert.Equal(total, record.fansValue);
			Assert.Equal(total.ToString(), Play.Text("Total_Score"));

			// Replay at the final score keeps the step and opens the mini store.
			Tap("ShowFinalScoreReplay");
			Assert.Equal(DanceStep.ShowFinalScore, gameData.curDanceStep);
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));
		}

		[Fact]
		public void StarBandsOfTheFinalScore()
		{
			var gameData = EnterShow(Stars);
			// With the three other scene scores zeroed, dance scores of 599, 600, 1000, 1900 and
			// 2800 should show 1 to 5 yellow stars in turn. A star counts as shown when its x
			// scale is above 0.5.
			var bands = new[] { 599, 600, 1000, 1900, 2800 };
			gameData.DressUpScore = gameData.MakeUpScore = gameData.HairSalonScore = 0;
			for (int i = 0; i < bands.Length; i++)
			{
				gameData.DanceScore = bands[i];
				// The final score popup is opened directly through the modality manager and closed
				// after each check, so every band is read from a new popup.
				Play.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab"), true, false);
				Engine.Run(3f);
				var popup = Play.Find("ShowFinalScoreUIPrefab(Clone)").GetComponent<ShowFinalUIPopupViw>();
				Assert.Equal(i + 1, popup.yellowStars.Count(s => s.transform.localScale.x > 0.5f));
				popup.GetComponent<AppModalView>().Close();
				Engine.Run(0.1f);
			}
		}

		[Fact]
		public void ASavedShowFromTheListPlaysToItsEndAndTheListReturns()
		{
			// A saved show record with its cloths, scene models, animation order and one effect
			// entry, marked as new.
			var show = "{\"showName\":\"1_0\",\"showTimesIndex\":1,\"fansNum\":\"300\",\"isNew\":true,\"allCloths\":\"model_basic_001_body_001;\",\"animController\":\"ShowAnimController\","
				+ "\"sceneModels\":\"theater_base;opera_stage_curtain_01;opera_stage_music_01;\",\"animOrderIndex\":\"1;2;\",\"danceEffectData\":\"110,Viewer_Effect_1;\",\"morphData\":\"\"}";
			// The start runs on a new data folder and skips the age gate. The record is added
			// before the Video page of the status screen opens, so the list shows it.
			Play.NewDataFolder();
			GameHost.Start();
			GameHost.Click("age_skip");
			Engine.Run(0.5f);
			Play.Get<GameRecordStateModel>().AddShowRecordData(show);
			var gameData = Play.Get<GameData>();
			Play.Get<GameLoadMyStatusSignal>().Dispatch(MyStatusType.Video);
			Engine.Run(1f);

			// While playing, targetGride is scaled to zero, environmentParent_New is built and the
			// record's isNew is cleared. When playback ends, both of the first two are undone.
			Tap("Play", 5f);
			Assert.True(gameData.isPlayingRecord);
			Assert.Equal(Vector3.zero, Play.Find("targetGride").transform.localScale);
			Assert.NotNull(Play.Find("environmentParent_New"));
			Assert.False((bool)Record(0)["isNew"]);

			Engine.Run(60f);
			Assert.False(gameData.isPlayingRecord);
			Assert.Null(Play.Find("environmentParent_New"));
			Assert.Equal(Vector3.one, Play.Find("targetGride").transform.localScale);
		}

		[Fact]
		public void HoldingAOnTheTestStagePlaysTheDanceClipsInTurn()
		{
			EnterShow("\"maxStar\":3");
			var clips = Play.Find("charaterAnimation").GetComponent<Animation>();
			Assert.False(clips.isPlaying);
			// One A press starts dance_002 at once, and dance_007 follows within 2.5 seconds.
			GameHost.Execute("key A");
			Assert.Equal("dance_002", clips.clip.name);
			Engine.Run(2.5f);
			Assert.Equal("dance_007", clips.clip.name);
		}

		[Fact]
		public void HoldingADownForSeveralFramesPlaysTheSequenceOnce()
		{
			EnterShow("\"maxStar\":3");
			var clips = Play.Find("charaterAnimation").GetComponent<Animation>();
			// Five A presses in a row. The loop then steps single frames for 20 seconds and logs
			// each new clip name while one plays, so the sequence is seen once up to dance_012 and
			// then stops.
			for (int i = 0; i < 5; i++) GameHost.Execute("key A");
			var played = new System.Collections.Generic.List<string> { clips.clip.name };
			for (float t = 0; t < 20f; t += Engine.FrameStep)
			{
				Engine.Step();
				if (clips.isPlaying && clips.clip.name != played[played.Count - 1]) played.Add(clips.clip.name);
			}
			Assert.Equal(new[] { "dance_002", "dance_007", "dance_010", "dance_011", "dance_012" }, played);
			Assert.False(clips.isPlaying);
		}
	}
}
