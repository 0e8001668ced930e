/*
 * Runs a photo studio scene in which a dressed character poses in front of a scrollable image
 * background or a camera background. OnRegister starts the music, places the camera, subscribes
 * the gesture and button handlers, and starts two coroutines: InitCharacter, which builds and
 * scales the character, and StartFlurryEvent, which reports scene entry to pluginManager.
 * InitCharacter holds the level-load delay until the clothes are ready and three background image
 * results have been counted by ResultDownloadImage. One-finger drags move the character root or
 * pan the background, swipes jump the background, two-finger drags turn the character and pinches
 * move the camera along z. The first use of each gesture hides its tip and records it in
 * recordStateModel, and OnUnRegister undoes the subscriptions and transform changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    public class GamePhotoSceneManager : GameView
    {
        private Camera mMainCamera = null;
        private Transform mCharacterTrans = null;
        private Transform mSceneRootTrans = null;
        private GameCharacterController characterController = null;
        private GameObject mSwitchCameraModeObj = null;
        private GameObject mChangeCameraObj = null;
        /// <summary>
        /// Flipped by Photo_ChangeCamera, and set back to true whenever camera mode is entered
        /// through Photo_SwitchToCamera.
        /// </summary>
        private bool mIsBackCamera = true;
        private PhotoBgType mCurPhotoType;
        private GameObject mSwitchImageModeObj = null;
        private GameObject mPickImageObj = null;
        /// <summary>
        /// Saved in InitCharacter before the character is scaled up tenfold, and written back in
        /// OnUnRegister so the character leaves this scene at its earlier scale.
        /// </summary>
        private Vector3 mOriginCharacterLocalScale;

        [Inject]
        public GamePlayerDressController dressController { get; set; }

		[Inject]
		public GameMainController gameMainController {get; set;}

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public SwipeGestureSignal swipeGestureSignal { get; set; }

        [Inject]
        public TwoFingerDragGestureSignal twoFingerDragGestureSignal { get; set; }

        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }

        [Inject]
        public PhotoStudioBgImageMoveSignal photoBgImageMoveSignal { get; set; }

        [Inject]
        public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

        [Inject]
        public RequestPickImageByAlbumSignal requestPickImageSignal { get; set; }

        [Inject]
        public ResultPickImageByAlbumSignal resultPickImageSignal { get; set; }

        [Inject]
        public CocoAssetData cocoAssetData { get; set; }

        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        private float animDuration;
        private int recordAnimIndex;
        private bool starPlayPose = false;
        private bool animChanged = false;

        public RuntimeAnimatorController targetAnimController;
        public ParticleSystem[] photoParticleEffects;
        public GameObject oneFingerDragTip;
        public GameObject TwoFingerDragTip;
        public GameObject pinchTip;
        private Animator characterAnimator;
        public GameObject bgTip;
        [Inject]
        public ResultAssetIconSignal resultAssetIconSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public GameLoadLevelButtonView gameLoadButton;

        [Inject]
        public GamePluginManager pluginManager { get; set;}
        /// <summary>
        /// Scene id passed to every lock check and pluginManager call in this view.
        /// </summary>
        private GameSceneId mCurSceneId = GameSceneId.PhotoStudio;

        /// <summary>
        /// Idle-pose timer used by Update: currentTime counts up to randomTime, which is a fresh 3
        /// to 5 second interval after each pose.
        /// </summary>
        private float currentTime = 0f;
        private float randomTime = 0f;
        private float pValue = 0f;
        /// <summary>
        /// Adds the ResultDownloadImage listener before the background is first set up, so image
        /// results that arrive afterwards count toward the three that InitCharacter waits for. The
        /// load button's target depends on FirstPhotoNextButton, which ChangeNextSceneId clears.
        /// </summary>
        protected override void Start ()
        {
            base.Start ();
            randomTime = Random.Range (3f, 5f);
            resultAssetIconSignal.AddListener(ResultDownloadImage);
            InitBgTexturePath();
			if (recordStateModel.FirstPhotoNextButton) {
				gameLoadButton.targetSceneId = GameSceneId.TrainingRoom;	
			} else {
				gameLoadButton.targetSceneId = GameSceneId.Restaurant;	
			}
        }
     
        /// <summary>
        /// The timer only advances while layer 0 is in the "Idle" state, so time spent in a pose
        /// does not count toward the next one.
        /// </summary>
        private void Update ()
        {
            if (characterAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
                if (currentTime < randomTime) {
                    currentTime += Time.deltaTime;
                } else {
                    // With 60% odds the floor of Random.Range(0,4) gives Blend 0 to 3 (4 only if
                    // the inclusive maximum itself is returned). Otherwise Random.Range(4,7) gives
                    // 4 to 6 in the same way.
                    if (Random.value < 0.6f) {
                        pValue = (Mathf.Floor (Random.Range (0f, 4f)));
                    } else {
                        pValue = (Mathf.Floor (Random.Range (4f, 7f)));
                    }
                    characterAnimator.SetFloat ("Blend", pValue);
                    characterAnimator.SetTrigger ("StartPose");
                    currentTime = 0f;
                    randomTime = Random.Range (3f, 5f);
                }
            }
        }

        /// <summary>
        /// The screen ratios computed here scale the drag clamp margins. delayLoadLevelSignal is
        /// dispatched with true here and with false at the end of InitCharacter.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
			soundManager.StopSoundLayer(SoundLayer.Music);

			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
            // The ratios start as 100 and 40 and are replaced here. Example: on a 2048x1536 screen
            // both ratios are 2, so the drag margins double.
            pRatioX = Screen.width / 1024f;
            pRatioY = Screen.height / 768f;
            delayLoadLevelSignal.Dispatch(true);
            commonIdButtonSignal.AddListener(ProcessButtonClicks);
            dragGestureSignal.AddListener(ProcessDragGesture);
            swipeGestureSignal.AddListener(ProcessSwipeGesture);
            twoFingerDragGestureSignal.AddListener(ProcessTwoFingerDragGesture);
            pinchGestureSignal.AddListener(ProcessPinchGesture);
            resultPickImageSignal.AddListener(ResultPickImageFromAlbum);

            // Camera starts at z=25 turned 180 degrees toward the character; pinching later keeps
            // its local z between 9 and 75.
            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = new Vector3(0, 10, 25);
            mMainCamera.transform.localEulerAngles = new Vector3(10, -180, 0);
            // Found by name because ProcessBgStatus calls SetActive on all four, so it fails if
            // any of them is missing.
            mSwitchCameraModeObj = GameObject.Find("Button_SwitchToCameraImageBg");
            mChangeCameraObj = GameObject.Find("Button_ChangeFrontOrBackCamera");
            mSwitchImageModeObj = GameObject.Find("Button_SwitchToImageBg");
            mPickImageObj = GameObject.Find("Button_PickImageFromAlbum");
            InitGestureTips();
            StartCoroutine(InitCharacter());
            StartCoroutine(StartFlurryEvent());
        }

        /// <summary>
        /// Losing focus is reported through StartAppCloseFlurry with the scene's current lock
        /// state, the same call OnApplicationQuit makes.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            }
        }

        private void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
        }

        /// <summary>
        /// Waits frame by frame for the scene transition to finish, then reports entry with the
        /// lock state, which also selects the flag for the duration call.
        /// </summary>
        private IEnumerator StartFlurryEvent()
        {
            while (!gameMainController.SceneTransitionFinished)
                yield return new WaitForEndOfFrame();

            pluginManager.StartSceneEntryFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            if (gameMainController.GetSceneIsLocked(mCurSceneId))
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                // Started by name so that StopCoroutine("waitSceneUnlock") in OnUnRegister can
                // find and stop it.
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);  //start flurry
            }
        }

        /// <summary>
        /// Polls once per frame until the scene is unlocked, then calls
        /// ChangeCurSceneDurationFlurry once.
        /// </summary>
        private IEnumerator waitSceneUnlock()
        {
            while (gameMainController.GetSceneIsLocked(mCurSceneId))
                yield return new WaitForEndOfFrame();
            pluginManager.ChangeCurSceneDurationFlurry();  //change duration flurry
        }

        /// <summary>
        /// The particle effects were parented under the character root in InitCharacter. Here they
        /// are stopped, detached and destroyed, skipping null slots.
        /// </summary>
        protected override void OnUnRegister()
        {
            if (photoParticleEffects != null)
            {
                for (int i = 0; i < photoParticleEffects.Length; i++)
                {
                    if (photoParticleEffects[i] == null)
                        continue;
                    photoParticleEffects[i].Stop();
                    photoParticleEffects[i].transform.SetParent(null);
                    Destroy(photoParticleEffects[i].gameObject);
                    photoParticleEffects[i] = null;
                }
            }
            // Empties the shared background list that InitBgTexturePath filled, including any
            // album images inserted into it.
            gameData.listPhotoImageData.Clear();
            characterAnimator.runtimeAnimatorController = null;
            targetAnimController = null;
            resultAssetIconSignal.RemoveListener(ResultDownloadImage);
            pinchGestureSignal.RemoveListener(ProcessPinchGesture);
            twoFingerDragGestureSignal.RemoveListener(ProcessTwoFingerDragGesture);
            swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
            dragGestureSignal.RemoveListener(ProcessDragGesture);
            resultPickImageSignal.RemoveListener(ResultPickImageFromAlbum);
            // Scale and rotations are restored before the transform references are cleared further
            // down.
            mCharacterTrans.localScale = mOriginCharacterLocalScale;
            commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
            // The lock state at exit chooses the end flag. While the scene is still locked, the
            // waiting coroutine is stopped first.
            if (gameMainController.GetSceneIsLocked(mCurSceneId)) {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            } else {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);            //end flurry
            }
            mCharacterTrans.localEulerAngles = Vector3.zero;
            mSceneRootTrans.localEulerAngles = Vector3.zero;
            mMainCamera = null;
            mCharacterTrans = null;
            mSceneRootTrans = null;
            characterController = null;
            mSwitchCameraModeObj = null;
            mChangeCameraObj = null;
            mSwitchImageModeObj = null;
            mPickImageObj = null;
            for (int i = 0; i < photoParticleEffects.Length; i++) {
                photoParticleEffects [i] = null;
            }

            oneFingerDragTip = null;
            TwoFingerDragTip = null;
            pinchTip = null;
            bgTip = null;
            gameLoadButton = null;
            base.OnUnRegister();
        }

        /// <summary>
        /// Creates the main character, enlarges it, zeroes the root's position and rotation, turns
        /// it to face the camera and assigns the scene's animator controller.
        /// </summary>
        IEnumerator InitCharacter ()
        {
            characterController = dressController.CreateMainCharacter (true);
            mCharacterTrans = dressController.mCharacterTrans;
            
            mOriginCharacterLocalScale = mCharacterTrans.localScale;
            mCharacterTrans.localScale = Vector3.one * 10f;
            mSceneRootTrans = dressController.mCharacterRootTrans;
            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
            mCharacterTrans.localPosition = new Vector3 (0.05f, 0.05f, 0);
            mCharacterTrans.localEulerAngles = Vector3.zero;
            dressController.mCurCharacterController.MakeCharacterFaceToCamera (mMainCamera.transform);
            
            characterAnimator = mCharacterTrans.GetComponent<Animator> ();
            characterAnimator.runtimeAnimatorController = targetAnimController;
            // Parenting the effects under the scene root makes them follow the character when a
            // drag moves the root.
            if (photoParticleEffects != null) {
                for (int i = 0; i < photoParticleEffects.Length; i++) {
                    photoParticleEffects [i].transform.SetParent (mSceneRootTrans);
                }
            }
            // Waits for every cloth to be ready and for initImageBgNum to reach 3, then one more
            // frame. Only then are the morph values applied, the pose flag set and the level-load
            // delay released.
            while (!characterController.IsAllClothReady) {
                yield return new WaitForEndOfFrame ();
            }
            while (initImageBgNum < 3) {
                yield return new WaitForEndOfFrame ();
            }                   
            yield return new WaitForEndOfFrame ();

            gameData.setTargetMorphValueSignal.Dispatch (mCharacterTrans);
            recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo (0).fullPathHash;
            starPlayPose = true;
            delayLoadLevelSignal.Dispatch (false);
        }

        void ProcessButtonClicks (GameButtonID pTargetId)
        {
            switch (pTargetId)
            {
                case GameButtonID.Photo_SwitchToCamera:
                    // Switches to the back camera only if the permission callback passes; a denial
                    // leaves the background mode unchanged.
                    StartCoroutine(pluginManager.RequestPermission("android.permission.CAMERA", GameLocalization.Get("txt_permission_rationale_use_camera"), (pPassed) =>
                    {
                        if (pPassed)
                        {
                            mIsBackCamera = true;
                            mCurPhotoType = PhotoBgType.RealBg_BackCamera;
                            ProcessBgStatus(mCurPhotoType);
                        }
                    }));
                    break;
                case GameButtonID.Photo_ChangeCamera:
                    // Example: while showing the back camera, mIsBackCamera becomes false and
                    // RealBg_FrontCamera is requested.
                    mIsBackCamera = !mIsBackCamera;
                    mCurPhotoType = mIsBackCamera ? PhotoBgType.RealBg_BackCamera : PhotoBgType.RealBg_FrontCamera;
                    ProcessBgStatus(mCurPhotoType);
                    break;
                case GameButtonID.Photo_SwitchToImageBg:
                    ProcessBgStatus(PhotoBgType.ImageBg);
                    break;
                case GameButtonID.Photo_PickImageByAlbum:
                    // The picked image arrives later through ResultPickImageFromAlbum.
                    requestPickImageSignal.Dispatch();
                    break;
                case GameButtonID.Photo_ScreenShot:
				    Debug.LogWarning("Photo_ScreenShot_Click " + Time.unscaledTime);
                    modalityManager.Add(new AppModalHandle("UIPrefabs/PhotoStudio_Photo_Prefab"), true, false);
                    break;
                case GameButtonID.Photo_ParticleEffect:
                    photoSceneEffectController();
                    break;
            }
        }

        /// <summary>
        /// Remembers the last effect index, so the while loop below re-rolls until two triggers in
        /// a row play different effects; -1 lets the first roll through.
        /// </summary>
        private int mLastRandom = -1;
        private void photoSceneEffectController() {
            soundManager.PlaySound(CustomSoundMapping.Map.CoverShootParticle, SoundLayer.Main);

            int random = Random.Range(0, photoParticleEffects.Length);
            while (mLastRandom == random)
                random = Random.Range(0, photoParticleEffects.Length);

            mLastRandom = random;
            Debug.Log(random);
            photoParticleEffects[random].Play();
        }

        /// <summary>
        /// Dispatches the background request, then shows the buttons for the other mode. Image mode
        /// shows "switch to camera" and "pick from album"; camera modes show "flip camera" and
        /// "back to images".
        /// </summary>
        void ProcessBgStatus (PhotoBgType pTargetType, bool pForceOrder = false)
        {
            initBgImageSignal.Dispatch(pTargetType, pForceOrder);
            if (pTargetType == PhotoBgType.ImageBg) {
                mSwitchCameraModeObj.SetActive(true);
                mChangeCameraObj.SetActive(false);
                mSwitchImageModeObj.SetActive(false);
                mPickImageObj.SetActive(true);
            } else {
                mSwitchCameraModeObj.SetActive(false);
                mChangeCameraObj.SetActive(true);
                mSwitchImageModeObj.SetActive(true);
                mPickImageObj.SetActive(false);
            }
        }

        /// <summary>
        /// Grab point and its offset from the character, set when a drag starts and reused on each
        /// update.
        /// </summary>
        Vector3 mHitPointPos = Vector3.zero;
        Vector3 mHitPointOffset = Vector3.zero;
        bool isOperateCharacter = false;
        bool isUGUITouched = false;
        float pRatioX = 100f;
        float pRatioY = 40f;
        /// <summary>
        /// Whether the drag is over UI and whether it hit the character are decided once, at
        /// Started, and reused for the rest of the gesture.
        /// </summary>
        void ProcessDragGesture (DragGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    isOperateCharacter = false;
                    isUGUITouched = gameMainController.IsUGUITouched;
                    if (!isUGUITouched)
                    {
                        Ray ray = mMainCamera.ScreenPointToRay(gesture.Position);
                        RaycastHit rayHit;
                        // Only a hit within 300 units, on the camera's culling mask, whose
                        // transform is the character itself counts as grabbing the character.
                        if (Physics.Raycast(ray, out rayHit, 300f, mMainCamera.cullingMask) && rayHit.transform == mCharacterTrans)
                        {
                            isOperateCharacter = true;
                            print(rayHit.collider.transform.name);
                            mHitPointPos = GetWorldPos(mMainCamera, gesture.Position, mCharacterTrans.position.z);
                            // Setting x to the character's x makes the offset's x zero, so the
                            // root's x tracks the finger's world x exactly while the y and z grab
                            // offset is kept.
                            mHitPointPos.x = mCharacterTrans.position.x;
                            mHitPointOffset = mHitPointPos - mCharacterTrans.position;
                        }
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        if (isOperateCharacter)
                        {
                            Vector2 fingerScreenPos = gesture.Position;
                            // Example at 1024x768 (both ratios 1): x is clamped to [40, 924] and y
                            // to [40, 728], which keeps the character from being dragged off
                            // screen.
                            fingerScreenPos.x = Mathf.Clamp(fingerScreenPos.x, 40 * pRatioX, Screen.width - 100 * pRatioX);
                            fingerScreenPos.y = Mathf.Clamp(fingerScreenPos.y, 40 * pRatioY, Screen.height - 40 * pRatioY);
                            // Projects the clamped finger onto the plane at the grab depth, then
                            // subtracts the offset so the grabbed point stays under the finger.
                            Vector3 fingerPos = GetWorldPos(mMainCamera, fingerScreenPos, mHitPointPos.z);
                            Vector3 targetPos = fingerPos - mHitPointOffset;
                            mSceneRootTrans.position = targetPos;
                        }
                        else
                        {
                            // Background drags send incremental moves with false, then the total
                            // move with true when the drag ends.
                            photoBgImageMoveSignal.Dispatch(gesture.DeltaMove, false);
                        }
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    if (!isUGUITouched)
                    {
                        if (!isOperateCharacter)
                        {		
                            photoBgImageMoveSignal.Dispatch(gesture.TotalMove, true);
                            ProcessGestureTips (bgTip);
                        }
                        // Any drag that ends away from UI clears the one-finger tip; only
                        // background drags also clear the background tip.
                        ProcessGestureTips (oneFingerDragTip);
                    }
                    break;
            }
        }

        /// <summary>
        /// Left and right swipes send a fixed 1000-unit move with true. Other directions move
        /// nothing but still clear both tips.
        /// </summary>
        void ProcessSwipeGesture (SwipeGesture gesture)
        {
            if (gameMainController.IsUGUITouched)
            {
                return;
            }
            switch (gesture.Direction)
            {
                case FingerGestures.SwipeDirection.Left:
                    photoBgImageMoveSignal.Dispatch(Vector3.left * 1000f, true);
                    break;
                case FingerGestures.SwipeDirection.Right:
                    photoBgImageMoveSignal.Dispatch(Vector3.right * 1000f, true);
                    break;
            }
            ProcessGestureTips (bgTip);
            ProcessGestureTips (oneFingerDragTip);
        }

        void ProcessTwoFingerDragGesture (DragGesture gesture)
        {
            if (gameMainController.IsUGUITouched)
            {
                return;
            }
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    break;
                case ContinuousGesturePhase.Updated:                                  
                    if (mCharacterTrans != null)
                    {
                        // Turns the character about y by half the horizontal finger movement,
                        // negated: a 20-pixel drag to the right turns it -10 degrees.
                        mCharacterTrans.Rotate(0, -gesture.DeltaMove.x * 0.5f, 0);
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    ProcessGestureTips (TwoFingerDragTip);
                    break;
            }
        }

        /// <summary>
        /// Keeps the UI flag sampled at Started, stored in the same field the drag handler uses,
        /// for the rest of the pinch.
        /// </summary>
        void ProcessPinchGesture (PinchGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    isUGUITouched = gameMainController.IsUGUITouched;
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        Vector3 cameraPos = mMainCamera.transform.localPosition;
                        // Positive Delta lowers z. Example: Delta 10 at deltaTime 0.02 reduces z
                        // by 0.16 before the clamp to 9..75.
                        cameraPos -= Vector3.forward * gesture.Delta * Time.deltaTime * 0.8f;
                        cameraPos.z = Mathf.Clamp(cameraPos.z, 9, 75);
                        mMainCamera.transform.localPosition = cameraPos;
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    if (!isUGUITouched)
                    {
                        ProcessGestureTips(pinchTip);
                    }
                    break;
            }
        }

        Vector3 GetScreenToWorldPos (Camera pTargetCamera, Vector3 pScreenPos)
        {
            return pTargetCamera.ScreenToWorldPoint (pScreenPos);
        }
        
        /// <summary>
        /// Intersects the screen ray with the plane z = pZ. Example: ray origin z 25, direction z
        /// -1, pZ 0 gives amt 25, the point 25 units along the ray.
        /// </summary>
        Vector3 GetWorldPos (Camera pCamera, Vector2 pScreenPos, float pZ)
        {
            Ray ray = pCamera.ScreenPointToRay (pScreenPos);
            float amt = (pZ - ray.origin.z) / ray.direction.z;
            return ray.GetPoint (amt);
        }

        /// <summary>
        /// Loads the Photo_BgTxture assets into the shared list, then starts in image mode, which
        /// also sets up the four mode buttons.
        /// </summary>
        void InitBgTexturePath ()
        {
            gameData.listPhotoImageData = itemConfigModel.GetCocoAssetDatasByCategory (AssetCategoryType.Photo_BgTxture);
            ProcessBgStatus (PhotoBgType.ImageBg);
        }

        /// <summary>
        /// Ignores a result whose first path is null or empty. Otherwise the image is inserted at
        /// the current center index and the background is reloaded with pForceOrder set.
        /// </summary>
        void ResultPickImageFromAlbum (CocoAssetData pAssetData)
        {
            if (string.IsNullOrEmpty(pAssetData.targetIconPaths[0])) {
                return;
            }
            
            gameData.listPhotoImageData.Insert(gameData.PhotoStudioCenterImageIndex, pAssetData);
            ProcessBgStatus(PhotoBgType.ImageBg, true);
        }
        int initImageBgNum = 0;
        /// <summary>
        /// Counts image results but stops at 3, the number InitCharacter waits for.
        /// </summary>
        void ResultDownloadImage (CocoAssetData pTargetData)
        {
            initImageBgNum ++;
            initImageBgNum = Mathf.Clamp(initImageBgNum, 0, 3);
        }
        /// <summary>
        /// The tips are hidden when their names appear in the finished-tips string. Contains
        /// matches substrings, so a name inside another recorded name also counts.
        /// </summary>
        void InitGestureTips ()
        {
            listGestureTips = new List<GameObject> ();
            listGestureTips.Add (oneFingerDragTip);
            listGestureTips.Add (TwoFingerDragTip);
            listGestureTips.Add (pinchTip);
            listGestureTips.Add (bgTip);
            string tFinishedGestureNames = recordStateModel.GetFinishedPhotoGestureTips ();
            foreach (GameObject tObj in listGestureTips) {
                if (tFinishedGestureNames.Contains (tObj.name)) {
                    tObj.SetActive (false);
                }
            }
            MoveGestureTips ();
        }

        List<GameObject> listGestureTips = null;
        List<GameObject> listActiveGestureTips = null;

        /// <summary>
        /// Acts once per tip. Inactive or already-recorded tips are skipped; otherwise the tip is
        /// recorded as finished, hidden, and the remaining tips are laid out again.
        /// </summary>
        void ProcessGestureTips (GameObject pObj)
        {
            if (!pObj.activeSelf) {
                return;
            }
            if (recordStateModel.GetFinishedPhotoGestureTips ().Contains (pObj.name)) {
                return;
            }
            recordStateModel.SetFinishedPhotoGestureTips (pObj.name);
            pObj.SetActive (false);
            MoveGestureTips ();
        }

        /// <summary>
        /// Places the two-finger and pinch tips at local x 180 plus 100 for each active tip before
        /// them, in the order one-finger, two-finger, pinch. Example: with the one-finger tip
        /// hidden, the two-finger tip goes to 180 and the pinch tip to 280.
        /// </summary>
        void MoveGestureTips ()
        {
            if (TwoFingerDragTip.activeSelf) {
                float pTargetX = oneFingerDragTip.activeSelf ? 280 : 180;
                LeanTween.moveLocalX (TwoFingerDragTip, pTargetX, 0.2f);
            }
            if (pinchTip.activeSelf) {
                float pTargetX = oneFingerDragTip.activeSelf ? (TwoFingerDragTip.activeSelf ? 380 : 280) : (TwoFingerDragTip.activeSelf ? 280 : 180);
                LeanTween.moveLocalX (pinchTip, pTargetX, 0.2f);
            }
        }

        /// <summary>
        /// Once the flag is cleared, later runs of Start send the load button to Restaurant instead
        /// of TrainingRoom.
        /// </summary>
        public void ChangeNextSceneId() {
            if (recordStateModel.FirstPhotoNextButton) {
                recordStateModel.FirstPhotoNextButton = false;
            }
        }
    }
}
