/*
 * Runs the dress-up scene: it builds the main character, lets the player tap clothing to switch
 * category, drag to rotate or raise the character, and pinch to zoom the camera, and plays a
 * reaction animation after each change. Injected signals drive the work: OnRegister subscribes the
 * handlers and OnUnRegister unsubscribes them and saves the outfit and score. Start places the
 * camera and begins InitCharacter, which waits for the clothes to load. Analytics events are
 * logged on entry, on unlock, on leaving and when the app loses focus. The first load-level
 * request also captures an 80x80 avatar image before the scene changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

using tt_plugins;
using TabTale.Services;
using UnityEngine.EventSystems;
using TabTale.Plugins.P31.Iap;
using TabTale.Plugins.P31;

namespace TabTale.Zenmenia
{
    public class GameDressupSceneManager : GameView {
        /// <summary>
        /// Scene id used for category creation, first-entry records and the scene value reset on
        /// exit; mCurSceneId below feeds only the analytics calls.
        /// </summary>
        public GameSceneId mSceneId = GameSceneId.Dress;
        private GameSceneId mCurSceneId = GameSceneId.Dress;
        private Camera mMainCamera;
        private Transform mSceneRootTrans;
        private Animator characterAni;
        private AnimatorStateInfo animatorInfo;
        private bool mIsDragRotating;
        private Vector3 mHitPointPos;
        private Vector3 mHitPointOffset;
        private Transform mCharacterTrans;
        private Transform mBgTextureTrans;
        private GameCharacterController characterController;
        /// <summary>
        /// Zoom-out end of the camera track; pinch clamps x and z between this and the close
        /// position set in Start.
        /// </summary>
        private Vector3 mCameraFarPos;
        /// <summary>
        /// Points from the close camera position to the far one; pinch moves the camera along it.
        /// </summary>
        private Vector3 mCameraMoveDir;
        /// <summary>
        /// Depth of the zoom track, 28.01 - 13.65 = 14.36, used to turn the current zoom into a
        /// 0..1 ratio.
        /// </summary>
        private float mCameraPosOffSet;
        /// <summary>
        /// Vertical drag bounds for the scene root, recomputed at the start of each drag from the
        /// current zoom.
        /// </summary>
        private float mYLimitUp;
        private float mYLimitDown;
        /// <summary>
        /// Character scale before InitCharacter enlarges it tenfold; OnUnRegister puts it back.
        /// </summary>
        private Vector3 mRecordScale;
        private bool isPlaying;
        /// <summary>
        /// Whether the current drag or pinch began on UI, captured at Started so that phase's
        /// Updated steps are skipped.
        /// </summary>
        private bool isUGUITouched;
        public RuntimeAnimatorController targetAnimatorController;
        public GameObject nextButton;

        private int recordAnimIndex;
        private bool animChanged;
        private bool startPlayPose;
        private float animDuration;
        /// <summary>
        /// Seconds spent in Idle since the last wave or dress change; compared against randomTime
        /// in Update.
        /// </summary>
        private float currentTime;
        private float randomTime;
        private float blendValue;

        public GameObject mItemParentObj;
        public GameObject mMaskObj;
        /// <summary>
        /// Set only when a drag starts on the object named MainCharacter, and cleared when the drag
        /// ends.
        /// </summary>
        private bool isOperateCharacter;
        public Camera avatarCamera;
        /// <summary>
        /// Set by the first load-level event so that the avatar capture runs only once.
        /// </summary>
        private bool isEndScene;

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }

        [Inject]
        public TapGestureSignal tapGestureSignal { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        [Inject]
        public CreateUICategorySignal createDressupCategorySignal { get; set; }

        [Inject]
        public CreateUICategoryItemsSignal createDressupItemsSignal { get; set; }

        [Inject]
        public CocoUICategoryData dressCategoryData { get; set; }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }

        [Inject]
        public DressAniPlaySignal dressAniPlaySignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        /// <summary>
        /// Puts the camera at the far end of its track, works out the direction and depth of that
        /// track, hides the avatar camera, and starts character setup.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // The pause before the idle wave is picked once per scene, from 3 up to 5 seconds.
            randomTime = UnityEngine.Random.Range(3f, 5f);

            mCameraFarPos = new Vector3(-0.81f, 11.65f, 28.01f);
            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = mCameraFarPos;
            mMainCamera.transform.localEulerAngles = new Vector3(10.0f, -176.751f, 0.5638907f);
            mMainCamera.transform.localScale = Vector3.one;

            Vector3 mCameraEndPos = new Vector3(0.96f, 11.65f, 13.65f);
            // (-0.81, 11.65, 28.01) - (0.96, 11.65, 13.65) = (-1.77, 0, 14.36); the y part is
            // zero, so pinching never changes the camera height.
            mCameraMoveDir = mCameraFarPos - mCameraEndPos;
            mCameraPosOffSet = mCameraFarPos.z - mCameraEndPos.z;

            avatarCamera.gameObject.SetActive(false);

            mBgTextureTrans = GameObject.Find("Canvas_SceneBg_Texture").transform;
            // Unity runs a coroutine at once up to its first yield, so characterAni and
            // mCharacterTrans are set before the first Update.
            StartCoroutine(InitCharacter());
        }
        /// <summary>
        /// While the animator is in Idle, counts time and fires the wave trigger once randomTime is
        /// reached, then restarts the count; time spent outside Idle is not counted.
        /// </summary>
        void Update()
        {
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                if(currentTime < randomTime)
                {
                    currentTime += Time.deltaTime;
                }
                else
                {
                    characterAni.SetTrigger("IsWave");
                    currentTime = 0f;
                }
            }
        }

        /// <summary>
        /// Starts the room music, tells listeners that loading is still in progress until
        /// InitCharacter finishes, requests the category UI, and subscribes every gesture and UI
        /// handler that OnUnRegister later removes.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

            delayLoadLevelSignal.Dispatch(true);

            InitDressupCategories();

            adPopupClose.AddListener(adBannerClose);
            loadLevelSignal.AddListener (ProcessLoadLevelEvent);
            tapGestureSignal.AddListener(ProcessTapGesture);
            dragGestureSignal.AddListener(ProcessDragGesture);
            pinchGestureSignal.AddListener(ProcessPinchGesture);

            giftGoldMoveFinishSignal.AddListener(DressupTimeAdd);

            createDressupItemsSignal.AddListener(OnDressupItemsCreateEvent);

            StartCoroutine(StartFlurryEvent());

            // The next button goes to MakeUp if the Show scene has been entered before, and to Map
            // otherwise.
            if (!recordStateModel.firstEnterScene(GameSceneId.Show))
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneId.MakeUp;
            }
            else
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneId.Map;
            }
            dressAniPlaySignal.AddListener(PlayAni);
            // The next button stays hidden from the start.
            nextButton.SetActive(false);

            // Fresh change lists each time the scene opens, so changes from an earlier visit are
            // not carried over.
            dressController.changedCategory = new List<string>();
            dressController.changedDress = new List<string>();

            dressController.currentCategory = "Dressup_Leotards";

        }

        /// <summary>
        /// Only losing focus logs the close event; regaining focus does nothing.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if(!focus)
            {
                pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId); 
            }
        }

        void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId); 
        }

        /// <summary>
        /// Waits for the scene transition to finish, then logs entry and starts the duration timer
        /// with the scene's locked state. If the scene is locked, it also starts waitSceneUnlock by
        /// name so OnUnRegister can stop it by name.
        /// </summary>
        private IEnumerator StartFlurryEvent()
        {
            while(!mainController.SceneTransitionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            if(mainController.GetSceneIsLocked(mCurSceneId))
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                this.StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Polls each frame until the scene is unlocked, then switches the duration timer once.
        /// </summary>
        private IEnumerator waitSceneUnlock()
        {
            while(mainController.GetSceneIsLocked(mCurSceneId))
            {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// Saves the outfit and dress score, removes every listener added in OnRegister, and
        /// returns the shared character and root to their neutral position, scale and rotation for
        /// the next scene.
        /// </summary>
        protected override void OnUnRegister()
        {
            characterController.SaveClothRecord();
            gameData.DressUpScore = characterController.GetDressScore();
            Debug.LogWarning("Dressup score "+gameData.DressUpScore);

            adPopupClose.RemoveListener(adBannerClose);
            loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
            tapGestureSignal.RemoveListener(ProcessTapGesture);
            dragGestureSignal.RemoveListener(ProcessDragGesture);
            pinchGestureSignal.RemoveListener(ProcessPinchGesture);

            createDressupItemsSignal.RemoveListener(OnDressupItemsCreateEvent);

            giftGoldMoveFinishSignal.RemoveListener(DressupTimeAdd);

            mSceneRootTrans.localPosition = Vector3.zero;
            // Undoes the tenfold scale from InitCharacter using the size recorded there.
            mCharacterTrans.localScale = mRecordScale;
            gameData.lastSceneUICategoryData = null;

            // The background was parented under the scene root in InitCharacter, so it is
            // destroyed here and does not stay in the next scene.
            GameObject.Destroy(mBgTextureTrans.gameObject);


            // The lock state at exit decides whether the unlock watcher must be stopped and which
            // duration end is logged.
            if(mainController.GetSceneIsLocked(mCurSceneId))
            {
                this.StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                Debug.LogWarning("test end test end");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }
            dressAniPlaySignal.RemoveListener(PlayAni);

            // Resets this scene's stored value to zero on exit.
            gameData.SetSceneValue(mSceneId, 0f);

            mCharacterTrans.localEulerAngles = Vector3.zero;
            mSceneRootTrans.localEulerAngles = Vector3.zero;
            targetAnimatorController = null;
            // Detaches this scene's animator controller from the shared character.
            characterAni.runtimeAnimatorController = null;
            base.OnUnRegister();
        }
        #region InitDressupCategories----------
        void InitDressupCategories()
        {
            createDressupCategorySignal.Dispatch(mSceneId);
        }

        /// <summary>
        /// Creates and enlarges the main character, places it, gives it this scene's animator and
        /// faces it to the camera. It then waits until every cloth piece is ready before applying
        /// morph values, attaching the background and ending the loading state. On the very first
        /// entry it also records progress and logs how many of the three listed scenes have been
        /// entered.
        /// </summary>
        private IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = dressController.mCharacterTrans;
            mRecordScale = mCharacterTrans.localScale;
            // The whole character is enlarged tenfold for this scene; the tap handler briefly
            // undoes this while baking colliders.
            mCharacterTrans.localScale = Vector3.one * 10;
            mCharacterTrans.localPosition = new Vector3(2.4f,-0.0f,0.89f);
            characterAni = mCharacterTrans.GetComponent<Animator>();
            characterAni.runtimeAnimatorController = targetAnimatorController;
            characterController.MakeCharacterFaceToCamera(mMainCamera.transform);

            mSceneRootTrans = dressController.mCharacterRootTrans;

            // The root starts at the origin; drag and pinch later move it, and OnUnRegister resets
            // it.
            mSceneRootTrans.position = Vector3.zero;

            while(!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);

            // The background now moves with the root when the player drags the character up or
            // down.
            mBgTextureTrans.SetParent(mSceneRootTrans);

            startPlayPose = true;
            // Ends the loading state started in OnRegister, only after the clothes are ready.
            delayLoadLevelSignal.Dispatch(false);
            // Runs only on the first entry to this scene: adds one star and clears the first-entry
            // flag so it is not repeated.
            if(recordStateModel.firstEnterScene(mSceneId))
            {
                gameData.sceneIdList.Add(mSceneId);
                recordStateModel.currentStar += 1;
                recordStateModel.SetFirstEnteredScene(mSceneId, false);
                int count = 0;
                GameSceneId[] sceneIDs = new GameSceneId[]{GameSceneId.Dress, GameSceneId.Clinic, GameSceneId.Restaurant};
                // Counts scenes already entered; Dress has just been marked, so it always counts.
                // Example: Clinic entered before and Restaurant not gives 2.
                foreach(GameSceneId id in sceneIDs)
                {
                    if(!recordStateModel.firstEnterScene(id))
                    {
                        count ++;
                    }
                }
                UnityEngine.Debug.LogWarning("Flurry: Distinct_DressUp_Enter "+count);
                pluginManager.LogEvent("Distinct_DressUp_Enter", "Count", count.ToString());
            }
        }
        #endregion----------

        [Inject]
        public IModalityManager modalityManager{get; set;}

        [Inject]
        public AdsBannerPopupCloseSigin adPopupClose{get; set;}

        /// <summary>
        /// Called when the ad popup closes, and hides the mask shown for the ring category.
        /// </summary>
        private void adBannerClose()
        {
            mMaskObj.SetActive(false);
        }

        /// <summary>
        /// Handles a category choice. Ring opens the ad popup instead of showing items: it shows
        /// the mask, flags the popup as open, logs whether the network is reachable, and slides the
        /// item panel to x = 30. Any other category becomes current, slides the panel to x = -270,
        /// and tweens the camera and scene root to that category's positions over one second.
        /// </summary>
        private void OnDressupItemsCreateEvent(CocoUICategoryData pTargetData)
        {
            #region ringCategory
            if (pTargetData.categoryName == "Dressup_Ring")
            {
                mMaskObj.SetActive(true);
                gameData.isADPopupOpen = true;
                if(Application.internetReachability == NetworkReachability.NotReachable)
                {
                    pluginManager.LogEvent("cp_ToolButton_click_without_internet");
                }
                else
                {
                    pluginManager.LogEvent("cp_ToolButton_click_with_internet");
                }
                LeanTween.moveLocalX(mItemParentObj, 30f, 0.5f);
                AppModalHandle modalHandle = new AppModalHandle("UIPrefabs/AdsBannerPopupPrefab", IModalMaskType.NonMasked);
                modalityManager.Add(modalHandle, true, false);
            }
            #endregion
            else
            {
                if(characterController != null)
                {
                    characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
                }
                LeanTween.moveLocalX(mItemParentObj, -270f, 0.5f);
                dressCategoryData = pTargetData;
                LeanTween.moveLocal(mMainCamera.gameObject, pTargetData.cameraPos, 1f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(mSceneRootTrans.gameObject, pTargetData.characterPos, 1f).setEase(LeanTweenType.easeOutQuad);
            }

        }

        /// <summary>
        /// Returns where the screen ray through pScreenPos crosses the plane at world z = pZ. alpha
        /// is the ray length that makes the z change equal pZ - origin.z; the ray must not run
        /// parallel to that plane.
        /// </summary>
        private Vector3 GetWorldPos( Camera pCamera,  Vector2 pScreenPos, float pZ )
        {
            var ray = pCamera.ScreenPointToRay( pScreenPos );
            float alpha = ( pZ - ray.origin.z ) / ray.direction.z;
            return ray.GetPoint( alpha );
        }

        /// <summary>
        /// Finds what clothing was tapped by baking each skinned clothing mesh into a MeshCollider
        /// and raycasting against them. The first category whose lowercased name appears in the hit
        /// object's name becomes the new category, unless it is already current. Taps that start on
        /// UI are ignored.
        /// </summary>
        private void ProcessTapGesture(TapGesture pTapGesture)
        {
            if(mainController.IsUGUITouched)
            {
                return;
            }

            Vector3 originScale = mCharacterTrans.localScale;
            // Baking happens at unit scale, and the tenfold scale is put back right after.
            mCharacterTrans.localScale = Vector3.one;

            List<MeshCollider> tempMCList = new List<MeshCollider>();
            foreach (var item in dressController.mCurCharacterController.GetDressupSkinnedMeshRenderersDic)
            {
                foreach (var skinnedRenderer in item.Value)
                {
                    if (skinnedRenderer == null) continue;
                    var mc = skinnedRenderer.gameObject.GetComponent<MeshCollider>();
                    // Colliders added here are listed so they can be removed after the raycast;
                    // renderers that already had one keep it.
                    if (mc == null)
                    { 
                        mc = skinnedRenderer.gameObject.AddComponent<MeshCollider>();
                        tempMCList.Add(mc);
                    }
                    var tempMesh = mc.sharedMesh;
                    // Each tap frees the previously baked mesh before baking a new one, so meshes
                    // do not pile up across taps.
                    if (tempMesh != null) UnityEngine.Object.Destroy(tempMesh);
                    tempMesh = new Mesh();
                    skinnedRenderer.BakeMesh(tempMesh);
                    tempMesh.name = skinnedRenderer.sharedMesh.name;
                    mc.sharedMesh = tempMesh;
                }

            }
                
            mCharacterTrans.localScale = originScale;

            var tempCharacterCollider = mCharacterTrans.GetComponent<CapsuleCollider>();
            bool tempEnabled = tempCharacterCollider.enabled;
            // The body capsule is turned off during the raycast so the ray reaches the clothing
            // colliders; its earlier enabled state is restored afterwards.
            tempCharacterCollider.enabled = false;
            Ray ray = mMainCamera.ScreenPointToRay(pTapGesture.Position);
            RaycastHit hit;
            GameObject tappedObj = null;
            if (Physics.Raycast(ray, out hit, 10000, mMainCamera.cullingMask))
            {
                tappedObj = hit.transform.gameObject;
            }
            tempCharacterCollider.enabled = tempEnabled;

            if (tappedObj != null)
            {
                Debug.LogWarning("Tapped Object : " + tappedObj.name);
            }
            else
            {
                Debug.LogWarning("null !");
            }

            // Only the colliders added in this call are removed, together with their baked meshes.
            foreach(var mc in tempMCList)
            {
                UnityEngine.Object.Destroy(mc.sharedMesh);
                UnityEngine.Object.Destroy(mc);
            }
            if (tappedObj != null)
            {
                CocoUICategoryData tempData = null;
                foreach (var item in gameData.SceneUIBigCategoryGroup)
                {
                    Debug.LogWarning(item.categoryName);
                    string lowerCaseCategoryName = item.categoryName.ToLower();
                    // Only the category name is lowercased, so object names must contain it in
                    // lowercase; a tap on an object with no match does nothing.
                    if (tappedObj.name.Contains(lowerCaseCategoryName))
                    {
                        tempData = item;
                        break;
                    }
                }

                if (tempData != null)
                {    
                    if (tempData.categoryName != dressCategoryData.categoryName)
                    {
                        // Goes through the same signal as the category UI, so
                        // OnDressupItemsCreateEvent handles the switch.
                        createDressupItemsSignal.Dispatch(tempData);
                    }
                }
            }
        }

        /// <summary>
        /// On Started, a drag that hits MainCharacter chooses its mode from the first movement:
        /// mostly horizontal means rotate, otherwise move vertically. Updated applies that mode
        /// while dragging is allowed and the drag did not start on UI, and Ended clears both flags.
        /// </summary>
        private void ProcessDragGesture(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:

                    isUGUITouched = mainController.IsUGUITouched;
                    Ray ray = Camera.main.ScreenPointToRay(pDragGesture.Position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                       
                        Debug.Log(hit.transform.name);
                        if (hit.transform.name == "MainCharacter")
                        {
                            isOperateCharacter = true;
                            if (gameData.dressCanDrag)
                            {
                                // The mode is fixed for the whole drag; an exact tie of |x| and
                                // |y| counts as a vertical move.
                                mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                                if (!mIsDragRotating)
                                {
                                    // The grab point is taken at the character's depth with x
                                    // pinned to the character, so the offset keeps the grab point
                                    // under the finger as the root moves.
                                    mHitPointPos = GetWorldPos(mMainCamera, pDragGesture.Position, mCharacterTrans.position.z);
                                    mHitPointPos.x = mCharacterTrans.position.x;
                                    mHitPointOffset = mHitPointPos - mCharacterTrans.position;
                                    // newDistance is 0 at the far camera and 14.36 at the close
                                    // one. Close up the limits are 0.8 and 6, and fully zoomed out
                                    // both are 0, so the root cannot move.
                                    float newDistance = mCameraFarPos.z - mMainCamera.transform.localPosition.z;
                                    mYLimitUp = Mathf.Abs(newDistance) / Mathf.Abs(mCameraPosOffSet) * 0.8f;
                                    mYLimitDown = Mathf.Abs(newDistance) / Mathf.Abs(mCameraPosOffSet) * 6f;
                                }
                            }
                        }
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        if (gameData.dressCanDrag && isOperateCharacter)
                        {
                            if (mIsDragRotating)
                            {
                                // Half a degree of yaw for each pixel of horizontal movement, in
                                // the opposite direction to the finger.
                                mCharacterTrans.Rotate(0f, -pDragGesture.DeltaMove.x * 0.5f, 0f);
                            }
                            else
                            {
                                // Only y follows the finger: x stays where it is, y is clamped to
                                // [-mYLimitUp, mYLimitDown], and z is forced to 0.
                                Vector3 pos = GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
                                pos.x = mSceneRootTrans.position.x; 
                                pos.y = Mathf.Clamp(pos.y, -mYLimitUp, mYLimitDown);
                                pos.z = 0;
                                mSceneRootTrans.position = pos;

                            }
                        }
                    }
                   
                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    isOperateCharacter = false;
                    break;
            }
        }

        /// <summary>
        /// Moves the camera along its track by the pinch delta scaled by frame time and 0.8.
        /// Positive delta moves it toward the close end, and the result is clamped to the track's x
        /// and z range. Pinching out also pulls the scene root back toward the origin.
        /// </summary>
        private void ProcessPinchGesture(PinchGesture pPinchGesture)
        {
            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    isUGUITouched = mainController.IsUGUITouched;
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        Vector3 cachePos = mMainCamera.transform.localPosition;
                        cachePos -= mCameraMoveDir.normalized * pPinchGesture.Delta * Time.deltaTime*0.8f;
                        cachePos.x = Mathf.Clamp(cachePos.x, -0.81f, 0.96f);
                        cachePos.z = Mathf.Clamp(cachePos.z, 13.65f, 28.01f);
                        mMainCamera.transform.localPosition = cachePos;
                        if (pPinchGesture.Delta < 0)
                        {
                            // The lerp factor grows with the pinch speed; a factor of 1 or more
                            // puts the root exactly at the origin.
                            mSceneRootTrans.localPosition = Vector3.Lerp(mSceneRootTrans.localPosition, Vector3.zero, -pPinchGesture.Delta * Time.deltaTime *1.7f);
                        }
                    }

                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    break;
            }
        }

        public void PlayAni(string currentCategory)
        {
            PlayDressAni(currentCategory);
        }

        /// <summary>
        /// Maps each dress category to one of three reaction groups and resets the idle timer so a
        /// wave does not follow straight away; any other category plays nothing.
        /// </summary>
        private void PlayDressAni(string currentCategory)
        {
            switch(currentCategory)
            {
                case "Dressup_Leotards":
                case "Dressup_Earrings":
                case "Dressup_Tutus":
                        currentTime = 0f;
                        PlayUpperDressAni();
                    break;
                case "Dressup_Skirts":
                case "Dressup_Shoes":
                case "Dressup_Tights":
                        currentTime = 0f;
                        PlayLowerDressAni();
                    break;
                case "Dressup_Hairdeco":
                        currentTime = 0f;
                        PlayHairAni();
                    break;
            }
        }

        /// <summary>
        /// Random.Range with integers leaves out 4, so index is 0 to 3 and the first blend value
        /// has twice the chance of the other two. The change is triggered from Idle or Wave, or the
        /// blend tree is restarted at 0 if it is already playing.
        /// </summary>
        private void PlayUpperDressAni()
        {
            int index = UnityEngine.Random.Range(0, 4);

            switch(index)
            {
                case 0:
                case 1:
                    blendValue = 0f;
                    break;
                case 2:
                    blendValue = 3f;
                    break;
                case 3:
                    blendValue = 4f;
                    break;
            }
            characterAni.SetFloat("Blend", blendValue);
            // The animator state does not change until its next update, so both checks see the
            // same state and at most one branch runs.
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Idle") || characterAni.GetCurrentAnimatorStateInfo(0).IsName("Wave"))
            {
                 characterAni.SetTrigger("IsDress");
            }
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
            {
                characterAni.Play("Blend Tree", -1, 0f);
            }
        }

        /// <summary>
        /// Same scheme as the upper-body reaction; only the common blend value differs, 2 here.
        /// </summary>
        private void PlayLowerDressAni()
        {
            int index = UnityEngine.Random.Range(0, 4);

            switch(index)
            {
                case 0:
                case 1:
                    blendValue = 2f;
                    break;
                case 2:
                    blendValue = 3f;
                    break;
                case 3:
                    blendValue = 4f;
                    break;
            }
            characterAni.SetFloat("Blend", blendValue);
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Idle") || characterAni.GetCurrentAnimatorStateInfo(0).IsName("Wave"))
            {
                characterAni.SetTrigger("IsDress");
            }
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
            {
                characterAni.Play("Blend Tree", -1, 0f);
            }
        }

        /// <summary>
        /// Same scheme again, with 1 as the common blend value.
        /// </summary>
        private void PlayHairAni()
        {
            int index = UnityEngine.Random.Range(0, 4);

            switch(index)
            {
                case 0:
                case 1:
                    blendValue = 1f;
                    break;
                case 2:
                    blendValue = 3f;
                    break;
                case 3:
                    blendValue = 4f;
                    break;
            }
            characterAni.SetFloat("Blend", blendValue);
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Idle") || characterAni.GetCurrentAnimatorStateInfo(0).IsName("Wave"))
            {
                characterAni.SetTrigger("IsDress");
            }
            if(characterAni.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
            {
                characterAni.Play("Blend Tree", -1, 0f);
            }
        }

        /// <summary>
        /// Runs when the gift gold animation finishes, counting it for this scene.
        /// </summary>
        private void DressupTimeAdd()
        {
            recordStateModel.dressSceneTimes += 1;
        }
        /// <summary>
        /// Resets the character to a front-facing idle pose, then attaches the avatar camera at a
        /// fixed local offset turned 180 degrees to face it. After a frame it captures an 80x80
        /// image and clears alpha wherever the mask is transparent. It saves that image, the
        /// character name and the outfit, and then hides the camera again.
        /// </summary>
        private IEnumerator TakeCharacterAvatarImage()
        {
            mCharacterTrans.localEulerAngles = Vector3.zero;

            characterAni.Play("Idle", 0, 0f);
            characterAni.SetBool("IsWave", false);
            characterAni.SetBool("IsDress", false);

            // The pose and the camera placement each get a frame to take effect before the
            // capture.
            yield return new WaitForEndOfFrame();
            avatarCamera.gameObject.SetActive(true);

            avatarCamera.transform.SetParent(mCharacterTrans);
            avatarCamera.transform.localPosition = new Vector3(0f, 1.06f, 0.56f);
            avatarCamera.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
            yield return new WaitForEndOfFrame();

            Texture2D targetTexture = pluginManager.TakeCameraScreenCapture(avatarCamera, 80, 80);
            Color[] readPixels = targetTexture.GetPixels();

            Texture2D maskTex = Resources.Load("brush/AvatarMask", typeof(Texture)) as Texture2D;
            Color[] maskCols = maskTex.GetPixels();

            Texture2D tex = new Texture2D(80, 80, TextureFormat.ARGB32, false);

            // The mask is read at the same index as the capture, so it needs at least 80x80 pixels
            // in the same layout.
            for(int i = 0; i < readPixels.Length; i++)
            {
                if(maskCols[i].a == 0)
                {
                    readPixels[i].a = 0;
                }
            }

            tex.SetPixels(readPixels);
            tex.Apply();
            pluginManager.SaveTextureToPersistentDataPath(tex, pluginManager.characterAvatarImagePath);
            recordStateModel.SetString(gameData.characterNameKey, gameData.curCharacterName);
            dressController.SaveMainCharacterClothRecord();
            yield return new WaitForEndOfFrame();
            avatarCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the first load-level request starts the avatar capture; any later ones during the
        /// exit are ignored.
        /// </summary>
        private void ProcessLoadLevelEvent(GameSceneId pSceneID)
        {
            if(isEndScene)
            {
                return;
            }

            isEndScene = true;
            StartCoroutine(TakeCharacterAvatarImage());
        }
    }
}
