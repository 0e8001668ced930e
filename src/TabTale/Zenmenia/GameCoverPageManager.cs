/*
 * Runs the cover page. On registration it switches the music to the looping cover track, listens
 * for back-button presses, and hides the dress controller's main character after saving its active
 * flag. On Start it requests two ads, builds a separate preview character and begins scene-entry
 * analytics. The preview character is dressed from a fixed list of designs and kept away from the
 * origin until every piece is ready, then cycles random idle blends. The cover page's lock state
 * decides the analytics calls made on entry, unlock, focus loss, quit and teardown, and
 * OnUnRegister undoes what registration and setup changed.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Plugins.Ava;
using HeroSDK;

namespace TabTale.Zenmenia {
    public class GameCoverPageManager : GameView, IBackButtonListener {
        [Inject]
        public ShowOrHideMoreAppsSignal moreAppsSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameMainController gameMainController { get; set; }

        [Inject]
        public BackButtonService backButtonService { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

		/// <summary>
		/// Given to the preview character's Animator in InitCharacter and cleared in OnUnRegister.
		/// </summary>
		public RuntimeAnimatorController targetAnimatorController;
		private Transform mSceneRootTrans;
		private Animator characterAnimator;
		private Transform mCharacterTrans;

		private GameCharacterController characterController;

		/// <summary>
		/// Holds the main character's active flag from OnRegister, so OnUnRegister restores that
		/// exact state instead of forcing the character on.
		/// </summary>
		private bool characterActiveStatus;
		
		/// <summary>
		/// Every lock check and analytics call in this class passes this id.
		/// </summary>
		private GameSceneId mCurSceneId = GameSceneId.CoverPage;
		
		protected override void OnRegister()
		{
			base.OnRegister ();
			// The music layer is stopped first, so the looping cover track starts on a cleared
			// layer.
			soundManager.StopSoundLayer (SoundLayer.Music);
			soundManager.PlaySound (CustomSoundMapping.Map.CoverBgMusic, SoundLayer.Music, true);

			//Subscribe to back-button events
			SubscribeToBackButtonEvent();
			
			if ( dressController.mCharacterTrans != null ) {
				CocoAssetData hairOrgCocoAssetData = dressController.mCharacterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair );
				
				// This must be read before the SetActive(false) below, because reading it
				// afterwards would give false and the character would stay hidden after teardown.
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				
				dressController.mCharacterTrans.gameObject.SetActive(false);
			}
		}

		protected override void Start ()
		{            
			HeroSDKMgr.showAD("banneringame", 30000, delegate (int status) {

            });

			HeroSDKMgr.showAD("intervalmainmenu", 0, delegate (int status) {
                
            });
			
			base.Start ();
			// These two coroutines run side by side, and only the analytics one waits for the
			// scene transition.
			StartCoroutine( InitCharacter() );
            StartCoroutine( StartFlurryEvent() );		
		}
		
		private void OnApplicationFocus( bool focus ) {
		    if( !focus ) {
                // Sends the same app-close event as OnApplicationQuit, using the lock state at the
                // moment focus is lost.
                pluginManager.StartAppCloseFlurry( gameMainController.GetSceneIsLocked( mCurSceneId ), mCurSceneId ); 
			}
		}

		private void OnApplicationQuit() {
            pluginManager.StartAppCloseFlurry( gameMainController.GetSceneIsLocked( mCurSceneId ), mCurSceneId );
        }

		private IEnumerator StartFlurryEvent() {
            while( gameMainController.SceneTransitionFinished == false ) yield return new WaitForEndOfFrame();
            pluginManager.StartSceneEntryFlurry( gameMainController.GetSceneIsLocked( mCurSceneId ), mCurSceneId );
            
            // The lock state at entry picks the flag for the entered and duration calls. A locked
            // page also starts waitSceneUnlock by name, so OnUnRegister can stop it with the same
            // string.
            if( gameMainController.GetSceneIsLocked( mCurSceneId ) ) {
                pluginManager.RecordSceneEnteredFlurry( mCurSceneId, true );      
                pluginManager.StartCurSceneDurationFlurry( mCurSceneId, true );
                StartCoroutine("waitSceneUnlock");
            } else {
                pluginManager.RecordSceneEnteredFlurry( mCurSceneId, false );                 
                pluginManager.StartCurSceneDurationFlurry( mCurSceneId, false );                 
            }
        }
		
		private IEnumerator InitCharacter() {
			// The new character becomes the dress controller's current one so that dress calls
			// target it. OnUnRegister hands current back to mCharacterController and removes this
			// character by name.
			characterController = dressController.CreateNewCharaterTrans( "Stooge_0", DressPersonType.coco);
			dressController.mCurCharacterController = characterController;
			mCharacterTrans = characterController.transform;

			// IsAllClothReady, polled below, is what reports that every design requested here has
			// arrived.
			characterController.RequestNewClothByDesign( "model_basic_001_body_001" );
			characterController.RequestNewClothByDesign( "model_basic_001_head_001" );
			
			characterController.RequestNewClothByDesign( "model_makeup_001_eyecolor_001" );
			characterController.RequestNewClothByDesign( "model_makeup_001_eyebrow_001" );
			characterController.RequestNewClothByDesign( "model_makeup_001_eyelash_001" );
			
			characterController.RequestNewClothByDesign( "model_basic_001_eyeshadow_001" );

			characterController.RequestNewClothByDesign( "dressup_tutus_item_001_1" );
			characterController.RequestNewClothByDesign( "dressup_shoes_item_001_1" );

			characterController.RequestNewClothByDesign( "hairsalon_hair_item_002_1" );
			
			mCharacterTrans.localPosition = Vector3.one;
			
			characterAnimator = mCharacterTrans.GetComponent<Animator> ();
			
			characterAnimator.runtimeAnimatorController = targetAnimatorController;

			// This overrides the Vector3.one set above, and the 180-degree yaw turns the model
			// around on the vertical axis.
			mCharacterTrans.transform.localPosition = new Vector3(0f, -1.04f, -5.36f);
			mCharacterTrans.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

			// The parent stays 1000 units below the origin while the clothes load and returns to
			// the origin once IsAllClothReady becomes true.
			mCharacterTrans.parent.localPosition = new Vector3 (0, -1000, 0);
			while (characterController.IsAllClothReady == false)
			{
				yield return new WaitForEndOfFrame ();
			}
			mCharacterTrans.parent.localPosition = new Vector3 (0, 0, 0);

			// It is started by name so that StopCoroutine("PlayAnimation") in OnUnRegister can
			// reach it. Idle cycling begins only after the character is fully dressed.
			StartCoroutine("PlayAnimation");
		}

		/// <summary>
		/// Polls the lock every frame and switches the duration analytics once the cover page
		/// unlocks. It is started only when the page was locked at entry.
		/// </summary>
		private IEnumerator waitSceneUnlock() {
            while( gameMainController.GetSceneIsLocked( mCurSceneId ) ) yield return new WaitForEndOfFrame();
            pluginManager.ChangeCurSceneDurationFlurry();
        }
		
		protected override void OnUnRegister()
		{
			// Stops the idle loop before the character it drives is removed below.
			StopCoroutine ("PlayAnimation");

			//Unsubscribe from back-button events
			UnSubscribeFromBackButtonEvent();
			
			// more games button off
			moreAppsSignal.Dispatch (false);
			
			// end flurry event
            if( gameMainController.GetSceneIsLocked( mCurSceneId ) ) {
                // The page is still locked at teardown, so the watcher is stopped and the duration
                // is closed with true. A page that unlocked while shown takes the else branch,
                // because its watcher has already finished.
                StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry( mCurSceneId, true );
			} else {
				pluginManager.EndCurSceneDurationFlurry( mCurSceneId, false );
			}
			
			// Current is handed back to the main character before the preview one is removed.
			dressController.mCurCharacterController = dressController.mCharacterController;
            // characterController is still null if the page goes away before Start.
            if (characterController != null)
                dressController.RemoveCharacterController(characterController.selfCharacterName);

			targetAnimatorController = null;
			mCharacterTrans = null;

			// Restores the flag saved in OnRegister, but only if the main character's transform
			// still exists.
			if ( dressController.mCharacterTrans != null ) {
				dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
			}

			base.OnUnRegister();
		}

		//===========
		//Event methods
		public void SubscribeToBackButtonEvent()
		{
			backButtonService.AddListener(this);
		}

		public void UnSubscribeFromBackButtonEvent()
		{
			backButtonService.RemoveListener(this);
		}

		public bool HandleBackButtonPress ()
		{
			// Only Android logs the press and quits, while every platform returns true.
			if (Application.platform == RuntimePlatform.Android) {
				pluginManager.LogEvent( "CoverPage", "Clicks", "Andriod_BackButton");
				Application.Quit();
			}
			return true;
		}

		//===========
		private IEnumerator PlayAnimation()
		{

			int blendNumber;
			AnimatorStateInfo animatorInfo;

			animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

			// Waits frame by frame until layer 0 is in Idle, so the blend and the wait length
			// below apply to that state.
			while (!animatorInfo.IsName("Base Layer.Idle"))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			// The integer Random.Range excludes its upper bound, so blendNumber is 1, 2 or 3. For
			// example, 3 reaches the Animator as the float 3.0.
			blendNumber = Random.Range(1, 4);
			characterAnimator.SetFloat("Blend", blendNumber);
			// The chosen idle plays for one length before the next pick.
			yield return new WaitForSeconds(animatorInfo.length);
			// It restarts itself by name rather than looping, so each cycle waits for Idle again
			// and the chain can still be stopped by StopCoroutine("PlayAnimation").
			StartCoroutine("PlayAnimation");
		}


    }
}
