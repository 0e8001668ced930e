/*
 * Exercises the home scene where the main character is designed: face tabs morph head blend
 * shapes, skin items tint head and body, and locked items wait for an ad or the AllItems product.
 * Next opens a name popup, and a second Next saves the avatar picture and the name and loads the
 * map. Tapping a preset role can save that role's record and dress the main doll from it. The
 * helpers read the results off the main doll's head and body meshes and off the items' highlight
 * children.
 */
using System.IO;
using System.Linq;
using Host;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class HomeTests
	{

		static GameCharacterController MainDoll() { return Play.Get<GamePlayerDressController>().mCharacterController; }

		static SkinnedMeshRenderer Worn(AssetCategoryType pType) { return MainDoll().GetDressupStatusRef(pType).targetSMRs[0]; }

		/// <summary>
		/// Reads six consecutive blend-shape weights of the head mesh from pStart on.
		/// HeadChannels(12) covers channels 12 to 17, so Nose_2 sets channel 14 and the locked
		/// Nose_5 channel 17.
		/// </summary>
		static float[] HeadChannels(int pStart) { return Enumerable.Range(pStart, 6).Select(i => Worn(AssetCategoryType.Basic_Head).GetBlendShapeWeight(i)).ToArray(); }

		static bool Selected(string pItem) { return Play.Find(pItem).transform.Find("selectEffectObj").gameObject.activeSelf; }

		static void OpenTab(string pTab)
		{
			GameHost.Click(pTab);
			Engine.Run(1f);
		}

		/// <summary>
		/// Nose_2 has to set channel 14 to 100 and leave the other nose channels at 0, and record 2
		/// for the nose step. Skin_3 has to give the head and body materials the same colour, with
		/// alpha 0.
		/// </summary>
		[Fact]
		public void FaceItemsMorphTheHeadAndSkinItemsTintHeadAndBody()
		{
			Play.Enter(GameSceneId.Home, 5f);
			OpenTab("Tab_Nose");
			GameHost.Click("Nose_2");

			Assert.Equal(new float[] { 0, 0, 100, 0, 0, 0 }, HeadChannels(12));
			Assert.Equal(2, Play.Get<GameData>().DesignFaceDataDic[DesignFaceStep.Nose]);

			OpenTab("Tab_Skin");
			GameHost.Click("Skin_3");

			var tSkin = new Color(0.9254902f, 0.7137255f, 0.5921569f, 0f);
			Assert.Equal(tSkin, Worn(AssetCategoryType.Basic_Head).materials[0].color);
			Assert.Equal(tSkin, Worn(AssetCategoryType.Basic_Body).materials[0].color);
		}

		/// <summary>
		/// Skin is the selected tab on entry, and opening Nose deselects it. Picking Nose_3 after
		/// Nose_2 moves the highlight and leaves only Nose_3 in designFaceDataList.
		/// </summary>
		[Fact]
		public void APickMovesTheHighlightAndTheListAndTabsAreExclusive()
		{
			Play.Enter(GameSceneId.Home, 5f);
			Assert.Equal("tab_selected", Play.Find("Tab_Skin").GetComponent<Image>().sprite.name);
			OpenTab("Tab_Nose");
			Assert.Equal("tab_selected", Play.Find("Tab_Nose").GetComponent<Image>().sprite.name);
			Assert.Equal("tab", Play.Find("Tab_Skin").GetComponent<Image>().sprite.name);

			GameHost.Click("Nose_2");
			GameHost.Click("Nose_3");

			Assert.False(Selected("Nose_2"));
			Assert.True(Selected("Nose_3"));
			Assert.Equal(new[] { "Nose_3" }, Play.Get<GameData>().designFaceDataList);
		}

		/// <summary>
		/// Without an ad the locked nose leaves channel 17 at 0, records no nose step, keeps its
		/// lock and opens the mini store. After AllItems is owned and the refresh signal runs, the
		/// same tap sets the channel to 100.
		/// </summary>
		[Fact]
		public void ALockedItemStaysLockedWithoutAnAdUntilAllItemsIsOwned()
		{
			Play.Enter(GameSceneId.Home, 5f);
			OpenTab("Tab_Nose");
			GameHost.Click("Nose_5");

			Assert.Equal(0, HeadChannels(12)[5]);
			Assert.False(Play.Get<GameData>().DesignFaceDataDic.ContainsKey(DesignFaceStep.Nose));
			Assert.False(Play.Find("Nose_5").transform.Find("getFreeObj").gameObject.activeSelf);
			Assert.True(Play.Find("Nose_5").transform.Find("lockEffectObj").gameObject.activeSelf);
			Assert.NotNull(Play.Find("MiniStorePrefab(Clone)"));

			GameHost.Click("CloseButton");
			Engine.Run(1f);
			Play.Own(GameProductId.AllItems);
			Play.Get<RequestRefreshButtonRvSignal>().Dispatch();
			GameHost.Click("Nose_5");

			Assert.Equal(100, HeadChannels(12)[5]);
		}

		[Fact]
		public void NextANameOkAndNextSavePictureAndNameAndLoadTheMap()
		{
			Play.Enter(GameSceneId.Home, 5f);
			GameHost.Click("NextButton");
			GameHost.Click("NameInput");
			// Typed keys go to the name field, and the stored name is expected in lower case,
			// "mia".
			foreach (var tKey in new[] { "M", "I", "A" })
				GameHost.Execute("key " + tKey);
			GameHost.Click("HomeEditNameOk");

			Assert.Null(Play.Find("NameInput"));
			Assert.Equal("mia", Play.Text("characterNameText"));

			GameHost.Click("NextButton");
			Engine.Run(3f);

			Assert.Equal("Map", Play.Scene());
			var tPlugins = Play.Get<GamePluginManager>();
			Assert.True(File.Exists(tPlugins.GetTexturePersistentDataPath(tPlugins.characterAvatarImagePath)));
			Assert.Equal("mia", Play.Get<GameRecordStateModel>().GetString(Play.Get<GameData>().characterNameKey));
		}

		/// <summary>
		/// The field is kept inactive until its components are wired, so that activation, and
		/// whatever it runs, happens inside the log capture and after targetEditText is set.
		/// Activation must log no exception and fill the field with the stored name.
		/// </summary>
		[Fact]
		public void ANameFieldWithoutAPlaceholderTakesTheStoredName()
		{
			Play.Start();
			Play.Get<GameData>().curCharacterName = "Zoe";
			var tField = new GameObject("NameInput");
			tField.SetActive(false);
			var tText = tField.AddComponent<Text>();
			tField.AddComponent<InputField>();
			tField.AddComponent<TextEditView>().targetEditText = tText;
			using (var tLines = Play.CaptureLog())
			{
				tField.SetActive(true);
				Assert.DoesNotContain(tLines, l => l.StartsWith("exception"));
			}
			Assert.Equal("Zoe", tField.GetComponent<InputField>().text);
		}

		/// <summary>
		/// A double tap on Next must create only one NameInput and stay on Home. Ok on an emptied
		/// field keeps the stored name, and Next then loads the map.
		/// </summary>
		[Fact]
		public void NextOpensThePopupOnceAndAnEmptyOkKeepsTheName()
		{
			Play.Start();
			Play.Get<GameData>().curCharacterName = "Zoe";
			Play.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Home);
			Engine.Run(5f);
			GameHost.Click("NextButton");
			GameHost.Click("NextButton");
			Engine.Run(1f);

			Assert.Single(Engine.AllObjects(), g => g.name == "NameInput");
			Assert.Equal("Home", Play.Scene());

			Play.Find("NameInput").GetComponent<InputField>().text = string.Empty;
			GameHost.Click("HomeEditNameOk");
			Assert.Equal("Zoe", Play.Get<GameData>().curCharacterName);

			GameHost.Click("NextButton");
			Engine.Run(3f);
			Assert.Equal("Map", Play.Scene());
		}

		[Fact]
		public void CloseThenNextCaptureAndLoadTheMapOnce()
		{
			Play.Enter(GameSceneId.Home, 5f);
			int tMapLoads = 0;
			// Counts only the map loads among all level requests.
			Play.Get<GameLoadLevelSignal>().AddListener(id => tMapLoads += id == GameSceneId.Map ? 1 : 0);
			GameHost.Click("NextButton");
			GameHost.Click("HomeEditNameClose");
			GameHost.Click("NextButton");
			Engine.Run(3f);

			Assert.Equal(1, tMapLoads);
			Assert.Equal("Map", Play.Scene());
		}

		/// <summary>
		/// All four preset roles have head and body meshes. Tapping Ada after the main character
		/// leaves Home showing and the saved role empty. Tapping Bella saves her role, the current
		/// name, the face data "Nose,2;" and her design outfit. The main doll then wears the same
		/// pieces, compared without order, and the map loads. A restarted host reads Bella back as
		/// the current role.
		/// </summary>
		[Fact]
		public void ATapOnBellaSavesHerRecordDressesTheMainDollAndLoadsTheMap()
		{
			Play.Enter(GameSceneId.Home, 5f);
			foreach (var tRole in new[] { "Ada", "Bella", "Kelly", "Regina" })
				foreach (var tPiece in new[] { AssetCategoryType.Basic_Body, AssetCategoryType.Basic_Head })
					Assert.NotNull(Play.Find(tRole).GetComponent<GameCharacterController>().GetDressupStatusRef(tPiece).targetSMRs[0]);
			var tData = Play.Get<GameData>();
			tData.curCharacterName = "mia";
			OpenTab("Tab_Nose");
			GameHost.Click("Nose_2");
			GameHost.Click("MainCharacter");
			GameHost.Click("Ada");
			Engine.Run(3f);

			Assert.Equal("Home", Play.Scene());
			Assert.Equal(string.Empty, Play.Get<GameRecordStateModel>().GetCharacterRecordData.characterType);

			GameHost.Click("Bella");
			Engine.Run(5f);

			var tRecord = Play.Get<GameRecordStateModel>().GetCharacterRecordData;
			Assert.Equal("Bella", tRecord.characterType);
			Assert.Equal("mia", tRecord.characterName);
			Assert.Equal("Nose,2;", tRecord.faceData);
			Assert.Equal(tData.GameDesignDressInfos(GameCharacterTypes.Bella), tRecord.clothContent);
			Assert.Equal(tRecord.clothContent.OrderBy(id => id), MainDoll().GetDressupStatusDic.Values.Select(item => item.targetAssetId).OrderBy(id => id));
			Assert.Equal("Map", Play.Scene());

			GameHost.Start();
			Assert.Equal(GameCharacterTypes.Bella, Play.Get<GameData>().curRole);
		}
	}
}
