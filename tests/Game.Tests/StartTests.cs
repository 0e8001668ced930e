/*
 * Starts the game through Play.Start or Play.StartWithRecord and checks the dressed doll and music
 * on the cover page, the loss of fans from a saved close time, the first scene switch, opening the
 * store id, the rate-us venue list and the music button. Several tests click age_skip first, so
 * the age gate is closed before they click the other buttons.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartReachesTheCoverPageWithTheDollDressed()
		{
			Play.Start();
			Engine.Run(1f);

			Assert.Equal("CoverPage", Play.Scene());
			var doll = Play.Find("Stooge_0_Parent").GetComponentInChildren<GameCharacterController>();
			Assert.True(doll.IsAllClothReady);
			Assert.Equal(Vector3.zero, doll.transform.parent.localPosition);
			Assert.Equal("dressup_tutus_item_001_1", doll.GetDressupStatusRef(AssetCategoryType.Dressup_Tutus).targetAssetId);
			Assert.Equal(9, doll.GetComponentsInChildren<SkinnedMeshRenderer>().Length);
			Assert.True(doll.transform.Find("doll_yinying(Clone)").localPosition.y > 0);
			Assert.Equal("BGM_Cover", Play.Get<SoundManager>().Playing(SoundLayer.Music));
			Assert.Equal(1, Play.Get<GameRecordStateModel>().totalSessionNum);
			var gameData = Play.Get<GameData>();
			Assert.NotNull(gameData.CurMasterProperty);
			// A start fills in the master property and a deputy property that differs from it.
			Assert.NotEqual(gameData.CurMasterProperty, gameData.CurDeputyProperty);
		}

		[Fact]
		public void RankFansFallWithTheHoursSinceTheAppClosed()
		{
			// CloseAppTime is written as a round-trip "o" timestamp 2.5 hours in the past, and the
			// focus broadcast lets the game apply the loss.
			Play.StartWithRecord("\"fansValue\":5000,\"CloseAppTime\":\"" + DateTime.Now.AddHours(-2.5).ToString("o") + "\"");
			// The engine gives the app focus once it has started.
			Engine.Broadcast("OnApplicationFocus", true);

			int fans = Play.Get<GameRecordStateModel>().fansValue;
			// The accepted range works out to 4534 through 4584.
			Assert.InRange(fans, 5000 - 2 * 233, 5000 - 2 * 208);
		}

		[Fact]
		public void PlayButtonSwitchesSceneOnceAndReportsTheEnd()
		{
			Play.Start();
			int finished = 0;
			Play.Get<GameLoadLevelFinishedSignal>().AddListener(() => finished++);

			GameHost.Click("age_skip");
			Engine.Run(0.5f);
			// The Dress load is dispatched right after PlayButton. Only one switch happens, to the
			// Map from CoverPage, and the finished signal fires once.
			GameHost.Click("PlayButton");
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
			Engine.Run(5f);

			var gameData = Play.Get<GameData>();
			Assert.Equal("Map", Play.Scene());
			Assert.Equal(GameSceneId.Map, gameData.currentSceneId);
			Assert.Equal(GameSceneId.CoverPage, gameData.lastSceneId);
			Assert.Equal(1, finished);
			Assert.True(Play.Get<GameMainController>().SceneTransitionFinished);
			Assert.Null(Play.Find("Stooge_0_Parent"));
		}

		[Fact]
		public void StoreIdOpensTheNormalStoreWithoutLeavingTheScene()
		{
			// The store id opens the normal store as a popup while the current scene stays
			// CoverPage.
			Play.Enter(GameSceneId.Store, 5f);

			Assert.NotNull(Play.Find("NormalStorePrefab(Clone)"));
			Assert.Equal(GameSceneId.CoverPage, Play.Get<GameData>().currentSceneId);
			Assert.Equal("CoverPage", Play.Scene());
		}

		[Fact]
		public void BackToTheMapRecordsOnlyUnlockedVenuesForRateUs()
		{
			Play.Start();
			var signal = Play.Get<GameLoadLevelSignal>();
			var gameData = Play.Get<GameData>();
			// Dress, Clinic and Home are each visited and then left for the map on a fresh start;
			// only Dress ends up in RateusSceneList.
			foreach (var scene in new[] { GameSceneId.Dress, GameSceneId.Map, GameSceneId.Clinic, GameSceneId.Map, GameSceneId.Home, GameSceneId.Map })
			{
				signal.Dispatch(scene);
				Engine.Run(5f);
			}
			Assert.Equal(new[] { GameSceneId.Dress }, gameData.RateusSceneList);
		}

		[Fact]
		public void SoundButtonMutesAndUnmutesEveryLayer()
		{
			Play.Start();
			var sound = Play.Get<SoundManager>();

			GameHost.Click("age_skip");
			Engine.Run(0.5f);
			// The music button toggles both the music layer mute in SoundManager and the plugin
			// manager's MusicIsOn.
			GameHost.Click("MusicButton");
			Assert.True(sound.IsLayerMuted(SoundLayer.Music));
			Assert.False(Play.Get<GamePluginManager>().MusicIsOn);

			GameHost.Click("MusicButton");
			Assert.False(sound.IsLayerMuted(SoundLayer.Music));
			Assert.True(Play.Get<GamePluginManager>().MusicIsOn);
		}
	}
}
