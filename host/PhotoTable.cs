// The photo studio scene, its screenshot popup and the permission alert.
using System;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Builds, as Node trees, the photo studio scene, the popup that holds a taken photo and
		/// the two-button alert; each tree becomes objects only when Build runs on it. IdButton
		/// gives the buttons that report a GameButtonID their common shape: an image, a button and
		/// the id view, with the id set in a setup step. Extra items come after that step, so their
		/// own setup runs once the id is in place.
		/// </summary>
		static Node IdButton(string name, GameButtonID id, params object[] items)
		{
			return N(name, new object[] { typeof(Image), typeof(Button), typeof(GameCommonIdButtonView), Set<GameCommonIdButtonView>(v => v.selfButtonId = id) }.Concat(items).ToArray());
		}

		/// <summary>
		/// The children imageSlots0 to imageSlots2 have the names FillFields gives the elements of
		/// a three-long imageSlots array (field name plus index), so where the view has such a
		/// field it takes these children instead of blanks.
		/// </summary>
		static Node[] PhotoScene()
		{
			// Canvas must come before the manager, because roots are built in array order and the
			// manager's setup finds NextButton with First, which throws if no object matches. The
			// button's own listener finds the manager only at click time.
			return new[] {
				N("Canvas", typeof(Canvas),
					IdButton("Button_SwitchToCameraImageBg", GameButtonID.Photo_SwitchToCamera),
					IdButton("Button_ChangeFrontOrBackCamera", GameButtonID.Photo_ChangeCamera),
					IdButton("Button_SwitchToImageBg", GameButtonID.Photo_SwitchToImageBg),
					IdButton("Button_PickImageFromAlbum", GameButtonID.Photo_PickImageByAlbum),
					IdButton("Button_ScreenShot", GameButtonID.Photo_ScreenShot),
					IdButton("Button_ParticleEffect", GameButtonID.Photo_ParticleEffect),
					N("NextButton", typeof(Image), typeof(Button), typeof(GameLoadLevelButtonView),
						(Action<GameObject>)(g => g.GetComponent<Button>().onClick.AddPersistentListener(() => UnityEngine.Object.FindObjectOfType<GamePhotoSceneManager>().ChangeNextSceneId())))),
				N("GamePhotoSceneManager", typeof(GamePhotoSceneManager), "photoParticleEffects=3",
					N("oneFingerDragTip", typeof(Image)), N("TwoFingerDragTip", typeof(Image)), N("pinchTip", typeof(Image)), N("bgTip", typeof(Image)),
					Set<GamePhotoSceneManager>(v => v.gameLoadButton = Engine.AllObjects().First(g => g.name == "NextButton").GetComponent<GameLoadLevelButtonView>())),
				N("PhotoBackground", typeof(GamePhotoStudioBgImageView), "imageSlots=3",
					N("imageSlots0", typeof(RawImage)), N("imageSlots1", typeof(RawImage)), N("imageSlots2", typeof(RawImage)), N("cameraImage", typeof(RawImage))),
			};
		}

		static Node PhotoPrefab()
		{
			// The photo is 40 by 60 pixels smaller than its backing, a 20-pixel margin at the
			// sides and 30 above and below when both are centred.
			return N("PhotoStudio_Photo_Prefab", typeof(PhotoStudioPhotoPrefabView),
				N("mPhotoImageBG", typeof(Image), Set<Image>(i => i.rectTransform.sizeDelta = new Vector2(600, 480))),
				N("mPhotoImage", typeof(RawImage), Set<RawImage>(i => i.rectTransform.sizeDelta = new Vector2(560, 420))),
				IdButton("SaveButton", GameButtonID.Photo_SavePhoto),
				ButtonTo<PhotoStudioPhotoPrefabView>("CloseButton", v => v.prefabViewDisAppear()),
				Set<PhotoStudioPhotoPrefabView>(v => v.mCloseBtnImage = v.transform.Find("CloseButton").GetComponent<Image>()));
		}

		static Node AlertPrefab()
		{
			return N("ShowAlertViewUIPrefab", typeof(GameUIAlertViewContentAdjuster),
				N("titleText", typeof(Text)), N("messageText", typeof(Text)),
				NameButton("ShowAlertViewOne", N("Text", typeof(Text)), ClosesPopup), NameButton("ShowAlertViewTwo", N("Text", typeof(Text)), ClosesPopup),
				Set<GameUIAlertViewContentAdjuster>(v =>
				{
					// These run after FillFields, so they replace whatever it left in the fields.
					v.buttonOneText = v.transform.Find("ShowAlertViewOne/Text").GetComponent<Text>();
					v.buttonTwoText = v.transform.Find("ShowAlertViewTwo/Text").GetComponent<Text>();
					v.buttonTwo = v.transform.Find("ShowAlertViewTwo").gameObject;
				}));
		}
	}
}
