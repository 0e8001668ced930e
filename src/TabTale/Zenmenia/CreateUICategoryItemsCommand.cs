/*
 * Rebuilds the category item grid when a new UI category is chosen. Execute starts the work only
 * if no build is running and the category name differs from the last one. It then retains the
 * command and runs a coroutine on mainController. The coroutine slides the old buttons away, hides
 * the grid, creates one button per item id and dispatches an init signal for each. It waits until
 * OnItemInitFinishedEvent has counted as many finishes as buttons, then restores the grid layout,
 * height and ScrollRect content. OnCreateFinished clears the busy flag and releases the command.
 */
using System;
using TabTale.Zenmenia.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using System.Linq;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class CreateUICategoryItemsCommand : Command
	{
		/// <summary>
		/// Grid found by name in the scene; the new item buttons are parented under it.
		/// </summary>
		private GridLayoutGroup itemParentGride = null;

		/// <summary>
		/// Raised by OnItemInitFinishedEvent; the coroutine polls until it equals the number of
		/// buttons created.
		/// </summary>
		private int finishedItemCount = 0;

		/// <summary>
		/// Temporary container for the previous category's buttons; it is destroyed 0.2 s after
		/// creation.
		/// </summary>
		private GameObject oldParent = null;

		/// <summary>
		/// Holds one entry per created button; it is only checked with Contains to accept finish
		/// events.
		/// </summary>
		private List<AssetCategoryType> finishedCategoryTypes = null;

		[Inject]
		public CocoUICategoryData targetCategoryData {get; set;}

		[Inject]
		public ItemConfigModel itemConfigModel {get;set;}

		[Inject]
		public InitUICategoryItemButtonSignal dressupItemInitSignal {get; set;}

		[Inject]
		public UIItemInitFinishedSignal itemInitFinishedSignal {get; set;}

		[Inject]
		public GameMainController mainController {get; set;}

		[Inject]
		public GameData gameData {get; set;}

		[Inject]
		public ChangeColorButtonSignal changeColorButtonSignal {get; set;}

		[Inject]
		public UICategoryButtonSelectSignal categoryButtonSelectSignal {get; set;}

		/// <summary>
		/// Requesting the same category again while it is already shown does nothing. Retain keeps
		/// the command alive across the coroutine until Release in OnCreateFinished.
		/// </summary>
		public override void Execute ()
		{	
			if (!gameData.processNewCategoryItem) {				
				if (gameData.lastSceneUICategoryData == null || gameData.lastSceneUICategoryData.categoryName != targetCategoryData.categoryName) {
					gameData.lastSceneUICategoryData = targetCategoryData;
					gameData.processNewCategoryItem = true;
					Retain ();
					mainController.StartCoroutine (CreateItemsProgress ());
				} 
			}
		}

		private IEnumerator CreateItemsProgress () {
			// Waits for the end of the current frame before any signal is dispatched.
			yield return new WaitForEndOfFrame ();

			changeColorButtonSignal.Dispatch (ChangeColorType.Disappear);
			categoryButtonSelectSignal.Dispatch (targetCategoryData);

			// With no prefab name the grid is left untouched. lastSceneUICategoryData has already
			// been updated by Execute.
			if (string.IsNullOrEmpty (targetCategoryData.itemPrefabName)) {
				OnCreateFinished ();
				yield break;
			}

			// 找到正確的grideBg 作為生產itembtn 之父物件
			itemParentGride = GameObject.Find ("Gride_CategoryItems").GetComponent<GridLayoutGroup> ();

			// 避免拉到此罐物件作為content 會導致錯誤
			var tSr = itemParentGride.GetComponentInParent<ScrollRect>();
			// Content is detached so the scroll rect does not act on the grid while it is resized
			// and moved; it is reattached only at the end.
			tSr.content = null;

			// 取得此物件的高度資訊
			// 擺出卷軸打開的時候會被看到的區域
			var tGrideBgRectTrans = itemParentGride.GetComponent<RectTransform> ();

			// 在前一項內容UICategory 中生產的選項複製品放入舊罐子
			var tOldItems = itemParentGride.transform.GetChildren ().ToList ();
			// Old buttons move into a sibling container at the grid's position and slide to -1.5
			// times the grid height. For example, a grid 700 high slides them to y -1050.
			if (tOldItems.Count != 0) {
				oldParent = new GameObject ("OldItems_" + tOldItems.Count);
				oldParent.transform.SetParent (tGrideBgRectTrans.parent);
				oldParent.layer = tGrideBgRectTrans.gameObject.layer;
				oldParent.transform.localPosition = tGrideBgRectTrans.localPosition;
				for (int i = 0; i < tOldItems.Count; i++) {
					tOldItems[i].transform.SetParent (oldParent.transform);
				}

				// 把舊的生產複製物移到看不到的地方再摧毀掉
				// 以免出現聞到的錯誤
				var tItemParentOldVec = -tGrideBgRectTrans.GetHeight() * 1.5f;
				LeanTween.moveLocalY (oldParent, tItemParentOldVec, 0.2f);
				UnityEngine.Object.Destroy(oldParent, 0.2f);
			}

			// 把生產複製物的高度歸零
			tGrideBgRectTrans.SetHeight(0);
			// 先把要生產複製物的區域位置放到看不到的地方
			// 避免出現初始化等等問題
			var tItemParentPosition = itemParentGride.transform.localPosition;
			// Keeps the grid out of view while the new buttons initialise.
			tItemParentPosition.y = -10000;
			itemParentGride.transform.localPosition = tItemParentPosition;

			// 恢復預設顏色的按鈕為黑色按鈕
			// 以免需要生產的顏色複製物在一開始沒有被點到的情況下
			// 導致沒有被Highlighted
			changeColorButtonSignal.Dispatch (ChangeColorType.BeDefault);

			// The listener is added before any init signal is dispatched so that finish events
			// raised during dispatch are counted.
			itemInitFinishedSignal.AddListener (OnItemInitFinishedEvent);

			// 生產複製物 這一片把生產物的資料一一撈出來
			// 幾個string 數量 幾個複製物prefab
			var tItemCount = 0;
			finishedCategoryTypes = new List<AssetCategoryType> ();
			var tItemCategoryTypes = targetCategoryData.assetCategoryTypes;
			for (int i = 0; i < tItemCategoryTypes.Length; i++)			{
				var tCategoryType = tItemCategoryTypes [i];
				List<string> tIds = null;
				var tSceneId = targetCategoryData.targetSceneId;
				// MakeUp lists every item of the category type regardless of scene. Other scenes
				// filter by targetSceneId. Both order the items by index.
				switch (tSceneId)
				{
				case GameSceneId.MakeUp:
					tIds = itemConfigModel.GetItemsByCategory (tCategoryType).OrderBy (item => item.index).Select (item => item.id).ToList ();
					break;
				default:
					tIds = itemConfigModel.GetItemsByCategoryAndScene (tCategoryType, targetCategoryData.targetSceneId).OrderBy (item => item.index).Select (item => item.id).ToList ();
					break;
				}
				// The same prefab name is loaded again for each category type.
				var tItemPrefab = Resources.Load (targetCategoryData.itemPrefabName, typeof(GameObject)) as GameObject;
				foreach (var tDressItemId in tIds) {
					tItemCount++;
					// One entry per button, so the list length matches tItemCount.
					finishedCategoryTypes.Add (tCategoryType);

					var tItemBtnObj = UnityEngine.Object.Instantiate (tItemPrefab);
					tItemBtnObj.transform.SetParent (itemParentGride.transform);
					tItemBtnObj.transform.localScale = Vector3.one;
					// The button is named by its item id.
					tItemBtnObj.name = tDressItemId;

					// Each dispatch carries the item's asset data. The wait below needs one
					// matching finish event per button.
					dressupItemInitSignal.Dispatch (itemConfigModel.GetCocoAssetDataById (tDressItemId));
				}
			}

			// 不要有孔震問題
			itemParentGride.cellSize = Vector2.zero;

			// Polls once per frame. With zero buttons the loop is skipped. Until the count is
			// reached the command stays retained and processNewCategoryItem stays true.
			while (finishedItemCount < tItemCount) {
				yield return new WaitForEndOfFrame ();
			}

			gameData.processNewCategoryItem = false;
			itemInitFinishedSignal.RemoveListener (OnItemInitFinishedEvent);

			// Prevent console null reference warnings/errors
			if(tSr == null || itemParentGride == null || tGrideBgRectTrans == null)
			{
				// Destroyed Unity objects compare equal to null, so the layout pass is skipped if
				// anything vanished during the wait.
				OnCreateFinished();
				yield break;
			}

			// 把Gride 區域放回層次結構中
			itemParentGride.cellSize = targetCategoryData.itemGrideCellVec;
			itemParentGride.spacing = targetCategoryData.itemGrideSpace;
			itemParentGride.transform.localPosition = new Vector3 (
				targetCategoryData.itemGrideX, 
				itemParentGride.transform.localPosition.y, 
				itemParentGride.transform.localPosition.z);

			// 計算每一列item 要有多高
			var tRows = Mathf.CeilToInt ((float)tItemCount / itemParentGride.constraintCount);
			var tGrideHeight = tRows * itemParentGride.cellSize.y + (tRows - 1) * itemParentGride.spacing.y;
			// A taller grid takes its computed height and is placed at -1.5 times that height.
			if (tGrideHeight > 700) {
				tGrideBgRectTrans.SetHeight(tGrideHeight);
				
				var tItemParentVec = tGrideBgRectTrans.localPosition;
				tItemParentVec.y = -tGrideBgRectTrans.GetHeight() * 1.5f;
				tGrideBgRectTrans.localPosition = tItemParentVec;
			} else {
				tGrideBgRectTrans.SetHeight (700);
			}

			// When old items existed, the grid is also placed at -1.5 times its final height,
			// whichever branch ran above.
			if (tOldItems.Count != 0) {
				var tItemParentVec = tGrideBgRectTrans.localPosition;
				tItemParentVec.y = -tGrideBgRectTrans.GetHeight() * 1.5f;
				tGrideBgRectTrans.localPosition = tItemParentVec;
			}

			// The content is reattached only after the final size and position are set.
			tSr.content = tGrideBgRectTrans;

			if (targetCategoryData.canChangeColor) {
				changeColorButtonSignal.Dispatch (ChangeColorType.Appear);
			}
			OnCreateFinished ();
		}

		/// <summary>
		/// Events for types not in this build are ignored. Repeated events of a matching type each
		/// count again.
		/// </summary>
		private void OnItemInitFinishedEvent (AssetCategoryType pTargetType) {
			if (finishedCategoryTypes.Contains (pTargetType)) {
				finishedItemCount++;
			}
		}

		/// <summary>
		/// Called on every exit of the coroutine, so the flag is cleared and the command is
		/// released exactly there.
		/// </summary>
		private void OnCreateFinished () {
			gameData.processNewCategoryItem = false;
			Release ();
		}
	}
}
