/*
 * Drives one makeup item button in a category list: whether it is locked, how it offers a rewarded
 * ad, how it shows selection, and what a click puts on or takes off the current character. Setup
 * runs on signals in order. Init receives the asset data, works out the lock state and asks for
 * the icon. InitIcon places the icon, reads the worn state and reports that this item has finished
 * initialising. A click on a locked item opens the mini store or requests a rewarded ad. A click
 * on an unlocked item takes it off if it is selected; otherwise it awards stars the first time the
 * asset is worn, moves the camera and asks the character to wear it.
 */
using System;
using strange.extensions.signal.impl;
using TabTale;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TabTale.Publishing;
namespace TabTale.Zenmenia
{
    public class GameMakeupWearItemView : GameView, IPointerClickHandler
    {
        /// <summary>
        /// The bundle id of this product is checked in InitLoackStatus; owning it unlocks the item
        /// even when lockDefault is set.
        /// </summary>
        public GameProductId targetProductId = GameProductId.AllItems;
        public GameObject mLockekObj;
        public GameObject mGetFreeObj;
        public GameObject mSelectObj;
        public Image mTargetImage;
        
        [Inject] public CocoAssetData makeupAssetData { get; set; }
        [Inject] public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }
        [Inject] public GamePlayerDressController dressController { get; set; }
        [Inject] public RequestAssetIconSignal requestIconSignal { get; set; }
        [Inject] public ResultAssetIconSignal resultIconSignal { get; set; }
        [Inject] public UIItemInitFinishedSignal itemInitFinishedSignal { get; set; }
        [Inject] public InventoryStateModel inventoryStateModel { get; set; }
        [Inject] public IRewardedAds rewardedAds { get; set; }
        [Inject] public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }
        [Inject] public GameData gameData { get; set; }
        [Inject] public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }
        [Inject] public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
        [Inject] public RequestRewardedAdsSignal requestRvSignal { get; set; }
        [Inject] public RewardedAdResultSignal rewardAdResultSignal { get; set; }
        [Inject] public SpaCategoryOverSignal categoryOverSignal { get; set; }
        [Inject] public SoundManager soundManager { get; set; }
        [Inject] public GamePluginManager pluginManager { get; set; }
        [Inject] public GameRecordStateModel gameRecord { get; set; }
        
  
        [Inject] public GenerateStarSingal mGenerateStarSingal { get; set; }
        
        /// <summary>
        /// Both tables are indexed through gameRecord.makeupSceneTimes: 1, 2 and 3 pick entries 0
        /// to 2, and any other value, including 0, picks entry 3. rvStarValues is used for
        /// lockDefault items and starValues for the rest.
        /// </summary>
        int[] starValues = new int[] { 35, 13, 10, 5 };
        int[] rvStarValues = new int[] { 35, 25, 20, 18 };

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        
        /// <summary>
        /// mIsUnlocked and mIsRvReady are recomputed only by InitLoackStatus; mIsSelect is set by
        /// InitButtonSelectStatus and ItemButtonSelectedEvent.
        /// </summary>
        private bool mIsUnlocked = false;
        private bool mIsRvReady = false;
        private bool mIsSelect = false;
       
        /// <summary>
        /// Prefab spawned under this item after a successful rewarded ad; no effect is shown while
        /// it is null.
        /// </summary>
        public GameObject getFreeEffect = null;

        #region override Unity Element

        protected override void OnRegister()
        {
            base.OnRegister();

            // Each of these signals is shared by every item view, so every handler first checks
            // that the payload belongs to this item or its category.
            makeupItemInitSignal.AddListener(Init);
            resultIconSignal.AddListener(InitIcon);
            itemSelectSignal.AddListener(ItemButtonSelectedEvent);
            refreshRvSignal.AddListener(InitLoackStatus);

            // All three indicators start hidden; InitLoackStatus and the selection handlers turn
            // on the right one later.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            mSelectObj.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            getFreeEffect = null;
            // Finished is also reported here, so a view removed before its icon arrives still
            // reports its category.
            itemInitFinishedSignal.Dispatch(makeupAssetData.targetCategoryType);
            makeupItemInitSignal.RemoveListener(Init);
            resultIconSignal.RemoveListener(InitIcon);
            itemSelectSignal.RemoveListener(ItemButtonSelectedEvent);
            refreshRvSignal.RemoveListener(InitLoackStatus);
            // Removes a result listener left over from an ad request that had no answer before
            // teardown.
            rewardAdResultSignal.RemoveListener(RewardResultEvent);

            base.OnUnRegister();
        }

        #endregion

        #region override ItemView Methods

        public void OnPointerClick(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);

            if (mIsUnlocked == false)
            {
                if (mIsRvReady == false)
                {
                    // Locked, and no rewarded ad can be offered: the mini store opens instead.
                    showMiniStoreSignal.Dispatch(false);
                }
                else
                {
                    pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                    // The listener is added before the request so the result is caught even if it
                    // comes back during Dispatch; RewardResultEvent removes it again.
                    rewardAdResultSignal.AddListener(RewardResultEvent);
                    requestRvSignal.Dispatch(new GameElementData(GameElementType.Item, makeupAssetData.targetAssetId, 0));
                }
                return;
            }
            // A click on the item already worn takes it off the character.
            if (mIsSelect == true)
            {
                dressController.mCurCharacterController.RemoveClothByClothAssetData(makeupAssetData);
            }
            else
            {
                var addStarCount = 0;
                // changedDress holds the asset ids that have already paid out, so stars are given
                // only the first time each asset is put on. Example: on the third makeup scene, a
                // first click on a plain item gives starValues[2] = 10, and a later click gives
                // nothing.
                if (!dressController.changedDress.Contains(makeupAssetData.targetAssetId))
                {
                    
                    // Items locked by default pay from the larger rvStarValues table under the
                    // MakeupScene_Reward handler type; other items use MakeupScene_DressClick.
                    if (makeupAssetData.lockDefault)
                    {
                        switch (gameRecord.makeupSceneTimes)
                        {
                            case 1:
                                addStarCount = rvStarValues[0];
                                break;
                            case 2:
                                addStarCount = rvStarValues[1];
                                break;
                            case 3:
                                addStarCount = rvStarValues[2];
                                break;
                            default:
                                addStarCount = rvStarValues[3];
                                break;
                        }

                        mGenerateStarSingal.Dispatch(GenerateStarSingal.HanderTypeEnum.MakeupScene_Reward, addStarCount);
                    }else
                    {
                        switch (gameRecord.makeupSceneTimes)
                        {
                            case 1:
                                addStarCount = starValues[0];
                                break;
                            case 2:
                                addStarCount = starValues[1];
                                break;
                            case 3:
                                addStarCount = starValues[2];
                                break;
                            default:
                                addStarCount = starValues[3];
                                break;
                        }

                        mGenerateStarSingal.Dispatch(GenerateStarSingal.HanderTypeEnum.MakeupScene_DressClick, addStarCount);
                    }
                    dressController.changedDress.Add(makeupAssetData.targetAssetId);
                }

                // The camera moves to the category's position over 0.3 s, but the field of view
                // changes at once on the next line.
                LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
                Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
                dressController.mCurCharacterController.MakeCharacterFaceToCamera();
                // Turns the character to face the camera before the new piece is requested.
                dressController.mCurCharacterController.RequestNewClothByClothAssetData(makeupAssetData);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes its asset data from the first dispatch and then stops listening, so later
        /// dispatches meant for other items cannot overwrite it.
        /// </summary>
        private void Init(CocoAssetData pTargetCocoAssetData)
        {
            makeupAssetData = pTargetCocoAssetData;
            InitLoackStatus();
            requestIconSignal.Dispatch(makeupAssetData);
            makeupItemInitSignal.RemoveListener(Init);
        }

        private void InitIcon(CocoAssetData pData)
        {
            // Icon results for every item come through this signal; those for other assets are
            // ignored, and the listener stays until this item's own icon arrives.
            if (pData.targetAssetId != makeupAssetData.targetAssetId)
                return;
            Sprite iconSprite = new Sprite();
            // Only the first texture is used, as a full-size sprite with its pivot at the
            // bottom-left corner.
            Texture2D iconTexture = pData.targetIcons[0];
            iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), Vector2.zero);
            mTargetImage.sprite = iconSprite;
            mTargetImage.SetNativeSize();
            // The selection state is read only after the icon is in place, and then this item
            // reports itself finished.
            InitButtonSelectStatus();
            itemInitFinishedSignal.Dispatch(makeupAssetData.targetCategoryType);
            resultIconSignal.RemoveListener(InitIcon);
        }

        /// <summary>
        /// Marks the item selected when the character's worn asset in this category has the same
        /// id. With no character or nothing worn, it returns and leaves the select marker as it
        /// was.
        /// </summary>
        private void InitButtonSelectStatus()
        {
            if (dressController.mCurCharacterController == null)
                return;
            CocoAssetData wornData = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType);
            if (wornData == null)
                return;
            mIsSelect = wornData.targetAssetId == makeupAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
        }

        /// <summary>
        /// Also runs on every refreshRvSignal, so all items recompute together after an ad result.
        /// </summary>
        private void InitLoackStatus()
        {
            string targetBundleId = gameData.GetProductBundleIdentifier(targetProductId);
            // The item is unlocked if any of these holds: it is not locked by default, the
            // targetProductId bundle is owned, a rewarded ad was already claimed for this asset,
            // or it is a default dress.
            mIsUnlocked = makeupAssetData.lockDefault == false || inventoryStateModel.HasItem(targetBundleId) || gameData.GetExistRvButtonData(makeupAssetData.targetAssetId) || gameData.IsDefaultDress(makeupAssetData.targetAssetId);
            if (mIsUnlocked == false)
            {
                // A locked item offers an ad only if ads may be shown, an ad is ready, and the
                // NoAds bundle is not owned; failing any of these leaves mIsRvReady false.
                mIsRvReady = recordStateModel.CanShowAds;
                if (mIsRvReady == true)
                {
                    mIsRvReady = rewardedAds.IsAdReady();
                    var nobundleKey = gameData.GetProductBundleIdentifier(GameProductId.NoAds);
                    if (inventoryStateModel.HasItem(nobundleKey))
                        mIsRvReady = false;
                }

                if (mIsRvReady == true)
                    pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);

                // The lock marker and the get-free marker never show together.
                mLockekObj.SetActive(!mIsRvReady);
                mGetFreeObj.SetActive(mIsRvReady);
            }
            else
            {
                mLockekObj.SetActive(false);
                mGetFreeObj.SetActive(false);
            }
        }

        private void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // Ad results for other assets are ignored, and the listener stays in place for this
            // item's own result.
            if (pData.key != makeupAssetData.targetAssetId)
                return;
            if (pResult == true)
            {
                if (getFreeEffect != null)
                {
                    GameObject tEffectObj = Instantiate(getFreeEffect);
                    tEffectObj.transform.SetParent(transform);
                    tEffectObj.transform.localPosition = Vector3.zero;
                    tEffectObj.transform.localEulerAngles = Vector3.zero;
                    // The effect is placed at this item's origin with a fixed 160 x 130 local
                    // scale.
                    tEffectObj.transform.localScale = new Vector3(160f, 130f, 1f);
                }
                // Recording the asset here makes GetExistRvButtonData true for it, which unlocks
                // it in InitLoackStatus.
                gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
            }
            // Refresh runs whether the ad succeeded or failed, so every item rechecks its ad
            // state.
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        private void ItemButtonSelectedEvent(CocoAssetData pTargetAssetData)
        {
            // Selections in other categories do not concern this item; within its own category,
            // every item other than the chosen one deselects itself.
            if (pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType)
                return;
            mIsSelect = pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
            // Only the newly selected item reports categoryOverSignal for its category.
            if (mIsSelect == true)
                categoryOverSignal.Dispatch(makeupAssetData.targetCategoryType);
        }
        #endregion
    }
}
