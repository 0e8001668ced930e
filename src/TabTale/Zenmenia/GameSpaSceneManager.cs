using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using Object = UnityEngine.Object;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
    public class GameSpaSceneManager : GameView
    {
        //相机
        private Camera mMainCamera;

        //角色
        private Transform mCharacterTrans;
        private GameCharacterController characterController { get; set; }

        public RuntimeAnimatorController targetAnimController;
        private Animator characterAnimator;
        private int recordAnimIndex;
        private bool animChanged;
        private float animDuration;
        private string categoryStr;
        private bool characterActiveStatus;
        private bool initMakeupTargetCharacter = false;
        private AssetCategoryType targetCategoryType;

        //特效
        public GameObject categoryOverEffectPrefab;


        //挤点按钮
        public GameObject targetCategoryGridObj;

        public GameObject nozzle;

        public GameObject nextButton;

        //以下3行用来判断手势拖的是模型还是花洒
        private bool isUGUITouched;
        private bool isDragCharacter;
        private GameObject dragHitObj;

        private int spaStarCount = 5;//生成星星的数量
        private int spaStarScore = 13;
        private  GameSceneId mCurSceneId = GameSceneId.Spa;

        #region inject
        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public CreateUICategorySignal createUICategorySignal { get; set; }
        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
        [Inject]
        public CreateUICategoryItemsSignal createUICategoryItemsSignal { get; set; }

        [Inject]
        public GameSpaSetupSignal spaSetupSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameMakeupController makeupController { get; set; }

        [Inject]
        public MoveModelByPosSignal moveModelSignal { get; set; }

        [Inject]
        public SpaCategoryOverSignal spaCategoryOverSignal { get; set; }

        [Inject]
        public CocoMakeupPaintKit makeupPaintKit{ get;	set;}//eye

        [Inject]//RequestPlayAnimSignal
        public RequestPlayAnimSignal requestAnimSignal {get;set;}

        [Inject]
        public GameDesignFaceliftSignal designFaceSignal {get;set;}

        [Inject]
        public GameDesignSkinColorByTextureSignal designSkinSignal {get;set;}

        [Inject]
        public GenerateStarSingal mGenerateStarSignal {get;set;}

        [Inject]
        public UICategoryButtonSelectSignal buttonSelectSignal { get; set; }

        [Inject]
        public CocoUICategoryData selfCategoryData { get; set; }

        [Inject]
        public ShowOrHideToolTipSignal showToolTipSignal { get; set; }

		[Inject]
		public SoundManager soundManager{ get;	set;}

        [Inject]
        public GamePluginManager pluginManager{ get;	set;}

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic,SoundLayer.Music,true);
            delayLoadLevelSignal.Dispatch(true);                 

            spaCategoryOverSignal.AddListener(CategoryOverEvent);
            createUICategoryItemsSignal.AddListener(OnUICategoryItemsCreateEvent);

            if (null != dressController.mCharacterTrans)
            {
                characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
                dressController.mCharacterTrans.gameObject.SetActive(false);
            }

            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = new Vector3(0.026f, 1.1f, -0.67f);
            mMainCamera.transform.localEulerAngles = new Vector3(5, 0, 0);
            mMainCamera.transform.localScale = Vector3.one;

			createUICategorySignal.Dispatch(GameSceneId.Spa);
            gameData.InitSpaToolsData();
			gameData.SPAScore = 0;
            dragGestureSignal.AddListener(ProcessDragGesture);
            StartCoroutine(CreateCharacter());
            StartCoroutine(StartFlurryEvent());

            //记录创建的类别
            buttonSelectSignal.AddListener(GetCurrentCategory);
            nextButton.SetActive(false);
        }

        /// <summary>
        /// 获取当前的类别
        /// </summary>
        /// <param name="pCategoryData"></param>
        private void GetCurrentCategory(CocoUICategoryData pCategoryData)
        {

            targetCategoryType = pCategoryData.assetCategoryTypes[0];
        }
       


        IEnumerator waitSceneUnlock()
        {
            while(true)
            {
                while(mainController.getCurSceneLock)
                {
                    yield return new WaitForEndOfFrame();
                }
                pluginManager.ChangeCurSceneDurationFlurry();
                yield break;
            }
        }
        protected override void OnUnRegister()
        {
            characterAnimator = null;
            targetAnimController = null;
            dragHitObj = null;
            categoryOverEffectPrefab = null;
            createUICategoryItemsSignal.RemoveListener(OnUICategoryItemsCreateEvent);
			spaCategoryOverSignal.RemoveListener (CategoryOverEvent);
            dragGestureSignal.RemoveListener(ProcessDragGesture);


            gameData.lastSceneUICategoryData = null;
            makeupController.Clean();
            dressController.mCurCharacterController = dressController.mCharacterController;
            dressController.RemoveCharacterController(characterController.selfCharacterName);

            if (null != dressController.mCharacterTrans)
            {
                dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
            }

            if(mainController.GetSceneIsLocked(mCurSceneId))
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId,true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId,false);
            }
            gameData.SetSceneValue(GameSceneId.Spa,0);
            //删除记录创建的类别
            buttonSelectSignal.RemoveListener(GetCurrentCategory);
            base.OnUnRegister();
        }
        void Update()
        {
            if (characterAnimator == null) { return; }
            if(gameData.isTipShow){return;}
            if (characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == recordAnimIndex)
            {
                if (animDuration < Time.time)
                {
                    animDuration = Time.time + UnityEngine.Random.Range(1f,3f);
                    if (animChanged)
                    {
                        animChanged = false;
                    }
                    else
                    {
                        if(!gameData.spaDropItemInUse && UnityEngine.Random.value < 0.4f)
                        {
                            #if UNITY_EDITOR
                            Debug.LogWarning("request animation diandianshouyi");
                            #endif
                            requestAnimSignal.Dispatch(characterController.selfCharacterName,2);
                        }
                    }
                }
            }
            else
            {
                if (!animChanged)
                {                    
                    animChanged = true;
                    #if UNITY_EDITOR
                    Debug.LogWarning("request animation blink");
                    #endif
                    requestAnimSignal.Dispatch(characterController.selfCharacterName,-1);
                }
            }
            if (Application.platform != RuntimePlatform.OSXEditor){return;}
            if (Input.GetMouseButtonDown(0)){return;}
            if (Input.GetKeyDown(KeyCode.E))
            {                
                var lDressInfos = gameData.GameDesignDressInfos(GameCharacterTypes.Ada);
                foreach (var lDressName in lDressInfos)
                {
                    var dataTags = itemConfigModel.GetAssetDataTags(lDressName);
                    foreach (var tag in dataTags)
                    {
                        Debug.LogWarning(lDressName + " --- " + tag);
                    }
                }
                                
                requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName,5);
            }
            if(Input.GetKeyDown(KeyCode.W))
                {

                    makeupPaintKit = makeupController.mMainMakeupKit;
                    Texture2D tex_1 =Resources.Load("Spa/pimple_002",typeof(Texture))as Texture2D;
                    Texture2D tex_2 =Resources.Load("brush/brush",typeof(Texture))as Texture2D;

                    makeupPaintKit.IsEraseMode = false;
                    makeupPaintKit.CurrentStepType = MakeupStepType.PimpleSwab;
                    makeupPaintKit.SetCurrentCanvasLayer(MakeupCanvasLayer.Mark);

                    makeupPaintKit.CurrentBrush = new CocoMakeupBrush(tex_1);
                    makeupPaintKit.CurrentPaintMask = new CocoMakeupMask(tex_1);
                    makeupPaintKit.CurrentPattern = new CocoMakeupPattern(tex_1,CocoMakeupPattern.FillMode.BrushArea);
                    makeupPaintKit.CurrentBrush.Size = 32;
                }
                if(Input.GetKeyDown(KeyCode.R))
                {

                    makeupPaintKit = makeupController.mMainMakeupKit;
                    Texture2D tex_1 =Resources.Load("Spa/pimple_003",typeof(Texture))as Texture2D;
                    Texture2D tex_2 =Resources.Load("brush/brush",typeof(Texture))as Texture2D;

                    makeupPaintKit.IsEraseMode = false;
                    makeupPaintKit.CurrentStepType = MakeupStepType.LipGloss;
                    makeupPaintKit.SetCurrentCanvasLayer(MakeupCanvasLayer.LipsArea1);

                    makeupPaintKit.CurrentBrush = new CocoMakeupBrush(tex_1);
                    makeupPaintKit.CurrentPaintMask = new CocoMakeupMask(tex_1);
                    makeupPaintKit.CurrentPattern = new CocoMakeupPattern(tex_1,CocoMakeupPattern.FillMode.BrushArea);
                    makeupPaintKit.CurrentBrush.Size = 32;
                }
        }

        /// <summary>
        /// 处理拖拽手势
        /// </summary>
        /// <param name="pDragGesture"></param>
        void ProcessDragGesture(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
				isUGUITouched = mainController.IsUGUITouched;
				if (!isUGUITouched) {
                    dragHitObj = RayCastHitObj(pDragGesture.Position);
                    Debug.Log(dragHitObj + " " + mCharacterTrans.gameObject);
						isDragCharacter = (dragHitObj == null || dragHitObj == mCharacterTrans.gameObject);
						if (!isDragCharacter) {
							nozzle.transform.localEulerAngles = new Vector3 (0f, -17.94022f, 0f);
						} else {
							showToolTipSignal.Dispatch(targetCategoryType,false);
						}
					}
                    break;
                case ContinuousGesturePhase.Updated:
				if (!isUGUITouched) {
					if (isDragCharacter) {
						if (!characterController.IsFacingCamera && !gameData.spaDropItemInUse) {
							mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x * 0.5f, 0f);
						}
					} else {
						moveModelSignal.Dispatch (dragHitObj, pDragGesture.Position);
					}
				}
                    break;
                case ContinuousGesturePhase.Ended:
				if (!isDragCharacter) {
					moveModelSignal.Dispatch (dragHitObj, Vector3.back);
					nozzle.transform.localEulerAngles = Vector3.zero;
				}
                    isUGUITouched = false;
                    dragHitObj = null;
                    isDragCharacter = false;
                    break;
            }
        }

        /// <summary>
        /// 获取屏幕碰撞对象
        /// </summary>
        /// <param name="pScreenPos"></param>
        /// <returns></returns>
        GameObject RayCastHitObj(Vector3 pScreenPos)
        {
            Ray ray = mMainCamera.ScreenPointToRay(pScreenPos);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                return hitInfo.transform.gameObject;
            }
            return null;
        }

        private void OnApplicationFocus(bool focus)
    	{
    		if(!focus)
            {
                pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId),mCurSceneId);
            }
    	}
        private void OnApplicationQuit()
    	{
            pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(mCurSceneId),mCurSceneId);
    	}
        IEnumerator StartFlurryEvent()
        {
            while(true)
            {
                while(!mainController.SceneTransitionFinished)
                {
                    yield return new WaitForEndOfFrame();
                }
                pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(mCurSceneId),mCurSceneId);
                if(mainController.GetSceneIsLocked(mCurSceneId))
                {
                    pluginManager.RecordSceneEnteredFlurry(mCurSceneId,true);
                    pluginManager.StartCurSceneDurationFlurry(mCurSceneId,true);
                    StartCoroutine("waitSceneUnlock");
                }
                else
                {
                    pluginManager.RecordSceneEnteredFlurry(mCurSceneId,false);
                    pluginManager.StartCurSceneDurationFlurry(mCurSceneId,false);
                }
                yield break;
            }
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <returns></returns>
        IEnumerator CreateCharacter()
        {
            characterController = dressController.CreateNewCharaterTrans("Stooge_0",DressPersonType.coco,0);
            dressController.mCurCharacterController = characterController;
            mCharacterTrans = characterController.transform;
                characterController.RequestNewClothByDesign("model_basic_001_body_001");
                characterController.RequestNewClothByDesign("model_basic_001_head_001");
                characterController.RequestNewClothByDesign("model_makeup_001_eyecolor_001");
                characterController.RequestNewClothByDesign("model_makeup_001_eyebrow_001");
                characterController.RequestNewClothByDesign("model_makeup_001_eyelash_001");
                characterController.RequestNewClothByDesign("model_basic_001_eyeshadow_001");
                characterController.RequestNewClothByDesign("towel_towel_item");

            characterController.MakeCharacterFaceToCamera(mMainCamera.transform, mCharacterTrans);

            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimController;

            while (true)
            {
                if (characterController.IsAllClothReady)
                {
                    gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);
                    var capsuleCollider = mCharacterTrans.GetComponent<CapsuleCollider>();
                    if(capsuleCollider != null)
                    {
                        capsuleCollider.radius = 0.11f;
                        capsuleCollider.enabled = false;
                    }
                    spaSetupSignal.Dispatch(mCharacterTrans);
                    recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
                    yield return new WaitForSeconds(0.5f);
                    if(capsuleCollider != null)
                        capsuleCollider.enabled = true;
                    delayLoadLevelSignal.Dispatch(false);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// 处理护理完成
        /// </summary>
        /// <param name="pTargetCategoryType"></param>
        void CategoryOverEvent(AssetCategoryType pTargetCategoryType)
        {
            if (pTargetCategoryType == AssetCategoryType.Spa_Dry)
            {
                Object.Instantiate(categoryOverEffectPrefab);
				return;
            }
			Object.Instantiate(categoryOverEffectPrefab);
			List<AssetCategoryType> lastHideCategories = new List<AssetCategoryType>();
			float gridDirection = 1f;

			switch (pTargetCategoryType) {
			case AssetCategoryType.Spa_Cleanser:
			case AssetCategoryType.Spa_Mask:
			case AssetCategoryType.Spa_Nosestrip:
				gridDirection = -1f;
				break;
			case AssetCategoryType.Spa_Pimple:
				gridDirection = -1f;
				lastHideCategories.Add (AssetCategoryType.Spa_PimpleSwab);
				break;
			case AssetCategoryType.Spa_PimpleSwab:
				gridDirection = -1f;
				lastHideCategories.Add (AssetCategoryType.Spa_Pimple);
				break;
			}

			LeanTween.moveLocalY (targetCategoryGridObj, 176 * gridDirection, 0.2f).setEase (LeanTweenType.easeOutQuad);
			if (gameData.listSpaOverCategory.Contains (pTargetCategoryType)) {
				return;
			}
			mGenerateStarSignal.Dispatch (spaStarCount, spaStarScore);
			foreach (AssetCategoryType tmpCategoryType in lastHideCategories) {
				gameData.listSpaOverCategory.Add (tmpCategoryType);
			}
			gameData.SPAScore += 300;
			gameData.SPAScore = Mathf.Clamp (gameData.SPAScore, 0, 2400);
			gameData.listSpaOverCategory.Add (pTargetCategoryType);
        }

        void OnUICategoryItemsCreateEvent(CocoUICategoryData pTargetData)
        {
        }
    }
    public class SpaCategoryOverSignal : Signal<AssetCategoryType>
    { }

}
