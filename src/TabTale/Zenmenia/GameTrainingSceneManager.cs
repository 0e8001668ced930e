/*
 * Sets up the training room scene. It places the camera, starts the room music, subscribes
 * handlers to its signals, builds the dressed character and, once clothing and the scene
 * transition are ready, opens the training selection modal. A time-out signal shows a time-out
 * animation; two seconds later the finished panel opens and the stored training type is dispatched
 * again. Flurry entry and duration events depend on whether the scene is locked, and a coroutine
 * reports the change if it unlocks while open. OnUnRegister removes the same listeners, ends the
 * duration event that was started and releases cached assets.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    public class SetTrainingTypeSignal : Signal<TrainingGameType> { }
    public class ScoreAddAnimationSignal : Signal { }
    public class TrainingOpenGiftPanel : Signal { }

    public class GameTrainingSceneManager : GameView
    {
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }
        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public TimeOutSignal mTimeOutSignal { get; set; }
        [Inject]
        public SetTrainingTypeSignal mSetTrainingTypeSignal { get; set; }
        [Inject]
        public ScoreAddAnimationSignal mScoreAddAnimationSignal { get; set; }
        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal { get; set; }
        [Inject]
        public TrainingOpenGiftPanel mTrainingOpenGiftPanel { get; set; }
        [Inject]
        public PauseTimeSignal mPauseTimeSignal { get; set; }

        public RuntimeAnimatorController targetAnimController;
        public Transform scoreParentTrans;
        public GameObject TimeOutGameObject;

        private Animator characterAnimator;
        private GameCharacterController characterController;
        private Camera mMainCamera;
        private Transform mCharacterTrans;
        /// <summary>
        /// Fixed scene id used for every scene-value, lock and Flurry call in this view.
        /// </summary>
        private GameSceneId mCurSceneId = GameSceneId.TrainingRoom;
        /// <summary>
        /// Hash of the layer 0 state recorded once the character's clothes are ready.
        /// </summary>
        private int recordAnimIndex;
        private bool animChanged;
        float animDuration = 0;
        private TrainingGameType mTrainingGameType;
        public GameObject uiParent;
        IModalHandle AgainPanelModalHandle;
        /// <summary>
        /// The listeners added here must match the RemoveListener calls in OnUnRegister. Otherwise
        /// handlers on a torn-down view would keep firing.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.SetSceneValue(GameSceneId.TrainingRoom, 0);
            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
            // Dispatched with true here and with false in InitCharacter once the character is
            // dressed.
            delayLoadLevelSignal.Dispatch(true);
            mSetTrainingTypeSignal.AddListener(SetTrainingType);
            mTimeOutSignal.AddListener(StopGame);
            mScoreAddAnimationSignal.AddListener(GenerateScoreImage);
            mMainCamera = Camera.main;
            // Puts the camera 2.8 units along z, turned 180 degrees, so it faces back toward the
            // origin where the character root is placed.
            mMainCamera.transform.localPosition = new Vector3(0, 0.9f, 2.8f);
            mMainCamera.transform.localEulerAngles = new Vector3(5, 180, 0);
            mMainCamera.transform.localScale = Vector3.one;
            gameRequestGiftSignal.AddListener(OpenGiftPanel);
            StartCoroutine(InitCharacter());
            StartCoroutine(StartFlurryEvent());
        }

        #region Flurry
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            }
        }
        void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
        }
        /// <summary>
        /// Entry events wait until the scene transition has finished. The lock state read at that
        /// moment picks which duration event starts.
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while (!mainController.SceneTransitionFinished)
                yield return new WaitForEndOfFrame();
            pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            if (mainController.GetSceneIsLocked(mCurSceneId))
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                // Started by name so that OnUnRegister can stop it with
                // StopCoroutine("waitSceneUnlock").
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Polls each frame until the scene unlocks, then switches the running duration event once.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (mainController.GetSceneIsLocked(mCurSceneId))
                yield return new WaitForEndOfFrame();
            pluginManager.ChangeCurSceneDurationFlurry();
        }
        #endregion

        /// <summary>
        /// DelayOpenFinishPanel is stopped first, so a pending time-out cannot open the finished
        /// panel after the view is gone.
        /// </summary>
        protected override void OnUnRegister()
        {
            StopCoroutine("DelayOpenFinishPanel");
            if (AgainPanelModalHandle != null)
                AgainPanelModalHandle.Close();
            mMainCamera = null;
            mCharacterTrans = null;
            characterAnimator.runtimeAnimatorController = null;
            targetAnimController = null;
            mSetTrainingTypeSignal.RemoveListener(SetTrainingType);
            mTimeOutSignal.RemoveListener(StopGame);
            mScoreAddAnimationSignal.RemoveListener(GenerateScoreImage);
            gameRequestGiftSignal.RemoveListener(OpenGiftPanel);
            // The lock state chooses the end event and decides whether the unlock watcher is still
            // running to stop.
            if (mainController.GetSceneIsLocked(mCurSceneId))
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);

            TimeOutGameObject = null;
            scoreParentTrans = null;
            if (uiParent != null)
                Destroy(uiParent);
            // Unloads assets nothing references anymore and forces a collection after the scene's
            // objects and references are dropped.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            base.OnUnRegister();
        }

        void Update()
        {
            if (characterAnimator == null)
                return;
            if (gameData.isTipShow)
            {
                return;
            }
        }

        /// <summary>
        /// The Animator is assigned before the first yield, so it is set as soon as OnRegister
        /// starts this coroutine.
        /// </summary>
        IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = characterController.mCharacterTrans;
            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
            mCharacterTrans.localPosition = Vector3.zero;
            characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimController;
            // Waits until every clothing piece reports ready, before reading the animator state
            // and ending the delayed-load state.
            while (!characterController.IsAllClothReady)
                yield return new WaitForEndOfFrame();
            recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            delayLoadLevelSignal.Dispatch(false);
            gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);
            while (!mainController.SceneTransitionFinished)
                yield return new WaitForEndOfFrame();
            // The selection modal opens only after the character is ready and the transition has
            // finished; both waits must complete.
            modalityManager.Add(new AppModalHandle("UIPrefabs/TrainingSelectPrefab"), true, false);
        }
        private void SetTrainingType(TrainingGameType pType)
        {
            mTrainingGameType = pType;
        }
        void StopGame()
        {
            TimeOutGameObject.SetActive(true);
            TimeOutGameObject.GetComponent<Animation>().Play();
            // Started by name so that OnUnRegister can cancel it before the two-second delay ends.
            StartCoroutine("DelayOpenFinishPanel");
        }
        IEnumerator DelayOpenFinishPanel()
        {
            yield return new WaitForSeconds(2);
            TimeOutGameObject.SetActive(false);
            // The handle is kept so that OnUnRegister can close this panel if it is still open.
            AgainPanelModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/TrainingFinishedPrefab"), true, false);
            // The current training type is sent to every listener of the signal. This view's own
            // SetTrainingType just stores the same value again.
            mSetTrainingTypeSignal.Dispatch(mTrainingGameType);
        }
        private void GenerateScoreImage()
        {
            // Each call creates a new ScoreParent instance, so repeated score signals stack
            // separate objects under scoreParentTrans.
            GameObject scoreObj = Instantiate(Resources.Load("UIPrefabs/ScoreParent", typeof(GameObject))) as GameObject;
            scoreObj.transform.SetParent(scoreParentTrans);
            // The instance sits 200 units below its parent's origin at unit scale, whatever its
            // prefab transform was.
            scoreObj.transform.localPosition = new Vector3(0, -200f, 0);
            scoreObj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Records the gift's scene id, asks for the gift panel and pauses the timer by dispatching
        /// true.
        /// </summary>
        private void OpenGiftPanel(GameSceneId gameSceneID)
        {
            gameData.sceneIdList.Add(gameSceneID);
            mTrainingOpenGiftPanel.Dispatch();
            mPauseTimeSignal.Dispatch(true);
        }
    }
}
