/*
 * Runs a dance show scene in which the player's character walks a route, dances, and is scored.
 * OnRegister creates the character, places the camera and subscribes to the score, camera-effect,
 * button and level-loaded signals. When the level-loaded signal arrives, loadLevelFinished copies
 * the path points and starts startTShow. startTShow waits for the scene lock and any store popup,
 * walks the entrance path, shows the tutorial on the first visit, then walks each of the four
 * paragraph paths. After each paragraph it plays a pose or an error result, then a win animation.
 * Coroutines coordinate by polling shared flags, mainly mIsWalk, mScoreBarFull and mIsShowTpos;
 * OnUnRegister removes the listeners and stops every coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using TabTale;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using TabTale.Plugins.Ads;

namespace TabTale
{
	namespace Zenmenia
	{
		public class GameTShowSceneManager : GameView, IBackButtonListener
		{
			/// <summary>
			/// These [Inject] properties are set by the strange injector rather than by this class;
			/// OnRegister already uses several of them, so they must be filled before it runs.
			/// </summary>
			[Inject]
			public GamePlayerDressController dressController { get; set; }
			
			[Inject]
			public GameMainController gameMainController { get; set; }
			
			[Inject]
			public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }
			
			[Inject]
			public ModelSyncService modelSyncService { get; set; }
			
			[Inject]
			public IModalityManager modalityManager { get; set; }
			
			[Inject]
			public GameData gameData { get; set; }
			
			[Inject]
			public GameLoadLevelFinishedSignal gameLoadLevelFinishedSignal { get; set; }
			
			[Inject]
			public TShowSendScoreSignal mTShowSendScoreSignal { get; set; }
			
			[Inject]
			public TShowCameraEffectSignal mTShowCameraEffectSignal { get; set; }
			
			[Inject]
			public ScoreValueResetSignal mScoreValueResetSignal{ get; set; }
			
			[Inject]
			public ScoreBarFullSignal mScoreBarFullSignal { get; set;}
			
			[Inject]
			public GameRecordStateModel recordStateModel { get; set; }
			
			[Inject]
			public RequestDressCodesSignal requestDressCodesSignal { get; set; }
			
            [Inject]
		    public SoundManager soundManager { get; set; }
			
			[Inject]
            public GamePluginManager pluginManager { get; set; }
			
			[Inject]
			public BackButtonService backButtonService { get; set; }

			[Inject]
			public StorePopupCloseSignal storePopupCloseSignal { get; set; }

			//x固定,移动x与终点x的距离，与速度，得到走完的时间
            private const float CharacterSpeed = 0.06f;//走路的速度
            /// <summary>
            /// Upper bound for mCurScoreValue: addScore clamps to it and marks the bar full once it
            /// is reached.
            /// </summary>
            private const int ScoreValueCount = 500;//左边加分条共有多少滴水滴，总值即为这个值
            /// <summary>
            /// Reset to 0 at the start of every paragraph in startTShow, so it measures one
            /// paragraph only, unlike gameData.TShowScore.
            /// </summary>
            private int mCurScoreValue = 0; //当前加分条值，从0到ScoreValueCount

			private Camera mMainCamera;//暂时摄像头，比较简单，所以一直用主摄像头
			private Transform mCharacterTrans;//人物的Transform
			private Transform mSceneRootTrans;//跳舞场景的根节点
			public Transform[] mCharacterEnterPaths; //入口路上的点的Transform
			public Transform[] mCharacterParagraph1Paths; //第一段路上路径上的点的Transform
			public Transform[] mCharacterParagraph2Paths; //第二段路上路径上的点的Transform
			public Transform[] mCharacterParagraph3Paths; //第三段路上路径上的点的Transform
			public Transform[] mCharacterParagraph4Paths; //第四段路上路径上的点的Transform

			/// <summary>
			/// Null until loadLevelFinished fills it, so walking cannot start before the
			/// level-loaded signal.
			/// </summary>
			private Vector3[] mCharacterEnterPathsPos = null; //入口路上的点的坐标，相对父物体的坐标，注：父物体没有动，Localposition和position是一样
			private Vector3[] mCharacterParagraph1PathsPos = null; //第一段路上路径上的点的坐标
            private Vector3[] mCharacterParagraph2PathsPos = null; //第二段路上路径上的点的坐标
            private Vector3[] mCharacterParagraph3PathsPos = null; //第三段路上路径上的点的坐标
            private Vector3[] mCharacterParagraph4PathsPos = null; //第四段路上路径上的点的坐标
			/// <summary>
			/// Index i of this array is the paragraph number. It also selects TPoseIndexes[i] for
			/// the pose and the camera clip "walk00" + (i + 1).
			/// </summary>
			private Vector3[][] mCharacterParagraphPaths = null;//每段路的路径点坐标

			public RuntimeAnimatorController mCharacterAnimatorController;//人物的AnimatorController
			private GamePlayerControl mPlayerControl;//人物的GamePlayerControl
			private Animator mAnimator;//人物的Animator
			private AnimatorStateInfo animatorInfo;//人物的AnimatorStateInfo
			
			public GameObject mPauseBtn;//暂停按钮
			public GameObject mHomeBtn;//主页按钮
			public Animation mCameraStarAni;//摄像机动画
			/// <summary>
			/// Indexed by a TPoseIndexes value (0 to 3) in setTPosCamera, so it needs at least four
			/// entries.
			/// </summary>
			public Animation[] mCameraPosAni;//摄像机动画
			public Animation mCameraWinAni;//摄像机动画
			public Animation mCameraWalkAni;//摄像机动画
            public Animation mCameraErrorAni;//摄像机动画
			public GameObject mDanceButtonPrefab;//一键舞蹈按钮的预制
			public GameObject mDanceDobbleButtonPrefab;//双键舞蹈按钮的预制
            public GameObject mDanceCameraButtonPrefab;
            public GameObject mFinishObj;
            public GameObject mCameraEffect;
            public GameObject mFireworksObj;
			//人物的状态
			private bool mPause = false;//是否暂停
			/// <summary>
			/// Set by walk and cleared only by walkComplete when the tween ends. startTShow,
			/// CameraWithCharacterMove and showDanceButton all poll it to know when a walk is over.
			/// </summary>
			private bool mIsWalk = false;//是否正在走动
			private bool mIsError = false;
			private bool mIsWin = false; //是否跳舞结束
			/// <summary>
			/// True while showFallAni runs, so a further zero score during that time does not start
			/// a second fall.
			/// </summary>
			private bool mIsFall = false;
			/// <summary>
			/// Cleared at the start of each paragraph, and set by scoreBarFull or by addScore
			/// reaching the cap. showResultAni reads it to choose the pose result or the error
			/// result.
			/// </summary>
			private bool mScoreBarFull = false;//加分值是否已满
			private GameObject mDancePositionObj = null;//用于初始化一键舞蹈按钮的位置
            GameObject mUICanvas = null;
			//整个游戏场景状态
            private TShowSceneStatus mSceneStatus = TShowSceneStatus.None;
			
			public Animation barEffect;
			public GameObject ScoreObj;

            /// <summary>
            /// Holds a shuffled order of pose numbers 0 to 3, one per paragraph, built once in
            /// Start.
            /// </summary>
            private int[] TPoseIndexes;
            private System.Collections.ArrayList PosIndexArr = new System.Collections.ArrayList();
            /// <summary>
            /// Keeps showDanceCameraButton spawning buttons; showResultAni sets it around the pose
            /// animation only.
            /// </summary>
            private bool mIsShowTpos = false;
            /// <summary>
            /// Starts true so that the tutorial wait is skipped unless startTShow sets it false for
            /// a first visit; the TShow_Turital_OK button sets it back.
            /// </summary>
            private bool mTutorialFinished = true;
			protected override void Awake()
			{
                base.Awake();
				mSceneStatus = TShowSceneStatus.None;
			}
			
			/// <summary>
			/// Slides only the pause button off to local x -65 over 0.5 s, leaving the home button
			/// where it is.
			/// </summary>
			void HidePauseBtn()
			{
				LeanTween.moveLocalX(mPauseBtn, -65f, 0.5f).setEase(LeanTweenType.easeInBack);
			}
			
			//暂停按钮缩回和弹出
			IEnumerator showOrHidePause(bool pShowPause)
			{
				// When showing, the home button slides out first and the pause button slides in
				// 0.5 s later; when hiding, the order is reversed. WaitForSeconds uses scaled
				// time, so a time scale of 0 holds the second move.
				if(pShowPause == true)
				{
                    Debug.LogWarning("mHomeBtn x is: " + mHomeBtn.transform.position.x);
					LeanTween.moveLocalX(mHomeBtn, -65f, 0.5f).setEase(LeanTweenType.easeInBack);
                    yield return new WaitForSeconds(0.5f);
                    LeanTween.moveLocalX(mPauseBtn, 65f, 0.5f).setEase(LeanTweenType.easeInBack);
				}
				else
				{
					LeanTween.moveLocalX(mPauseBtn, -65f, 0.5f).setEase(LeanTweenType.easeInBack);
                    yield return new WaitForSeconds(0.5f);
                    LeanTween.moveLocalX(mHomeBtn, 65f, 0.5f).setEase(LeanTweenType.easeInBack);		
				}
			}
			
			/// <summary>
			/// Both lookups must find their objects: mDancePositionObj parents every spawned dance
			/// button, and TPoseIndexes must exist before any paragraph result reads it.
			/// </summary>
			protected override void  Start()
			{
				base.Start();
                mDancePositionObj = GameObject.FindWithTag("DanceButtonPos");
                mUICanvas = GameObject.Find("Canvas_TShow");
                TPoseIndexes = new int[] { 0, 1, 2, 3 };
                // Shuffled once per scene, so the pose order is fixed until the view is created
                // again.
                randTPoseIndex();
			}
            /// <summary>
            /// Shuffles the four pose numbers by swapping each slot with a random slot.
            /// showTPosAnis reads TPoseIndexes[paragraph], so the array must have at least one entry
            /// per paragraph path, and each paragraph gets a different pose.
            /// </summary>
            private void randTPoseIndex()
            {
                int randNum = UnityEngine.Random.Range(0, 4);
                for (int i = 0; i < TPoseIndexes.Length; i++)
                {
                    // Example with [0,1,2,3]: at i = 0, randNum = 2 swaps slots 0 and 2, giving
                    // [2,1,0,3]. Swapping only moves values around, so all four numbers stay
                    // present.
                    randNum = UnityEngine.Random.Range(0, TPoseIndexes.Length);
                    int temp = TPoseIndexes[i];
                    TPoseIndexes[i] = TPoseIndexes[randNum];
                    TPoseIndexes[randNum] = temp;
                }
            }
           
			//加载场景完，初始化每段路的路径点
			void loadLevelFinished()
			{
				//取舞蹈入口路的所有点坐标
				mCharacterEnterPathsPos = new Vector3[mCharacterEnterPaths.Length];
				for(int i = 0; i < mCharacterEnterPaths.Length; i++)
				{
					mCharacterEnterPathsPos[i] = mCharacterEnterPaths[i].localPosition;
				}
				//取第一段路的所有点坐标
				mCharacterParagraph1PathsPos = new Vector3[mCharacterParagraph1Paths.Length];
				for(int i = 0; i < mCharacterParagraph1Paths.Length; i++)
				{
					mCharacterParagraph1PathsPos[i] = mCharacterParagraph1Paths[i].localPosition;
				}
				//取第二段路的所有点坐标
				mCharacterParagraph2PathsPos = new Vector3[mCharacterParagraph2Paths.Length];
				for(int i = 0; i < mCharacterParagraph2Paths.Length; i++)
				{
					mCharacterParagraph2PathsPos[i] = mCharacterParagraph2Paths[i].localPosition;
				}
				//取第三段路的所有点坐标
				mCharacterParagraph3PathsPos = new Vector3[mCharacterParagraph3Paths.Length];
				for(int i = 0; i < mCharacterParagraph3Paths.Length; i++)
				{
					mCharacterParagraph3PathsPos[i] = mCharacterParagraph3Paths[i].localPosition;
				}
				//取第四段路的所有点坐标
				mCharacterParagraph4PathsPos = new Vector3[mCharacterParagraph4Paths.Length];
				for(int i = 0; i < mCharacterParagraph4Paths.Length; i++)
				{
					mCharacterParagraph4PathsPos[i] = mCharacterParagraph4Paths[i].localPosition;
				}
				//一共有四段路
				mCharacterParagraphPaths = new Vector3[][] { mCharacterParagraph1PathsPos, mCharacterParagraph2PathsPos, mCharacterParagraph3PathsPos, mCharacterParagraph4PathsPos };
				//开始舞蹈
				StartCoroutine("startTShow");
				mSceneStatus = TShowSceneStatus.Enter;
			}
			
			protected override void OnRegister()
			{
				base.OnRegister();
				
				// The camera is given a fixed starting pose; the camera coroutines later re-parent
				// and move it.
				mMainCamera = Camera.main;
				mMainCamera.transform.localPosition = new Vector3(0f, 0.05f, 0.24f);
				mMainCamera.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
				
				Debug.LogWarning("CreateMainCharacter");
				// The dress controller builds the character, and the character transform and scene
				// root are read back from it.
				dressController.CreateMainCharacter(true);
				mCharacterTrans = dressController.mCharacterTrans;
				mSceneRootTrans = dressController.mCharacterRootTrans;

				dressController.mCharacterRootTrans.localPosition = Vector3.zero;  
				dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;  
				// The character starts on the first entrance point, so mCharacterEnterPaths must
				// be non-empty and assigned in the inspector.
				mCharacterTrans.localPosition = mCharacterEnterPaths[0].localPosition;
				mCharacterTrans.localEulerAngles = Vector3.zero;
				mCharacterTrans.localScale = Vector3.one * 1.2f;
				
				// Each component is reused if the character already has one and added otherwise,
				// so mAnimator is never null below.
				mPlayerControl = mCharacterTrans.gameObject.GetComponent<GamePlayerControl>();  
				if (mPlayerControl == null)  
				{  
					mPlayerControl = mCharacterTrans.gameObject.AddComponent<GamePlayerControl>();  
				}  
				
				mAnimator = mCharacterTrans.gameObject.GetComponent< Animator >();  
				if (mAnimator == null)  
				{  
					mAnimator = mCharacterTrans.gameObject.AddComponent< Animator >();  
				}  
				mAnimator.runtimeAnimatorController = mCharacterAnimatorController;  
				
				// Each listener added here is removed in OnUnRegister. storePopupCloseSignal is
				// subscribed separately, inside startTShow.
				commonIdButtonSignal.AddListener(ProcessButtonClicks);
				gameLoadLevelFinishedSignal.AddListener(loadLevelFinished);
				mTShowSendScoreSignal.AddListener(addScore);
				mTShowCameraEffectSignal.AddListener(ShowCameraEffect);
                mScoreBarFullSignal.AddListener(scoreBarFull);
				SubscribeToBackButtonEvent();

                // Parenting the particle effect to the character makes it travel with the walk;
                // OnUnRegister detaches it again.
                mCameraEffect.transform.parent = mCharacterTrans;
                mCameraEffect.transform.localPosition = new Vector3(0f,0.05f, 0f);
                mCameraEffect.transform.localScale = Vector3.one;
			}

			/// <summary>
			/// Checks the scene lock once per frame and calls the plugin manager's
			/// ChangeCurSceneDurationFlurry only after the lock clears.
			/// </summary>
			IEnumerator waitSceneUnlock()
			{
				while(gameMainController.getCurSceneLock == true)
				{
					yield return new WaitForEndOfFrame();
				}
				pluginManager.ChangeCurSceneDurationFlurry();
			}
			
			/// <summary>
			/// Removes the listeners first, then stops coroutines and cancels the character's
			/// tweens, so that no running walk or camera loop touches the character after it is
			/// reset below. The score total is cleared and a dress-code request is dispatched
			/// before the base class unregisters.
			/// </summary>
			protected override void OnUnRegister()
			{ 
				commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
				gameLoadLevelFinishedSignal.RemoveListener(loadLevelFinished);
				mTShowSendScoreSignal.RemoveListener(addScore);
				mTShowCameraEffectSignal.RemoveListener(ShowCameraEffect);
				mScoreBarFullSignal.RemoveListener(scoreBarFull);
				storePopupCloseSignal.RemoveListener(OnStorePopupClosed);
				UnSubscribeFromBackButtonEvent();
                gameData.TShowScore = 0;
				StopAllCoroutines();
				LeanTween.cancel(mCharacterTrans.gameObject);

				mCharacterTrans.localPosition = Vector3.zero;
				mCharacterTrans.localEulerAngles = Vector3.zero;
				mCharacterTrans.localScale = Vector3.one;
                mCameraEffect.transform.parent = null;
                requestDressCodesSignal.Dispatch();
				base.OnUnRegister();
			}

            /// <summary>
            /// Signal handler: sets the same flag that addScore sets at the cap, and plays the bar
            /// effect only if one is assigned.
            /// </summary>
            void scoreBarFull()
            {
                mScoreBarFull = true;
                if (barEffect != null)
                {
                    barEffect.gameObject.SetActive(true);
                    barEffect.Play();
                }
            }
			
			void addScore(int pScore)
			{
                // A zero score while walking counts as a miss and starts a fall animation, but
                // only if no fall is already playing.
                if (pScore == 0 && !mIsFall && mIsWalk)
                { 
                    StartCoroutine(showFallAni());
                }
				// Example: at 480, a score of 30 gives 510, which is clamped to 500 and marks the
				// bar full. gameData.TShowScore still grows by the full 30, and no lower bound is
				// applied to either value.
				mCurScoreValue += pScore;
				if(mCurScoreValue >= ScoreValueCount)
				{
					mCurScoreValue = ScoreValueCount;
                    mScoreBarFull = true;
				}
                gameData.TShowScore += pScore;
			}

            void ShowCameraEffect()
            {
                // mCameraEffect must carry a ParticleSystem, because the component is looked up on
                // every call without a null check.
                mCameraEffect.GetComponent<ParticleSystem>().Play();
            }
			
			//处理按钮操作
			private void ProcessButtonClicks(GameButtonID pTargetId)
			{
				switch(pTargetId)
				{
				// Continue and Map both clear the pause flag and restore time scale 1, which is
				// needed for showPause to open again. Finish_OK takes no action here.
				case GameButtonID.TShow_Pause://暂停按钮
					showPause();
					break;
				case GameButtonID.TShow_Pause_Continue://暂停界面的继续按钮和Map按钮
				case GameButtonID.TShow_Pause_Map:
					mPause = false;
					Time.timeScale = 1;
					break;
                case GameButtonID.TShow_Finish_OK:
					break;
                case GameButtonID.TShow_Turital_OK:
                    mTutorialFinished = true;
                    break;
				}
			}
			
			void Update()
			{
			}
			
			//取指定路径点中两点的长度
			private float getPathLength(Vector3[] pPath)
			{
				float lPathLength = 0;
				for(int i = 0; i < pPath.Length - 1; i++)
				{
					lPathLength += Mathf.Sqrt((pPath[i + 1].x - pPath[i].x) * (pPath[i + 1].x - pPath[i].x) + (pPath[i + 1].y - pPath[i].y) * (pPath[i + 1].y - pPath[i].y) + (pPath[i + 1].z - pPath[i].z) * (pPath[i + 1].z - pPath[i].z));
				}
				return lPathLength;
			}
			
			//人物按指定路径走
			private void walk(Vector3[] pPath, float pTime)
			{
				mIsWalk = true;
				LeanTween.moveLocal (mCharacterTrans.gameObject, pPath, pTime).setOrientToPath (true).setOnComplete (walkComplete);
				mAnimator.SetBool("walk", mIsWalk);
			}
			
			//走到指定路径的终点
			private void walkComplete()
			{
				mIsWalk = false;  
				mAnimator.SetBool("walk", mIsWalk); 
			}

            //人物出错动画
            IEnumerator showErrorAni()
            {
                mIsError = true;
                mAnimator.SetBool("error", mIsError);
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                while (animatorInfo.IsName(gameData.getTShowAniName(TShowAniName.AniName_Error)) != true)
                {
                    animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                    yield return new WaitForEndOfFrame();
                }
                mIsError = false;
                mAnimator.SetBool("error", mIsError);

                // The camera is parented while the temporary object is at the origin, then the
                // parent is moved onto the character's pose. Camera local coordinates set in the
                // loop are therefore relative to the character.
                GameObject lTempObj = new GameObject("Temp_CameraParent");
                lTempObj.transform.localEulerAngles = Vector3.zero;
                lTempObj.transform.localPosition = Vector3.zero;
                mMainCamera.transform.parent = lTempObj.transform;
                lTempObj.transform.localPosition = mCharacterTrans.localPosition;
                lTempObj.transform.localEulerAngles = mCharacterTrans.localEulerAngles;
                Transform lCameraTrans = GameObject.FindWithTag("TShowCameraErrorPos").transform;
                Transform lCameraTargetTrans = GameObject.FindWithTag("TShowCameraErrorFous").transform;
                mCameraErrorAni.Play();
                while(mCameraErrorAni.isPlaying)
                {
                    mMainCamera.transform.localPosition = lCameraTrans.localPosition;
                    lCameraTargetTrans.localPosition += mCharacterTrans.localPosition;
                    mMainCamera.transform.LookAt(lCameraTargetTrans);
                    yield return new WaitForEndOfFrame();
                }
                // The camera is released before the temporary parent is destroyed, so the camera
                // itself survives.
                mMainCamera.transform.parent = null;
                Destroy(lTempObj);

                yield return new WaitForSeconds(0.5f);
            }
            //人物胜利姿势动画
            IEnumerator showWinAni()
            {
                mIsWin = true;
                mAnimator.SetBool("win", mIsWin);
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                while (animatorInfo.IsName(gameData.getTShowAniName(TShowAniName.AniName_Win)) != true)
                {
                    animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                    yield return new WaitForEndOfFrame();
                }
                mIsWin = false;
                mAnimator.SetBool("win", mIsWin);

                Transform lCameraTrans = GameObject.FindWithTag("TShowCameraWinPos").transform;
                Transform lCameraTargetTrans = GameObject.FindWithTag("TShowCameraWinFous").transform;
                mCameraWinAni.Play();
                while (mCameraWinAni.isPlaying)
                {
                    mMainCamera.transform.position = lCameraTrans.position;
                    mMainCamera.transform.LookAt(lCameraTargetTrans);
                    yield return new WaitForEndOfFrame();
                }


                yield return new WaitForSeconds(0.5f);
            }
            /// <summary>
            /// Random.Range(0, 2) on ints returns 0 or 1, so the Fall parameter is 1 or 2. It goes
            /// back to 0 once the matching fall state has been entered.
            /// </summary>
            IEnumerator showFallAni()
            {
                mIsFall = true;
                int lRandNum = UnityEngine.Random.Range(0, 2);
                mAnimator.SetInteger("Fall", lRandNum + 1);
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                while (animatorInfo.IsName(gameData.getFallAniName(lRandNum + 1)) != true)
                {
                    animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                    yield return new WaitForEndOfFrame();
                }
                mIsFall = false;
                mAnimator.SetInteger("Fall", 0);
            }
            /// <summary>
            /// pTimer is the paragraph index and must be below TPoseIndexes.Length. The pose number
            /// sent to the animator is the shuffled value plus 1, so it is 1 to 4. The camera
            /// routine is started by name so it can be stopped by name once the pose state has
            /// played for its length.
            /// </summary>
            IEnumerator showTPosAnis(int pTimer)
            {
                string lAniName = gameData.getTShowTPoseAniName(TPoseIndexes[pTimer] + 1);
                mAnimator.SetInteger("TPose", TPoseIndexes[pTimer] + 1);
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                StartCoroutine("setTPosCamera", TPoseIndexes[pTimer]);
                while (true)
                {
                    if (animatorInfo.IsName(lAniName))
                    {
                        yield return new WaitForSeconds(animatorInfo.length);
                        StopCoroutine("setTPosCamera");
                        // A move stopped mid-way leaves the camera under its temporary parent.
                        Transform lTempParent = mMainCamera.transform.parent;
                        mMainCamera.transform.parent = null;
                        if (lTempParent != null) Destroy(lTempParent.gameObject);
                        mAnimator.SetInteger("TPose", 0);
                        break;
                    }
                    animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                    yield return new WaitForEndOfFrame();
                }
            }
            /// <summary>
            /// pIndex selects one of the mCameraPosAni clips. Its object needs children named
            /// "Camera001" and "Camera001.Target", because Find returns null otherwise and the loop
            /// would fail.
            /// </summary>
            IEnumerator setTPosCamera(int pIndex)
            {
                GameObject lTempObj = new GameObject("Temp_CameraParent");
                lTempObj.transform.localEulerAngles = Vector3.zero;
                lTempObj.transform.localPosition = Vector3.zero;
                mMainCamera.transform.parent = lTempObj.transform;
                lTempObj.transform.localPosition = mCharacterTrans.localPosition;
                lTempObj.transform.localEulerAngles = mCharacterTrans.localEulerAngles;
                Transform lCameraTrans = mCameraPosAni[pIndex].transform.Find("Camera001");
                Transform lCameraTargetTrans = mCameraPosAni[pIndex].transform.Find("Camera001.Target");
                mCameraPosAni[pIndex].Play();
                while (mCameraPosAni[pIndex].isPlaying)
                {
                    mMainCamera.transform.localPosition = lCameraTrans.localPosition;
                    lCameraTargetTrans.localPosition += mCharacterTrans.localPosition;
                    mMainCamera.transform.LookAt(lCameraTargetTrans);
                    yield return new WaitForEndOfFrame();
                }
                mMainCamera.transform.parent = null;
                Destroy(lTempObj);
            }
            private bool isCameraEnd = false;
            public void CameraAniEnd()
            {
                isCameraEnd = true;
            }
             
            /// <summary>
            /// Unity calls this with paused false when the app resumes, so returning to the game
            /// during Show opens the pause modal.
            /// </summary>
            void OnApplicationPause(bool paused)
            {
                if (mSceneStatus == TShowSceneStatus.Show && paused == false)
                {
                    showPause();
                }
            }
            /// <summary>
            /// Opens the pause modal and sets the time scale to 0. This holds every WaitForSeconds
            /// in the coroutines until Continue or Map sets the scale back to 1.
            /// </summary>
            private void showPause()
            {
				
                if(mPause == true)
                {
                    return;
                }
                mPause = true;
				IModalHandle handle = modalityManager.Add(new AppModalHandle("UIPrefabs/TShow_Pause_Prefab"), true, false);
				Time.timeScale = 0;
                
            }
            IEnumerator CameraWithCharacterMove(Vector3 pOffset, int index)
            {
                // Here the temporary parent starts at the camera's current pose and then follows
                // the character plus pOffset until the walk ends. The camera and its temporary
                // parent are then released.
                GameObject lTempObj = new GameObject("Temp_CameraParent");
                lTempObj.transform.localEulerAngles = Vector3.zero;
                lTempObj.transform.localPosition = Vector3.zero;
                mMainCamera.transform.parent = lTempObj.transform;
                lTempObj.transform.localEulerAngles = mMainCamera.transform.localEulerAngles;
                lTempObj.transform.localPosition = mMainCamera.transform.localPosition;
                mMainCamera.transform.localPosition = Vector3.zero;
                mMainCamera.transform.localEulerAngles = Vector3.zero;
                Transform lCameraTrans = GameObject.FindWithTag("TShowCameraWalkPos").transform;
                Transform lCameraTargetTrans = GameObject.FindWithTag("TShowCameraWalkFous").transform;
                // index is paragraph number plus 1, so the first to fourth paragraphs play clips
                // "walk001" to "walk004".
                mCameraWalkAni.Play("walk00" + index);
                while (mIsWalk == true)
                {
                    lTempObj.transform.localPosition = mCharacterTrans.localPosition + pOffset;
                    mMainCamera.transform.localPosition = lCameraTrans.localPosition;
                    lCameraTargetTrans.localPosition += mCharacterTrans.localPosition;
                    mMainCamera.transform.LookAt(lCameraTargetTrans);
                    yield return new WaitForSeconds(0.01f);
                }
                mMainCamera.transform.parent = null;
                Destroy(lTempObj);
            }
            /// <summary>
            /// No button appears during the first 2 s of a walk. After that, each spawn is a
            /// one-key or a two-key button with even odds, followed by a 1 s or a 2 s gap. A 4 s
            /// walk therefore yields one or two buttons. The score object's position is passed to
            /// each button.
            /// </summary>
            IEnumerator showDanceButton()
            {
                GameObject lDanceButton;
                DanceSceneButton lDanceSceneButton;
                GameObject lDanceButton1;
                DanceSceneDoubleButton lDanceSceneButton1;
                yield return new WaitForSeconds(2.0f);
                while (mIsWalk == true)
                {
                    int lRandNum = UnityEngine.Random.Range(0, 2);
                    if (lRandNum == 0)
                    {
                        lDanceButton = AddChild(mDancePositionObj, null, mDanceButtonPrefab);
                        lDanceSceneButton = lDanceButton.GetComponent<DanceSceneButton>();
                        lDanceSceneButton.Init();
                        lDanceSceneButton.SetButtonPosition(gameData.getDanceOneButtonData(), true, ScoreObj.transform.position);
                    }
                    else
                    {
                        lDanceButton1 = AddChild(mDancePositionObj, null, mDanceDobbleButtonPrefab);
                        lDanceSceneButton1 = lDanceButton1.GetComponent<DanceSceneDoubleButton>();
                        lDanceSceneButton1.Init();
                        lDanceSceneButton1.setButtonPosition(gameData.getDanceTwoButtonData(), true, ScoreObj.transform.position);
                    }
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(2.0f);
                    }
                }
                
            }
            /// <summary>
            /// The first button spawns at once and another follows every 3 s, for as long as the
            /// pose phase keeps mIsShowTpos true.
            /// </summary>
            IEnumerator showDanceCameraButton()
            {
                GameObject lDanceButton;
                DanceSceneCameraButton lDanceSceneButton;
                while (mIsShowTpos == true)
                {
                    lDanceButton = AddChild(mDancePositionObj, null, mDanceCameraButtonPrefab);
                    lDanceSceneButton = lDanceButton.GetComponent<DanceSceneCameraButton>();
                    lDanceSceneButton.Init();
                    lDanceSceneButton.SetButtonPosition(gameData.getDanceOneButtonData(), true, ScoreObj.transform.position);
                   
                    yield return new WaitForSeconds(3.0f);
                }
            }
			//跳舞结束
			IEnumerator showResultAni(int pTime = 0)
			{
				if(mScoreBarFull == true)
				{
					
					mIsShowTpos = true;
					StartCoroutine(showDanceCameraButton());
					yield return StartCoroutine(showTPosAnis(pTime));

					mIsShowTpos = false;
				}
				else
				{
					yield return StartCoroutine(showErrorAni());
				}
               
			}
            private bool storePopupShowing= false;
            /// <summary>
            /// The flag is cleared only if the scene lock is also released; otherwise startTShow
            /// keeps waiting after the close.
            /// </summary>
            private void OnStorePopupClosed()
            {
                if (gameMainController.getCurSceneLock == false)
                {
                    storePopupShowing = false;
                }
            }
			//开始舞蹈
			IEnumerator startTShow()
			{
					// If the scene is locked when the show starts, the routine waits for the lock
					// to clear and then for the store popup close signal. Only after both does the
					// listener come off and the walk begin.
					if (gameMainController.getCurSceneLock == true)
					{
						storePopupShowing = true;
						storePopupCloseSignal.AddListener(OnStorePopupClosed);
					}
					while (gameMainController.getCurSceneLock == true)
					{
						yield return new WaitForEndOfFrame();
					}

                    while (storePopupShowing == true)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    storePopupCloseSignal.RemoveListener(OnStorePopupClosed);
                    gameData.curMsg = PhoneMsgType.LoseMain;
				mAnimator.SetInteger("Fall", 0);
                Transform lCameraTrans = GameObject.FindWithTag("TShowCameraPos").transform;
                Transform lCameraTargetTrans = GameObject.FindWithTag("TShowCameraFous").transform;
				// Entrance timing follows the same length-over-speed rule as the paragraphs.
				float lPathLength = getPathLength(mCharacterEnterPathsPos);
				float lTime = lPathLength / CharacterSpeed;//总时间
				walk(mCharacterEnterPathsPos, lTime);
                mCameraStarAni.Play();
				// While the entrance walk runs, the camera copies the tagged transform animated by
				// mCameraStarAni and looks at the tagged focus.
				while (mIsWalk == true)
				{
					mMainCamera.transform.position = lCameraTrans.position;
                    mMainCamera.transform.LookAt(lCameraTargetTrans);
                    yield return new WaitForEndOfFrame();
				}
				//等一段时间更新
				yield return new WaitForSeconds(0.5f);
				gameMainController.SetNextDailyTime();

				//Turital,如果是第一次进来，做一些引导操作
                if (recordStateModel.firstEnterScene(GameSceneId.Show))
                {
                    recordStateModel.SetFirstEnteredScene(GameSceneId.Show, false);
                    mTutorialFinished = false;
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TShow_Turital_Prefab"), true);
                    while (mTutorialFinished == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
                }

				//显示暂停按钮
				StartCoroutine(showOrHidePause(true));
				// From here on, resuming the app or pressing back acts on the pause button.
				mSceneStatus = TShowSceneStatus.Show;
				int i = 0;
				while (i < mCharacterParagraphPaths.Length)
				{
                    // Fireworks turn on at the second paragraph and off at the fourth, so they
                    // show during paragraphs two and three.
                    if (i == 1)
                    {
                        mFireworksObj.SetActive(true);
                    }
                    if (i == 3)
                    {
                        mFireworksObj.SetActive(false);
                    }
                    mMainCamera.transform.localEulerAngles = Vector3.zero;
                    mMainCamera.transform.localPosition = mCharacterTrans.localPosition;
                    // The bar is reset before each paragraph, so each result depends only on that
                    // paragraph's score.
                    mScoreValueResetSignal.Dispatch();
					mCurScoreValue = 0;
                    mScoreBarFull = false;
                    if (barEffect != null)
                    {
                        barEffect.Stop();
                    }
                    lPathLength = getPathLength(mCharacterParagraphPaths[i]);
                    lTime = lPathLength / CharacterSpeed;//总时间
					walk(mCharacterParagraphPaths[i], lTime);
                    // Button spawning and camera following both run in parallel with the walk and
                    // stop by themselves when mIsWalk clears.
                    StartCoroutine(showDanceButton());
                    StartCoroutine(CameraWithCharacterMove(Vector3.zero,i+1));
                    while (mIsWalk == true)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
					// The result runs fully before the next paragraph starts, because the loop
					// yields on it.
					yield return StartCoroutine(showResultAni(i));
                    yield return new WaitForSeconds(0.5f);
				
					i++;
				}
                // The win animation plays after all paragraphs, whatever their results.
                yield return StartCoroutine(showWinAni());
                yield return new WaitForSeconds(0.5f);
                if (barEffect != null)
                {
                    barEffect.Stop();
                }
				//隐藏暂停按钮
				HidePauseBtn();
				mSceneStatus = TShowSceneStatus.Finished;
                Finished();
			}
            /// <summary>
            /// Tweens the camera to a fixed closing pose over 0.5 s and shows the finish object.
            /// </summary>
            void Finished()
            {
                LeanTween.moveLocal(mMainCamera.gameObject, new Vector3(-0.018f, 0.048f, 0.165f), 0.5f).setEase(LeanTweenType.linear);
                LeanTween.rotateLocal(mMainCamera.gameObject, new Vector3(6.4f, -176f, 0f), 0.5f).setEase(LeanTweenType.linear);
                mFinishObj.SetActive(true);
            }

            /// <summary>
            /// Instantiates pPrefab, or creates an empty object if none is given, and renames it
            /// only for a non-empty pName. With a parent, the local transform is reset and the
            /// layer copied, so the child sits exactly at the parent's origin.
            /// </summary>
            public static GameObject AddChild(GameObject pParent, string pName = null, GameObject pPrefab = null)
            {
                GameObject lGo;

                if (pPrefab != null)
                    lGo = UnityEngine.Object.Instantiate(pPrefab);
                else
                    lGo = new GameObject();

                if (!string.IsNullOrEmpty(pName))
                    lGo.name = pName;

                if (pParent != null)
                {
                    Transform lT = lGo.transform;

                    lT.parent = pParent.transform;
                    lT.localPosition = Vector3.zero;
                    lT.localRotation = UnityEngine.Quaternion.identity;
                    lT.localScale = Vector3.one;
                    lGo.layer = pParent.layer;
                }
                return lGo;
            }

			public void SubscribeToBackButtonEvent()
			{
				backButtonService.AddListener(this);
			}
			public void UnSubscribeFromBackButtonEvent()
			{
				backButtonService.RemoveListener(this);
			}

			/// <summary>
			/// During Show the back button acts as the pause button; in every other status it acts
			/// as the home button. It returns true if it sent the Flurry data or invoked onClick.
			/// GetPersistentEventCount counts only inspector-assigned listeners, so a button with
			/// runtime listeners only is not clicked.
			/// </summary>
			public bool HandleBackButtonPress()
			{
				bool covered = false;

				GameObject go = mHomeBtn;
				if(mSceneStatus == TShowSceneStatus.Show)
				{
					go = mPauseBtn;
				}
				
				if(go.GetComponent<GameButtonFlurryView>() != null)
				{
					go.GetComponent<GameButtonFlurryView>().SendFlurryData();
					covered = true;
				}

				if(go.GetComponent<UnityEngine.UI.Button>() != null && go.GetComponent<UnityEngine.UI.Button>().onClick.GetPersistentEventCount() > 0)
				{
					go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
					covered = true;
				}
				
				return covered;
			}

		}
	}
}
