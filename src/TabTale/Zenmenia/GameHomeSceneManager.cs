/*
 * Runs the home scene where the player shapes the main character's face and sets a name, then
 * moves on to the map scene. OnRegister starts music, fixes the camera pose and subscribes
 * handlers to the drag, category, item, name-button and name-change signals. It then starts
 * InitCharacter, which builds the character, waits for its clothes, opens the skin item list and
 * reveals the next button. Item picks set morph values on the character, and name-button clicks
 * either open the edit-name modal or call EndHomeScene. EndHomeScene captures a masked 80x80
 * avatar, saves records and loads the map, and OnUnRegister unsubscribes and restores the
 * character transform captured in InitCharacter.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using System.Collections;
using HeroSDK;

namespace TabTale.Zenmenia
{
	public class PayItemAnimationSignal : Signal<bool>{}
	public class ChangeHairColorSignal: Signal<AssetColorType> { }
	public class PlayIdleAniSignal : Signal<bool> { }
	public class ChangeNextItemSignal : Signal { }
	public class ChangeHairTypeSignal: Signal<HairType> { }
	public class ChangePreviousItemSignal : Signal { }

	public class GameHomeSceneManager : GameView
	{
		/// <summary>
		/// Assigned to the character's Animator in InitCharacter and cleared in OnUnRegister.
		/// </summary>
		public RuntimeAnimatorController targetAnimController;

		[Inject]
		public GamePlayerDressController dressController{ get; set;}
		[Inject]
		public GameMainController mainController{ get; set;}
		[Inject]
		public DragGestureSignal dragGestureSignal{ get; set;}
		[Inject]
		public GameData gameData{ get; set;}
		[Inject]
		public GameDelayLoadLevelSignal delayLoadLevelSignal{ get; set;}
		[Inject]
		public GameRecordStateModel recordStateModel{ get; set;}
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginManager { get; set; }
		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
		[Inject]
		public GameMegaMorphSignal gameMegaMorphSignal { get; set; }
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }
		[Inject]
		public IModalityManager modalityManager { get; set; }
		[Inject]
		public GameLoadLevelSignal loadLevelSignal { get; set; }

		/// <summary>
		/// Scene id sent with the analytics calls made on focus loss and quit.
		/// </summary>
		private GameSceneId mCurSceneId = GameSceneId.Home;

		private Animator characterAnimator;
		private GameCharacterController characterController;

		private Camera mMainCamera;
		private Transform mCharacterTrans;

		/// <summary>
		/// Captured in InitCharacter before any drag rotation; OnUnRegister writes them back so the
		/// shared character leaves this scene in its earlier pose.
		/// </summary>
		private Vector3 mOriginCharacterLocalScale;
		private Vector3 mOriginCharacterLocalRotate;
		private bool animChanged;
		private float animDuration;
		/// <summary>
		/// Active state of the dress controller's character before InitCharacter forces it on;
		/// OnUnRegister restores it.
		/// </summary>
		private bool characterActiveStatus;

		/// <summary>
		/// Latest text from the name-change signal; it reaches gameData only on HomeEditNameOk and
		/// only when non-empty.
		/// </summary>
		private string curCharacterNameString = string.Empty;

		public Text characterNameText;
		public Camera avatarCamera;

		public GameObject designFaceTip;
		public GameObject editNameTip;
		public GameObject effectParticlePrefab;
		public GameObject nextButton;

		/// <summary>
		/// Earliest Time.time at which Update may start another random idle variant.
		/// </summary>
		private float currentTime;
		private float animRandomIndex;
		/// <summary>
		/// Read once at drag start, so a drag that began on UI never rotates the character, even
		/// after the pointer leaves the UI.
		/// </summary>
		private bool isUGUITouched;

		public Transform targetUICreateParentTrans;
		/// <summary>
		/// Current category's item list instance; CreateItemsPrefab destroys and replaces it on
		/// each category change.
		/// </summary>
		GameObject targetItemsParent;

		private GameMorphController morphController;

		/// <summary>
		/// Lets NextButton open the edit-name modal only once while FirstFlowEnteredHome is not yet
		/// recorded.
		/// </summary>
		private bool isEditName = false;

		/// <summary>
		/// Makes EndHomeScene start the avatar capture and map load at most once, even if both
		/// close and next buttons fire.
		/// </summary>
		private bool isEndHomeScene = false;

		override protected void OnRegister ()
		{
			base.OnRegister ();

			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

			// Dispatched true here and false in InitCharacter once every piece of clothing is
			// ready.
			delayLoadLevelSignal.Dispatch(true);

			mMainCamera = Camera.main;
			// InitCharacter turns the character toward this transform, so the pose must be set
			// before that coroutine starts.
			mMainCamera.transform.localPosition = new Vector3(-0.07f, 1.12f, 0.6f);
			mMainCamera.transform.localEulerAngles = new Vector3(5.0f, 180, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			mMainCamera.fieldOfView = 30f;

			dragGestureSignal.AddListener(ProcessDragGesture);
			gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
			gameData.curDesignFaceItemSelectSignal.AddListener(ProcessItemSelectEvent);
			nameButtonSignal.AddListener(processNameButtonClick);
			gameData.characterNameChangeSignal.AddListener(ProcessCharacterNameChangeEvent);
			gameData.curDanceButtonUIPressSignal.AddListener(ProcessDesignFaceUIItemPressEvent);

			characterNameText.text = gameData.curCharacterName;
			// The preview image stays hidden at zero scale; only ProcessImageDownloadFinished
			// gives it a texture.
			targetImage.transform.localScale = Vector3.zero;

			StartCoroutine(InitCharacter());
			giftGoldMoveFinishSignal.AddListener(SceneTimesAdd);
		}

		void OnApplicationFocus(bool focus)
		{
			// Only focus loss is reported; regaining focus does nothing.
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
		/// Waits for the scene transition, reports scene entry, then starts a duration timer
		/// flagged with the lock state; a locked scene also runs waitSceneUnlock, which updates the
		/// timer once the lock clears.
		/// </summary>
		IEnumerator StartFlurryEvent()
		{
			while (!mainController.SceneTransitionFinished)
			{
				yield return new WaitForEndOfFrame();
			}

			pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);

			if (mainController.GetSceneIsLocked(mCurSceneId))
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
				StartCoroutine("waitSceneUnlock");
			}
			else
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
			}
		}

		IEnumerator waitSceneUnlock()
		{
			while (mainController.getCurSceneLock)
			{
				yield return new WaitForEndOfFrame();
			}

			pluginManager.ChangeCurSceneDurationFlurry();
		}

		override protected void OnUnRegister()
		{
			mMainCamera = null;
			mCharacterTrans = null;

			// characterAnimator is still null if the view unregisters before InitCharacter reached
			// GetComponent.
			if (characterAnimator != null)
			{
				characterAnimator.runtimeAnimatorController = null;
			}
			targetAnimController = null;

			if (dressController.mCharacterTrans != null)
			{
				dressController.mCharacterTrans.localScale = mOriginCharacterLocalScale;
				dressController.mCharacterTrans.localEulerAngles = mOriginCharacterLocalRotate;
				dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
			}

			// Unsubscribes every handler added in OnRegister so shared signals stop calling into
			// this view after it is gone.
			gameData.SetSceneValue(GameSceneId.Home, 0);
			recordStateModel.SetFirstEnteredScene(GameSceneId.Home, false);
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
			gameData.curDesignFaceItemSelectSignal.RemoveListener(ProcessItemSelectEvent);
			nameButtonSignal.RemoveListener(processNameButtonClick);
			gameData.characterNameChangeSignal.RemoveListener(ProcessCharacterNameChangeEvent);
			gameData.curDanceButtonUIPressSignal.RemoveListener(ProcessDesignFaceUIItemPressEvent);
			giftGoldMoveFinishSignal.RemoveListener(SceneTimesAdd);
			pluginManager.ShowSceneEndDurationFlurry("Face");

			pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Face_Done");

			base.OnUnRegister();
		}

		void Update()
		{
			if (characterAnimator == null)
			{
				return;
			}

			AnimatorStateInfo currentState;

			currentState = characterAnimator.GetCurrentAnimatorStateInfo(0);
			// Example: in Idle, past 0.95 of the clip and past the cooldown, a new 2 to 4 second
			// cooldown is set, and with 40% odds an integer Blend value from 0 to 4 restarts the
			// blend tree.
			if (currentState.IsName("Idle"))
			{
				if (characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f && currentTime < Time.time)
				{
					currentTime = Time.time + Random.Range(2.0f, 4.0f);
					
					if (Random.value > 0.6f)
					{
						characterAnimator.SetFloat("Blend", Random.Range(0, 5));
						characterAnimator.Play ("Blend Tree", 0, 0f);
					}
				}
			}

			// Editor-only shortcut on macOS: Y reloads the saved avatar from persistent data into
			// targetImage.
			if (Application.platform == RuntimePlatform.OSXEditor)
			{
				if(Input.GetKeyDown(KeyCode.Y))
				{
					string tempImagePath = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);
					StartCoroutine(pluginManager.ProcessDownloadImage(tempImagePath, ProcessImageDownloadFinished));
				}
			}
		}

		void ProcessDragGesture(DragGesture pDragGesture)
		{
			switch(pDragGesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				isUGUITouched = mainController.IsUGUITouched;

				if (!isUGUITouched)
				{
					// A drag on the character, not on UI, hides the tip.
					gameData.isTipShow = false;
				}
				break;
			case ContinuousGesturePhase.Updated:
				// Rotation is blocked while the character faces the camera; a horizontal drag of
				// 100 units turns the character by -50 degrees around Y.
				if (!isUGUITouched && !dressController.mCurCharacterController.IsFacingCamera)
				{
					mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
				}
				break;
			case ContinuousGesturePhase.Ended:
				isUGUITouched = false;
				break;
			default:
				break;
			}
		}

		IEnumerator InitCharacter()
		{
			characterController = dressController.CreateMainCharacter(true);
			mCharacterTrans = characterController.mCharacterTrans;

			// Stored before any change so OnUnRegister can put them back.
			mOriginCharacterLocalScale = mCharacterTrans.localScale;
			mOriginCharacterLocalRotate = mCharacterTrans.localEulerAngles;
			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

			mCharacterTrans.localPosition = Vector3.zero;
			characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;
			morphController = characterController.mCharacterTrans.GetComponent<GameMorphController>();

			// The loading signal stays active until all clothing reports ready.
			while (!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}

			if (dressController.mCharacterTrans != null)
			{
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive(true);
			}

			delayLoadLevelSignal.Dispatch(false);

			// ProcessCategorySelectEvent receives this and builds the skin item list through
			// CreateItemsPrefab.
			gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.Start, "UIPrefabs/Home_Items_Skin");

			// Waits one frame before applying stored morph targets to the character.
			yield return new WaitForEndOfFrame();

			gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);

			avatarCamera.gameObject.SetActive(false);

			// The edit-name tip shows until HomeEditNameButton records its key.
			if (!recordStateModel.HasBoolKey("HomeEditNameTip"))
			{
				editNameTip.SetActive(true);
			}

			while (!mainController.SceneTransitionFinished)
			{
				yield return new WaitForEndOfFrame();
			}

			pluginManager.ShowSceneStartDurationFlurry("Face");
			pluginManager.RecordSceneEnteredFlurry(GameSceneId.Home, false);
			pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Face_Start");
			pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_ExistingUsers_FaceNew_Enter");

			// Short pause after the transition before the particle burst and elastic scale-in of
			// the next button; PingpongAnim then pulses it between 1 and 1.1 without end.
			yield return new WaitForSeconds(0.1f);

			var effectParticle = Instantiate(effectParticlePrefab);
			effectParticle.layer = nextButton.layer;
			effectParticle.transform.localScale = Vector3.one;
			effectParticle.transform.position = nextButton.transform.position;

			LeanTween.scale(nextButton, Vector3.one * 1.0f, 1.0f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
		}

		void PingpongAnim()
		{
			LeanTween.scale(nextButton, Vector3.one * 1.1f, 1.0f).setLoopPingPong();
		}

		void SceneTimesAdd()
		{
			recordStateModel.makeupSceneTimes += 1;
		}

		void ProcessCategorySelectEvent(DanceStep pStep, string pName)
		{
			if (pStep != DanceStep.Start || string.IsNullOrEmpty(pName))
			{
				return;
			}

			StartCoroutine(CreateItemsPrefab(pName));
		}

		/// <summary>
		/// Turns the character to the camera, slides any old list down 2000 units over 0.2 seconds
		/// and destroys it, then loads the new prefab; a missing resource leaves no list shown.
		/// </summary>
		IEnumerator CreateItemsPrefab(string pName)
		{
			characterController.MakeCharacterFaceToCamera(mMainCamera.transform);

			if (targetItemsParent != null)
			{
				var targetContent = targetItemsParent.GetComponentInChildren<GridLayoutGroup>();

				if (targetContent != null)
				{
					LeanTween.moveLocalY(targetContent.gameObject, -2000f, 0.2f);

					yield return new WaitForSeconds(0.2f);
				}

				Destroy(targetItemsParent);
			}

			GameObject pTempPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;

			if (pTempPrefab == null)
			{
				yield break;
			}

			targetItemsParent = Instantiate(pTempPrefab);

			if (targetItemsParent == null)
			{
				Debug.LogError("Prefab is not exit ! path : " + pName);
			}
			else
			{
				targetItemsParent.transform.SetParent(targetUICreateParentTrans);
				// Placed 220 units left in the parent; its grid content starts at y -1200.
				targetItemsParent.transform.localPosition = Vector3.left * 220f;
				targetItemsParent.transform.localScale = Vector3.one;

                var targetContent = targetItemsParent.GetComponentInChildren<GridLayoutGroup>();

                if (targetContent == null)
                {
                    yield break;
                }

                var tempPos = targetContent.transform.localPosition;
				tempPos.y = -1200f;

                targetContent.transform.localPosition = tempPos;

                int tempCount = targetContent.transform.childCount;

                if (tempCount > 0)
                {
                    // Sized as a single column: with cellSize.y 100, spacing.y 10 and 5 children,
                    // height is 100*5 + 10*4 = 540.
                    float tempH = targetContent.cellSize.y * tempCount + targetContent.spacing.y * (tempCount - 1);
                    RectTransformExtensions.SetHeight(targetContent.GetComponent<RectTransform>(), tempH);
                }
			}
		}

		void ProcessItemSelectEvent(DesignFaceStep pStep, string pItemName, int pIndex)
		{
			// Ignored until InitCharacter has fetched morphController, which also means
			// characterAnimator is set.
			if (string.IsNullOrEmpty(pItemName) || morphController == null)
			{
				return;
			}

			characterAnimator.SetFloat("Blend", Random.Range(0, 5));
			characterAnimator.Play ("Blend Tree", 0, 0f);

			characterController.MakeCharacterFaceToCamera(mMainCamera.transform);

			// Applies the morph for this step and index, records it in gameData and logs the step
			// name, with Eye logged as Eyes.
			morphController.SetMorphValue(pStep, pIndex);
			gameData.AddDesignFaceData(pStep, pIndex);

			var tempStepName = pStep.ToString();
			if (pStep == DesignFaceStep.Eye)
			{
				tempStepName += "s";
			}
			pluginManager.LogEvent("Face_Scene_Use", "Click", tempStepName);
		}

		void processNameButtonClick(string pName)
		{
			Debug.LogError("yynl processNameButtonClick === " + pName);

			// NextButton is handled twice: an ad request here, then its branch in the chain below.
			if (pName == "NextButton") {
				HeroSDKMgr.showAD ("intervalok", 0, status => {
				});
			}

			if (pName == "HomeEditNameButton")
			{
				pluginManager.LogEvent("Face_Scene_Use", "Name", "EditName");
				modalityManager.Add(new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.NonMasked));
				editNameTip.SetActive(false);
				recordStateModel.SetBool("HomeEditNameTip", true);
			}
			else if (pName == "HomeEditNameOk")
			{
				// An empty pending name keeps the old name, but FirstFlowEnteredHome is recorded
				// either way.
				if (!string.IsNullOrEmpty(curCharacterNameString))
				{
					gameData.curCharacterName = curCharacterNameString;
					characterNameText.text = gameData.curCharacterName;
					pluginManager.LogEvent("Face_Scene_Use", "Name", "NewName");
				}

				recordStateModel.SetBool("FirstFlowEnteredHome", true);
			}
			else if (pName == "HomeEditNameClose")
			{
				EndHomeScene();
			}
			else if (pName == "NextButton")
			{
				// Once the first-flow flag exists, NextButton ends the scene at once; before that
				// it opens the edit-name modal, and the flow continues through HomeEditNameOk or
				// HomeEditNameClose.
				if (recordStateModel.HasBoolKey("FirstFlowEnteredHome"))
				{
					EndHomeScene();
					return;
				}

				if (!isEditName)
				{
					isEditName = true;
					gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
					modalityManager.Add(new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.NonMasked));
				}
			}
		}

		/// <summary>
		/// Records the first-flow and fans-bar flags and starts the avatar capture, which finishes
		/// by loading the map.
		/// </summary>
		private void EndHomeScene()
		{
			if (!isEndHomeScene)
			{
				isEndHomeScene = true;
				recordStateModel.SetBool("FirstFlowEnteredHome", true);
				recordStateModel.SetBool("FansBar", true);
				StartCoroutine(TakeCharacterAvatarImage());
			}
		}

		/// <summary>
		/// Any face item press hides the design-face tip and records its key, then shows the
		/// edit-name tip unless that key exists.
		/// </summary>
		void ProcessDesignFaceUIItemPressEvent(string pName)
		{
			if(string.IsNullOrEmpty(pName))
			{
				return;
			}

			designFaceTip.SetActive(false);
			recordStateModel.SetBool("HomeDesignFaceTip", true);

			if (!recordStateModel.HasBoolKey("HomeEditNameTip"))
			{
				editNameTip.SetActive(true);
			}
		}

		void ProcessCharacterNameChangeEvent(string pName)
		{
			curCharacterNameString = pName;
		}

		public RawImage targetImage;

		/// <summary>
		/// Resets rotation and restarts Idle, then enables avatarCamera and waits another frame so
		/// it has rendered before the 80x80 capture.
		/// </summary>
		IEnumerator TakeCharacterAvatarImage()
		{
			mCharacterTrans.localEulerAngles = Vector3.zero;
			characterAnimator.Play("Idle", 0, 0f);
			yield return new WaitForEndOfFrame();

			avatarCamera.gameObject.SetActive(true);

			yield return new WaitForEndOfFrame();

			var avatarCameraImg = pluginManager.TakeCameraScreenCapture(avatarCamera, 80, 80);

			var imgPixels = avatarCameraImg.GetPixels();

			var maskImg = Resources.Load("brush/AvatarMask", typeof(Texture)) as Texture2D;

			var maskImgPixels = maskImg.GetPixels();

			Texture2D curPlayerImg = new Texture2D(80, 80, TextureFormat.ARGB32, false);

			// Pixels where the mask is fully transparent become transparent; both arrays share an
			// index, so the mask must hold at least as many pixels as the capture, in the same
			// layout.
			for (int i = 0; i < imgPixels.Length; ++i)
			{
				if (maskImgPixels[i].a == 0.0f)
				{
					imgPixels[i].a = 0.0f;
				}
			}

			curPlayerImg.SetPixels(imgPixels);
			curPlayerImg.Apply();

			// Saves the masked image, frees both textures, then stores the name and clothing
			// before switching off the avatar camera and loading the map.
			pluginManager.SaveTextureToPersistentDataPath(curPlayerImg, pluginManager.characterAvatarImagePath);
			Destroy(avatarCameraImg);
			Destroy(curPlayerImg);
			recordStateModel.SetString(gameData.characterNameKey, gameData.curCharacterName);
			dressController.SaveMainCharacterClothRecord();

			yield return new WaitForEndOfFrame();

			avatarCamera.gameObject.SetActive(false);

			// Logs completion only when this visit started from the rank popup's player icon, and
			// clears that flag.
			if (gameData.isRankPopPlayerIconClick)
			{
				gameData.isRankPopPlayerIconClick = false;
				pluginManager.LogEvent("Rank_PopUp_Use", "Completed", "NewPicture");
			}

			loadLevelSignal.Dispatch(GameSceneId.Map);
		}

		void ProcessImageDownloadFinished(Texture2D pTex)
		{
			targetImage.texture = pTex;
		}
	}
}
