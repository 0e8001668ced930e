/*
 * Plays the cover shoot scene through the game host: pick a cover, shoot three photos, choose one
 * in the photo popup and save it to an album folder. EnterCoverShoot gives each run a new data
 * folder, points GAME_ALBUM_PATH at an album inside it, starts the host, dispatches the load
 * signal and waits up to ten seconds for the cover popup. The Click helper taps and then runs the
 * engine for a set time, and ShootThree chains the taps that lead from the tutorial to the photo
 * popup. Tests check taps made too early or during a shot, the popup clock, and closing while
 * Time.timeScale is zero.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class CoverShootTests
	{
		const string PhotoPopup = "CoverShoot_SelectPhoto_Prefab(Clone)";

		static string EnterCoverShoot()
		{
			// The album path is set before GameHost.Start, so the started game sees it.
			var album = Path.Combine(Play.NewDataFolder(), "album");
			Environment.SetEnvironmentVariable("GAME_ALBUM_PATH", album);
			GameHost.Start();
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.CoverShoot);
			Play.RunUntil(() => Play.Find("CoverShoot_SelectCover_Prefab(Clone)") != null, 10f);
			return album;
		}

		static void Click(string name, float wait)
		{
			GameHost.Click(name);
			Engine.Run(wait);
		}

		/// <summary>
		/// Photos are numbered from 0, so Shot(0) is the file of Photo_1.
		/// </summary>
		static string Shot(int n) { return Play.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_CoverShoot_" + n); }

		static Vector3 CameraPosition() { return Camera.main.transform.localPosition; }

		static Vector3 Preset(int n) { return Camera.main.GetComponent<CoverShootCameraAni>().mCameraPos[n]; }

		static Vector3 PresetAngle(int n) { return Camera.main.GetComponent<CoverShootCameraAni>().mCameraAngel[n]; }

		static string Sprite(string name) { return Play.Find(name).GetComponent<Image>().sprite.name; }

		/// <summary>
		/// Each shutter tap gets two seconds to finish, since a tap during a shot is ignored, as
		/// the taps test shows.
		/// </summary>
		static GameCoverShootPhotoPopupView ShootThree()
		{
			Click("CloseTutorial", 2f);
			Click("ConfirmButton", 2f);
			for (int i = 0; i < 3; i++) Click("ShutterButton", 2f);
			Play.RunUntil(() => Play.Find(PhotoPopup) != null, 10f);
			return Play.Find(PhotoPopup).GetComponent<GameCoverShootPhotoPopupView>();
		}

		/// <summary>
		/// The camera has to start within 0.02 of preset 0. Each shot i writes screenshot i,
		/// selects photo index i, shows cover sprite 1 behind the photo and fills thumbnail i + 1.
		/// After the first two shots the camera turns to angle preset i + 1. Choosing mPhotoView1
		/// and saving must put exactly one file in the album, byte for byte equal to screenshot 0.
		/// </summary>
		[Fact]
		public void PlayerPicksACoverShootsThreeFramedPhotosAndSavesTheChosenOne()
		{
			var album = EnterCoverShoot();
			var data = Play.Get<GameData>();
			Assert.NotNull(Play.Find("CoverShoot_SelectCover_Prefab(Clone)"));
			Assert.True(Vector3.Distance(Preset(0), CameraPosition()) < 0.02f);

			Click("CloseTutorial", 2f);
			Assert.Null(Play.Find("CoverShootTutorial"));
			Click("Cover2", 0f);
			Assert.Equal(CoverIndex.Cover_2, data.CurSelectCoverIndex);
			Assert.Equal("mBGSpr_Select", Sprite("Cover2"));
			Assert.Equal("mBGSpr_Normal", Sprite("Cover1"));
			Assert.True(Play.Find("Cover2").GetComponentInChildren<ParticleSystem>().isPlaying);
			Click("ConfirmButton", 2f);
			Assert.Null(Play.Find("CoverShoot_SelectCover_Prefab(Clone)"));

			var button = Play.Find("ShutterButton").GetComponent<GameCameraPhotoButtonView>();
			for (int i = 0; i < 3; i++)
			{
				Click("ShutterButton", 2f);
				Assert.True(File.Exists(Shot(i)));
				Assert.Equal((PhotoIndex)i, data.CurSelectPhotoIndex);
				Assert.Same(button.mCoverSprs[1], button.mPhotoBG.GetComponent<Image>().sprite);
				Assert.True(Play.Find("Thumb" + (i + 1)).transform.Find("mPhotoContent").gameObject.activeSelf);
				if (i < 2) Assert.True(Vector3.Distance(PresetAngle(i + 1), Camera.main.transform.localEulerAngles) < 0.01f);
			}
			Engine.Run(1f);
			Assert.NotNull(Play.Find(PhotoPopup));
			Assert.Null(Play.Find("ShutterButton"));

			Click("mPhotoView1", 0f);
			Assert.Equal("mBGSpr_Select", Sprite("mPhotoView1"));
			Assert.Same(data.getPhotoSprite(PhotoIndex.Photo_1), Play.Find("ShowPhotoView").GetComponent<Image>().sprite);
			Click("mBtnOk", 2f);
			// After Ok the second photo view has moved to y = 768, checked to one decimal.
			Assert.Equal(768f, Play.Find("mPhotoView2").transform.localPosition.y, 1);
			Click("mBtnSave", 0f);
			Assert.Equal(File.ReadAllBytes(Shot(0)), File.ReadAllBytes(Directory.GetFiles(album).Single()));
			Click("mBtnDone", 1f);
			Assert.Null(Play.Find(PhotoPopup));
		}

		/// <summary>
		/// The tutorial has to close with time stopped, and timeScale is set back to 1 before the
		/// assert, so a failing assert does not leave it at zero.
		/// </summary>
		[Fact]
		public void TheTutorialClosesWhileTheGameIsPaused()
		{
			EnterCoverShoot();
			Time.timeScale = 0;
			Click("CloseTutorial", 2f);
			Time.timeScale = 1;
			Assert.Null(Play.Find("CoverShootTutorial"));
		}

		/// <summary>
		/// A cover tap during the intro leaves Cover_1 selected. Of the back-to-back shutter taps,
		/// the second arrives while the first shot is in progress and is dropped, so only shots 0
		/// and 1 exist after them. A photo tap during the popup's intro leaves Photo_3, the last
		/// shot, selected.
		/// </summary>
		[Fact]
		public void TapsDuringTheIntrosAndWhileShootingAreIgnored()
		{
			EnterCoverShoot();
			var data = Play.Get<GameData>();
			Click("Cover3", 0f);
			Assert.Equal(CoverIndex.Cover_1, data.CurSelectCoverIndex);
			Engine.Run(2f);

			Click("CloseTutorial", 2f);
			Click("ConfirmButton", 2f);
			GameHost.Click("ShutterButton");
			Click("ShutterButton", 2f);
			Click("ShutterButton", 2f);
			Assert.True(File.Exists(Shot(1)));
			Assert.False(File.Exists(Shot(2)));

			Click("ShutterButton", 0f);
			Play.RunUntil(() => Play.Find(PhotoPopup) != null, 10f);
			Click("mPhotoView1", 0f);
			Assert.Equal(PhotoIndex.Photo_3, data.CurSelectPhotoIndex);
		}

		/// <summary>
		/// Left alone for 32 seconds, the clock reads 00:00, Save appears and the first photo view
		/// has moved to y = 768. In a second run, Ok after two seconds must freeze the clock text,
		/// and Done must still close the popup while timeScale is zero.
		/// </summary>
		[Fact]
		public void TheClockPicksTheSelectedPhotoAtZeroAndOkStopsIt()
		{
			EnterCoverShoot();
			var popup = ShootThree();
			Engine.Run(2f);
			Assert.False(popup.mBtnSave.activeSelf);
			Engine.Run(30f);
			Assert.Equal("00:00", popup.mClockText.text);
			Assert.True(popup.mBtnSave.activeSelf);
			Assert.Equal(768f, popup.mPhotoView1.transform.localPosition.y, 1);

			EnterCoverShoot();
			popup = ShootThree();
			Engine.Run(2f);
			Click("mBtnOk", 1f);
			var clock = popup.mClockText.text;
			Engine.Run(5f);
			Assert.Equal(clock, popup.mClockText.text);

			Time.timeScale = 0;
			Click("mBtnDone", 2f);
			Time.timeScale = 1;
			Assert.Null(Play.Find(PhotoPopup));
		}
	}
}
