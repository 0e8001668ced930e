/*
 * Switches to the scene whose id was injected, behind a full-screen transition overlay. The Store
 * id only dispatches the normal-store signal. Any other id retains this command and starts
 * LoadNewSceneProcess on the main controller, which plays the overlay's "In" animation and
 * switches the scene. It waits until the scene manager reports a load and no delay is pending,
 * then plays "Out" and cleans up. The main controller's SceneTransitionFinished flag is shared
 * state: it is cleared when a transition starts and set again in OnSceneLoadFinished. Requests
 * that arrive in between are dropped.
 */
using UnityEngine;
using System;
using System.Collections;
using strange.extensions.command.impl;
using HeroSDK.Storage;
using HeroSDK;
using hg.ApiWebKit.utils;
using hg.ApiWebKit.core;
using TabTale.Publishing;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// 关卡切换指令
    /// </summary>
    public class GameLoadLevelButtonCommand : Command
    {
        /// <summary>
        /// Copied into a local at the start of the coroutine, so the coroutine works from its own
        /// copy.
        /// </summary>
        private string targetSceneName;
        /// <summary>
        /// Set true by OnInterstitialAdResult when a closed location is the interstitial or
        /// scene-transition one.
        /// </summary>
        private bool mIsInterstitialAdClosed;
        /// <summary>
        /// While true, the coroutine holds the overlay on screen after the new scene has loaded;
        /// only OnDelayLoadLevelSignalEvent writes it.
        /// </summary>
        private bool delayLoadLevel;
        /// <summary>
        /// Polled once per frame by the coroutine and set by OnNewSceneLoaded.
        /// </summary>
        private bool isNewSceneLoaded;
        /// <summary>
        /// Resources path of the overlay prefab, which must carry an Animator with "In" and "Out"
        /// states.
        /// </summary>
        private string targetSceneTransitionResName = "UI Scene Transition";

        [Inject]
        public GameData mData { get; set; }
        [Inject]
        public GameMainController mainCtrl { get; set; }                // 场景控制器
        [Inject]
        public GameSceneId targetSceneId { get; set; }                  // 要切换的场景ID
        [Inject]
        public GameDelayLoadLevelSignal delaySignal { get; set; }
        [Inject]
        public GameLoadLevelFinishedSignal finishedSignal { get; set; }
        [Inject]
        public LocationClosedSignal interstitialAdResultSignal { get; set; }
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }
        [Inject]
        public ILocationManager locationManager { get; set; }

        [Inject]
        public GameSceneLockMaskSignal lockMaskSignal { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameShowNormalStoreSignal showNormalStoreSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public SettingsStateModel settingsStateModel { get; set; }

        public override void Execute()
        {
            // The ad call runs on every execution, before the Store and transition checks.
            HeroSDKMgr.showAD("intervalviewchange", 0, status => {});
            Debug.LogWarning("Scene ID = "+targetSceneId);

            // The store opens as a popup, so the scene ids and the transition guard are left
            // untouched.
            if (targetSceneId == GameSceneId.Store)
            {
                showNormalStoreSignal.Dispatch();
                return;
            }

            // A request made while another transition is running is dropped here, before any ids
            // change.
            if (!mainCtrl.SceneTransitionFinished) { return; }
            // Keeps the command alive across coroutine frames until Release in
            // OnSceneLoadFinished.
            Retain();
            delaySignal.AddListener(OnDelayLoadLevelSignalEvent);

            // Example: going from Spa to Map sets last to Spa and current to Map, and the Map
            // branch below then reads Spa.
            mData.lastSceneId = mData.currentSceneId;
            mData.currentSceneId = targetSceneId;

            // add handle TUDRSS-2150
            if (targetSceneId == GameSceneId.Map)
            {
                // On returning to the map from one of these nine activity scenes, an unlocked
                // scene is added to RateusSceneList once; the Contains check skips duplicates.
                if (mData.lastSceneId == GameSceneId.Clinic || mData.lastSceneId == GameSceneId.Dress
                    || mData.lastSceneId == GameSceneId.HairSalon || mData.lastSceneId == GameSceneId.MakeUp
                    || mData.lastSceneId == GameSceneId.PhotoStudio || mData.lastSceneId == GameSceneId.Restaurant
                    || mData.lastSceneId == GameSceneId.Spa || mData.lastSceneId == GameSceneId.Show
                    || mData.lastSceneId == GameSceneId.TrainingRoom)
                {
                    if (!mainCtrl.GetSceneIsLocked(mData.lastSceneId) && !mData.RateusSceneList.Contains(mData.lastSceneId))
                    {
                        mData.RateusSceneList.Add(mData.lastSceneId);
                    }
                }
            }

            targetSceneName = mData.GetSceneName(targetSceneId);
            // The coroutine runs on mainCtrl, and this command only holds its data.
            mainCtrl.StartCoroutine(LoadNewSceneProcess());

            // Counted once per accepted non-store request, before the transition has finished.
            recordStateModel.EnterSceneCountWithRankPopClose++;
        }

        IEnumerator LoadNewSceneProcess()
        {
            string targetSceneName = this.targetSceneName;
            // StartCoroutine runs this method up to its first yield at once, so the guard is
            // closed before Execute returns.
            mainCtrl.SceneTransitionFinished = false;
            isNewSceneLoaded = false;

            // create scene transition
            var targetSceneTransitionRes = Resources.Load(targetSceneTransitionResName, typeof(GameObject));
            var sceneTransition = UnityEngine.Object.Instantiate(targetSceneTransitionRes) as GameObject;
            var transitionAnimator = sceneTransition.GetComponent<Animator>();
            transitionAnimator.Play("In", 0, 0.0f);
            yield return new WaitForSeconds(1.5f);
            // Done after the 1.5 s "In" animation, so the covering overlay survives the scene
            // switch.
            UnityEngine.Object.DontDestroyOnLoad(sceneTransition);
            // Stop Main Layer Sounds
            soundManager.StopSoundLayer(SoundLayer.Main);

            { // display a waitng annimation.
                yield return new WaitForSeconds(1.0f);
                this.isNewSceneLoaded = false;

                // Subscribed before SwitchScene so that a load reported at once is not missed. It
                // is unsubscribed afterwards so that later loads do not reach a finished command.
                GameApplication.Instance.SceneManager.SceneLoaded += this.OnNewSceneLoaded;
                GameApplication.Instance.SceneManager.SwitchScene(targetSceneName);

                while (isNewSceneLoaded == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                GameApplication.Instance.SceneManager.SceneLoaded -= this.OnNewSceneLoaded;
            }

            // Another part of the game can hold the transition by sending true on the delay
            // signal, and release it by sending false.
            while (delayLoadLevel)
            {
                yield return new WaitForEndOfFrame();
            }

            // play out anima
            transitionAnimator.Play("Out", 0, 0.0f);
            // Gives the "Out" animation one second before the overlay is destroyed.
            yield return new WaitForSeconds(1.0f);

            UnityEngine.Object.Destroy(sceneTransition);
            yield return new WaitForEndOfFrame();

            // Clean references
            Resources.UnloadUnusedAssets();
            // Runs after the old scene and the overlay are gone, so their assets can be freed.
            GC.Collect();

            // phone message
            AddPhoneMessage();

            // wait frame
            yield return new WaitForEndOfFrame();
            // One more frame passes first, so the phone message set above is in place before the
            // finished signal's listeners run.
            OnSceneLoadFinished();
        }

        /// <summary>
        /// True only when the controller flag, the ads setting and SceneTransitions readiness all
        /// hold.
        /// </summary>
        private bool CanShowInterstitial
        {
            get
            {
                if (!this.mainCtrl.shouldShowInterstitial) { return false; }
                if (!this.settingsStateModel.ShowingAds()) { return false; }
                if (!locationManager.IsReady(ApplicationLocation.SceneTransitions)) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Results for any other location are ignored.
        /// </summary>
        private void OnInterstitialAdResult(LocationResult pLocationResult)
        {
            if (pLocationResult.location == ApplicationLocation.Interstitial ||
                pLocationResult.location == ApplicationLocation.SceneTransitions)
            {
                this.mIsInterstitialAdClosed = true;
            }
        }

        void OnSceneLoadFinished()
		{
			// Screen.dpi divided by 2.54 gives pixels per centimetre, so the threshold is half a
			// centimetre. At 326 dpi this is 0.5 × 326 / 2.54 ≈ 64 pixels. An unknown dpi of 0
			// gives a threshold of 0.
			if (UnityEngine.EventSystems.EventSystem.current != null) {
				
				// Adjust the pixel drag threshold based on the dpi of the screen
				UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
			}
				
			
            // The listener is removed first. Then listeners are told the load is done, the guard
            // is reopened and the lock mask is set. Release comes last because it ends the
            // command's lifetime.
            this.delaySignal.RemoveListener(OnDelayLoadLevelSignalEvent);
            finishedSignal.Dispatch();
            mainCtrl.SceneTransitionFinished = true;
            lockMaskSignal.Dispatch(true);

            Release();
        }

        /// <summary>
        /// Stores the latest value sent on the delay signal; the coroutine reads it every frame.
        /// </summary>
        private void OnDelayLoadLevelSignalEvent(bool pResult)
        {
            delayLoadLevel = pResult;
        }

        /// <summary>
        /// Chooses a phone message from the scene just entered. Spa sets its message only when the
        /// current scene is not locked. Clinic, Restaurant and scenes not listed leave curMsg
        /// unchanged.
        /// </summary>
        void AddPhoneMessage ()
        {
            switch(mData.currentSceneId)
            {
            case GameSceneId.Dress:
                mData.curMsg = PhoneMsgType.EndDress;
                break;
            case GameSceneId.Clinic:
                break;
            case GameSceneId.MakeUp:
                mData.curMsg = PhoneMsgType.EndMakeUp;
                break;
            case GameSceneId.Spa:
                if(!mainCtrl.getCurSceneLock)
                    mData.curMsg = PhoneMsgType.EndSpa;
                break;
            case GameSceneId.Restaurant:
                break;
            case GameSceneId.TrainingRoom:
                if (mData.curMsg == PhoneMsgType.FirstPlayNextTwo)
                {
                    PhoneMsgType curMessage = mData.useCurMsg;
                }
                break;
            }
        }

        /// <summary>
        /// The scene name is only logged, never compared, so any reported load ends the wait.
        /// </summary>
        void OnNewSceneLoaded(string pSceneName)
        {
            Debug.LogWarning("New Scene Loaded! " + pSceneName);
            isNewSceneLoaded = true;
        }
    }
}
