/*
 * Takes a round of cover photos from a button press. A click plays a shutter sound and starts a
 * coroutine. The coroutine flashes a white splash and shows a cover frame. It then renders the
 * main camera into a portrait crop and saves it as a PNG. Finally it records the shot in GameData
 * under the PhotoIndex whose value equals the shot count. After each shot the count rises: below
 * the limit it is broadcast through CameraResetSignal, and at the limit it goes back to zero, the
 * button hides and a modal opens from targetPrefabStr. Pointer down and up scale the button while
 * useScale is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using Melrenia.VFX;

namespace TabTale.Zenmenia
{
    public class GameCameraPhotoButtonView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Shots per round. Counts 0, 1 and 2 are used as PhotoIndex values and file name suffixes
        /// before the round closes.
        /// </summary>
        private const int ClickTimeLimit = 3;

        public GameObject mPhotoBG;
        /// <summary>
        /// Indexed by gameData.CurSelectCoverIndex cast to int, so it needs an entry for every
        /// cover index that can be selected.
        /// </summary>
        public Sprite[] mCoverSprs;

        private Vector3 recordScale;
        /// <summary>
        /// Shots taken in the current round; it also picks the file name suffix and the PhotoIndex
        /// of the next shot.
        /// </summary>
        private int mClickTime;

        /// <summary>
        /// Set for the whole capture coroutine so a second click cannot start an overlapping
        /// capture.
        /// </summary>
        private bool isCapturing = false;

        public bool useScale = true;

        public Vector3 scaleTo = Vector3.one * 1.1f;

        public string targetPrefabStr;

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public GamePluginManager gamePluginManager { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public ShowUISplashScreenSignal showUISplashScreenSignal { get; set; }

        [Inject]
        public HideUISplashScreenSignal hideUISplashScreenSignal { get; set; }

        [Inject]
        public CameraResetSignal cameraResetSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            // The count starts at zero on registration and is broadcast so listeners begin from
            // the first shot.
            mClickTime = 0;
            cameraResetSignal.Dispatch(mClickTime);
            // Saved here so OnPointerUp can restore the size that was set before any press.
            recordScale = transform.localScale;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(isCapturing){
                return ;
            }
            soundManager.PlaySound(CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main, false);
            StartCoroutine(CaptureScreenshot());
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!useScale) return;
            transform.localScale = scaleTo;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!useScale) return;
            transform.localScale = recordScale;
        }

        /// <summary>
        /// Captures the screenshot.
        /// </summary>
        /// <returns>The screenshot.</returns>
        private IEnumerator CaptureScreenshot()
        {
            isCapturing = true;

            Camera.main.gameObject.GetComponent<CoverShootCameraAni>().CanShowCameraAni = false;
            // The splash and the wait below both last 0.1 s, so rendering happens after the flash
            // has been shown.
            showUISplashScreenSignal.Dispatch(Color.white, 0.1f);
            yield return new WaitForSeconds(0.1f);

            // The frame is active only while the capture renders, so it appears in the photo and
            // is hidden again before the coroutine continues.
            mPhotoBG.SetActive(true);
            mPhotoBG.GetComponentInChildren<UnityEngine.UI.Image>().sprite =
                mCoverSprs[(int)gameData.CurSelectCoverIndex];

            // Returns a centred portrait crop rather than the full screen; see CaptureScreen.
            Texture2D captureImage = CaptureScreen(Camera.main, Screen.width, Screen.height);

            Sprite newPhoto = Sprite.Create(captureImage, new Rect(0.0f, 0.0f, captureImage.width, captureImage.height),
                Vector2.zero);
            var imageBytes = captureImage.EncodeToPNG();
            // The same path is built from mClickTime three times; because the suffix cycles 0 to
            // 2, each new round writes over the files of the previous round.
            System.IO.File.WriteAllBytes(
                gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_CoverShoot_" + mClickTime.ToString()),
                imageBytes);
            Debug.Log("GameScreenshotCapture->CaptureScreenshot: save screenshot to " +
                      gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_CoverShoot_" + mClickTime.ToString()));
            // The shot count is converted to the PhotoIndex member with that underlying value.
            var photoIndex = (PhotoIndex) Enum.ToObject(typeof (PhotoIndex), mClickTime);
            gameData.CurSelectPhotoIndex = photoIndex;
            gameData.setCoverPhotoAttribute(photoIndex, newPhoto,
                gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_CoverShoot_" + mClickTime.ToString()));
            mPhotoBG.SetActive(false);
            // Incremented only after the path and index above have used the current value.
            mClickTime++;
            hideUISplashScreenSignal.Dispatch(0.1f);
            yield return new WaitForSeconds(0.1f);
            // Together with the previous wait this gives 1.1 s after the splash starts hiding
            // before isCapturing is cleared.
            yield return new WaitForSeconds(1f);

            // Example: on the third shot the count goes from 2 to 3 and reaches the limit, so it
            // resets to 0, the button is hidden and the modal opens; on earlier shots the new
            // count (1 or 2) is dispatched instead.
            if (mClickTime >= ClickTimeLimit)
            {
                mClickTime = 0;
                gameObject.SetActive(false);
                modalityManager.Add(new AppModalHandle(targetPrefabStr), true, false);
            }
            else
            {
                cameraResetSignal.Dispatch(mClickTime);
            }
            isCapturing = false;
        }

        private Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
        {
            // Renders the camera off screen into a temporary texture with a 24-bit depth buffer,
            // then reads it back via RenderTexture.active.
            RenderTexture rt = new RenderTexture(pWidth, pHeight, 24);
            pCamera.targetTexture = rt;
            pCamera.Render();
            RenderTexture.active = rt;

            // The crop width is 562/768 of the height, and it is centred horizontally. Example: on
            // 1024x768 the crop is 562 wide starting at x = 231; on 2048x1536 it is 1124 wide
            // starting at x = 462.
            Texture2D screenShot = new Texture2D((int) (562*(pHeight/768f)), pHeight, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect((pWidth - 562*(pHeight/768f))/2, 0, 562*(pHeight/768f), pHeight), 0, 0);
            screenShot.Apply();

            // Detaches the camera and the active target so later frames render to the screen
            // again, and frees the temporary texture's memory.
            pCamera.targetTexture = null;
            RenderTexture.active = null;
            rt.Release();
            Destroy(rt);
            return screenShot;
        }
    }
}
