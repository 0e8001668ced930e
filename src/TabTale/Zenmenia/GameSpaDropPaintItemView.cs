/*
 * Handles a spa tool that is pressed, dragged, placed on release and then dragged once more to
 * finish its category. On registration it records its resting pose, adds itself to the shared
 * GameData transform list, shows a first-time tooltip and subscribes to the spa-plate signal.
 * Release tweens it to targetPutPos, requests a clean of the category's main paint when the tween
 * ends, and starts a coroutine that hides the parents of the other registered tools and later
 * blinks the tool's child image. Once that coroutine sets startShowEffect, press and release do
 * nothing. The next drag stops the blinking, reports the category as over at most once, and on
 * drag end hides the tool's parent and may select the next category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameSpaDropPaintItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject]
		public GamePlayerDressController dressController { get;set; }

		[Inject]
		public RequestPlayAnimSignal requestAnimSignal { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public ShowOrHideSpaPlateSignal showOrHideSpaPlateSignal { get; set; }
		
		[Inject]
		public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal { get; set; }

		[Inject]
		public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }
		
		[Inject]
		public SpaCategoryOverSignal categoryOverSignal { get; set; }

		[Inject]
		public ShowOrHideToolTipSignal showToolTipSignal { get; set; }

		[Inject]
		public SoundManager soundManager { get;set; }


		/// <summary>
		/// Keys the tooltip state, the clean-paint and category-over signals and the next-category
		/// lookup.
		/// </summary>
		public AssetCategoryType 	targetCategoryType;
		/// <summary>
		/// HideTargetObjs negates its argument here, so passing true deactivates these objects.
		/// </summary>
		public GameObject[] 		hideObjs;

		private Vector3 				recordScale;
		private Vector3 				recordPos;

		/// <summary>
		/// Applied as the held scale without any extra factor.
		/// </summary>
		public Vector3					changeScale = Vector3.one;
		public Vector3					toolPosOffSet;
		public Vector3					toolRayPos;

		private Vector3					recordEurAngle;
		public Vector3					changeAngle;

		/// <summary>
		/// Local position under the original parent that the tool tweens to on every release.
		/// </summary>
		public Vector3					targetPutPos = Vector3.zero;

		private Image 					dragParentImage;
		private Transform 				recordParentTrans;
		
		/// <summary>
		/// First child's Image; blinked by ProcessSpecialTools and set back to white when the
		/// blinking ends.
		/// </summary>
		private Image					selfImage;
		/// <summary>
		/// Makes categoryOverSignal fire at most once for this view.
		/// </summary>
		private bool					isCategoryFinished = false;

		private Camera 					uiCamera;

		/// <summary>
		/// startShowEffect is set one frame after release and makes press and release return early;
		/// stopShowEffect is set by the following drag and ends the blink loop.
		/// </summary>
		private bool					startShowEffect = false;
		private bool					stopShowEffect = false;

		protected override void OnRegister()
		{
			base.OnRegister();

			recordScale = transform.localScale;
			recordPos = transform.localPosition;
			
			recordEurAngle = transform.localEulerAngles;
			
			recordParentTrans = transform.parent;
			
			// Registers this tool so that placing any registered tool hides the others.
			InitPutToolsData();

			// Shows the tooltip only while the category is missing from listTipCategoryDatas;
			// FinishedTip adds it on the first release.
			InitTipData();

			dragParentImage = GameObject.Find("Spa_ToolsDragParent").GetComponent<Image>();
			// Needs at least one child carrying an Image.
			selfImage = transform.GetChild(0).GetComponent<Image>();
			uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();

			showOrHideSpaPlateSignal.AddListener(ShowOrHideSpaPlateEvent);
		}
		
		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;
			
			showOrHideSpaPlateSignal.RemoveListener(ShowOrHideSpaPlateEvent);
			
			// Drops this tool from the shared list so later ProcessSpecialTools loops skip it.
			gameData.listNoseStripTrans.Remove(transform);

			// Hides the tooltip and clears isTipShow, even when this view did not show it.
			HideTipData();

			base.OnUnRegister();
		}
		
		public void OnPointerDown (PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
			// The effect phase only reacts to drags, so the tool is not lifted again by a press.
			if (startShowEffect == true)
			{
				return;
			}
			SetDragToolParent(true);
			HideTargetObjs(true);
			ChangeTransform(true, eventData.position);

			// Re-enabled one frame after release by ProcessSpecialTools so the placed tool can
			// catch the finishing drag.
			GetComponent<CanvasGroup>().blocksRaycasts = false;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera();

			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.PaintbrushUp);
		}
		
		public void OnPointerUp (PointerEventData eventData)
		{
			if (startShowEffect == true)
			{
				return;
			}

			FinishedTip();

			SetDragToolParent(false);

			// The clean-paint signal is sent only after the 0.2 s tween completes.
			LeanTween.moveLocal(this.gameObject, targetPutPos, 0.2f).setOnComplete(ProcessCleanMainMaskPaint);

			gameData.spaDropItemInUse = true;
			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.PaintbrushDown);
			StartCoroutine(ProcessSpecialTools());
		}
		
		public void OnBeginDrag (PointerEventData eventData)
		{
			// During the first press-and-move this flag is still false, so that drag only moves
			// the tool; only a drag after placement finishes the category.
			if (startShowEffect == true)
			{
				stopShowEffect = true;
				soundManager.PlaySound(CustomSoundMapping.Map.Nosestripdown, SoundLayer.Main);
				if (isCategoryFinished == false)
				{
					isCategoryFinished = true;
					categoryOverSignal.Dispatch(targetCategoryType);
				}
			}
		}
		
		public void OnDrag (PointerEventData eventData)
		{
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			transform.position = transform.TransformPoint(toolPosOffSet);
		}
		
		public void OnEndDrag (PointerEventData eventData)
		{
			if (startShowEffect == true)
			{
				gameData.spaDropItemInUse = false;

				// The parent is still the original one here, because presses during the effect
				// return before reparenting.
				transform.parent.localScale = Vector3.zero;

				ProcessCategoryOver();
			}
		}

		private void InitPutToolsData()
		{
			gameData.listNoseStripTrans.Add(transform);
		}

		private void ShowOrHideSpaPlateEvent(bool pIsShow, AssetCategoryType pCategoryType)
		{
			// Any plate signal, whatever its arguments, clears the in-use flag and hides this tool
			// by zero scale.
			gameData.spaDropItemInUse = false;
			transform.localScale = Vector3.zero;

			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.WashFace);
		}

		private void ProcessCleanMainMaskPaint()
		{
			cleanMainPaintSignal.Dispatch(targetCategoryType, true);
		}

		/// <summary>
		/// Hides the parents of the other registered tools, waits one frame, re-enables raycasts
		/// and sets startShowEffect. The image stays unchanged for 4 s, then alternates every 0.5
		/// s: alpha 0 at about 4 s, 255 at 4.5 s, 0 at 5 s. The loop checks once per frame and ends
		/// when stopShowEffect is set.
		/// </summary>
		private IEnumerator ProcessSpecialTools()
		{
			foreach (Transform item in gameData.listNoseStripTrans) 
			{
				if (transform != item)
				{
					item.parent.localScale = Vector3.zero;
				}
			}
			soundManager.PlaySound(CustomSoundMapping.Map.PimpleSwab, SoundLayer.Main);
			yield return 	new WaitForEndOfFrame();
			
			this.GetComponent<CanvasGroup>().blocksRaycasts = true;

			startShowEffect = true;
			float endTime = Time.time + 4;
			bool makeTurn = false;
			while (startShowEffect == true && stopShowEffect == false)
			{
				if (endTime < Time.time)
				{
					endTime = Time.time + 0.5f;
					Color tempColor = selfImage.color;
					tempColor.a = makeTurn == false ? 0 : 255;
					selfImage.color = tempColor;
					makeTurn = !makeTurn;
				}
				yield return 	new WaitForEndOfFrame();
			}
			selfImage.color = Color.white;
		}

		private void HideTargetObjs(bool pStatus)
		{
			for (int i = 0; i < hideObjs.Length; i++) 
			{
				hideObjs[i].SetActive(!pStatus);
			}
		}
		
		
		private void SetDragToolParent(bool pStatus)
		{
			dragParentImage.enabled = pStatus;
			
			Transform tempParent = pStatus == false ? recordParentTrans : dragParentImage.transform;
			this.transform.SetParent(tempParent);
		}
		
		private void ChangeTransform(bool pStatus, Vector3 pPos)
		{
			transform.localScale = pStatus == false ? recordScale : changeScale;
			
			transform.localEulerAngles = pStatus == false ? recordEurAngle : changeAngle;
			
			if (pStatus == true)
			{
				transform.position = uiCamera.ScreenToWorldPoint(pPos);
				transform.position = transform.TransformPoint(toolPosOffSet);
			}else{
				transform.localPosition = recordPos;
			}
		}

		private void ProcessCategoryOver()
		{
			// The nose-strip-up animation and the switch to the next category run only if
			// listSpaOverCategory already holds this category.
			if (gameData.listSpaOverCategory.Contains(targetCategoryType) == false)
			{
				return;
			}

			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.NoseStripUp);

			buttonSelectByNameSignal.Dispatch(gameData.GetNextSpaCategoryName(targetCategoryType));
		}
		

		private void InitTipData()
		{
			if (gameData.listTipCategoryDatas.Contains(targetCategoryType) == true)
			{
				return;
			}
			/// show tip
			showToolTipSignal.Dispatch(targetCategoryType, true);
			gameData.isTipShow = true;

			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.FaceExpressionAnimMapping.Tip);
		}

		private void HideTipData()
		{
			gameData.isTipShow = false;
			showToolTipSignal.Dispatch(targetCategoryType, false);
		}

		/// <summary>
		/// Called on every release, but acts only once per category across all views, because the
		/// category stays in the shared list.
		/// </summary>
		private void FinishedTip()
		{
			if (gameData.listTipCategoryDatas.Contains(targetCategoryType) == true)
			{
				return;
			}

			gameData.listTipCategoryDatas.Add(targetCategoryType);

			HideTipData();
		}
	}
}
