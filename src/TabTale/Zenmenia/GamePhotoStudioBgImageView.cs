/*
 * Shows either three background images side by side or a live camera feed. The init signal
 * switches modes and, for images, fills the slots with the centre entry of
 * gameData.listPhotoImageData and its neighbours, asking for each icon through the request signal;
 * the result signal puts a returned icon in whichever slots hold that asset. The move signal
 * slides the slots while a drag lasts and, on the final move, may step the centre index and
 * refill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The photo studio background: three image slots around gameData.PhotoStudioCenterImageIndex
	/// that drags and swipes step through, or the front or back device camera.
	/// </summary>
	public class GamePhotoStudioBgImageView : GameView
	{
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

		[Inject]
		public PhotoStudioBgImageMoveSignal bgImageMoveSignal { get; set; }

		[Inject]
		public RequestAssetIconSignal requestIconSignal { get; set; }

		[Inject]
		public ResultAssetIconSignal resultIconSignal { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }

		public RawImage[] imageSlots;
		public RawImage cameraImage;

		private CocoAssetData[] mSlotDatas = new CocoAssetData[3];
		/// <summary>
		/// Starts false, so the first switch to images always fills the slots.
		/// </summary>
		private bool mIsImageBg = false;
		private float mMoveOffset = 0f;
		private WebCamTexture mWebCamTexture = null;

		protected override void OnRegister()
		{
			base.OnRegister();
			initBgImageSignal.AddListener(InitBgImageByType);
			bgImageMoveSignal.AddListener(MoveBgImage);
			resultIconSignal.AddListener(ResultBgImage);
		}

		protected override void OnUnRegister()
		{
			initBgImageSignal.RemoveListener(InitBgImageByType);
			bgImageMoveSignal.RemoveListener(MoveBgImage);
			resultIconSignal.RemoveListener(ResultBgImage);
			StopCamera();
			base.OnUnRegister();
		}

		void InitBgImageByType(PhotoBgType pBgType, bool pForceOrder)
		{
			bool tIsImageBg = pBgType == PhotoBgType.ImageBg;
			foreach (RawImage tSlot in imageSlots)
				tSlot.gameObject.SetActive(tIsImageBg);
			cameraImage.gameObject.SetActive(!tIsImageBg);
			// Called before either mode starts, so a camera feed never keeps running after a
			// switch.
			StopCamera();
			if (tIsImageBg)
			{
				// Images are refilled only when coming from the camera or when forced.
				if (!mIsImageBg || pForceOrder)
					FillImageSlots();
			}
			else
			{
				PlayCamera(pBgType == PhotoBgType.RealBg_FrontCamera);
			}
			mIsImageBg = tIsImageBg;
		}

		void MoveBgImage(Vector2 pMove, bool pFinal)
		{
			if (!mIsImageBg)
				return;
			float tSlotWidth = Screen.width;
			if (pFinal)
			{
				mMoveOffset = 0f;
				// More than half the screen width steps one image: with a width of 1080, a final
				// move of -600 passes 540 and shows the next image.
				if (Mathf.Abs(pMove.x) > tSlotWidth / 2)
				{
					gameData.PhotoStudioCenterImageIndex += pMove.x < 0 ? 1 : -1;
					FillImageSlots();
				}
			}
			else
			{
				mMoveOffset += pMove.x;
			}
			for (int i = 0; i < imageSlots.Length; i++)
				imageSlots[i].rectTransform.localPosition = new Vector3((i - 1) * tSlotWidth + mMoveOffset, 0, 0);
		}

		void FillImageSlots()
		{
			int tCount = gameData.listPhotoImageData.Count;
			// Wraps the index into 0 to count-1, also for negatives: with 5 images, -1 becomes
			// ((-1 % 5) + 5) % 5 = 4.
			gameData.PhotoStudioCenterImageIndex = (gameData.PhotoStudioCenterImageIndex % tCount + tCount) % tCount;
			for (int i = 0; i < imageSlots.Length; i++)
			{
				// The slots take the entries before, at and after the centre, wrapping: with 5
				// images and centre 0, they hold 4, 0 and 1.
				mSlotDatas[i] = gameData.listPhotoImageData[(gameData.PhotoStudioCenterImageIndex + i - 1 + tCount) % tCount];
				imageSlots[i].texture = null;
				requestIconSignal.Dispatch(mSlotDatas[i]);
			}
		}

		void ResultBgImage(CocoAssetData pAssetData)
		{
			for (int i = 0; i < imageSlots.Length; i++)
			{
				// Matched by reference; a result for an asset no longer in a slot is dropped.
				if (mSlotDatas[i] == pAssetData)
					imageSlots[i].texture = pAssetData.targetIcons[0];
			}
		}

		void PlayCamera(bool pIsFront)
		{
			string tDeviceName = string.Empty;
			foreach (WebCamDevice tDevice in WebCamTexture.devices)
			{
				// The last device whose facing matches wins; if none matches, the name stays
				// empty.
				if (tDevice.isFrontFacing == pIsFront)
					tDeviceName = tDevice.name;
			}
			mWebCamTexture = new WebCamTexture(tDeviceName);
			cameraImage.texture = mWebCamTexture;
			cameraImage.rectTransform.localScale = pIsFront
				? new Vector3(pluginManager.FrontCamScaleXReverse, pluginManager.FrontCamScaleYReverse, 1)
				: new Vector3(pluginManager.BackCamScaleXReverse, pluginManager.BackCamScaleYReverse, 1);
			mWebCamTexture.Play();
		}

		void StopCamera()
		{
			if (mWebCamTexture == null)
				return;
			mWebCamTexture.Stop();
			mWebCamTexture = null;
		}
	}
}
