/*
 * Drives one clothing item button in the dressup item list. Init stores the item's asset data,
 * works out whether it is locked or offered through a rewarded video, and requests its icon.
 * InitIcon then builds the sprite and, where needed, a tinted material copy, marks the button
 * selected if the character already wears the item, and reports that the item has finished
 * initialising. A click on a locked item either requests a rewarded ad or opens the mini store. A
 * click on an unlocked item takes it off or puts it on, and the first wear of each asset
 * dispatches stars. A reward result records the unlock and asks every button to recompute its lock
 * state.
 */
using UnityEngine;
using TabTale;
using TabTale.Publishing;
using TabTale.StoreManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    public class GameDressupItemView : GameView, IPointerClickHandler
    {
        [Inject]
        public CocoAssetData clothAssetData { set; get; }

        #region Signal

        [Inject]
        public InitUICategoryItemButtonSignal dressupItemInitSignal { set; get; }

        [Inject]
        public GamePlayerDressController dressController { set; get; }

        [Inject]
        public RequestAssetIconSignal requestIconSignal { set; get; }

        [Inject]
        public ResultAssetIconSignal resultIconSignal { set; get; }

        [Inject]
        public UIItemInitFinishedSignal itemInitFinishedSignal { set; get; }

        [Inject]
        public InventoryStateModel inventoryStateModel { set; get; }

        [Inject]
        public GameShowMiniStoreSignal showMiniStoreSignal { set; get; }

        [Inject]
        public GameData gameData { set; get; }

        [Inject]
        public IRewardedAds rewardedAds { set; get; }

        [Inject]
        public UICategoryItemButtonSelectSignal buttonSelectSignal { set; get; }

        [Inject]
        public RequestRefreshButtonRvSignal refreshRvSignal { set; get; }

        [Inject]
        public RequestRewardedAdsSignal requestRvSignal { set; get; }

        [Inject]
        public RewardedAdResultSignal rewardAdResultSignal { set; get; }

        [Inject]
        public DressAniPlaySignal dressAniPlaySignal { set; get; }
        //生成星星接口
        [Inject]
        public GenerateStarSingal mGenerateStarSignal { set; get; }

        [Inject]
        public GameRecordStateModel recordStateModel { set; get; }

        [Inject]
        public SoundManager soundManager { set; get; }

        [Inject]
        public GamePluginManager pluginManager { set; get; }
        #endregion

        #region Data

        /// <summary>
        /// Store product whose ownership unlocks every lockDefault item on this button; set per
        /// button in the inspector.
        /// </summary>
        public GameProductId targetProductId = GameProductId.AllItems;

        /// <summary>
        /// Star count and total score sent to GenerateStarSingal on an item's first wear;
        /// OnPointerClick sets them from dressSceneTimes before dispatch.
        /// </summary>
        private int goldCount = 5,
                    goldScore = 25;

        public GameObject mLockekObj;//锁的的图标
        public GameObject mGetFreeObj;//rv图标
        /// <summary>
        /// Set only by InitLoackStatus; every click branches on it.
        /// </summary>
        private bool mIsUnlocked = false;//是否解锁了
        public GameObject mSelectObj;//选中标签
        public Image mTargetImage;
        private bool mIsSelect = false;//当前按钮是否被选中
        /// <summary>
        /// Only meaningful while locked; decides between requesting an ad and opening the mini
        /// store.
        /// </summary>
        private bool mIsRvReady = false;//当前这个按钮如果没解锁 rv是否准备好
        public bool isNeverLock = false; //是否直接解锁 不受当前解锁条件限制


        //==================点击rv所需变量==========
        public Material targetMaterial;

        /// <summary>
        /// Optional effect prefab spawned on the button after a successful reward.
        /// </summary>
        public GameObject getFreeEffect;
        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();
            //为按钮增加监听器
            dressupItemInitSignal.AddListener(Init);
            resultIconSignal.AddListener(InitIcon);
            buttonSelectSignal.AddListener(ItemButtonSelectEvent);
            // Any RV refresh dispatch, including the one this class sends after an ad result,
            // makes every registered item button recompute its lock and RV icons.
            refreshRvSignal.AddListener(InitLoackStatus);
            //锁的的图标初始化为false
            mLockekObj.SetActive(false);
            // Both icons stay hidden until InitLoackStatus decides which, if either, to show.
            mGetFreeObj.SetActive(false);
            //选中符号
            mSelectObj.SetActive(mIsSelect);


        }

        protected override void OnUnRegister()
        {
            getFreeEffect = null;
            itemInitFinishedSignal.Dispatch(clothAssetData.targetCategoryType);
            dressupItemInitSignal.RemoveListener(Init);
            resultIconSignal.RemoveListener(InitIcon);
            buttonSelectSignal.RemoveListener(ItemButtonSelectEvent);
            refreshRvSignal.RemoveListener(InitLoackStatus);
            // The reward listener is added per RV click and normally removed when its result
            // arrives; removing it here also covers an ad whose result has not come back yet.
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
            base.OnUnRegister();
        }

        /// <summary>
        /// UI按钮下的 服饰按钮被点击事件
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);

            //如果当前按钮没有解锁的话
            if (!mIsUnlocked)
            {
                //如果入口检测rv是有效的
                if (mIsRvReady)
                {
                    // Records the RV click by category and index before the ad is requested.
                    pluginManager.ButtonRvClickedRecord(clothAssetData.targetCategoryType, clothAssetData.targetIndex);
                    // Listening starts only when an ad is actually requested; RewardResultEvent
                    // removes the listener again.
                    rewardAdResultSignal.AddListener(RewardResultEvent);
                    // The request carries this item's asset id, which RewardResultEvent matches
                    // the returned data's key against.
                    requestRvSignal.Dispatch(new GameElementData(GameElementType.Item, clothAssetData.targetAssetId, 0));
                    return;
                }
                else
                {
                    showMiniStoreSignal.Dispatch(false);
                }
            }
            else
            {
                if (mIsSelect)
                {
                    // Clicking the item that is already selected takes it off instead of wearing
                    // it again.
                    dressController.mCurCharacterController.RemoveClothByClothAssetData(clothAssetData, true);
                }
                else
                {
                    dressController.mCurCharacterController.MakeCharacterFaceToCamera(UnityEngine.Camera.main.transform, null);
                    dressController.mCurCharacterController.RequestNewClothByClothAssetData(clothAssetData, true);
                    dressAniPlaySignal.Dispatch(dressController.currentCategory);

                    // changedDress lives on the dress controller, so stars are given only the
                    // first time each asset id is worn, whichever button does it.
                    if (!dressController.changedDress.Contains(clothAssetData.targetAssetId))
                    {//因为游戏需要，只能放这里做生成星星判断了
                        // Picks star count and score from how often the dress scene has been
                        // visited. For example, on visit 2 a lockDefault item gives 7 stars worth
                        // 25 in total. A free item on that visit gives a score of 13 with the
                        // count still at its default of 5. Visit counts of 0 or above 3 fall to
                        // the default case.
                        switch (recordStateModel.dressSceneTimes)
                        {
                            case 1:
                                goldScore = 35;
                                if (clothAssetData.lockDefault)
                                {
                                    goldCount = 7;
                                }
                                break;
                            case 2:
                                goldScore = 13;
                                if (clothAssetData.lockDefault)
                                {
                                    goldScore = 25;
                                    goldCount = 7;
                                }
                                break;
                            case 3:
                                goldScore = 10;
                                if (clothAssetData.lockDefault)
                                {
                                    goldScore = 20;
                                    goldCount = 7;
                                }
                                break;
                            default:
                                goldScore = 5;
                                if (clothAssetData.lockDefault)
                                {
                                    goldScore = 18;
                                    goldCount = 7;
                                }
                                break;
                        }
                        // The star view splits the score across the stars: 7 stars for 25 gives
                        // six stars of 4 and one of 1.
                        mGenerateStarSignal.Dispatch(goldCount, goldScore);
                        dressController.changedDress.Add(clothAssetData.targetAssetId);
                    }

                    // Each category is recorded once, the first time any item in it is worn.
                    if (!dressController.changedCategory.Contains(dressController.currentCategory))
                    {
                        dressController.changedCategory.Add(dressController.currentCategory);
                    }
                    Debug.Log(dressController.changedCategory.Count);


                }
            }
        }

        #region PrivateMethod

        /// <summary>
        /// 服饰按钮数据初始化（从管理器中）
        /// </summary>
        /// <param name="pTargetData"></param>
        private void Init(CocoAssetData pTargetData)
        {
            // Overwrites the injected asset data with the one dispatched for this button.
            clothAssetData = pTargetData;
            //设置按钮icon
            InitLoackStatus();
            //请求ICON
            requestIconSignal.Dispatch(clothAssetData);
            // The listener removes itself, so only the first init dispatch after registration is
            // applied.
            dressupItemInitSignal.RemoveListener(Init);
        }

        /// <summary>
        /// 初始化按钮
        /// </summary>
        /// <param name="pData"></param>
        private void InitIcon(CocoAssetData pData)
        {
            // Icon results are broadcast to every item button; each one keeps only the result for
            // its own asset id.
            if (pData.targetAssetId != clothAssetData.targetAssetId)
                return;

            Sprite iconSprite = new Sprite();
            // Only the first texture in targetIcons is used.
            Texture2D iconTexture = pData.targetIcons[0];

            // The sprite covers the whole texture with its pivot at the bottom-left corner.
            iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0, 0));

            mTargetImage.sprite = iconSprite;
            // Resizes the Image to the sprite's pixel size, so icon size follows the texture.
            mTargetImage.SetNativeSize();

            // Tinting is applied only to items whose colour type is not Normal, and only when a
            // material is assigned.
            if (clothAssetData.targetColorType != ClothColorType.Normal && targetMaterial != null)
            {
                // Instantiate makes a per-button copy of the material, so setting its colour does
                // not change the shared material asset or other buttons.
                Material mat = Instantiate(targetMaterial);
                mTargetImage.material = mat;
                mat.mainTexture = iconSprite.texture;
                Color targetColor = dressController.GetTargetColorByColorType(clothAssetData.targetColorType);
                // Shaders exposing "_Discolor" get the tint there; any other shader gets it on
                // "_Color".
                if (mat.HasProperty("_Discolor"))
                {
                    mat.SetColor("_Discolor", targetColor);
                }
                else
                {
                    mat.SetColor("_Color", targetColor);
                }
            }
            // Selection state is set only after the icon arrives; in this file that is its only
            // call.
            InitButtonSelectStatus();
            itemInitFinishedSignal.Dispatch(clothAssetData.targetCategoryType);
            // After the first matching icon result, later ones are ignored by this button.
            resultIconSignal.RemoveListener(InitIcon);
        }

        /// <summary>
        /// 初始化按钮选择的状态
        /// </summary>
        private void InitButtonSelectStatus()
        {
            if (dressController.mCurCharacterController == null)
                return;

            CocoAssetData wornData = dressController.mCurCharacterController.GetDressupStatusRef(clothAssetData.targetCategoryType);

            // If nothing is worn in this category, mIsSelect and the selection marker are left as
            // they are.
            if (wornData == null)
                return;

            // Selected when the worn item's asset id equals this button's asset id.
            mIsSelect = dressController.mCurCharacterController.GetDressupStatusRef(clothAssetData.targetCategoryType).targetAssetId == this.clothAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
        }

        private void InitLoackStatus()
        {
            // Never-locked buttons skip the checks entirely, so mIsRvReady stays false and both
            // icons stay as OnRegister left them.
            if (isNeverLock)
            {
                mIsUnlocked = true;
                return;
            }

            //判断是否直接解锁
            string tempIdentifier = gameData.GetProductBundleIdentifier(targetProductId);

            // The item counts as unlocked if any one of these holds: it is not lockDefault, the
            // product is owned, gameData has RV button data for this asset id, or it is a default
            // dress.
            mIsUnlocked = !clothAssetData.lockDefault || inventoryStateModel.HasItem(tempIdentifier) || gameData.GetExistRvButtonData(clothAssetData.targetAssetId) || gameData.IsDefaultDress(clothAssetData.targetAssetId);
            //如果没有解锁
            if (!mIsUnlocked)
            {
                //判断rv是否可用
                mIsRvReady = recordStateModel.CanShowAds;

                if (mIsRvReady)
                {
                    mIsRvReady = rewardedAds.IsAdReady();
                    //检测标签页面是不是需要rv不准回退连接
                    if ((transform.parent.GetSiblingIndex() + 1) % 3 == 0)
                    {
                        mIsRvReady = false;
                    }

                    string noAdBundleId = gameData.GetProductBundleIdentifier(GameProductId.NoAds);
                    // Owning the NoAds product turns off RV unlocking for every item.
                    if (inventoryStateModel.HasItem(noAdBundleId))
                    {
                        mIsRvReady = false;
                    }
                }//rv时间判断END

				// Availability is recorded each time this runs with RV ready, and that includes
				// every refresh.
				if (mIsRvReady)
				{
					pluginManager.ButtonRvAvailableRecord(clothAssetData.targetCategoryType, clothAssetData.targetIndex);
				}

                // A locked item shows exactly one icon: the RV icon when an ad can be offered,
                // otherwise the lock.
                mLockekObj.SetActive(!mIsRvReady);
                mGetFreeObj.SetActive(mIsRvReady);
            }
            else
            {
                mLockekObj.SetActive(false);
                mGetFreeObj.SetActive(false);
            }
        }

        #endregion

        #region SignalEvent

        /// <summary>
        /// 回调结果检测
        /// </summary>
        /// <param name="pResult"></param>
        /// <param name="pData"></param>
        private void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // Results for other assets are ignored, and this listener stays attached until its own
            // result arrives.
            if (pData.key != clothAssetData.targetAssetId)
                return;
            if (pResult)
            {
                if (getFreeEffect != null)
                {
                    var effectObj=Instantiate(getFreeEffect);
                    // The effect is made a child of the button and placed at its centre with no
                    // rotation.
                    effectObj.transform.SetParent(transform);
                    effectObj.transform.localPosition = Vector3.zero;
                    effectObj.transform.localEulerAngles = Vector3.zero;
                    effectObj.transform.localScale = new Vector3(160, 130, 1);

                }
                // Records the asset so that the next InitLoackStatus finds it unlocked through
                // GetExistRvButtonData.
                gameData.AddRvGetButtonDatas(clothAssetData.targetAssetId);
            }

            // The refresh goes out on success and failure alike, so every button re-evaluates ad
            // availability after any ad attempt.
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        private void ItemButtonSelectEvent(CocoAssetData pTargetData)
        {
            // Selection signals for other categories leave this button untouched; within its own
            // category, exactly the matching asset id is marked.
            if (pTargetData.targetCategoryType != clothAssetData.targetCategoryType)
                return;

            mIsSelect = pTargetData.targetAssetId == this.clothAssetData.targetAssetId;

            mSelectObj.SetActive(mIsSelect);
        }

        #endregion
    }

}
