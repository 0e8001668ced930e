/*
 * Debug purchase button for targetProductId that deactivates itself on register while debugMode is
 * false. A click returns early if the product's bundle identifier is already in inventory, and
 * otherwise looks up the item config for that identifier.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class GameBuyGodIAPButtonView : GameView, IPointerClickHandler
	{
		private bool debugMode = false;

		[Inject]
		public InventoryStateModel inventoryModel { get; set; }
		[Inject]
		public GameRecordStateModel recordModel { get; set; }
		
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public ItemConfigModel itemConfigModel {get; set; }
		[Inject]
		public PurchasedIAPSignal purchasedItemSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }

		public GameProductId targetProductId;

		Text flagText;

		protected override void OnRegister()
		{
			base.OnRegister();
			// Takes the first Text found on this object or its children.
			flagText = this.GetComponentInChildren<UnityEngine.UI.Text> ();
			this.gameObject.SetActive (debugMode);
		}

		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			string key = this.gameData.GetProductBundleIdentifier(targetProductId);
			if (this.inventoryModel.HasItem (key)) {
				return;
			}
			ItemConfigData item = this.itemConfigModel.GetItemByIapConfigId (key);
		} 
	}
}
