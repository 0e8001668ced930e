/*
 * Drives the hair salon scene with host clicks and drags, then checks the worn hair, the saved
 * hair and cloth records, star payouts and the saved avatar image. Each test enters through
 * EnterSalon. That helper can seed a hair record during entry and subscribes a listener that
 * appends every GenerateStarSingal dispatch to mPays. Click and Drag run the engine for a wait
 * after each input, so step changes and animations settle before the asserts read state. Steps are
 * reached either by working the tools or by pressing Next and Previous.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SalonTests
	{
		/// <summary>
		/// One entry per star payout, encoded as count * 100 + value; count 5 with value 18 is
		/// stored as 518. It is an instance field and xUnit builds a new instance for each test, so
		/// every test starts with an empty list.
		/// </summary>
		readonly List<int> mPays = new List<int>();

		/// <summary>
		/// Enters the salon and waits 6 seconds. The callback runs during entry, so the seeded
		/// record is already there when the doll is dressed, and the listener is in place before
		/// any payout. A null pHairRecord leaves the stored record untouched.
		/// </summary>
		GameCharacterController EnterSalon(string pHairRecord = null)
		{
			Play.Enter(GameSceneId.HairSalon, 6f, () =>
			{
				if (pHairRecord != null)
					Play.Get<GameRecordStateModel>().SetString(new GameDataManager().hairKey, pHairRecord);
				Play.Get<GenerateStarSingal>().AddListener((count, value) => mPays.Add(count * 100 + value));
			});
			return Play.Get<GamePlayerDressController>().mCharacterController;
		}

		static void Click(string name, float wait = 0.5f) { GameHost.Click(name); Engine.Run(wait); }

		/// <summary>
		/// Input.mousePosition is set first so that the drag starts at x = fromX, y = 0; dx and dy
		/// are offsets from that point.
		/// </summary>
		static void Drag(string name, float fromX, float dx, float dy, float wait = 0.5f)
		{
			Input.mousePosition = new Vector3(fromX, 0, 0);
			GameHost.Drag(name, dx, dy);
			Engine.Run(wait);
		}

		/// <summary>
		/// Expected hair ids come from GameData's HairTypeID table, indexed by style and then by
		/// colour.
		/// </summary>
		static string Hair(HairType style, AssetColorType color) { return Play.Get<GameData>().HairTypeID[style][color]; }

		/// <summary>
		/// The asset id the doll is set to wear in the hair category.
		/// </summary>
		static string Worn(GameCharacterController doll) { return doll.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair).targetAssetId; }

		static string HairRecord() { return Play.Get<GameRecordStateModel>().GetString(new GameDataManager().hairKey); }

		static bool Active(string name) { return Play.Find(name) != null; }

		static string AvatarPath() { return Path.Combine(Application.persistentDataPath, "characterAvatarImage.png"); }

		/// <summary>
		/// A 700 upward drag of the comb starting at x 800, with a 1 second wait; the tests expect
		/// BacteriaPanel to be open afterwards.
		/// </summary>
		static void CombToPanel() { Drag("BacteriaComb", 800, 0, 700, 1f); }

		[Fact]
		public void AVisitWashesCombsDyesAndStylesThenLeavingSavesHairClothesAndAvatar()
		{
			var doll = EnterSalon();
			Assert.Equal(GameDataManager.HairId_Init, Worn(doll));
			Drag("Shampoo", 0, 400, 0, 4f);
			Drag("Shower", 400, 400, 0, 4f);
			Click("Next", 2.5f);
			CombToPanel();
			// All four bugs are clicked, then 4 seconds let the comb step finish before dyeing
			// starts.
			foreach (var bug in new[] { "Bug1", "Bug2", "Bug3", "Bug4" })
				Click(bug);
			Engine.Run(4f);
			Click("Pink", 2f);
			Click("Purple", 2f);
			Click("Next", 2.5f);
			Click("Hair_03", 2f);
			// Five identical payouts of count 5 and value 18 have been recorded by the time a
			// style is chosen.
			Assert.Equal(new[] { 518, 518, 518, 518, 518 }, mPays);
			// Leaving through MapButton is what the asserts below depend on: the saved hair maps
			// to purple, the cloth record and the map's MainCharacter both carry the purple
			// Hair_03 id, and the avatar PNG is written.
			Click("MapButton", 6f);

			Assert.Equal("Map", Play.Scene());
			Assert.Equal(CharacterFoodColorType.Purple, GameDataManager.GetHairColorTypeByHairId(HairRecord()));
			Assert.Contains(Hair(HairType.Hair_03, AssetColorType.Color_Purple), Play.Get<GameRecordStateModel>().GetCharacterRecordData.clothContent);
			Assert.Equal(Hair(HairType.Hair_03, AssetColorType.Color_Purple), Worn(Play.Find("MainCharacter").GetComponent<GameCharacterController>()));
			Assert.True(File.Exists(AvatarPath()));
		}

		[Fact]
		public void LeavingAfterTwoColoursPutsTheHairRecordInTheClothRecord()
		{
			EnterSalon();
			// Four Next presses pass the steps without doing them; the later colour clicks are
			// still recorded, and with no style chosen the record is the Default style in purple.
			for (int i = 0; i < 4; i++)
				Click("Next", 2.5f);
			Click("Pink", 2f);
			Click("Purple", 2f);
			Click("MapButton", 6f);

			Assert.Equal(Hair(HairType.Default, AssetColorType.Color_Purple), HairRecord());
			Assert.Contains(HairRecord(), Play.Get<GameRecordStateModel>().GetCharacterRecordData.clothContent);
		}

		[Fact]
		public void StepsPayOnceNotWhileMovingStayInRangeAndPreviousRestoresTheDefaultStyle()
		{
			var doll = EnterSalon();
			var pay = Play.Get<PayItemAnimationSignal>();
			GameHost.Execute("key W");
			Engine.Run(2.5f);
			Assert.True(Active("ShampooTool"));
			// Two pay dispatches inside one step give a single payout.
			pay.Dispatch(false);
			Engine.Run(2f);
			pay.Dispatch(false);
			Engine.Run(2f);
			Assert.Single(mPays);

			// Next with only 0.1 second of wait, so this pay dispatch lands while the step change
			// is still running; it adds no payout.
			Click("Next", 0.1f);
			pay.Dispatch(false);
			Engine.Run(2.5f);
			Assert.True(Active("ShowerTool"));
			Assert.Single(mPays);

			for (int i = 0; i < 5; i++)
				Click("Next", 2.5f);
			Assert.True(Active("StyleTool"));
			Click("Hair_03", 2f);
			Assert.Equal(Hair(HairType.Hair_03, AssetColorType.Color_LightBrown), Worn(doll));
			// Going back to the dye step puts the Default style back on while keeping the light
			// brown colour.
			Click("Previous", 2.5f);
			Assert.True(Active("DyeTool"));
			Assert.Equal(Hair(HairType.Default, AssetColorType.Color_LightBrown), Worn(doll));
		}

		[Fact]
		public void ClosingTheBugPanelEarlyFinishesNothingAndTheFourthKillOfANewRoundFinishesOnce()
		{
			EnterSalon();
			for (int i = 0; i < 3; i++)
				Click("Next", 2.5f);
			CombToPanel();
			Assert.True(Active("BacteriaPanel"));
			Click("Bug1");
			Click("Bug2");
			// Closing after two of the four bugs hides the panel and pays nothing.
			Click("CloseBugPanel", 1f);
			Assert.False(Active("BacteriaPanel"));
			Assert.Empty(mPays);

			// Reopening starts a new round: the earlier kills don't count, the payout comes only
			// with the fourth kill of this round, and the repeated Bug4 click does not pay again.
			CombToPanel();
			Click("Bug1");
			Click("Bug2");
			Assert.Empty(mPays);
			Click("Bug3");
			Click("Bug4");
			Click("Bug4");
			Engine.Run(4f);
			Assert.Single(mPays);
			Assert.True(Active("DyeTool"));

			Click("MapButton", 6f);
			Assert.False(File.Exists(AvatarPath()));
		}

		[Fact]
		public void ShampooStopsFiveShortOfItsSlotsAndLocksItsSiblingsAndTheShowerRinsesEachFoamOnce()
		{
			EnterSalon();
			var water = new List<int>();
			// Collects every value sent on SetWaterActiveSignal, in order.
			Play.Get<SetWaterActiveSignal>().AddListener(water.Add);
			var foam = Play.Find("Foam").transform;
			Drag("Shampoo", 0, 400, 0);
			// GetComponentsInChildren also returns FoamSlots' own transform, so subtracting 6
			// means five fewer foams than there are slots below it.
			Assert.Equal(Play.Find("FoamSlots").GetComponentsInChildren<Transform>().Length - 6, foam.childCount);
			// While the first shampoo is in use, the second one takes no touches and its item view
			// is disabled.
			Assert.False(Play.Find("Shampoo2").GetComponent<GameButtonTouchDownUpView>().allowTouch);
			Assert.False(Play.Find("Shampoo2").GetComponent<GameSalonShampooItemView>().enabled);
			Drag("Shampoo2", 0, 400, 0, 4f);
			Assert.Equal(5, foam.childCount);

			// The water values never repeat: the first drag covers x 400 to 500 and sends 1 and 2,
			// the second covers 500 to 800 and brings the list to 5, and the third drag over 400
			// to 800 adds nothing.
			Drag("Shower", 400, 100, 0);
			Assert.Equal(new[] { 1, 2 }, water);
			Drag("Shower", 500, 300, 0);
			Drag("Shower", 400, 400, 0);
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, water);
			Assert.All(foam.GetComponentsInChildren<Image>(), i => Assert.Equal(0f, i.color.a));
			Assert.Equal(2, mPays.Count);
		}

		[Fact]
		public void ReentryWearsTheRecordedHairAndAColourIsRecordedOnlyAfterTheCombStep()
		{
			// The record is seeded during entry, so the doll should put it on at once.
			const string recorded = "hairsalon_hair_item_003_6";
			var doll = EnterSalon(recorded);
			Assert.Equal(recorded, Worn(doll));

			// A colour change before the comb step is done leaves the saved hair unchanged.
			Play.Get<ChangeHairColorSignal>().Dispatch(AssetColorType.Color_Purple);
			Engine.Run(0.5f);
			Assert.Equal(recorded, HairRecord());

			// After five Next presses and picking Hair_04, a colour change writes that style in
			// the new colour.
			for (int i = 0; i < 5; i++)
				Click("Next", 2.5f);
			Click("Hair_04", 2f);
			Play.Get<ChangeHairColorSignal>().Dispatch(AssetColorType.Color_LightBrown);
			Engine.Run(0.5f);
			Assert.Equal(Hair(HairType.Hair_04, AssetColorType.Color_LightBrown), HairRecord());
		}
	}
}
