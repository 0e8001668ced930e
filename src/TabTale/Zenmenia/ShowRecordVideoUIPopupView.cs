/*
 * Builds the saved-video popup. OnRegister sets gameData's entry and popup state, logs the number
 * of saved videos and hooks the ScrollRect. It then runs a coroutine that fills the grid with one
 * item per record, newest index first, followed by placeholder items. It sizes the grid to fit
 * them and scrolls to the left edge. Each scroll change stores the rect's horizontal velocity.
 * Update compares that value frame to frame, and when scrolling settles it logs a Scroll event
 * with its direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace TabTale.Zenmenia {
	public class ShowRecordVideoUIPopupView : GameView {
		#region properties
		
		private const string videoItemPrefab = "Show/ShowRecordVideoItemPrefab";
		private const string videoEmptyItemPrefab = "Show/ShowRecordVideoEmtyPrefab";


		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set;}
		
	    #endregion

		public GameObject targetGride;
		
		#region overrides and base functions

		protected override void OnRegister()
		{
			base.OnRegister();
			 
			// Popup state is set on register, and OnUnRegister resets curMapPopupStatus.
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
			gameData.curMapPopupStatus = 2;	
			
			pluginManager.ShowVideoUIPopupFlurry("Number_of_Saved_Videos", recordStateModel.ShowRecordList.Count.ToString());

			scrollRect = GetComponentInChildren<ScrollRect> ();
			// The listener is removed in OnUnRegister.
			scrollRect.onValueChanged.AddListener (OnScrollRectValueChangeEvent);

			StartCoroutine (CreateAllVideoItems ());

		}
		
		protected override void OnUnRegister()
		{
			gameData.curMapPopupStatus = GameData.MapPopupStatus.None;
			scrollRect.onValueChanged.RemoveListener (OnScrollRectValueChangeEvent);
			base.OnUnRegister();
		}

		private ScrollRect scrollRect;
		private bool isChange = false;

		/// <summary>
		/// Both start at the same sentinel, so Update sees no change until the first scroll event
		/// writes curChangeX.
		/// </summary>
		private float lastChangeX = 10000f;
		private float curChangeX = 10000f;
		private Vector2 scrollVelocity = Vector2.zero;
		/// <summary>
		/// A frame where curChangeX differs from the last frame marks a scroll in progress. Once it
		/// stops changing, the rect's live velocity is under 0.001 and the last stored velocity
		/// lies strictly between -1.5 and 1.5 but is not 0, the event is logged once. For example,
		/// a last stored value of 1.2 logs "Right" and -0.8 logs "Left". Otherwise isChange stays
		/// set and nothing is logged until the next change.
		/// </summary>
		private void Update () {

			if (this.lastChangeX != this.curChangeX) {
				this.lastChangeX = this.curChangeX;
				isChange = true;
			} else {
				if (isChange) {
					if (Mathf.Abs (scrollRect.velocity.x) < 0.001f) {
						if (Mathf.Abs(curChangeX) < 1.5f && Mathf.Abs (curChangeX) > 0f) {
							isChange = false;
							
							string direction;
							if (curChangeX > 0f) {
								direction = "Right";
							} else {
								direction = "Left";
							}

							pluginManager.ShowVideoUIPopupFlurry("Scroll", direction);

						}
					} 
				}
			}
		}

		/// <summary>
		/// There is no yield before the work, so everything runs synchronously on the first
		/// coroutine step; the single yield comes at the end.
		/// </summary>
		private IEnumerator CreateAllVideoItems()
		{
			if (null != targetGride) {
				var gridLayout = targetGride.GetComponent<GridLayoutGroup> ();

				if (null != gridLayout) {
					var recordCount = recordStateModel.ShowRecordList.Count;

					var keyName = "FirstTimeFlow_ExistingUsers_FaceNew_Impression";
					// The impression is logged only once. The check is whether the key exists, so
					// storing false still marks it done.
					if(recordCount > 0 && !recordStateModel.HasBoolKey(keyName)) {
						recordStateModel.SetBool(keyName, false);
						pluginManager.LogEvent(keyName);
					}

					int realCount = 0;
					// Iterating from the last index down puts the final record in ShowRecordList
					// first in the grid. initRecordVideoItemSignal receives each index k just
					// after its item is parented.
					for (int k = recordCount - 1; k >= 0; k--) {
						var item = Resources.Load(videoItemPrefab, typeof(GameObject)) as GameObject;

						if (null == item)
							continue;

						var go = Object.Instantiate (item);
						go.transform.SetParent (targetGride.transform);
						// SetParent keeps world scale by default, so local scale is reset to one.
						go.transform.localScale = Vector3.one;

						gameData.initRecordVideoItemSignal.Dispatch (k);

						realCount++;
					}

					var emptyNum = 2 - realCount;
					// Two empty placeholders are requested whatever the record count. emptyCount
					// counts only those whose prefab loaded.
					emptyNum = 2;
					var emptyCount = 0;
					for (int k = 0; k < emptyNum; k++) {
						var item = Resources.Load(videoEmptyItemPrefab, typeof(GameObject)) as GameObject;

						if (null == item)
							continue;

						var go = Object.Instantiate (item);
						go.transform.SetParent (targetGride.transform);
						go.transform.localScale = Vector3.one;

						emptyCount++;
					}

					// Width is n cells plus n-1 gaps. For example, a cell width of 300, spacing of
					// 20, 3 records and 2 placeholders give 5×300 + 4×20 = 1580.
					var tWidth = gridLayout.cellSize.x * (realCount + emptyCount) + gridLayout.spacing.x * (realCount + emptyCount - 1);
					gridLayout.GetComponent<RectTransform> ().SetWidth (tWidth);

					// Zero shows the left edge, where the highest-index record sits.
					scrollRect.horizontalNormalizedPosition = 0;
				}
			}
			yield return 0;
		}

		/// <summary>
		/// Stores the rect's horizontal velocity rather than the position passed in, and Update
		/// reads it.
		/// </summary>
		private void OnScrollRectValueChangeEvent(Vector2 pChangeVec) {
			curChangeX = scrollRect.velocity.x;
		}

		#endregion
	}
}
