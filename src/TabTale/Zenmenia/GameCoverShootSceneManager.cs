/*
 * Sets up the cover-shoot scene. On registration it starts the looping map music, hooks five
 * signals, resets the camera, and creates the main character through the dress controller. It also
 * zeroes the character's root and local transform, turns it toward the main camera, and gives it
 * an Animator with the assigned controller. When the level-load-finished signal fires, a
 * cover-selection modal opens and an endless random pose loop begins. OnUnRegister removes the
 * same five listeners and resets the cover photo attributes in gameData, which OnRegister also
 * resets.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Plugins.Ava;
using System.Collections.Generic;

namespace TabTale.Zenmenia {
    public class GameCoverShootSceneManager : GameView {
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        
        [Inject]
        public GameMainController gameMainController { get; set; }
        
        [Inject]
        public GameCommonIdButtonSignal commonIdButtonSignal{ get; set; }
        
        [Inject]
        public DragGestureSignal dragGestureSignal{ get; set; }
        
        [Inject]
        public SwipeGestureSignal swipeGestureSignal{ get; set; }

        [Inject]
        public TwoFingerDragGestureSignal twoFingerDragGestureSignal{ get; set; }

        [Inject]
        public PinchGestureSignal pinchGestureSignal{ get; set; }
        
        [Inject]
        public CoverShootSelectCoverSignal coverShootSelectCoverSignal { get; set; }
        
        [Inject]
        public IModalityManager modalityManager { get; set; }
        
        [Inject]
        public GameLoadLevelFinishedSignal gameLoadLevelFinishedSignal{ get; set; }

        [Inject]
        public GameData gameData{ get; set;}

        [Inject]
        public CameraResetSignal cameraResetSignal{ get; set; }
        
        [Inject]
        public GameRecordStateModel recordStateModel{ get; set;}
        
        [Inject]
        public SoundManager soundManager { get; set; }
        
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        
        private Camera mMainCamera;
        
        private Transform mCharacterTrans;
        private Transform mSceneRootTrans;
        /// <summary>
        /// Assigned in OnRegister to the main character's Animator, replacing any controller that
        /// was already there.
        /// </summary>
        public RuntimeAnimatorController mCharacterAnimatorController;
        
        private Animator mAnimator;
        /// <summary>
        /// showTPosAnis overwrites this every frame while it waits for a pose state.
        /// </summary>
        private AnimatorStateInfo animatorInfo;

        private bool isOperateCharacter;
        private bool isUGUITouched;
        
        private Vector3 mHitPointPos;
        private Vector3 mHitPointOffset;

        private List<string> textureIdList;

        protected override void Awake() {
            base.Awake();
        }
        
        protected override void Start () {
            base.Start ();
        }

        /// <summary>
        /// Called through gameLoadLevelFinishedSignal. The pose loop therefore starts only after
        /// the level load, when OnRegister has already set up mAnimator.
        /// </summary>
        private void loadLevelFinished() {
            modalityManager.Add( new AppModalHandle( "UIPrefabs/CoverShoot_SelectCover_Prefab" ) , true, false);
            StartCoroutine( showTPosAnis() );
        }

        protected override void OnRegister()
        {
			base.OnRegister ();
			
			soundManager.StopSoundLayer (SoundLayer.Music);
			// The music layer is stopped before the looping map track is played on it.
			soundManager.PlaySound (CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);

            // Each AddListener here has a matching RemoveListener in OnUnRegister, and without
            // that pair this view would keep receiving signals after teardown.
            commonIdButtonSignal.AddListener(ProcessButtonClicks);
            
            dragGestureSignal.AddListener( ProcessDragGesture );
            
            pinchGestureSignal.AddListener( ProcessPinchGesture );
            
            gameLoadLevelFinishedSignal.AddListener( loadLevelFinished );
            
            coverShootSelectCoverSignal.AddListener( SelectCoverFinished );
            
            // Camera.main is cached here so the character can be turned toward it below.
            mMainCamera = Camera.main;
            cameraResetSignal.Dispatch(0);
            
            GameCharacterController characterCtrl = dressController.CreateMainCharacter( true );
            // Both transforms are read from the dress controller after CreateMainCharacter has set
            // them.
            mCharacterTrans = dressController.mCharacterTrans;
            mSceneRootTrans = dressController.mCharacterRootTrans;
            
            // The root and the character are both zeroed, so the character sits at the scene
            // origin, unrotated and at unit scale, before it faces the camera.
            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
            
            mCharacterTrans.localPosition = new Vector3( 0f, 0f, 0f );
            mCharacterTrans.localEulerAngles = Vector3.zero;
            mCharacterTrans.localScale = Vector3.one;

            // The turn goes through the dress controller's current character controller.
            dressController.mCurCharacterController.MakeCharacterFaceToCamera( mMainCamera.transform );

            mAnimator = mCharacterTrans.gameObject.GetComponent<Animator>();
            // An existing Animator is reused, and one is added only when the model has none.
            if( mAnimator == null ) {
                mAnimator = mCharacterTrans.gameObject.AddComponent<Animator>();
            }
            mAnimator.runtimeAnimatorController = mCharacterAnimatorController;
            
            // This is reset both here and in OnUnRegister, so a cover shoot starts from reset
            // attributes however the previous one ended.
            gameData.resetCoverPhotoAttribute();
        }
        
        private IEnumerator waitSceneUnlock() {
            while( gameMainController.getCurSceneLock ) yield return new WaitForEndOfFrame();
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        protected override void OnUnRegister()
        {
            pinchGestureSignal.RemoveListener( ProcessPinchGesture );
            
            dragGestureSignal.RemoveListener( ProcessDragGesture );
            
            gameLoadLevelFinishedSignal.RemoveListener( loadLevelFinished );

            commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
            
            coverShootSelectCoverSignal.RemoveListener( SelectCoverFinished ); 
            
            // This reset mirrors the one at the end of OnRegister.
            gameData.resetCoverPhotoAttribute();
			
			base.OnUnRegister();
        }
        
        private void SelectCoverFinished() {
        }

        private void ProcessButtonClicks( GameButtonID pTargetId ) {
            
        }

        /// <summary>
        /// Loops with no exit of its own, picking a random pose, waiting for it to play and then
        /// pausing.
        /// </summary>
        private IEnumerator showTPosAnis() {
            int tPoseIndex = 0;
            string curAnimationName;
            while( true ) {
                // Random.Range(0, 4) gives 0 to 3, so tPoseIndex is 1 to 4. For example, a roll of
                // 2 becomes pose 3.
                tPoseIndex = Random.Range( 0, 4 ) + 1;
                // The state name comes from gameData, so the wait below can recognise the pose
                // state by name.
                curAnimationName = gameData.getTShowTPoseAniName( tPoseIndex );
                mAnimator.SetInteger( "TPose", tPoseIndex );
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                // Polls per frame until layer 0 is in that state, so the length read below belongs
                // to the pose and not to the previous state.
                while( !( animatorInfo.IsName( curAnimationName ) ) ) {
                    animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds( animatorInfo.length );
                // TPose is set back to 0 after the pose has played, and a 2-second pause follows
                // before the next random pick.
                tPoseIndex = 0;
                mAnimator.SetInteger( "TPose", tPoseIndex );
                yield return new WaitForSeconds( 2 );
            }
        }
        
        private void ProcessDragGesture( DragGesture gesture )
        {
        }
        
        private void ProcessPinchGesture( PinchGesture gesture )
        {
        }
        
        private Vector3 GetScreenToWorldPos( Camera pTargetCamera, Vector3 pScreenPos ) {
            return pTargetCamera.ScreenToWorldPoint( pScreenPos );
        }
        
        private Vector3 GetWorldPos( Camera pCamera, Vector2 pScreenPos, float pZ ) {
            Ray ray = pCamera.ScreenPointToRay ( pScreenPos );
            float t = (pZ - ray.origin.z) / ray.direction.z;
            return ray.GetPoint (t);
            
        }
    }
}
