/*
 * Handles one skill button in the horizontal skill strip. A press and release without a drag
 * selects the skill: it broadcasts the anim index, asks gameData to place the skill in a dance
 * slot, plays the animation and completes the tutorial step, while a locked skill opens the mini
 * store instead. A drag is classified once, after it moves more than 2 pixels, by its angle.
 * Shallow drags scroll the parent ScrollRect by hand, and steep ones lift the icon to follow the
 * pointer and ask gameData to drop it into a slot on release. Lock state depends on owning either
 * dance bundle and is refreshed on price updates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

namespace TabTale.Zenmenia
{
	public class DesignDanceSkillItemView : GameView, IPointerDownHandler,
	IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject]
		public GameData gameData { get; set;}
		
		[Inject]
		public SoundManager soundManager { get; set;}
		
		[Inject]
		public GameRecordStateModel recordStateModel { get; set;}
		
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set;}
		
		[Inject]
		public GameShowMiniStoreSignal showMiniStoreSignal { get; set;}
		
		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal { get; set;}
		
		[Inject]
		public GamePluginManager pluginManager { get; set;}
		
		public bool useScale = true;
		public int targetAnimIndex;
		
		/// <summary>
		/// The icon takes this scale while it is dragged vertically; recordScale restores the
		/// original.
		/// </summary>
		public Vector3 targetScale = Vector3.one*1.1f;
		private Vector3 recordScale;
		
		public GameObject targetMoveObj;
		
		public Vector3 offSetPos = Vector3.zero;
		
		public GameObject targetDragParent;
		
		private GameObject targetRecordParent;
		
		public GameObject selectEffectObj;
		
		[SerializeField]private bool isSelected;
		
		[SerializeField]private bool isLocked;
		public GameObject mLockekObj;
		public bool neverLocked;
		[SerializeField]private bool isAdvanced;
		
		private ScrollRect scrollRect;
		/// <summary>
		/// A drag steeper than this angle from horizontal counts as vertical.
		/// </summary>
		[SerializeField]private float dragAngel = 45f;
		
		enum DragDirection{
			None = 0,
			Horizontal = 1,
			Vertical = 2
		}
		[SerializeField]private DragDirection dragDir;
		
		private Camera uiCamera;
		/// <summary>
		/// Placeholder widths that InitUiData replaces at the start of each drag.
		/// </summary>
		private float uiCanvasScalerWidth = 1366f;
		private float uiGridWidth  = 1366f;
		
		private Vector2 startDragPos = Vector2.zero;
		
		
		public GameObject imageShield;

		public bool isFirstSkill;


		private int teachStep;

		private float startTime; 
		
		private bool draged;
		
		private bool processSelectEffect;
		
		protected override void OnRegister ()
		{
			base.OnRegister ();
			// Recorded before any drag changes the scale, so OnEndDrag can restore it.
			recordScale = this.targetMoveObj.transform.localScale;
			this.scrollRect = GetComponentInParent<ScrollRect> ();
			
			if (scrollRect == null) {
				// If the item has no ScrollRect ancestor, it searches the children of its
				// grandparent instead.
				scrollRect = transform.parent.parent.GetComponentInChildren<ScrollRect> ();
			}
			
			uiCamera = GetComponentInParent<Camera> ();
			
			// Remembered so that MoveTargetObj with reset can return the icon to its cell.
			targetRecordParent = targetMoveObj.transform.parent.gameObject;
			
			mLockekObj.SetActive (false);
			selectEffectObj.SetActive(true);

			gameData.curDanceSkillSelectSignal.AddListener(ProcessSkillButtonClickEvent);
			requestUpdatePriceSignal.AddListener(InitLoackStatus);

			InitLoackStatus ();
		}
		
		protected override void OnUnRegister ()
		{
			gameData.curDanceSkillSelectSignal.RemoveListener(ProcessSkillButtonClickEvent);
			requestUpdatePriceSignal.RemoveListener(InitLoackStatus);

			base.OnUnRegister ();
		}
		
		
		public void OnPointerDown (PointerEventData eventData)
		{
			// Computed once, as screen pixels per canvas unit; for example, a 2732-pixel-wide
			// screen on a 1366-wide canvas gives 2.
			if(gameData.ScreenUIFactor == 0){
				CanvasScaler uiCanvasScaler = GetComponentInParent<CanvasScaler> ();
				gameData.ScreenUIFactor = Screen.width/uiCanvasScaler.GetComponent<RectTransform>().GetWidth();
			}
			
			
			// teachStep 0 means the tutorial is active, and then only the isFirstSkill item
			// reacts.
			teachStep = gameData.IsTeachStep ? 0 : 1;
			
			if (teachStep == 0 && !isFirstSkill) {

				return;
			}


			this.soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);

			if (imageShield != null) {
				imageShield.SetActive (true);
			}

			// A locked press stops after the sound and the shield; the store opens on pointer up.
			if (isLocked) {
				return;
			}
		}
		
		public void OnPointerUp (PointerEventData eventData)
		{

			if (imageShield != null) {
				imageShield.SetActive (false);
			}
			

			// OnBeginDrag sets draged, so releasing after a drag is not treated as a tap; the flag
			// is cleared here for the next press.
			if (draged) {
				draged = false;
				return;
			}
			
			if (teachStep == 0 && !isFirstSkill) {
				return;
			}
			


			if (isLocked) {
				
				// Opens the mini store limited to the DanceMoves product.
				gameData.LimitShowSceneProductId = GameProductId.DanceMoves;
				gameData.isLimitShowScene = true;
				this.showMiniStoreSignal.Dispatch(false);
				
				return;
			}

			pluginManager.ShowSceneSkillClickFlurry(transform.parent.GetSiblingIndex().ToString());

			// Every item hears this and updates its highlight before curDanceSkillIndex changes.
			gameData.curDanceSkillSelectSignal.Dispatch(targetAnimIndex);
			
			gameData.curDanceSkillIndex = targetAnimIndex;
			gameData.CheckDanceListItemInitDisByPress(targetMoveObj.transform, GetComponent<Image>().sprite.texture, targetAnimIndex, isAdvanced);

			gameData.curDanceShowAnimSignal.Dispatch(gameData.curDanceSkillIndex);

			// The first tap ends the tutorial and releases the wait loop in StartShowDragTip.
			if(recordStateModel.ShowTeachStep ==0)
			{
				recordStateModel.ShowTeachStep = 1;
			}
            
            
        }
        
		public void OnBeginDrag (PointerEventData eventData)
		{

			draged = true;

			startDragPos = eventData.position;
			startTime = Time.time;
			dragDir = DragDirection.None;
			// Widths are read again at each drag, for use by SetScrollData.
			InitUiData ();
			
			// During the tutorial the drag is marked but ignored, because OnDrag and OnEndDrag
			// both return early; teachStep comes from the last OnPointerDown.
			if (teachStep == 0) {
				if(isFirstSkill){
					draged = true;
				}
				return;
			}
		}
        
		public void OnDrag (PointerEventData eventData)
		{
			if (teachStep == 0) {
				return;
			}
			
			switch (dragDir) {
			case DragDirection.None:
				Vector2 deltaVect2 = eventData.position - startDragPos;
				// The squared distance must exceed 4, which is 2 pixels. A delta of (3, 4) gives
				// about 53° and counts as vertical; a delta of (4, 1) gives about 14° and counts
				// as horizontal.
				if (Vector2.SqrMagnitude (deltaVect2) > 4) {
					float angle = Mathf.Atan2 (Mathf.Abs (deltaVect2.y), Mathf.Abs (deltaVect2.x)) * Mathf.Rad2Deg;
					dragDir = angle > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
					
					// Unrestricted while the drag is classified; OnEndDrag restores Elastic.
					scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
					
					if (teachStep == 0) {
						dragDir = DragDirection.Vertical;
					}
					
					// Locked skills can only scroll the strip and are never lifted.
					if (isLocked) {
						dragDir = DragDirection.Horizontal;
					}
					
					if (dragDir == DragDirection.Vertical) {
						if (useScale) {
							targetMoveObj.transform.localScale = targetScale;
						}
						// Moves the icon out of its grid cell onto the drag parent, where
						// MoveTargetObj then follows the pointer.
						targetMoveObj.transform.SetParent (targetDragParent.transform);
					}
				}
				break;
			case DragDirection.Horizontal:
				SetScrollData (eventData);
				break;
			case DragDirection.Vertical:
				MoveTargetObj (eventData.position);
				break;
			}
		}
        
		public void OnEndDrag (PointerEventData eventData)
		{
			if (teachStep == 0) {
				return;
			}
			
			if (dragDir == DragDirection.Vertical) {
				if (useScale) {
					targetMoveObj.transform.localScale = recordScale;
				}
				// gameData decides from the icon's position and uiCamera which slot, if any,
				// receives the skill; the design-over check follows.
				gameData.CheckDanceListItemInitDis(uiCamera, targetMoveObj.transform, GetComponent<Image>().sprite.texture, targetAnimIndex, isAdvanced);
				gameData.checkDesignDanceOverSignal.Dispatch();
			} else if (dragDir == DragDirection.Horizontal) {
				// The fling velocity is total displacement over duration; for example, 300 px in
				// 0.5 s gives 600 px/s. A leftward drag is logged as Slide_Right, and also as
				// Slide_Right_End once past 0.95.
				scrollRect.velocity = (eventData.position - startDragPos) / (Time.time - startTime) * 1f;
				
				if (scrollRect.velocity.x < 0) {
					pluginManager.ShowSceneSkillSlideFlurry("Slide_Right");
					
					if(scrollRect.horizontalNormalizedPosition > 0.95f){
						pluginManager.ShowSceneSkillSlideFlurry("Slide_Right_End");
					}
				}
			}

			dragDir = DragDirection.None;
			scrollRect.movementType = ScrollRect.MovementType.Elastic;
			// The icon always returns to its cell, also after a horizontal drag.
			MoveTargetObj (eventData.position, true);
		}
        
        
		
		private void MoveTargetObj (Vector2 pScreenPos, bool pReset = false)
		{
			if (pReset) {
				targetMoveObj.transform.SetParent (targetRecordParent.transform);
				targetMoveObj.transform.localPosition = Vector3.zero;
				return;
			}
			
			Vector3 worldPos = uiCamera.ScreenToWorldPoint (pScreenPos);
			
			targetMoveObj.transform.position = worldPos;
			// offSetPos is applied in the icon's local space after the icon is placed at the
			// pointer's world point.
			targetMoveObj.transform.position = targetMoveObj.transform.TransformPoint (offSetPos);
		}
		
		private void SetScrollData (PointerEventData eventData)
		{
			// Converts the pointer delta to canvas units and divides it by the scrollable range.
			// For example, -20 px on a 1366 screen with a 1366 canvas and a 2366 grid gives -0.02,
			// so the position rises by 0.02. The grid must be wider than the canvas for a finite
			// step.
			float newFactor = (eventData.delta.x / Screen.width) * uiCanvasScalerWidth / (uiGridWidth - uiCanvasScalerWidth);
			scrollRect.horizontalNormalizedPosition -= newFactor;
		}
		
		private void InitUiData ()
		{
			
			this.uiCanvasScalerWidth = GetComponentInParent<CanvasScaler> ().GetComponent<RectTransform> ().GetWidth ();
		
			if (GetComponentInParent<GridLayoutGroup> () == null) {
				this.uiGridWidth = transform.parent.parent.GetComponentInChildren<GridLayoutGroup> ().GetComponent<RectTransform> ().GetWidth ();
			} else {
				this.uiGridWidth = GetComponentInParent<GridLayoutGroup> ().GetComponent<RectTransform> ().GetWidth ();
			}
		}
		
		private void InitLoackStatus ()
		{
			
			string ultimateDanceBundleId = gameData.GetProductBundleIdentifier (GameProductId.UltimateDance);
			string danceMovesBundleId = gameData.GetProductBundleIdentifier (GameProductId.DanceMoves);
			
			// A skill is unlocked if the inventory holds either bundle, and neverLocked overrides
			// this.
			this.isLocked = !(this.inventoryStateModel.HasItem (ultimateDanceBundleId) || this.inventoryStateModel.HasItem (danceMovesBundleId));
			
			if (neverLocked) {
				isLocked = false;
			} 
			
			mLockekObj.SetActive (this.isLocked);
		}
		
		private void ProcessSkillButtonClickEvent (int pTargetIndex)
		{
			isSelected = (targetAnimIndex == pTargetIndex);
			
			// Only the matching item starts the effect, and only if it isn't already running, so
			// repeated selections don't stack coroutines.
			if (isSelected && !processSelectEffect) {
				StartCoroutine(ShowSelectEffect());
			}
			
			processSelectEffect = isSelected;
			  
			// A deselected item's fill drops to 0, while a selected one keeps its current fill.
			selectEffectObj.GetComponent<Image>().fillAmount = processSelectEffect?selectEffectObj.GetComponent<Image>().fillAmount:0;
		}
		
		/// <summary>
		/// The fill starts at 1 and drains 0.125 per second, so it is empty after 8 s; it runs
		/// until a deselect clears processSelectEffect.
		/// </summary>
		private IEnumerator ShowSelectEffect(){
			processSelectEffect = true;
			
			selectEffectObj.GetComponent<Image>().fillAmount = 1;
			
			while(processSelectEffect){
				float newAmount = selectEffectObj.GetComponent<Image>().fillAmount;
				
				newAmount -= Time.deltaTime*0.125f;
				
				newAmount = Mathf.Clamp01(newAmount);
				
				selectEffectObj.GetComponent<Image>().fillAmount = newAmount;
				
				yield return new WaitForEndOfFrame();
			}
			
			processSelectEffect = false;
		}
	}
}
