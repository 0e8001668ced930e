/*
 * Opens the photo studio in a new data folder with its own album directory, then checks zoom, doll
 * turning, gesture tips, screenshots, album picks behind a permission prompt, the background
 * carousel, device cameras and particle effects. Click can seed Unity's random generator right
 * before a press, so a permission outcome is fixed by the Refuse or Grant seed. Shown lists the
 * three slot textures by name, with "null" for an empty slot, so the carousel can be compared as
 * one array.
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
	public class PhotoTests
	{
		/// <summary>Seeds whose first, fourth and seventh draws all refuse or all grant, whether or not an idle pose draws first.</summary>
		const int Refuse = 2, Grant = 3;

		static string EnterStudio()
		{
			// The album variable must be set before GameHost.Start; NewDataFolder also points the
			// data and cache paths at the same temp root.
			var album = Path.Combine(Play.NewDataFolder(), "album");
			Environment.SetEnvironmentVariable("GAME_ALBUM_PATH", album);
			GameHost.Start();
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.PhotoStudio);
			Engine.Run(6f);
			return album;
		}

		static void Click(string name, int seed = 0)
		{
			// A seed of 0 leaves the random state as it is, so unseeded clicks follow whatever
			// earlier draws left.
			if (seed != 0) UnityEngine.Random.InitState(seed);
			GameHost.Click(name);
			Engine.Run(3f);
		}

		static void Drag(float dx) { GameHost.Drag("PhotoBackground", dx, 0); Engine.Run(1f); }

		static RawImage[] Slots() { return Play.Find("PhotoBackground").GetComponent<GamePhotoStudioBgImageView>().imageSlots; }

		static string[] Shown() { return Slots().Select(s => s.texture == null ? "null" : s.texture.name).ToArray(); }


		[Fact]
		public void StudioZoomsAndTurnsTheDollShootsSavesToTheAlbumPicksThatPictureAndNextGoesToTrainingTheFirstTime()
		{
			var album = EnterStudio();
			Assert.True(Play.Get<GameMainController>().SceneTransitionFinished);
			// The centre slot starts on photo_bg_001, with the left neighbour wrapping round to
			// photo_bg_004.
			Assert.Equal(new[] { "photo_bg_004", "photo_bg_001", "photo_bg_002" }, Shown());

			GameHost.Pinch("MainCharacter", 120);
			// A 120-unit pinch moves the camera in by 120 / 30 * 0.8 = 3.2, from z 25 to 21.8.
			Assert.Equal(25f - 120f / 30f * 0.8f, Camera.main.transform.localPosition.z, 3);
			var doll = Play.Find("MainCharacter").transform;
			float turned = doll.eulerAngles.y;
			GameHost.Drag("MainCharacter", 150, 0, "OnTwoFingerDrag");
			// Adding 360 before the modulo keeps a negative change in range; 285 degrees is a turn
			// of 75 degrees the other way for a 150-pixel drag.
			Assert.Equal(285f, (doll.eulerAngles.y - turned + 360f) % 360f, 1);
			Assert.Null(Play.Find("pinchTip"));
			Assert.Null(Play.Find("TwoFingerDragTip"));
			// Each finished gesture tip is appended after a semicolon, in the order it was
			// finished.
			Assert.Equal(";pinchTip;TwoFingerDragTip", Play.Get<GameRecordStateModel>().GetFinishedPhotoGestureTips());

			Click("Button_ScreenShot");
			var shot = Play.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png");
			Assert.True(File.Exists(shot));
			Click("SaveButton");
			// Single also requires that saving produced exactly one album file, and its bytes must
			// match the screenshot.
			Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(Directory.GetFiles(album).Single()));
			Click("CloseButton");
			Assert.Null(Play.Find("PhotoStudio_Photo_Prefab(Clone)"));
			// With permission granted, the picked album file's name (without extension) becomes
			// the centre slot's texture.
			Click("Button_PickImageFromAlbum", Grant);
			Assert.Equal(Path.GetFileNameWithoutExtension(Directory.GetFiles(album).Single()), Slots()[1].texture.name);

			Click("NextButton");
			Engine.Run(3f);
			Assert.Equal("TrainingRoom", Play.Scene());
			// The first Next goes to TrainingRoom and clears FirstPhotoNextButton, which sends
			// later visits elsewhere.
			Assert.False(Play.Get<GameRecordStateModel>().FirstPhotoNextButton);
		}

		[Fact]
		public void AlbumPickAsksOnceThenTheAlertRefusesOrOpensSettingsAndAsksAgainAndAnEmptyAlbumCancels()
		{
			EnterStudio();
			var list = Play.Get<GameData>().listPhotoImageData;
			// A refused first request leaves the background list at four images and sets the
			// request flag to 2.
			Click("Button_PickImageFromAlbum", Refuse);
			Assert.Equal(4, list.Count);
			Assert.Equal(2, Play.Get<GameRecordStateModel>().PermissionRequestFlag);

			// After a refusal the next press shows an alert instead of asking; its second button
			// only dismisses it.
			Click("Button_PickImageFromAlbum");
			Assert.Equal("Open settings", Play.Text("ShowAlertViewOne/Text"));
			Click("ShowAlertViewTwo");
			Assert.Null(Play.Find("ShowAlertViewUIPrefab(Clone)"));
			Assert.Equal(4, list.Count);

			Click("Button_PickImageFromAlbum");
			// The first alert button asks again; with Grant but an album that has no files, the
			// pick cancels and the carousel is unchanged.
			Click("ShowAlertViewOne", Grant);
			Assert.Equal(4, list.Count);
			Assert.Equal(new[] { "photo_bg_004", "photo_bg_001", "photo_bg_002" }, Shown());
		}

		[Fact]
		public void BackgroundStepsWrapsSnapsBackAndGivesWayToTheCameras()
		{
			EnterStudio();
			// A 700-pixel drag left steps the carousel forward one image; a 300-pixel drag right
			// is too short, so it snaps back and re-centres the middle slot at x 0.
			Drag(-700);
			Assert.Equal(new[] { "photo_bg_001", "photo_bg_002", "photo_bg_003" }, Shown());
			Drag(300);
			Assert.Equal(new[] { "photo_bg_001", "photo_bg_002", "photo_bg_003" }, Shown());
			Assert.Equal(0f, Slots()[1].rectTransform.localPosition.x);
			Drag(700);
			Drag(700);
			// Two steps back from photo_bg_002 wrap past the start to photo_bg_004, and one left
			// swipe steps forward again to photo_bg_001.
			Assert.Equal(new[] { "photo_bg_003", "photo_bg_004", "photo_bg_001" }, Shown());
			GameHost.Gesture("OnSwipe", new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left });
			Engine.Run(1f);
			Assert.Equal(new[] { "photo_bg_004", "photo_bg_001", "photo_bg_002" }, Shown());

			var cameraImage = Play.Find("PhotoBackground").GetComponent<GamePhotoStudioBgImageView>().cameraImage;
			// While the camera background is on, the back camera plays, every slot is hidden and a
			// drag leaves the centre index at 0.
			Click("Button_SwitchToCameraImageBg", Grant);
			var back = (WebCamTexture)cameraImage.texture;
			Assert.True(back.isPlaying);
			Assert.Equal("Back Camera", back.deviceName);
			Assert.All(Slots(), s => Assert.False(s.gameObject.activeSelf));
			Drag(-700);
			Assert.Equal(0, Play.Get<GameData>().PhotoStudioCenterImageIndex);

			// Switching cameras stops the back texture and assigns the front one; going back to
			// images stops that too and shows the slots and the album button again.
			Click("Button_ChangeFrontOrBackCamera");
			Assert.False(back.isPlaying);
			Assert.Equal("Front Camera", ((WebCamTexture)cameraImage.texture).deviceName);
			Click("Button_SwitchToImageBg");
			Assert.False(((WebCamTexture)cameraImage.texture).isPlaying);
			Assert.All(Slots(), s => Assert.True(s.gameObject.activeSelf));
			Assert.NotNull(Play.Find("Button_PickImageFromAlbum"));
		}

		[Fact]
		public void FinishedTipsAreRecordedAndStayHiddenOnTheNextVisitWhoseNextGoesToTheRestaurant()
		{
			EnterStudio();
			var root = Play.Find("MainCharacter_Parent").transform;
			var start = root.position;
			// A one-finger drag on the doll moves its parent, while a drag that starts on a button
			// leaves the background index at 0.
			GameHost.Drag("MainCharacter", 150, 0);
			Assert.NotEqual(start, root.position);
			GameHost.Drag("Button_ScreenShot", 200, 0);
			Assert.Equal(0, Play.Get<GameData>().PhotoStudioCenterImageIndex);
			Assert.Null(Play.Find("oneFingerDragTip"));
			Assert.NotNull(Play.Find("bgTip"));
			Assert.Equal(";oneFingerDragTip", Play.Get<GameRecordStateModel>().GetFinishedPhotoGestureTips());

			// This is not the first Next, so it leads out of the studio; the return visit keeps
			// oneFingerDragTip hidden, shows TwoFingerDragTip at x 180, and its Next goes to
			// Restaurant.
			Click("NextButton");
			Engine.Run(6f);
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.PhotoStudio);
			Engine.Run(6f);
			Assert.Null(Play.Find("oneFingerDragTip"));
			Assert.Equal(180f, Play.Find("TwoFingerDragTip").transform.localPosition.x);
			Click("NextButton");
			Engine.Run(3f);
			Assert.Equal("Restaurant", Play.Scene());
		}

		[Fact]
		public void NoEffectPlaysTwiceInARow()
		{
			EnterStudio();
			var effects = UnityEngine.Object.FindObjectOfType<GamePhotoSceneManager>().photoParticleEffects;
			int last = -1;
			// Stopping every effect before each press means FindIndex sees only the one just
			// started; starting last at -1 also fails the first press if nothing plays.
			for (int i = 0; i < 12; i++)
			{
				foreach (var e in effects) e.Stop();
				GameHost.Click("Button_ParticleEffect");
				int played = Array.FindIndex(effects, e => e.isPlaying);
				Assert.NotEqual(last, played);
				last = played;
			}
		}
	}
}
