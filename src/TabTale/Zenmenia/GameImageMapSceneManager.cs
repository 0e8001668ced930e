/*
 * Runs the map screen: on start it plays the map music, works out the star progress bar and fan
 * rank, loads the player avatar, then runs the MapEnterMove coroutine. That coroutine waits for
 * the scene transition, slides the map in, lights a star for each recently visited scene and plays
 * whichever phone-message sequence the saved flags select. Map buttons and dragging stay locked
 * until that sequence ends; mainCtrl.isCanDrag and SetButtonState are the shared gates that every
 * input path checks or sets. Injected signals route drag gestures, button presses, popup closes
 * and scene picks to handlers that either open the next phone popup or tween toward a location and
 * dispatch loadlevelSignal. Every listener added in OnRegister is removed in OnUnRegister.
 */
using UnityEngine;
using System;
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Strange IoC view whose injected properties are filled before OnRegister runs, so every
    /// signal and model used below is already set by the time Start and the handlers execute.
    /// </summary>
    public class GameImageMapSceneManager : GameView {

        public Transform mFingerGestureTrans;
        public Camera uiCamera;
        public GameObject phone;  
        public Transform UIMapMiddleTrans;
        public Transform archor;
        public GameObject videoImage;
        public Transform buttonParent;

        /// <summary>
        /// Drag and button input are gated by mainCtrl.isCanDrag; this field is not read.
        /// </summary>
        bool isCanDrag;//是否点击上下图和按钮
        int maxWidth = 0;
        float StartX;
        /// <summary>
        /// Mirrors the last value passed to SetButtonState, so the drag Updated phase disables the
        /// buttons only once per drag instead of on every update.
        /// </summary>
        bool buttonState = false;//查看偶是否点击button,拖动之前不点击button
        GameObject phoneMessageObj;

        public Image starProcessImage;
        public Text starText;
        public GameObject[] mapStar;
        public Transform createPos;
        public Transform  videoPos;
        public Transform targetPos;
        public Transform videoTarget;

        GameObject star;
        GameObject video;
        string starStr;
        public Image playerIcon;
        public Text fansText;
        public Text rankText;
        public Sprite phoneHead;
        Sprite oriPhoneHead;
        /// <summary>
        /// Horizontal offset between imageTopLeft and topLeft, measured once in Start; only its
        /// absolute value is used, so it sets the half-width of the range the map may move around
        /// recordPos.x.
        /// </summary>
        float dis;

        [Inject] public DragGestureSignal dragGestureSignal { get; set; }
        [Inject] public GameMainController mainCtrl { get; set; }
        [Inject] public SoundManager soundManager { get; set; }
        [Inject] public CanClickButtonSignal canClickButtonSignal{ get; set; }
        [Inject] public GameRecordStateModel recordStateModel{ get; set; }      // 本地存储
        [Inject] public GameData gameData{ get; set; }
        [Inject] public IModalityManager modalityManager { get; set; }
        [Inject] public GamePhoneMessageDestorySignal destroySignal{ get; set; }
        [Inject] public GameLoadLevelSignal loadlevelSignal{ get; set; }
        [Inject] public GamePhoneMessageSignal phoneMessageSignal { get; set; }
        [Inject] public GamePluginManager pluginManager { get; set; }
        [Inject] public GameMainController gameMainController{ get ; set; }
        [Inject] public GameLoadMyStatusSignal loadMyStatusSignal{ get ; set; }
        [Inject] public SendGameSceneIdSignal sendIdSignal{ get ; set; }
        [Inject] public MapStarFlyFinishSignal starFinish { get ; set; }

        [Inject] public InventoryStateModel inventoryStateModel { get; set; }
        [Inject] public GameShowRateUsSignal gameShowRateUsSignal { get; set; }
        [Inject] public GamePlayerDressController dressController { get; set; }
        [Inject] public CloseRankAndVideoSignal closeRankAndVideoSignal { get; set; }
        [Inject] public GameCommonNameButtonSignal nameButtonSignal { get; set; }
        [Inject] public SetButtonStateSignal setButtonStateSignal { get; set; }
        [Inject] public RequestUpdatePriceSignal requestUpdatePriceSignal { get; set; }

        [Inject] public RankAttenuationSignal rankAttenuationSignal { get; set; }
        public GameObject topLeft;
        public GameObject imageTopLeft;
        public GameObject moveParent;
        public GameObject starEnoughPar;

        /// <summary>
        /// Map centre captured from moveParent in Start; it anchors both the entry slide and the
        /// drag clamp.
        /// </summary>
        Vector3 recordPos = Vector3.zero;
        Vector3 startPos = Vector3.zero;
        string pId;
        bool mIsUnlocked;
        public Animation starAnima;

        public GameObject mHomeBtnMaskObj;
        float mLerpPosX;
        float Speed = 0.6f;
        /// <summary>
        /// Never reassigned, so every lock query and pluginManager timing call in this view is made
        /// for the Map scene.
        /// </summary>
        GameSceneId mCurSceneId = GameSceneId.Map;

        /*--------------------加载场景--------------------*/
        protected override void OnRegister()
        {
            // Subscribes eleven handlers; OnUnRegister removes the same eleven, so a handler added
            // here must also be removed there or it will fire after this view is gone.
            base.OnRegister ();
            setButtonStateSignal.AddListener(SetButtonState);        //点击按钮
            dragGestureSignal.AddListener (ProcessDragGesture);     
            destroySignal.AddListener(PhoneControl);     //关闭手机消息，控制进入小关卡
            phoneMessageSignal.AddListener(CreatePhoneMessage);
            sendIdSignal.AddListener(GetSceneId);
            starFinish.AddListener(AddStarCount);
            closeRankAndVideoSignal.AddListener(CloseRankAndVideo);
            nameButtonSignal.AddListener (ProcessBackButtonEvent);
            gameData.characterNameChangeSignal.AddListener (ProcessCharacterNameChangeEvent);
            requestUpdatePriceSignal.AddListener(updatePriced);

            rankAttenuationSignal.AddListener(rankAttenuation);
        }
        /// <summary>
        /// Losing focus counts as a possible close, so the close call is made here as well as in
        /// OnApplicationQuit, passing whether the map scene is still locked.
        /// </summary>
        void OnApplicationFocus(bool focus){
            if(!focus){
                pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            }
        }
        void OnApplicationQuit(){
            pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
        }

        /*--------------------卸载场景--------------------*/
        protected override void OnUnRegister ()
        {
            // Ends the duration timing with the current lock state; while the scene is still
            // locked, the polling coroutine is stopped first so it cannot call
            // ChangeCurSceneDurationFlurry after this point.
            if (gameMainController.GetSceneIsLocked(mCurSceneId)) {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            } else {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }

            setButtonStateSignal.RemoveListener(SetButtonState);
            closeRankAndVideoSignal.RemoveListener(CloseRankAndVideo);
            sendIdSignal.RemoveListener(GetSceneId);
            dragGestureSignal.RemoveListener (ProcessDragGesture);
            destroySignal.RemoveListener(PhoneControl);
            phoneMessageSignal.RemoveListener(CreatePhoneMessage);
            starFinish.RemoveListener(AddStarCount);
            nameButtonSignal.RemoveListener(ProcessBackButtonEvent);
            gameData.characterNameChangeSignal.RemoveListener (ProcessCharacterNameChangeEvent);
            requestUpdatePriceSignal.RemoveListener(updatePriced);

            rankAttenuationSignal.RemoveListener(rankAttenuation);
            // The last popup created by CreatePhoneMessage or CreateSecondMsg is owned by this
            // view and destroyed with it.
            if (phoneMessageObj != null) {
                Destroy (phoneMessageObj);
            }

            base.OnUnRegister ();
        }


        /// <summary>
        /// Handles a price or purchase refresh: it re-reads whether the UltimateDance item is owned
        /// and reapplies the star rules, since ownership forces the bar to full.
        /// </summary>
        void updatePriced() {
            pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
            mIsUnlocked = inventoryStateModel.HasItem(pId);
            SetMaxStar ();
        }

        /// <summary>
        /// Recomputes rank from the current fan count and refreshes both labels; ChangeRank may
        /// also set gameData.curMsg to a rank message.
        /// </summary>
        void rankAttenuation() {
            ChangeRank ();
            fansText.text = recordStateModel.fansValue.ToString ();
            rankText.text = recordStateModel.rankValue.ToString ();
        }

        /// <summary>
        /// Started by name in MapEnterMove so OnUnRegister can stop it by name; it polls once per
        /// frame until the scene unlocks, then switches the duration timing once.
        /// </summary>
        IEnumerator waitSceneUnlock() {
            while (gameMainController.GetSceneIsLocked(mCurSceneId)) {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// Resolves the avatar file under persistent data and waits for pluginManager to load it,
        /// handing the texture to ProcessImageDownloadFinished.
        /// </summary>
        IEnumerator setPlayerIcon(){
            var path = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);
            yield return StartCoroutine(pluginManager.ProcessDownloadImage(path, ProcessImageDownloadFinished));
        }
        /// <summary>
        /// Builds a sprite covering the whole texture with a bottom-left pivot; a null texture
        /// leaves the prefab's icon in place.
        /// </summary>
        void ProcessImageDownloadFinished(Texture2D pTex){
            if (pTex != null){
                playerIcon.sprite = Sprite.Create(pTex, new Rect(0f,0f,pTex.width, pTex.height), Vector2.zero);
            }
        }

        /// <summary>
        /// Order matters here: SetMaxStar must run before ChangeRank because ChangeRank only raises
        /// rank messages when maxStar is above 1, and both must run before MapEnterMove reads
        /// gameData.curMsg.
        /// </summary>
        void Start () {
            soundManager.StopSoundLayer (SoundLayer.Music);
            soundManager.PlaySound (CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);
            recordPos = moveParent.transform.position;
            dis = imageTopLeft.transform.position.x - topLeft.transform.position.x;

            // Input starts locked; MapEnterMove unlocks the buttons and, when allowed, dragging
            // only after its message sequence finishes.
            SetButtonState (false); 
            mainCtrl.isCanDrag = false;
            InitFingerGesture ();
            // Parks the map at the left bound so it does not show at rest before MapEnterMove
            // tweens it across.
            UIMapMiddleTrans.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
            oriPhoneHead = phone.GetComponent<Image>().sprite;

            // An empty sceneIdList means no stars are waiting to be shown, so the displayed count
            // is reloaded from the saved star total and capped at the stored maxStar; e.g.
            // currentStar 5 with maxStar 3 gives 3.
            if (gameData.sceneIdList.Count == 0) {
                gameData.lastStarCount = recordStateModel.currentStar;
                if (gameData.lastStarCount >= recordStateModel.maxStar) {
                    gameData.lastStarCount = recordStateModel.maxStar;
                }
            }

            // Closes a gift popup left over by name, if one is present, before the map messages
            // begin.
            GameObject giftObj = GameObject.Find("Gift(Clone)");
            if (giftObj != null) {
                giftObj.GetComponent<AppModalView>().Close();
            }

            pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
            mIsUnlocked = inventoryStateModel.HasItem(pId);
            SetMaxStar ();
            ChangeRank ();

            StartCoroutine (setPlayerIcon());
            fansText.text = recordStateModel.fansValue.ToString ();
            rankText.text = recordStateModel.rankValue.ToString ();

            StartCoroutine ("MapEnterMove");
        }
        /// <summary>
        /// While a phone popup is open nothing happens; otherwise the rate-us signal is dispatched
        /// on any frame where input is unlocked and mainCtrl.canShowRateus holds.
        /// </summary>
        void Update () {
            if (HasMsg) { return; }

            if (mainCtrl.isCanDrag) {
                if (mainCtrl.canShowRateus) {
                    gameShowRateUsSignal.Dispatch ();
                    gameData.ClearRateusLimitData ();
                }
            }
        }
        /// <summary>
        /// Sets the star cap from showTimes (1 gives a cap of 1, anything else 3), then forces a
        /// full 3 / 3 when the item is owned. Example: not owned, showTimes 2, lastStarCount 4
        /// gives cap 3, count clamped to 3, curMsg StarEnough, fill 1.0, text "3 / 3".
        /// </summary>
        void SetMaxStar() {
            switch (recordStateModel.showTimes) {
            case 1:
                recordStateModel.maxStar = 1;
                break;
            default:
                recordStateModel.maxStar = 3;
                break;
            }

            if (mIsUnlocked) {
                recordStateModel.maxStar = 3;
                gameData.lastStarCount = recordStateModel.maxStar;
            }

            // With a cap of 1 there is no clamp: lastStarCount 2 would show "2 / 1", and the fill
            // value 2.0 is held at 1 by the Image.
            if (gameData.lastStarCount >= recordStateModel.maxStar && recordStateModel.maxStar > 1) {
                if (!mIsUnlocked) {
                    gameData.curMsg = PhoneMsgType.StarEnough;
                }
                gameData.lastStarCount = recordStateModel.maxStar;
            }

            starProcessImage.fillAmount = gameData.lastStarCount * 1.0f / recordStateModel.maxStar;
            starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
            starText.text = starStr;
            // Clears the entered-show flag after every recompute of the bar.
            if (gameData.isEnteredShow) {
                gameData.isEnteredShow = false;
            }
        }

        /// <summary>
        /// Called when a flying star lands; lastStarCount is taken as already updated by the time
        /// it runs. The animation is stopped first so a new star restarts it from the beginning.
        /// </summary>
        void AddStarCount() {
            if (starAnima.isPlaying) {
                starAnima.Stop ();
            }
            starAnima.Play ();
            if (gameData.lastStarCount >= recordStateModel.maxStar && recordStateModel.maxStar > 1) {
                if (!mIsUnlocked) {
                    // 显示 Star_Enough消息
                    if (gameData.lastStarCount == recordStateModel.maxStar) {
                        starEnoughPar.SetActive (true);
                    }
                    gameData.curMsg = PhoneMsgType.StarEnough;
                }
                gameData.lastStarCount = recordStateModel.maxStar;
            }
            starProcessImage.fillAmount = gameData.lastStarCount * 1.0f / recordStateModel.maxStar;
            starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
            starText.text = starStr;
        }
        void InitFingerGesture () {
            // Half the UI canvas width subtracted from 1024; maxWidth is not read.
            maxWidth = 1024 - (int)uiCamera.transform.FindChild ("Canvas - UI").GetComponent<RectTransform> ().GetWidth () / 2; 
        }     

        /// <summary>
        /// Entry sequence, run once from Start. Each yield keeps the steps in order, and input is
        /// unlocked only at the end, so a scene pick or drag cannot start while a message or
        /// animation is still playing.
        /// </summary>
        IEnumerator MapEnterMove () {
            while (!mainCtrl.SceneTransitionFinished) {
                yield return new WaitForEndOfFrame();
            }

            // Reports the entry and starts duration timing with the lock state; a locked scene
            // also starts the poll that switches timing when it unlocks.
            pluginManager.StartSceneEntryFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
            if (gameMainController.GetSceneIsLocked(mCurSceneId)) {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                StartCoroutine("waitSceneUnlock");
            } else {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }

            // Reset again because time may have passed while waiting for the transition, then
            // slides from recordPos.x - |dis| to recordPos.x + |dis| over 2.5 seconds.
            UIMapMiddleTrans.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
            LeanTween.moveX(UIMapMiddleTrans.gameObject, recordPos.x + Mathf.Abs(dis), 2.5f );

            // Each visited scene maps to a fixed mapStar slot, index 0 to 6, so mapStar needs
            // seven entries when all of them are present; Dress and Clinic appear after one-second
            // pauses.
            if (gameData.sceneIdList.Contains(GameSceneId.TrainingRoom)) {
                mapStar[0].SetActive(true);
            }
            if (gameData.sceneIdList.Contains(GameSceneId.Spa)) {
                mapStar[1].SetActive(true);
            }
            if (gameData.sceneIdList.Contains(GameSceneId.MakeUp)) {
                mapStar[2].SetActive(true);
            }
            if (gameData.sceneIdList.Contains(GameSceneId.HairSalon)) {
                mapStar[3].SetActive(true);
            }
            if (gameData.sceneIdList.Contains(GameSceneId.Restaurant)) {
                mapStar[4].SetActive(true);
            }

            yield return new WaitForSeconds(1);
            if (gameData.sceneIdList.Contains(GameSceneId.Dress)) {
                mapStar[5].SetActive(true);
            }

            yield return new WaitForSeconds(1);
            if (gameData.sceneIdList.Contains (GameSceneId.Clinic)) {
                mapStar[6].SetActive(true);
                yield return new WaitForSeconds(1);
            }

            // Replaces the list so the same stars are not shown again, and so Start's empty-list
            // check reloads the saved count next time.
            gameData.sceneIdList = new System.Collections.Generic.List<GameSceneId>();

            // 首次进入一段流程
            if(recordStateModel.firstEnterScene(GameSceneId.Dress)){
                // The phone shake below uses the same pattern in each branch: tilt between -5 and
                // 5 degrees, swap the head sprite for one second, then cancel the tween and return
                // the rotation to 0 before the popup opens.
                LeanTween.rotateZ(phone,5,0.5f).setFrom(-5).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutElastic);
                phone.GetComponent<Image>().sprite = phoneHead;

                yield return new WaitForSeconds(1);
                phone.GetComponent<Image>().sprite = oriPhoneHead;
                // Stops the phone shake and snaps it back upright.
                LeanTween.cancel(phone.transform.gameObject);
                LeanTween.rotateZ(phone.transform.gameObject, 0, 0.1f);
                gameData.curMsg = PhoneMsgType.FirstPlay;
                CreatePhoneMessage();
            }
            // 从小关卡返回地图场景，第一段流程
            else if (recordStateModel.isFirstFlow && recordStateModel.showTimes == 1) {
                LeanTween.rotateZ(phone,5,0.5f).setFrom(-5).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutElastic);
                phone.GetComponent<Image>().sprite = phoneHead;

                yield return new WaitForSeconds(1);
                phone.GetComponent<Image>().sprite = oriPhoneHead;
                LeanTween.cancel(phone);
                LeanTween.rotateZ(phone, 0, 0.1f);
                gameData.curMsg = PhoneMsgType.FirstPlayNextTwo;
                CreatePhoneMessage();
                // Marks that the next CloseRankAndVideo should follow with the FirstHomeFinish
                // message.
                gameData.isFirstFlowOpenVideo = true;
            }
            // 从小关卡返回地图场景，第二段流程
            else if (recordStateModel.firstEnterScene(GameSceneId.Home)
                && (gameData.curMsg != PhoneMsgType.ShowRankFirst && gameData.curMsg != PhoneMsgType.ShowRank)) {
                LeanTween.rotateZ(phone,5,0.5f).setFrom(-5).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutElastic);
                phone.GetComponent<Image>().sprite = phoneHead;

                yield return new WaitForSeconds(1);
                phone.GetComponent<Image>().sprite = oriPhoneHead;
                LeanTween.cancel(phone);
                LeanTween.rotateZ(phone, 0, 0.1f);
                gameData.curMsg = PhoneMsgType.FirstHomeFinish;
                CreatePhoneMessage();
            }

            // A screenshot left by a level plays as a thumbnail: it pops in at a fixed offset,
            // then over one second moves, turns 30 degrees and shrinks to 0.2 toward videoTarget,
            // which then pulses to 1.2 and back. Clearing the texture keeps it from replaying on
            // the next entry.
            if (pluginManager.TempScreenCaptureTexture != null) {
                Debug.Log("!null");
                soundManager.PlaySound(CustomSoundMapping.Map.ClickStarFlyToMapButton, SoundLayer.Main, false);
                video = Instantiate(videoImage);
                video.GetComponent<RawImage>().texture = pluginManager.TempScreenCaptureTexture;
                video.transform.SetParent(videoPos);
                video.transform.localScale = Vector3.one;
                video.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-46.4f, 75.2f, 0);
                soundManager.PlaySound (CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main, false);
                yield return new WaitForSeconds(0.5f);
                LeanTween.move(video, videoTarget.position, 1);
                LeanTween.rotateZ(video, 30, 1);
                LeanTween.scale(video, Vector3.one * 0.2f, 1);
                yield return new WaitForSeconds(1);
                pluginManager.TempScreenCaptureTexture = null;
                Destroy(video);
                LeanTween.scale(videoTarget.gameObject, Vector3.one * 1.2f, 0.5f);
                yield return new WaitForSeconds(0.5f);
                LeanTween.scale(videoTarget.gameObject, Vector3.one, 0.5f);
            }

            // 显示排名
            if (gameData.curMsg == PhoneMsgType.ShowRankFirst || gameData.curMsg == PhoneMsgType.ShowRank) {
                phone.GetComponent<Image>().sprite = phoneHead;
                yield return new WaitForSeconds(1);
                phone.GetComponent<Image>().sprite = oriPhoneHead;
                CreatePhoneMessage();
            }

            // 第一次玩完之后星星手机消息提醒
            if (gameData.curMsg == PhoneMsgType.FirstMainFinish) {
                LeanTween.rotateZ(phone,5,0.5f).setFrom(-5).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutElastic);
                phone.GetComponent<Image>().sprite = phoneHead;

                yield return new WaitForSeconds(1);
                phone.GetComponent<Image>().sprite = oriPhoneHead;
                LeanTween.cancel(phone);
                LeanTween.rotateZ(phone, 0, 0.1f);
                CreatePhoneMessage();
            }

            // Buttons always unlock here, but dragging unlocks only when the cap is above 1 and no
            // rank or FirstMainFinish message is pending; those flows unlock it later in other
            // handlers.
            canClickButtonSignal.Dispatch ();
            SetButtonState (true);
            if (recordStateModel.maxStar > 1) {
                if (gameData.curMsg != PhoneMsgType.ShowRank && 
                    gameData.curMsg != PhoneMsgType.FirstMainFinish &&
                    gameData.curMsg != PhoneMsgType.ShowRankFirst) {
                    mainCtrl.isCanDrag = true;
                }
            }
        }
        /// <summary>
        /// Ignored entirely while input is locked. The first update of a drag disables the map
        /// buttons so lifting the finger does not count as a press; the end of the drag enables
        /// them again.
        /// </summary>
        void ProcessDragGesture (DragGesture pDragGesture) {
            if (!mainCtrl.isCanDrag) {
                return;
            }

            switch (pDragGesture.Phase) {
            case ContinuousGesturePhase.Started:
                // StartX is recorded but not read.
                StartX = mFingerGestureTrans.position.x;
                break;
            case ContinuousGesturePhase.Updated:
                if (buttonState) {
                    SetButtonState (false);
                }

                // Moves by DeltaMove.x scaled by frame time and Speed, clamped to recordPos.x ±
                // |dis|. Example: recordPos.x 0, |dis| 5, position 4, DeltaMove.x 300, deltaTime
                // 0.02 gives 4 + 3.6 = 7.6, clamped to 5.
                mLerpPosX = mFingerGestureTrans.transform.position.x + pDragGesture.DeltaMove.x * Time.deltaTime * Speed;
                mLerpPosX = Mathf.Clamp (mLerpPosX, recordPos.x - Mathf.Abs(dis), recordPos.x + Mathf.Abs(dis));

                mFingerGestureTrans.position = new Vector3 (mLerpPosX, mFingerGestureTrans.position.y, mFingerGestureTrans.position.z);
                break;
            case ContinuousGesturePhase.Ended:
                SetButtonState (true);
                ReSetButtonScale ();
                break;
            }
        }
        /// <summary>
        /// After the given delay, unlocks dragging and the map buttons together.
        /// </summary>
        IEnumerator ReSetButtonState(float time) {
            yield return new WaitForSeconds (time);
            mainCtrl.isCanDrag = true;
            SetButtonState (true);
        }

        /*--------------------设置button状态--------------------*/
        void SetButtonState (bool State) {
            buttonState = State;
            foreach (GameLoadLevelMapButtonView go in buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>()) {
                go.allowTouch = State;
            }
        }
        /// <summary>
        /// Puts every map button back to unit scale when a drag ends.
        /// </summary>
        void ReSetButtonScale () {
            foreach (GameLoadLevelMapButtonView go in buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView> ()) {
                go.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Runs when a phone popup closes. It clears HasMsg, treats None as staying on the map, may
        /// chain the next message, then opens the status view, loads a level, or on the map offers
        /// rate-us when gameData.hasMsg is false and mainCtrl.canShowRateus holds.
        /// </summary>
        void PhoneControl(GameSceneId gameSceneID, PhoneMsgType msgType) {
            HasMsg = false;
            if (gameSceneID == GameSceneId.None) {
                gameSceneID = GameSceneId.Map;
            }
            switch (msgType) {
            // The first-play message is always followed by FirstPlayNext, opened 0.2 seconds later
            // by CreateSecondMsg.
            case PhoneMsgType.FirstPlay:
                gameData.curMsg = PhoneMsgType.FirstPlayNext;
                StartCoroutine(CreateSecondMsg());
                break;
            // Closing the first rank message queues FirstMainFinish; it opens right away only when
            // the player stayed on the map, and dragging stays locked meanwhile.
            case PhoneMsgType.ShowRankFirst:
                gameData.curMsg = PhoneMsgType.FirstMainFinish;
                if (gameSceneID == GameSceneId.Map) {
                    mainCtrl.isCanDrag = false;
                    CreatePhoneMessage();
                }
                break;
            }

            if (gameSceneID != GameSceneId.Map) {
                switch (gameSceneID) {
                case GameSceneId.Video:
                    loadMyStatusSignal.Dispatch(MyStatusType.Video);
                    break;
                case GameSceneId.Rank:
                    loadMyStatusSignal.Dispatch(MyStatusType.Rank);
                    gameData.isShowRankPar = true;
                    break;
                // Any other scene is entered from the phone: input is locked, the entry source
                // recorded, and the same zoom-and-load path as a map click is used.
                default:
                    mainCtrl.isCanDrag = false;
                    SetButtonState(false);
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Phone_Click;
                    StartCoroutine (ControlLoadLevel (gameSceneID));
                    break;
                }
            } 

            if (gameSceneID == GameSceneId.Map) {
                if (!gameData.hasMsg && mainCtrl.canShowRateus) {
                    gameShowRateUsSignal.Dispatch ();
                    gameData.ClearRateusLimitData ();
                }
            }
        }

        /// <summary>
        /// Handles a scene picked on the map: locks input, records a map click and starts the
        /// zoom-and-load sequence.
        /// </summary>
        void GetSceneId(GameSceneId gameId) {
            mainCtrl.isCanDrag = false;
            SetButtonState(false);
            gameData.ClickEnteySceneType = EnteySceneClickType.From_Map_Click;
            StartCoroutine (ControlLoadLevel (gameId));
        }
        /// <summary>
        /// For known locations it moves createPos to a fixed position and scales it to 1.5 over 1.5
        /// seconds. Store and Home load at once and unlock input; every other id, including ones
        /// without a tween, waits 2 seconds so the tween can finish, then loads with input locked.
        /// </summary>
        IEnumerator ControlLoadLevel(GameSceneId gameId) {
            switch (gameId) {
            case GameSceneId.Clinic:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (1173.4f, -152.4f, 0),1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.Dress:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (737, 191, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.Restaurant:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (162.8f, 47, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.Show:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (659.14f, -195.7f, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.HairSalon:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (-327, 178, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.PhotoStudio:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (-330.7f, -192, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.MakeUp:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (-726, -80, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.Spa:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (-1163.5f, 194.3f, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneId.TrainingRoom:
                LeanTween.move (createPos.GetComponent<RectTransform> (), new Vector3 (-1181.8f, -194.3f, 0), 1.5f);
                LeanTween.scale (createPos.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1.5f);
                break;
            }

            if (gameId == GameSceneId.Store || gameId == GameSceneId.Home) {
                loadlevelSignal.Dispatch (gameId);
                mainCtrl.isCanDrag = true;
                SetButtonState (true);
            } else {  
                yield return new WaitForSeconds (2f);
                mainCtrl.isCanDrag = false;
                SetButtonState(false);
                loadlevelSignal.Dispatch(gameId);
            }
        }

        /// <summary>
        /// Set when a message popup is created and cleared when it closes, so Update holds rate-us
        /// back only while a message is open.
        /// </summary>
        bool HasMsg = false;
        /// <summary>
        /// Opens the phone popup prefab under archor at its anchor with unit scale; the popup reads
        /// gameData.curMsg, which callers set first.
        /// </summary>
        void CreatePhoneMessage() {
            HasMsg = true;
            // A popup created while phoneMessageObj already holds one replaces the reference; only
            // the latest is destroyed in OnUnRegister.
            phoneMessageObj = Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))) as GameObject;
            phoneMessageObj.transform.SetParent(archor);
            phoneMessageObj.transform.localScale = Vector3.one;
            phoneMessageObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        // 当前假粉丝，粉丝数是一个不减的数
        void ChangeRank() {
            int oldRank = recordStateModel.rankValue;
            for (var i = gameData.getLevelCount() - 1; i >= 0; i--) {
                
                if (recordStateModel.fansValue >= gameData.getLevelNum (i)) {
                    recordStateModel.rankValue = gameData.getLevelCount () - i;
                    break;
                }
            }

            string[] keys = new string[] {"Rank", "Game_Duration", "Session_Number"};
            string[] values = new string[] {recordStateModel.rankValue.ToString(), recordStateModel.totalTime.ToString(), recordStateModel.totalSessionNum.ToString()};

            // A lower rank number counts as reaching up and a higher one as reaching down; an
            // unchanged rank logs nothing.
            if (recordStateModel.rankValue < oldRank) {
                pluginManager.LogEvent("Rank_Reached_Up", keys, values);
            } else if (recordStateModel.rankValue > oldRank) {
                pluginManager.LogEvent("Rank_Reached_Down", keys, values);
            }

            // A rank message is queued only when rank differs from the last announced one and the
            // cap is above 1; updating lastRank afterwards makes each change announce once.
            if (recordStateModel.rankValue != recordStateModel.lastRank && recordStateModel.maxStar > 1) {
                if (recordStateModel.isFirstFlow) {
                    if (recordStateModel.rankValue < recordStateModel.lastRank) {
                        gameData.curMsg = PhoneMsgType.ShowRankFirst;
                        gameData.isRankDrop = false;
                    } else {
                        gameData.curMsg = PhoneMsgType.ShowRankDrop;
                        gameData.isRankDrop = true;
                    }
                } else {
                    if (recordStateModel.rankValue < recordStateModel.lastRank) {
                        gameData.curMsg = PhoneMsgType.ShowRank;
                        gameData.isRankDrop = false;
                    } else {
                        gameData.curMsg = PhoneMsgType.ShowRankDrop;
                        gameData.isRankDrop = true;
                    }
                }
                recordStateModel.lastRank = recordStateModel.rankValue;
            }
        }
            
        /// <summary>
        /// Runs when the rank or video view closes.
        /// </summary>
        void CloseRankAndVideo () {
            // 若是第一次玩完 留在地图界面，出现播放手机消息，1.5秒后关闭排名界面和视频界面都会关闭，继续播放信息
            if (recordStateModel.currentStar == 0 && recordStateModel.maxStar == 3 && gameData.curMsg == PhoneMsgType.FirstMainFinish) {
                return;
            }

            // 小关卡-->地图-->打分界面-->视频界面-->关闭视频界面，发送第二段消息
            if (gameData.isFirstFlowOpenVideo ) {
                gameData.isFirstFlowOpenVideo = false;
                gameData.curMsg = PhoneMsgType.FirstHomeFinish;
                mainCtrl.isCanDrag = false;
                CreatePhoneMessage();
            }
        }

        /// <summary>
        /// Opens the follow-up popup after 0.2 seconds and locks dragging. HasMsg stays false from
        /// PhoneControl, but the locked flag keeps Update's rate-us branch off.
        /// </summary>
        IEnumerator CreateSecondMsg() {
            yield return new WaitForSeconds (0.2f);
            phoneMessageObj = Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))) as GameObject;
            phoneMessageObj.transform.SetParent(archor);
            phoneMessageObj.transform.localScale = Vector3.one;
            phoneMessageObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            mainCtrl.isCanDrag = false;
        }

        /// <summary>
        /// Last name sent by characterNameChangeSignal, kept until HomeEditNameOk saves it.
        /// </summary>
        string curCharacterNameString = string.Empty;

        void ProcessCharacterNameChangeEvent (string pName) {
            curCharacterNameString = pName;
        }

        /// <summary>
        /// Button events are dropped whenever input is locked, including name edits and the back
        /// button.
        /// </summary>
        void ProcessBackButtonEvent (string pButtonName) {
            if (!mainCtrl.isCanDrag) {
                return;
            }

            switch (pButtonName) {
            case "MapBackButtonEvent":
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadlevelSignal.Dispatch (GameSceneId.CoverPage);
                break;
            case "VideoExit":
                recordStateModel.isFirstFlow = false;
                break;
            case "HomeEditNameOk":
                // An empty or unset pending name saves nothing; otherwise the name goes into
                // gameData and persistent storage under characterNameKey.
                if (!string.IsNullOrEmpty (curCharacterNameString)) {
                    pluginManager.LogEvent ("Rank_PopUp_Use", "Completed", "NewName");
                    gameData.curCharacterName = curCharacterNameString;
                    recordStateModel.SetString (gameData.characterNameKey, gameData.curCharacterName);
                }
                break;
            case "HomeEditNameClose":
                break;
            }
        }
    }
}
