/*
 * Runs the makeup scene around one dressed character. On register it fills per-scene state, sets
 * the camera pose, subscribes to drag, category-creation, category-over and gift signals, and
 * starts two coroutines. InitCharacter creates the main character, records its original scale,
 * rotation and active state, waits until all clothing is ready, hides renderers named with
 * "glass", then fires the morph signal and ends the loading delay. During the scene, drags rotate
 * the character, category selection moves the camera and shows tool tips, and Update picks idle
 * animations. OnUnRegister restores the recorded transform and visibility, removes the listeners
 * and ends duration tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.context.api;
using strange.extensions.implicitBind;

namespace TabTale.Zenmenia
{
	public class GameMakeupSceneManager : GameView
	{
		[Inject] public GamePlayerDressController dressController { get; set; }
		[Inject] public GameMainController mainController { get; set; }
		[Inject] public DragGestureSignal dragGestureSignal { get; set; }
		[Inject] public CreateUICategorySignal createUICategorySignal { get; set; }
		[Inject] public CreateUICategoryItemsSignal createUICategoryItemsSignal { get; set; }
		[Inject] public GameData gameData { get; set; }
		[Inject] public RequestPlayAnimSignal requestAnimSignal { get; set; }
		[Inject] public GameDesignSkinColorByTextureSignal designSkinColorSignal { get; set; }
		[Inject] public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
		[Inject] public ShowOrHideToolTipSignal showToolTipSignal { get; set; }
		[Inject] public SpaCategoryOverSignal categoryOverSignal { get; set; }
		[Inject] public GameRecordStateModel recordStateModel { get; set; }
		[Inject] public SoundManager soundManager { get; set; }
		[Inject] public GamePluginManager pluginManager { get; set; }
		[Inject] public GenerateStarSingal mGenerateStarSingal { get; set; }
		[Inject] public GameRecordStateModel gameRecord { get; set; }
        [Inject] public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }

		public RuntimeAnimatorController targetAnimController;

		private Animator characterAnimator;
		private GameCharacterController characterController;
		private Camera mMainCamera;
		private Transform mCharacterTrans;
		private SkinnedMeshRenderer[] mSkinnedMeshRenders;
		private Vector3 mOriginCharacterLocalScale;
		private Vector3 mOriginCharacterLocalRotate;
		/// <summary>
		/// Hash of the animator state read at the end of InitCharacter; Update treats that state as
		/// idle.
		/// </summary>
		private int recordAnimIndex;
		private bool animChanged;
		private float animDuration;
		private bool characterActiveStatus;
		private bool showTips = false;
		private Dictionary<AssetCategoryType, int> GameGenerateItemCount = new Dictionary<AssetCategoryType, int>();
		private Dictionary<AssetCategoryType, int> GameGenerateItemValue = new Dictionary<AssetCategoryType, int>();
		public Dictionary<AssetCategoryType, bool> ItemCompleteState = new Dictionary<AssetCategoryType, bool>();
		/// <summary>
		/// Star values paired with rvStarValues by position.
		/// </summary>
		int[] starValues = {35, 13, 10, 5};
		int[] rvStarValues = {35, 25, 20, 18};
		private AssetCategoryType curCategoryType;
		private bool isUGUITouched = false;
		private GameSceneId mCurSceneId = GameSceneId.MakeUp;

		protected override void OnRegister()
		{
			base.OnRegister();
			// A fresh list drops dress changes left from an earlier scene.
			dressController.changedDress = new List<string>();
			InitData();

			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

			// True starts the loading delay; InitCharacter dispatches false once the character is
			// ready.
			delayLoadLevelSignal.Dispatch(true);

			mMainCamera = Camera.main;
			// Fixed starting pose; OnUICategoryItemsCreateEvent later tweens the position and sets
			// the field of view per category.
			mMainCamera.transform.localPosition = new Vector3(-0.08f, 1.12f, 0.6f);
			mMainCamera.transform.localEulerAngles = new Vector3(5f, 180f, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			mMainCamera.fieldOfView = 30f;

			dragGestureSignal.AddListener(ProcessDragGesture);
			createUICategoryItemsSignal.AddListener(OnUICategoryItemsCreateEvent);
			categoryOverSignal.AddListener(CategoryOverEvent);
			createUICategorySignal.Dispatch(GameSceneId.MakeUp);
			// Recreated on each register, so categories finished in an earlier visit are not
			// carried over.
			gameData.listMakeupOverCategory = new List<AssetCategoryType>();
			GameObject nextButtonObj = GameObject.Find("Button_Next_Spa");
			// The two next buttons are mutually exclusive: on a first visit only Button_Next_TShow
			// shows, on later visits only Button_Next_Spa. Either is skipped if it is not found in
			// the scene.
			if(nextButtonObj != null)
			    nextButtonObj.SetActive(!recordStateModel.firstEnterScene(GameSceneId.MakeUp));

			nextButtonObj = GameObject.Find("Button_Next_TShow");
			if(nextButtonObj != null)
			    nextButtonObj.SetActive(recordStateModel.firstEnterScene(GameSceneId.MakeUp));
			StartCoroutine(InitCharacter());
			StartCoroutine(StartFlurryEvent());
            giftGoldMoveFinishSignal.AddListener(SceneTimesAdd);
		}

		/// <summary>
		/// Lets CategoryOverEvent ignore the first category-over event it receives.
		/// </summary>
		private bool isFirst = true;

		/// <summary>
		/// Gives each of the nine makeup categories a count of 5, a value of 35 and a complete
		/// state of false. Dictionary.Add throws on a duplicate key, so this may run only once per
		/// instance.
		/// </summary>
		private void InitData()
		{
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_EyeShadow, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyeline, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyebrow, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Cheek, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyecolor, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyelash, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Lipgloss, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Lipstick, 5);
			GameGenerateItemCount.Add(AssetCategoryType.Makeup_Painting, 5);

			GameGenerateItemValue.Add(AssetCategoryType.Makeup_EyeShadow, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyeline, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyebrow, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Cheek, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyecolor, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyelash, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Lipgloss, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Lipstick, 35);
			GameGenerateItemValue.Add(AssetCategoryType.Makeup_Painting, 35);

			ItemCompleteState.Add(AssetCategoryType.Makeup_EyeShadow, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Eyeline, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Eyebrow, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Cheek, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Eyecolor, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Eyelash, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Lipgloss, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Lipstick, false);
			ItemCompleteState.Add(AssetCategoryType.Makeup_Painting, false);
		}

		/// <summary>
		/// Losing focus reports an app close with the scene's current lock state; regaining focus
		/// does nothing here.
		/// </summary>
		private void OnApplicationFocus(bool focus)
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
		/// Polls once per frame until the scene transition finishes, then records entry and starts
		/// duration tracking, passing whether the scene is locked. For a locked scene it starts
		/// waitSceneUnlock by name, which is what lets StopCoroutine("waitSceneUnlock") in
		/// OnUnRegister stop it.
		/// </summary>
		IEnumerator StartFlurryEvent()
		{
			while(!mainController.SceneTransitionFinished)
				yield return new WaitForEndOfFrame();
			pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
			if(mainController.GetSceneIsLocked(mCurSceneId))
			{
				pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
				StartCoroutine("waitSceneUnlock");
			}else
			{
				pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
			}
		}
		
		/// <summary>
		/// Waits while getCurSceneLock is true, then tells the plugin manager that duration
		/// tracking changed. It ends early only through StopCoroutine in OnUnRegister.
		/// </summary>
		IEnumerator waitSceneUnlock()
		{
			while(mainController.getCurSceneLock)
				yield return new WaitForEndOfFrame();
			pluginManager.ChangeCurSceneDurationFlurry();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void OnUnRegister()
		{
			dressController.changedDress = new List<string>();
			mMainCamera = null;
			mCharacterTrans = null;
			characterAnimator.runtimeAnimatorController = null;
			targetAnimController = null;
			// Restores the scale, rotation and active state recorded in InitCharacter and shows
			// the glass renderers again, since the character object is held by dressController
			// rather than this scene.
			if (dressController.mCharacterTrans != null)
			{
				dressController.mCharacterTrans.localScale = mOriginCharacterLocalScale;
				dressController.mCharacterTrans.localEulerAngles = mOriginCharacterLocalRotate;
				HideTargetSkinnedMeshRenders(false);
				dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
			}
			gameData.SetSceneValue(GameSceneId.MakeUp, 0);
			recordStateModel.SetFirstEnteredScene(GameSceneId.MakeUp, false);
			// Clearing the seen-tip list lets each tool tip show again on the next visit.
			gameData.listTipCategoryDatas.Clear();
			categoryOverSignal.RemoveListener(CategoryOverEvent);
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			createUICategoryItemsSignal.RemoveListener(OnUICategoryItemsCreateEvent);
			gameData.lastSceneUICategoryData = null;
            giftGoldMoveFinishSignal.RemoveListener(SceneTimesAdd);
			// The lock state at exit chooses which end call is made; only the locked branch can
			// have a waitSceneUnlock coroutine running.
			if(mainController.GetSceneIsLocked(mCurSceneId))
			{
				StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
			}else
			{
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
			}
			foreach(var l in gameData.MakeupToolsRecordNameList)
			{
				Debug.LogWarning("XX " + l);
			}
			base.OnUnRegister();
		}

		/// <summary>
		/// Tweens the camera to the category's position over 0.3 seconds, sets its field of view at
		/// once, and takes the first listed asset category as current. Five categories show a tool
		/// tip and request a character animation until a drag marks the category in
		/// listTipCategoryDatas; after that, reselecting it dispatches nothing. Every other
		/// category hides the tip.
		/// </summary>
		private void OnUICategoryItemsCreateEvent(CocoUICategoryData pTargetData)
		{
			LeanTween.moveLocal(mMainCamera.gameObject, pTargetData.cameraPos, 0.3f).setEase (LeanTweenType.easeOutQuad);
			Camera.main.fieldOfView = pTargetData.cameraView;
			curCategoryType = pTargetData.assetCategoryTypes[0];
            if (characterController != null)
            {
                 characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
            }
			switch (curCategoryType)
			{
				case AssetCategoryType.Makeup_Eyeline:
				case AssetCategoryType.Makeup_EyeShadow:
				case AssetCategoryType.Makeup_Lipstick:
				case AssetCategoryType.Makeup_Lipgloss:
				case AssetCategoryType.Makeup_Cheek:
					if (!gameData.listTipCategoryDatas.Contains(curCategoryType))
					{
						showToolTipSignal.Dispatch(curCategoryType, true);
						gameData.isTipShow = true;
						if (characterController != null)
							requestAnimSignal.Dispatch(characterController.selfCharacterName, (int) CharacterLogicAnimaitonId.WhatCanHelpYou);
					}
					break;
				default:
					showToolTipSignal.Dispatch(curCategoryType, false);
					gameData.isTipShow = false;
					break;
			}
		}

		/// <summary>
		/// Nothing runs until InitCharacter sets the animator, or while a tip is shown. In the idle
		/// state, once the timer expires it moves 1 to 3 seconds ahead and, with a 40% chance, an
		/// after-makeup animation is requested. The first expiry after returning to idle only
		/// clears animChanged. Outside idle, one RandomChangeState request is sent, guarded by
		/// animChanged. Example: at Time.time 10 with the timer expired, the next check falls
		/// between 11 and 13.
		/// </summary>
		void Update()
		{
			if (characterAnimator == null)
			{
				return;
			}

			if(gameData.isTipShow )
				return ;
			if (characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == recordAnimIndex)
			{
				if (animDuration < Time.time)
				{
					animDuration = Time.time + UnityEngine.Random.Range(1f, 3f);
					if (animChanged)
					{
						animChanged = false;
					}
					else
					{
						if (UnityEngine.Random.value < 0.4f)
						{
							requestAnimSignal.Dispatch(characterController.selfCharacterName, (int) CharacterLogicAnimaitonId.AfterMakeUp);
						}
					}
				}
			}
			else
			{
				if(!animChanged)
				{
					animChanged = true;
					requestAnimSignal.Dispatch(characterController.selfCharacterName, (int) CharacterLogicAnimaitonId.RandomChangeState);
				}
			}

			// The key shortcuts below work only in the macOS editor: W logs IsProcessCloth and E
			// runs InitCharacter again.
			if (Application.platform != RuntimePlatform.OSXEditor)
				return;

			if (Input.GetKeyDown(KeyCode.W))
			{
					Debug.LogWarning("xxx " + characterController.IsProcessCloth);
			}

			if (Input.GetKeyDown(KeyCode.E))
			{
				StartCoroutine(InitCharacter());
			}
		}

		private void InitMakeupCategories()
		{

		}

		/// <summary>
		/// A drag that starts over UI, per mainController.IsUGUITouched, is ignored until it ends.
		/// A drag starting on the scene hides the tip and marks the current category as seen. Each
		/// update then turns the character about its Y axis by minus half the horizontal movement,
		/// unless it faces the camera. Example: DeltaMove.x of 20 rotates it by -10 degrees.
		/// </summary>
		private void ProcessDragGesture(DragGesture pDragGesture)
		{
			switch (pDragGesture.Phase)
			{
				case ContinuousGesturePhase.Started:
					isUGUITouched = mainController.IsUGUITouched;
					if (!isUGUITouched)
					{
						gameData.isTipShow = false;
						showToolTipSignal.Dispatch(AssetCategoryType.None, false);
						if (!gameData.listTipCategoryDatas.Contains(curCategoryType))
						{
							gameData.listTipCategoryDatas.Add(curCategoryType);
						}
					}
					break;
				case ContinuousGesturePhase.Updated:
					if (!isUGUITouched)
					{
                            if (!dressController.mCurCharacterController.IsFacingCamera)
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

		/// <summary>
		/// The original scale and rotation are captured before any change so OnUnRegister can
		/// restore them. The root and character are reset to the origin and turned toward the
		/// camera, and the animator gets targetAnimController. The loop yields one frame at a time
		/// until IsAllClothReady. The idle hash is read only after that, so Update compares against
		/// the state the character is in once dressed.
		/// </summary>
		IEnumerator InitCharacter()
		{
			characterController = dressController.CreateMainCharacter(true);
			mCharacterTrans = characterController.mCharacterTrans;
			mOriginCharacterLocalScale = mCharacterTrans.localScale;
			mOriginCharacterLocalRotate = mCharacterTrans.localEulerAngles;
			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
			mCharacterTrans.localPosition = Vector3.zero;
			characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;
			while (!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}
			if (dressController.mCharacterTrans != null)
			{
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive(true);
				mSkinnedMeshRenders = dressController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
			}
			HideTargetSkinnedMeshRenders(true);
			recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);
			delayLoadLevelSignal.Dispatch(false);
		}

		/// <summary>
		/// True hides and false shows each renderer whose name contains "glass" (case-sensitive);
		/// null entries are skipped. It reads the array collected in InitCharacter.
		/// </summary>
		private void HideTargetSkinnedMeshRenders(bool pStatus)
		{
			for (int i = 0; i < mSkinnedMeshRenders.Length; i++)
			{
				if (mSkinnedMeshRenders[i] != null)
				{
					if (mSkinnedMeshRenders[i].name.Contains("glass"))
					{
						mSkinnedMeshRenders[i].gameObject.SetActive(!pStatus);
					}
				}
			}
		}

		/// <summary>
		/// The first event after registration is dropped through isFirst; later categories are
		/// added to listMakeupOverCategory at most once each.
		/// </summary>
		private void CategoryOverEvent(AssetCategoryType pTargetCategory)
		{
			if (isFirst)
			{
				isFirst = false;
				return;
			}
			if (gameData.listMakeupOverCategory.Contains(pTargetCategory))
			{
				return;
			}
			gameData.listMakeupOverCategory.Add(pTargetCategory);
		}

        /// <summary>
        /// Each finished gift-gold move counts one more makeup scene time in the record model.
        /// </summary>
        private void SceneTimesAdd()
        {
            gameRecord.makeupSceneTimes += 1;
        }

	}
}
