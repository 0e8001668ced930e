// The cover shoot scene (the camera with its three presets, the shutter, the thumbnails, the
// tutorial) and its cover and photo popups.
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
		/// Builds a photo with its PhotoView, whose index is cast from the int, so 0 to 2 must
		/// match PhotoIndex values. Extra items are appended after the base ones: the thumbnails
		/// pass none, and the popup passes a Button plus its two actions.
		/// </summary>
		static Node CoverShootPhoto(string name, int index, params object[] items)
		{
			return N(name, new object[] { typeof(Image), typeof(PhotoView), N("mPhotoContent", typeof(Image)), N("Particle", typeof(ParticleSystem)),
				Set<PhotoView>(v => { v.mPhotoIndex = (PhotoIndex)index; v.mPhotoContent = v.transform.Find("mPhotoContent").GetComponent<Image>(); }) }.Concat(items).ToArray());
		}

		static Node[] CoverShootScene()
		{
			return new[] {
				N("Main Camera", typeof(Camera), typeof(CoverShootCameraAni), "tag:MainCamera", Set<CoverShootCameraAni>(v =>
				{
					// Three camera presets, paired by index with the angles below. Preset 1 sits
					// left of and above preset 0, and preset 2 sits to its right and lower.
					v.mCameraPos = new[] { new Vector3(0, 1.2f, -3f), new Vector3(-0.6f, 1.4f, -2.6f), new Vector3(0.6f, 1f, -2.4f) };
					// 348 degrees equals -12, which mirrors the 12 degrees of preset 1.
					v.mCameraAngel = new[] { Vector3.zero, new Vector3(5, 12, 0), new Vector3(3, 348, 2) };
				})),
				N("GameCoverShootSceneManager", typeof(GameCoverShootSceneManager)),
				N("Canvas", typeof(Canvas),
					N("ShutterButton", typeof(Image), typeof(GameCameraPhotoButtonView), "mCoverSprs=3", N("mPhotoBG", typeof(Image), "inactive"),
						Set<GameCameraPhotoButtonView>(v => v.targetPrefabStr = "UIPrefabs/CoverShoot_SelectPhoto_Prefab")),
					CoverShootPhoto("Thumb1", 0), CoverShootPhoto("Thumb2", 1), CoverShootPhoto("Thumb3", 2),
					N("CoverShootTutorial", typeof(Image), typeof(AppModalView), typeof(GameCoverShootTurorialPopupView),
						ButtonTo<GameCoverShootTurorialPopupView>("CloseTutorial", v => v.popupViewDisAppear())),
					LoadButton("MapButton", GameSceneId.Map)),
			};
		}

		/// <summary>
		/// A cover button that calls CoverClicked. Its mPopupView is found with
		/// GetComponentInParent, so it resolves only while the cover sits under a
		/// GameCoverShootCoverPopupView, as it does in CoverShootCoverPrefab.
		/// </summary>
		static Node CoverShootCover(string name, int index)
		{
			return ButtonTo<CoverView>(name, v => v.CoverClicked(), typeof(CoverView), N("Particle", typeof(ParticleSystem)),
				Set<CoverView>(v => { v.mCoverIndex = (CoverIndex)index; v.mPopupView = v.GetComponentInParent<GameCoverShootCoverPopupView>(); }));
		}

		static Node CoverShootCoverPrefab()
		{
			return N("CoverShoot_SelectCover_Prefab", typeof(Image), typeof(GameCoverShootCoverPopupView),
				CoverShootCover("Cover1", 0), CoverShootCover("Cover2", 1), CoverShootCover("Cover3", 2),
				ButtonTo<GameCoverShootCoverPopupView>("ConfirmButton", v => v.selectCoverShoot()),
				Set<GameCoverShootCoverPopupView>(v =>
				{
					// These lookups depend on the names Cover1 to Cover3 given just above; if a
					// name differs, Find returns null and .gameObject throws.
					v.mCoverBG1 = v.transform.Find("Cover1").gameObject;
					v.mCoverBG2 = v.transform.Find("Cover2").gameObject;
					v.mCoverBG3 = v.transform.Find("Cover3").gameObject;
				}));
		}

		static Node CoverShootPhotoPrefab()
		{
			// One action shared by the three popup photos, linking each PhotoView to the popup
			// that contains it.
			Action<GameObject> popup = g => g.GetComponent<PhotoView>().mPopupView = g.GetComponentInParent<GameCoverShootPhotoPopupView>();
			// The same click action goes to all three photos, so every one of them calls
			// PhotoClicked on its own PhotoView.
			var click = ClickTo<PhotoView>(v => v.PhotoClicked());
			// The node's name matches the last part of the shutter's targetPrefabStr,
			// "UIPrefabs/CoverShoot_SelectPhoto_Prefab". The OK, Save and Done buttons start
			// inactive.
			return N("CoverShoot_SelectPhoto_Prefab", typeof(Image), typeof(GameCoverShootPhotoPopupView),
				CoverShootPhoto("mPhotoView1", 0, typeof(Button), popup, click), CoverShootPhoto("mPhotoView2", 1, typeof(Button), popup, click), CoverShootPhoto("mPhotoView3", 2, typeof(Button), popup, click),
				N("ShowPhotoView", typeof(Image), typeof(ShowPhotoView)),
				N("mPeopleTalk", typeof(Image), N("Text", typeof(Text))),
				N("mClockText", typeof(Text)),
				ButtonTo<GameCoverShootPhotoPopupView>("mBtnOk", v => v.BtnSelectShotOKClick(), "inactive"),
				IdButton("mBtnSave", GameButtonID.CoverShoot_SavePhoto, "inactive"),
				ButtonTo<GameCoverShootPhotoPopupView>("mBtnDone", v => v.popupViewDisAppear(), "inactive"),
				Set<GameCoverShootPhotoPopupView>(v =>
				{
					// These paths repeat the names mPhotoView1 to mPhotoView3 given above, and the
					// two sets must stay in step.
					v.mPhotoView1 = v.transform.Find("mPhotoView1").GetComponent<PhotoView>();
					v.mPhotoView2 = v.transform.Find("mPhotoView2").GetComponent<PhotoView>();
					v.mPhotoView3 = v.transform.Find("mPhotoView3").GetComponent<PhotoView>();
				}));
		}
	}
}
