/*
 * Drives one store button for targetProductId. On register it hides products that this flow does
 * not use, and in a Mini store it hides every product except the one chosen for the current scene.
 * It then resolves the item config, listens for purchase and price-refresh signals, and shows the
 * localized price unless the item is already owned. A click buys through storeManager when the
 * device is online. OnPurchase records ownership and grants bundled items, while IsItemPurchased
 * works out ownership from billing and inventory and switches the label to unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    [RequireComponent(typeof(Button))]
	public class GameBuyButtonView : GameUIButtonView
	{
        public GameProductId targetProductId;
		/// <summary>
		/// Bundle identifier for targetProductId, set in OnRegister and used to load itemConfig.
		/// </summary>
		private string itemID;
		public ItemConfigData itemConfig;
		public Text price;
		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal { get; set; }
		[Inject]
		public IBillingService billingService { get; set; }
		[Inject]
		public PurchasedIAPSignal purchasedItemSignal { get; set; }
		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }
		[Inject]
		public IAPConfigModel iapConfigModel { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public NetworkCheck networkCheck{ get; set; }
		[Inject]
		public StoreManager storeManager{ get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public GameMainController mainCtrl { get; set; }

		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }
		public StoreType storeType;
		[Inject]
		public StorePopupCloseSignal storePopupCloseSignal { get; set; }
		public bool tweenScale = false;
		bool mCurSceneIsLock = false;

		protected override void OnRegister()
		{
			base.OnRegister();
			Debug.LogError ("yynl targetProductId = " + targetProductId + " currentSceneId = " + gameData.currentSceneId);
            //主流程不再交互
            if (targetProductId == GameProductId.FreeItem||targetProductId == GameProductId.AllItems || targetProductId == GameProductId.NoAds)
            {
                // Execution continues after hiding, so these buttons still subscribe and resolve
                // their item below.
                gameObject.SetActive(false);
            }
			// A Mini store moves the button to the world origin and keeps only one product:
			// LimitShowSceneProductId when isLimitShowScene is set, otherwise the product mapped
			// from the current scene. The returns skip the subscriptions and the price setup.
			if (storeType == StoreType.Mini) {
				this.gameObject.transform.position = new Vector3 (0, 0, 0);
				if (gameData.isLimitShowScene) {
					if (targetProductId != gameData.LimitShowSceneProductId) {
						this.gameObject.SetActive (false);
						return;
					}
				} else if (targetProductId != gameData.SceneMiniStoreMappingProduct (gameData.currentSceneId)) {
					this.gameObject.SetActive (false);
					return;
				}
			}
        	this.purchasedItemSignal.AddListener (this.OnPurchase);
			this.requestUpdatePriceSignal.AddListener (this.updatePriceLabel);
			this.itemID = gameData.GetProductBundleIdentifier(targetProductId);
			this.itemConfig = itemConfigModel.GetItem (itemID);
			// Clearing the label first leaves it empty when no localized price comes back.
			this.price.text = string.Empty;

			// IsItemPurchased returns false for consumables, so their price is always fetched.
			if (!IsItemPurchased ())
			{
				this.UpdatePrice ();
			}
			if (tweenScale)
			{
				LeanTween.scale(this.gameObject,Vector3.one * 0.9f,1).setLoopPingPong();
			}
		}

		protected override void OnUnRegister()
		{
			this.purchasedItemSignal.RemoveListener (this.OnPurchase);
			this.requestUpdatePriceSignal.RemoveListener (this.updatePriceLabel);
			base.OnUnRegister();
		}
        
		public void OnClick() {
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
            // Ownership is checked before connectivity, so an owned item never brings up the
            // no-connection popup.
            bool hasItem = this.inventoryStateModel.HasItem (this.itemConfig.id);
            if (hasItem)
            {
                Debug.LogWarning("Is Already Buy Item");
                return;
            }
            else if (this.networkCheck.HasInternetConnection()) {
				storeManager.BuyItem(this.itemConfig.id, CurrencyType.AutoDetect);
			} else {
				this.networkCheck.ShowNoConnectionPopup ();
			}
		}
		#region Event
		/// <summary>
		/// Pressing cancels the idle pulse. Releasing resets the scale to 1 and restarts the pulse,
		/// and then the base handling runs.
		/// </summary>
		protected override void ProcessButtonPress(PointerEventData eventData, bool pressDown)
		{
			if (pressDown)
			{
				//如果是pressdown
				if (tweenScale && LeanTween.isTweening(this.gameObject)) {
					LeanTween.cancel(this.gameObject);
				}
			}
			else
			{
				//如果是pressup
				if (tweenScale)
				{
					transform.localScale = Vector3.one;
					LeanTween.scale(this.gameObject,Vector3.one * 0.9f,1).setLoopPingPong();
				}
			}
			base.ProcessButtonPress(eventData,pressDown);

		}

		/// <summary>
		/// Every registered buy button receives every purchase, and each reacts only to its own
		/// item or to FullVersion. For example, a FullVersion purchase reaching a DanceMoves button
		/// sets DanceMoves to 1 and refreshes its label. Recording the purchase and granting the
		/// other items happen only in the FullVersion button itself.
		/// </summary>
		public void OnPurchase(PurchaseIAPResult purchaseIAPResult)
		{
            if (purchaseIAPResult.result != OperationResult.Success)
			{
                return;
			}
				
			// Maps the store's purchase id back to a bundle identifier, or to an empty string when
			// nothing matches.
			string itemId = this.GetItemId (purchaseIAPResult.purchasedItem.id);
            
            if (itemId != this.itemConfig.id && itemId != gameData.GetProductBundleIdentifier(GameProductId.FullVersion))
			{
                return;
			}

			if (itemId == this.itemConfig.id) {
				this.mCurSceneIsLock = this.mainCtrl.getCurSceneLock;
			}
            //消耗型存量
			this.inventoryStateModel.SetQuantity (this.itemConfig.id, 1);

			// Called for its side effect of switching the label to unlocked; the result is
			// ignored.
			IsItemPurchased();
			this.refreshRvSignal.Dispatch ();

            if (itemId == this.itemConfig.id)
            {
                this.pluginManager.PurchaseRecord (storeType);
                if (itemId == gameData.GetProductBundleIdentifier(GameProductId.FullVersion))
                {
                    // FullVersion grants every product in the dictionary, with quantity 1 each.
                    foreach(string s in gameData.GetGameProductIdsDic.Values)
                    {
                        this.inventoryStateModel.SetQuantity (s, 1);
                    }
                }else if (itemId == gameData.GetProductBundleIdentifier(GameProductId.UltimateDance))
                {
                    // UltimateDance grants only DanceMoves and DanceTime.
                    foreach(string s in gameData.GetGameProductIdsDic.Values)
                    {
                        if (s == gameData.GetProductBundleIdentifier(GameProductId.DanceMoves) || s == gameData.GetProductBundleIdentifier(GameProductId.DanceTime))
                        {
                            this.inventoryStateModel.SetQuantity (s, 1);
                        }
                    }
                }
                // The price signal makes every listening button, this one included, rerun
                // IsItemPurchased so that bundled items show as unlocked. The store popup is then
                // asked to close.
                this.requestUpdatePriceSignal.Dispatch();
                this.storePopupCloseSignal.Dispatch ();
			}
		}

		private string GetItemId (string iapid)
		{
			foreach (string s in gameData.GetGameProductIdsDic.Values)
			{
				if (this.iapConfigModel.GetIAPId (s) == iapid)
				{
					return s;
				}
			}
			return string.Empty;
		}

		private void updatePriceLabel ()
		{
			IsItemPurchased ();
		}

		/// <summary>
		/// check is the buyButton item has been purchased
		/// </summary>
		/// <returns><c>true</c>, if item was purchased, <c>false</c> otherwise.</returns>

		public bool IsItemPurchased() {
            // FreeItem unlocks once every other product is purchased in billing or held in
            // inventory. For example, with products A, B and FreeItem, A purchased and B in
            // inventory leave flag true, so FreeItem gets quantity 1.
            if (targetProductId == GameProductId.FreeItem && !this.inventoryStateModel.HasItem (this.itemConfig.id))
            {
                bool flag = true;
                foreach (string s in gameData.GetGameProductIdsDic.Values)
                {
                    Debug.LogWarning (s + " -- " +this.billingService.IsPurchased(this.iapConfigModel.GetIAPId (s)));
                    if (s == this.itemConfig.id)
                        continue;
                    if (!(this.billingService.IsPurchased(this.iapConfigModel.GetIAPId (s)) || this.inventoryStateModel.HasItem(s)))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    this.inventoryStateModel.SetQuantity (this.itemConfig.id, 1);
                }
            }
            else if (targetProductId == GameProductId.UltimateDance && !this.inventoryStateModel.HasItem (this.itemConfig.id))
            {
                // UltimateDance unlocks when both DanceMoves and DanceTime are purchased in
                // billing. The test ignores s, so each other product in the dictionary repeats the
                // same check, and a dictionary with no other product leaves flag true.
                bool flag = true;
                foreach (string s in gameData.GetGameProductIdsDic.Values)
                {
                    if (s == this.itemConfig.id)
                        continue;
                    if (!(this.billingService.IsPurchased(this.iapConfigModel.GetIAPId (gameData.GetProductBundleIdentifier(GameProductId.DanceMoves))) && 
                          this.billingService.IsPurchased(this.iapConfigModel.GetIAPId (gameData.GetProductBundleIdentifier(GameProductId.DanceTime)))))
                    {
                        flag = false;
                        break;
                    }
                }
                if(flag)
                {
                    this.inventoryStateModel.SetQuantity (this.itemConfig.id, 1);
					// This dispatch reaches this button's updatePriceLabel as well. The item is
					// now in inventory, so the HasItem guard skips this branch and the dispatch
					// does not repeat.
					requestUpdatePriceSignal.Dispatch();
                }
            }

            // A billing record of this item or of FullVersion marks the item owned whatever the
            // inventory held.
            if (this.billingService.IsPurchased (this.iapConfigModel.GetIAPId (this.itemConfig.id))||
                this.billingService.IsPurchased (this.iapConfigModel.GetIAPId (gameData.GetProductBundleIdentifier(GameProductId.FullVersion))))
			{
				this.inventoryStateModel.SetQuantity (this.itemConfig.id, 1);
			}

			bool hasItem = this.inventoryStateModel.HasItem (this.itemConfig.id);

			// Consumables never report purchased and never show the unlocked label.
			if (!IsConsumableItem ()) 
			{
				if (hasItem) {
					price.text = GameLocalization.Get ("txt_store_product_unlocked");
                    return true;
                }
			}
            return false;
		}

		private bool IsConsumableItem ()
		{
			// Returns false when the item has no IAP config id, without asking billing.
			return !string.IsNullOrEmpty (itemConfigModel.GetIAPConfigID (itemConfig.id)) && billingService.IsConsumable (itemConfigModel.GetIAPConfigID (itemConfig.id));
		}

		private void UpdatePrice()
		{
			Debug.LogError ("UpdatePrice : " + iapConfigModel.GetIAPId (itemConfig.id));
			string price = this.billingService.GetLocalizedPriceString (this.iapConfigModel.GetIAPId (itemConfig.id));

			// An empty result leaves the current label text in place.
			if (!string.IsNullOrEmpty (price)) {
				this.price.text = price;
			}
		}

		private IEnumerator CheckAllSmallPackUnlocked()
		{
			yield return new WaitForEndOfFrame ();
			Debug.LogError ("~~~~~~~ : " + itemConfig.id);
			IsItemPurchased();
		}
        #endregion
	}
}
