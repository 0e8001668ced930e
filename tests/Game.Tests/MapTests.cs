/*
 * Drives the map scene from seeded save records and checks what it shows and where it leads: stats
 * labels, stars, phone messages, rank list, saved shows, timers, the rate-us popup and the star
 * cap. EnterMap builds a fresh data folder holding the given record, lets a hook change GameData,
 * then presses through the age gate and Play and waits out the intro. Popup reads the private
 * popup type by reflection from the live message popup. Because each EnterMap starts a new folder,
 * a second call inside one test begins again from its own record.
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
	public class MapTests
	{
		/// <summary>
		/// A bare list of JSON members with no outer braces, so tests add members with a leading
		/// comma; StartWithRecord wraps the text as the GameRecordStateModel object.
		/// </summary>
		const string Returning = "\"firstEnterScenes\":\";Dress;Home\",\"showTimes\":2,\"isFirstFlow\":false";

		/// <summary>Starts from a saved record (JSON members), presses Play and waits out the map's intro.</summary>
		static GameData EnterMap(string record = Returning, Action<GameData> before = null)
		{
			Play.StartWithRecord(record);
			var gameData = Play.Get<GameData>();
			// The hook runs after the host starts but before the two clicks, so changes such as an
			// added scene id or an owned product are in place when the map first builds.
			if (before != null) before(gameData);
			GameHost.Click("age_skip");
			Engine.Run(0.5f);
			GameHost.Click("PlayButton");
			// Eight seconds covers the map's intro; the assertions that follow read the settled
			// state.
			Engine.Run(8f);
			return gameData;
		}


		/// <summary>
		/// Use only while a popup exists: with none, Play.Find returns null and GetComponent on it
		/// throws a NullReferenceException.
		/// </summary>
		static PhoneMsgType Popup() { return (PhoneMsgType)typeof(GamePhoneMessageAutoCountoller).GetField("_CurPopupMsgType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find("MobileMessagePopup(Clone)").GetComponent<GamePhoneMessageAutoCountoller>()); }


		[Fact]
		public void FirstVisitShowsLabelsStarsAndTheFirstMessagesWhileDragStaysLocked()
		{
			// An empty record wraps to an empty object, which is the first-run state; the seeded
			// Dress id is expected to be consumed into one star, so the list ends empty and the
			// label reads "1 / 1".
			var gameData = EnterMap("", g => g.sceneIdList.Add(GameSceneId.Dress));
			var main = Play.Get<GameMainController>();

			Assert.Equal("0", Play.Text("fansText"));
			Assert.Equal("20", Play.Text("rankText"));
			Assert.True(Play.Find("MapScene").transform.Find("mapStar5").gameObject.activeSelf);
			Assert.Equal(1, gameData.lastStarCount);
			Assert.Equal("1 / 1", Play.Text("starText"));
			Assert.Empty(gameData.sceneIdList);
			Assert.Equal(PhoneMsgType.FirstPlay, Popup());
			Assert.False(gameData.hasMsg);

			// Back and Close while the first message is up keep the map loaded and advance to
			// FirstPlayNext, and drag stays locked until that second message is also closed.
			GameHost.Click("MapBackButtonEvent");
			GameHost.Click("Close");
			Engine.Run(1f);
			Assert.False(main.isCanDrag);
			Assert.Equal(PhoneMsgType.FirstPlayNext, Popup());
			Assert.Equal("Map", Play.Scene());

			GameHost.Click("Close");
			Engine.Run(1f);
			Assert.True(main.isCanDrag);
			Assert.Null(Play.Find("MobileMessagePopup(Clone)"));
		}

		[Fact]
		public void DragScrollsTheMapWithinItsBounds()
		{
			EnterMap();
			var map = Play.Find("Map").transform;
			Assert.Equal(4f, map.position.x, 3);

			GameHost.Drag("Map", -300, 0);
			// With the frame's delta time t, one drag of -300 is expected to move x by 300 * t *
			// 0.6 from its start at 4.
			Assert.Equal(4f - 300 * Time.deltaTime * 0.6f, map.position.x, 3);

			GameHost.Drag("Map", -300, 0);
			// The second identical drag is expected to leave x at exactly -4, which the test's
			// name treats as the map's bound.
			Assert.Equal(-4f, map.position.x, 3);
		}

		[Fact]
		public void VenueButtonLoadsItsVenueAndBackGoesToTheCover()
		{
			EnterMap();
			GameHost.Click("Dress");
			Engine.Run(1f);
			// The scene is still Map one second after the click and becomes Dressup only within
			// the next five.
			Assert.Equal("Map", Play.Scene());
			Engine.Run(5f);
			Assert.Equal("Dressup", Play.Scene());
			Assert.Equal(EnteySceneClickType.From_Map_Click, Play.Get<GameData>().ClickEnteySceneType);

			// A fresh start from the default record, so the back button is tested from the same
			// entry state.
			EnterMap();
			GameHost.Click("MapBackButtonEvent");
			Engine.Run(3f);
			Assert.Equal("CoverPage", Play.Scene());
		}

		[Fact]
		public void IdlePhoneRingsAndItsMessageStaysOrGoesToItsTarget()
		{
			var gameData = EnterMap();
			// Thirty-one idle seconds let the phone ring without any input.
			Engine.Run(31f);
			Assert.True(gameData.hasMsg);
			Assert.Equal(PhoneMsgType.DailyInviation, gameData.curMsg);
			Assert.Equal("sender_Ada", Play.Find("PhoneButton").GetComponent<Image>().sprite.name);

			GameHost.Click("PhoneButton");
			Engine.Run(1f);
			Assert.Equal(PhoneMsgType.DailyInviation, Popup());
			GameHost.Click("Close");
			Engine.Run(3f);
			Assert.Equal("Map", Play.Scene());
			Assert.True(Play.Get<GameMainController>().isCanDrag);

			// curMsg is set directly before each press, so the popup shown does not depend on what
			// closing the previous one left behind.
			gameData.curMsg = PhoneMsgType.DailyInviation;
			GameHost.Click("PhoneButton");
			Engine.Run(1f);
			GameHost.Click("Go");
			Engine.Run(1f);
			Assert.NotNull(Play.Find("VideoBackground(Clone)"));

			gameData.curMsg = PhoneMsgType.EndDress;
			// Dispatching the signal opens the message for the current curMsg without pressing the
			// phone, and its Go button then loads that message's target scene.
			Play.Get<GamePhoneMessageSignal>().Dispatch();
			Engine.Run(1f);
			GameHost.Click("Go");
			Engine.Run(6f);
			Assert.Equal("MakeUp", Play.Scene());
			Assert.Equal(EnteySceneClickType.From_Phone_Click, gameData.ClickEnteySceneType);
		}

		[Fact]
		public void APhoneWithoutATipStillRings()
		{
			var gameData = EnterMap();
			// With the tip transform removed, ringing must still set hasMsg and change the sender
			// sprite.
			Play.Find("PhoneButton").GetComponent<UIMessageButtonView>().tipTrans = null;
			Engine.Run(31f);
			Assert.True(gameData.hasMsg);
			Assert.Equal("sender_Ada", Play.Find("PhoneButton").GetComponent<Image>().sprite.name);
		}

		[Fact]
		public void RankPopupListsTheRowsRenamesAndTheIconGoesHome()
		{
			// 600 fans are expected to place the player at rank 16 (not a drop), so the rank
			// message opens first, and the saved character name shows up in the list.
			var gameData = EnterMap(Returning + ",\"fansValue\":600,\"stringKeyValueDic\":{\"characterName\":\"Lina\"}");
			Assert.Equal(16, Play.Get<GameRecordStateModel>().lastRank);
			Assert.False(gameData.isRankDrop);
			Assert.Equal(PhoneMsgType.ShowRank, Popup());
			Assert.Equal("16", Play.Text("PhoneRankText"));
			GameHost.Click("Go");
			Engine.Run(2f);

			// Rows are read in child order: row 0 is the top entry at 9500 fans and row 15, the
			// sixteenth, is the player's own row.
			var rows = Play.Find("rankGride").GetComponentsInChildren<RankItemView>();
			Assert.Equal("9500", rows[0].mPlayerFans.text);
			Assert.Equal("Lina", rows[15].mPlayerName.text);
			Assert.Equal("600", rows[15].mPlayerFans.text);
			Assert.True(Play.Get<GameRecordStateModel>().GetBool("RankBar"));
			Assert.False(Play.Find("RankBadge").transform.Find("TargetObj").gameObject.activeSelf);

			// Renaming through the player's row stores the new name under the key that GameData
			// names.
			GameHost.Click("Row15/mPlayerNameBG");
			Engine.Run(1f);
			Play.Find("NameInput").GetComponent<InputField>().text = "Mira";
			GameHost.Click("HomeEditNameOk");
			Assert.Equal("Mira", Play.Get<GameRecordStateModel>().GetString(gameData.characterNameKey));

			// The icon on the player's row loads Home and sets the flag that records that click.
			GameHost.Click("Row15/mPlayerIcon");
			Engine.Run(5f);
			Assert.Equal("Home", Play.Scene());
			Assert.True(gameData.isRankPopPlayerIconClick);
		}

		[Fact]
		public void SavedShowsListNewestFirstPlayHandsTheNameAndDeleteSaves()
		{
			// showRecordList is saved as a JSON array of strings, each string holding an encoded
			// show object, so the array is serialised separately to escape the inner quotes.
			var shows = System.Text.Json.JsonSerializer.Serialize(new[] {
				"{\"showName\":\"ShowA\",\"showTimesIndex\":1,\"fansNum\":120,\"isNew\":false}",
				"{\"showName\":\"ShowB\",\"showTimesIndex\":2,\"fansNum\":340,\"isNew\":true}" });
			var gameData = EnterMap(Returning + ",\"showRecordList\":" + shows);
			string played = null;
			gameData.playRecordVideoSignal.AddListener((name, flag) => played = name);
			Play.Get<GameLoadMyStatusSignal>().Dispatch(MyStatusType.Video);
			Engine.Run(1f);

			var items = Play.Find("targetGride").GetComponentsInChildren<ShowRecordVideoItemView>();
			// The record holds ShowA then ShowB, yet the view lists ShowB (index 2, 340 fans)
			// first, so higher showTimesIndex comes first.
			Assert.Equal(new[] { "340", "120" }, items.Select(i => i.fansNumText.text));
			Assert.True(items[0].newTagObj.activeSelf);
			// The grid has four children for two shows, and deleting one takes it to three.
			Assert.Equal(4, Play.Find("targetGride").transform.childCount);

			// items[1] is ShowA; deleting it must rewrite the save file so that only the ShowB
			// string stays in the list.
			items[1].DeleteTargetVideo();
			Engine.Run(0.5f);
			Assert.Equal(3, Play.Find("targetGride").transform.childCount);
			var saved = JsonMapper.ToObject(File.ReadAllText(GameRecordStateModel.DbPath))["GameRecordStateModel"]["showRecordList"];
			Assert.Equal(1, saved.Count);
			Assert.Contains("ShowB", (string)saved[0]);

			// items[0] is still ShowB, so Play hands "ShowB" to the listener and clears its new
			// tag.
			items[0].PlayTargetVideo();
			Assert.Equal("ShowB", played);
			Assert.False(items[0].newTagObj.activeSelf);
		}

		[Fact]
		public void MapStatusShowsDressCodeTimerLocksAndBadges()
		{
			// dailyTime is two hours ahead in round-trip ("o") format, so the invitation timer
			// later reads "01:5…" after a few elapsed seconds.
			var gameData = EnterMap(Returning + ",\"dailyTime\":\"" + DateTime.Now.AddHours(2).ToString("o") + "\"");
			Assert.Equal(gameData.CurMasterProperty + " & " + gameData.CurDeputyProperty, Play.Find("DressCode").GetComponent<TextMesh>().text);
			Assert.True(Play.Find("RankBadge").transform.Find("TargetObj").gameObject.activeSelf);

			// SpaOpen exists under Map but is inactive, so a lookup by name finds nothing; the
			// child is reached through the Map transform instead.
			Assert.Null(Play.Find("SpaOpen"));
			var spaOpen = Play.Find("Map").transform.Find("SpaOpen").gameObject;
			// A successful purchase signal alone leaves Spa hidden; only after the product is
			// owned does the same signal show it.
			Play.Get<PurchasedIAPSignal>().Dispatch(new PurchaseIAPResult { result = PurchaseResult.Ok });
			Engine.Run(0.2f);
			Assert.False(spaOpen.activeSelf);
			Play.Own(GameProductId.Spa);
			Play.Get<PurchasedIAPSignal>().Dispatch(new PurchaseIAPResult { result = PurchaseResult.Ok });
			Engine.Run(0.2f);
			Assert.True(spaOpen.activeSelf);

			gameData.curMsg = PhoneMsgType.DailyInviation;
			Play.Get<GamePhoneMessageSignal>().Dispatch();
			Engine.Run(1.5f);
			Assert.StartsWith("01:5", Play.Text("Timer"));
			Assert.Equal(gameData.CurMasterProperty, Play.Text("Master"));

			// The map's daily timer counts down while the theatre is short of stars, and hides once it has them.
			var record = Play.Get<GameRecordStateModel>();
			var label = Play.Find("DailyTimer/text").GetComponent<TextMesh>();
			// After the one-second run about 7199.5 s remain and the label reads 02:00:00; 7198.5
			// s reads 01:59:59, so a half second rounds up.
			record.nextDailyTime = DateTime.Now.AddSeconds(7200.5);
			Engine.Run(1f);
			Assert.Equal("02:00:00", label.text);
			record.nextDailyTime = DateTime.Now.AddSeconds(7199.5);
			Engine.Run(1f);
			Assert.Equal("01:59:59", label.text);
			// Filling the stars up to maxStar is expected to hide the label within one second.
			record.currentStar = record.maxStar;
			Engine.Run(1f);
			Assert.False(label.gameObject.activeSelf);
		}

		[Fact]
		public void RateUsOpensOnceAfterAVenue()
		{
			var gameData = EnterMap();
			var load = Play.Get<GameLoadLevelSignal>();
			// One trip to Dress and back to the map is enough for the rate-us popup, and the list
			// of scenes that count towards it is emptied when it opens.
			load.Dispatch(GameSceneId.Dress);
			Engine.Run(5f);
			load.Dispatch(GameSceneId.Map);
			Engine.Run(8f);
			Assert.NotNull(Play.Find("RateUsPrefab(Clone)"));
			Assert.Empty(gameData.RateusSceneList);

			// Later closes the popup and clears isCanShowRateUs, so the same trip made a second
			// time shows nothing.
			GameHost.Click("Later");
			Engine.Run(1f);
			Assert.Null(Play.Find("RateUsPrefab(Clone)"));
			Assert.False(gameData.isCanShowRateUs);

			load.Dispatch(GameSceneId.Dress);
			Engine.Run(5f);
			load.Dispatch(GameSceneId.Map);
			Engine.Run(8f);
			Assert.Null(Play.Find("RateUsPrefab(Clone)"));
		}

		[Fact]
		public void RankChangesQueueTheirMessageOnlyAboveOneStar()
		{
			// With no fans, the saved rank of 10 is recomputed to 20; the drop is queued as curMsg
			// and marked, but no popup opens on entry.
			var gameData = EnterMap(Returning + ",\"fansValue\":0,\"lastRank\":10,\"rankValue\":10");
			Assert.Equal(PhoneMsgType.ShowRankDrop, gameData.curMsg);
			Assert.True(gameData.isRankDrop);
			Assert.Null(Play.Find("MobileMessagePopup(Clone)"));
			Assert.Equal(20, Play.Get<GameRecordStateModel>().rankValue);

			// With showTimes 1 the cap is one star, and even with 600 fans lastRank stays 20 and
			// no rank message is queued or shown.
			EnterMap("\"firstEnterScenes\":\";Dress;Home\",\"showTimes\":1,\"isFirstFlow\":false,\"fansValue\":600");
			Assert.Equal(1, Play.Get<GameRecordStateModel>().maxStar);
			Assert.Equal(20, Play.Get<GameRecordStateModel>().lastRank);
			Assert.Null(Play.Find("MobileMessagePopup(Clone)"));
		}

		[Fact]
		public void StarCapFollowsShowTimesAndThePurchase()
		{
			// showTimes 2 gives a cap of 3, so a saved 5 stars reads "3 / 3" and the full cap
			// queues StarEnough.
			EnterMap(Returning + ",\"currentStar\":5");
			Assert.Equal(3, Play.Get<GameRecordStateModel>().maxStar);
			Assert.Equal("3 / 3", Play.Text("starText"));
			Assert.Equal(PhoneMsgType.StarEnough, Play.Get<GameData>().curMsg);

			// Owning UltimateDance before the map builds gives three stars and a full progress
			// bar, with no StarEnough message.
			var gameData = EnterMap(Returning, g => Play.Own(GameProductId.UltimateDance));
			Assert.Equal(3, gameData.lastStarCount);
			Assert.Equal(1f, Play.Find("starProcessImage").GetComponent<Image>().fillAmount);
			Assert.NotEqual(PhoneMsgType.StarEnough, gameData.curMsg);
		}

		[Fact]
		public void ClosingTheFirstRankMessageOnTheMapQueuesTheFirstFinishMessage()
		{
			// Leaving isFirstFlow out of the record makes 600 fans open the first-rank message
			// with rank 16; closing it queues FirstMainFinish, and drag stays locked.
			EnterMap("\"firstEnterScenes\":\";Dress;Home\",\"showTimes\":2,\"fansValue\":600");
			Assert.Equal(PhoneMsgType.ShowRankFirst, Popup());
			Assert.Equal("16", Play.Text("PhoneRankTextOne"));
			GameHost.Click("Close");
			Engine.Run(1f);
			Assert.Equal(PhoneMsgType.FirstMainFinish, Popup());
			Assert.False(Play.Get<GameMainController>().isCanDrag);
		}
	}
}
