/*
 * Debug button that steps through a state kept in recordModel.IsGodOrReset, labelled God at 0,
 * Reset at 1 and Restart at 2. A click in state 0 moves to 1 unless the FullVersion item is
 * already owned. In state 1 a click deletes the saved database file, moves to 2 and scales maskObj
 * to full size, and in state 2 a click only plays the sound. The button deactivates itself on
 * register while debugMode is false.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

namespace TabTale.Zenmenia
{
	public class GameBuyGodResetButtonView : GameView, IPointerClickHandler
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

		Text flagText;
		public GameObject maskObj;

		protected override void OnRegister()
		{
			base.OnRegister();
			transform.localPosition = new Vector3 (-400, 300, 0);
			flagText = this.GetComponentInChildren<UnityEngine.UI.Text> ();
			// The state lives in the record model, so SetText restores the matching label each
			// time the view registers.
			this.SetText ();
			this.gameObject.SetActive (debugMode);
		}

		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);

			switch (recordModel.IsGodOrReset) {
			case 0:
				string key1 = this.gameData.GetProductBundleIdentifier(GameProductId.FullVersion);
				if (this.inventoryModel.HasItem (key1)) {
					return;
				}
				ItemConfigData item1 = this.itemConfigModel.GetItemByIapConfigId (key1);
				flagText.text = "Reset";
				recordModel.IsGodOrReset = 1;
				break;
			case 1:
				// Only the game.db file inside the DB folder of persistentDataPath is removed.
				string fullPath = Application.persistentDataPath + "/DB/game.db";
				Debug.LogError (fullPath);
				if (File.Exists (fullPath))
				{
					File.Delete (fullPath);
				}
				flagText.text = "Restart";
				recordModel.IsGodOrReset = 2;
				if (maskObj != null) {
					maskObj.transform.localScale = Vector3.one;
				}
				break;
			}
		} 

		private void SetText()
		{
			// Any other stored value leaves the label as the scene set it.
			switch (recordModel.IsGodOrReset) {
			case 0:
				flagText.text = "God";
				break;
			case 1:
				flagText.text = "Reset";
				break;
			case 2:
				flagText.text = "Restart";
				break;
			}
		}
	}
}
