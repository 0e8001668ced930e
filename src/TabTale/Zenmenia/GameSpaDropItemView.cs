/*
 * For the mask category, lets the player press a spa tool on the UI canvas, drag it with the
 * pointer and snap it to the nearest free resting spot on release. OnRegister records the tool's
 * starting scale, rotation, local position and parent, fills the shared put-position list in
 * GameData and subscribes to the nozzle and spa-plate signals. Pointer down moves the tool under a
 * drag layer, hides the listed objects, resizes it and stops it blocking raycasts. Pointer up
 * restores the parent, shows the objects again and places the tool. A true nozzle status, or any
 * spa-plate signal, resets the tool to its recorded pose while spots remain and hides it by zero
 * scale once none remain.
 */
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameSpaDropItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject]
		public GameMakeupController makeupController { get;set; }

		[Inject]
		public GamePlayerDressController dressController { get;set; }

		[Inject]
		public RequestPlayAnimSignal requestAnimSignal { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public SpaNozzleStatusSignal nozzleStatusSignal { get; set; }

		[Inject]
		public ShowOrHideSpaPlateSignal showOrHideSpaPlateSignal { get; set; }

		[Inject]
		public SoundManager soundManager { get;set; }

		/// <summary>
		/// Only Spa_Mask has a put-position, animation and reset branch; other values are dragged
		/// and dropped without snapping.
		/// </summary>
		public AssetCategoryType 	targetCategoryType;
		/// <summary>
		/// Deactivated while the tool is held and reactivated on release.
		/// </summary>
		public GameObject[] 		hideObjs;

		/// <summary>
		/// Captured once in OnRegister; ChangeTransform(false, ...) restores scale, rotation and
		/// local position from these values.
		/// </summary>
		private Vector3 				recordScale;
		private Vector3 				recordPos;

		/// <summary>
		/// The held scale is changeScale * 0.8, so the default (1,1,1) gives (0.8,0.8,0.8).
		/// </summary>
		public Vector3					changeScale = Vector3.one;
		/// <summary>
		/// Applied through TransformPoint, so it is measured along the tool's own rotated and
		/// scaled axes, not in world units.
		/// </summary>
		public Vector3					toolPosOffSet;
		public Vector3					toolRayPos;

		private Vector3					recordEurAngle;
		public Vector3					changeAngle;

		private Image 					dragParentImage;
		private Transform 				recordParentTrans;
		private Camera 					uiCamera;

		protected override void OnRegister()
		{
			base.OnRegister();

			// Must run before any press, since these values are the reset target.
			recordScale = transform.localScale;
			recordPos = transform.localPosition;

			recordEurAngle = transform.localEulerAngles;

			recordParentTrans = transform.parent;

			// Replaces the shared list, so each registered mask tool starts again from both spots.
			InitPutToolsData();

			// Looked up by name and tag at registration; every later pointer handler relies on
			// both being found.
			dragParentImage = GameObject.Find("Spa_ToolsDragParent").GetComponent<Image>();
			uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
			
			nozzleStatusSignal.AddListener(SpaNozzleStatusEvent);
			
			showOrHideSpaPlateSignal.AddListener(ShowOrHideSpaPlateEvent);
		}

		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;

			nozzleStatusSignal.RemoveListener(SpaNozzleStatusEvent);
			
			showOrHideSpaPlateSignal.RemoveListener(ShowOrHideSpaPlateEvent);

			gameData.listNoseStripTrans.Remove(transform);

			base.OnUnRegister();
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.Cucumber, SoundLayer.Main);
			SetDragToolParent(true);
			HideTargetObjs(false);
			// Runs after reparenting, so the new local scale and rotation are relative to the drag
			// layer.
			ChangeTransform(true, eventData.position);

			// Lets pointer events reach UI underneath while dragging; turned back on only by a
			// reset in SpaNozzleStatusEvent.
			GetComponent<CanvasGroup>().blocksRaycasts = false;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera();
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			SetDragToolParent(false);
			HideTargetObjs(true);
			ProcessPutTools();
		}

		public void OnBeginDrag (PointerEventData eventData)
		{
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.WashingAgv);
				break;
			}
		}

		public void OnDrag (PointerEventData eventData)
		{
			// Places the pivot at the pointer's world point first, then shifts it by toolPosOffSet
			// in the tool's own axes.
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			transform.position = transform.TransformPoint(toolPosOffSet);
		}

		public void OnEndDrag (PointerEventData eventData)
		{
		}

		/// <summary>
		/// For Spa_Mask, creates a new list of two local resting spots in GameData; other
		/// categories leave it untouched.
		/// </summary>
		private void InitPutToolsData()
		{
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				gameData.listSpaPutPos = new List<Vector3>();
				gameData.listSpaPutPos.Add(new Vector3(-190, 335, 0));
				gameData.listSpaPutPos.Add(new Vector3(-385, 335, 0));
				break;
			}
		}

		/// <summary>
		/// Compares x only, in local space of the original parent restored just before. Example:
		/// released at x -250 gives distances 60 and 135, so (-190,335,0) is chosen, removed from
		/// the list and tweened to over 0.2 s, leaving (-385,335,0) for the next tool.
		/// </summary>
		private void ProcessPutTools()
		{
			Vector3 closestPos = Vector3.zero;

			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				// If no spot is nearer than 1000 units on x, or the list is empty, closestPos
				// stays at zero.
				float closestDis = 1000;
				foreach (Vector3 item in gameData.listSpaPutPos) 
				{
					float tempDis = Mathf.Abs(item.x - transform.localPosition.x);
					if (tempDis < closestDis)
					{
						closestPos = item;
						closestDis = tempDis;
					}
				}

				gameData.listSpaPutPos.Remove(closestPos);

				LeanTween.moveLocal(this.gameObject, closestPos, 0.2f);

				// Shared flag marking the tool as placed; cleared by a true nozzle status.
				gameData.spaDropItemInUse = true;
				requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.WashingAgv);
				break;
			}
		}

		/// <summary>
		/// Only a true status acts. While spots remain, the list is filled again and the tool
		/// returns to its recorded pose and accepts presses; with none left it is shrunk to zero
		/// scale.
		/// </summary>
		private void SpaNozzleStatusEvent(bool pStatus)
		{
			if (pStatus == true)
			{
				gameData.spaDropItemInUse = false;

				switch (targetCategoryType) {
				case AssetCategoryType.Spa_Mask:
					if (gameData.listSpaPutPos.Count > 0)
					{
						InitPutToolsData();
						ChangeTransform(false, recordPos);
						GetComponent<CanvasGroup>().blocksRaycasts = true;
					}else{
						transform.localScale = Vector3.zero;
					}
					break;
				}
			}
		}

		private void ShowOrHideSpaPlateEvent(bool pIsShow, AssetCategoryType pCategoryType)
		{
			// Any plate show or hide, whatever its arguments, releases the tool before the
			// wash-face animation is requested.
			SpaNozzleStatusEvent(true);
			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, CustomAnimMapping.SpaAnimMapping.WashFace);
		}

		private void HideTargetObjs(bool pStatus)
		{
			for (int i = 0; i < hideObjs.Length; i++) 
			{
				hideObjs[i].SetActive(pStatus);
			}
		}


		private void SetDragToolParent(bool pStatus)
		{
			dragParentImage.enabled = pStatus;

			// On release the tool goes back to the parent captured at registration.
			Transform tempParent = pStatus == false ? recordParentTrans : dragParentImage.transform;
			this.transform.SetParent(tempParent);
		}

		private void ChangeTransform(bool pStatus, Vector3 pPos)
		{
			transform.localScale = pStatus == false ? recordScale : changeScale * 0.8f;

			transform.localEulerAngles = pStatus == false ? recordEurAngle : changeAngle;

			if (pStatus == true)
			{
				transform.position = uiCamera.ScreenToWorldPoint(pPos);
				transform.position = transform.TransformPoint(toolPosOffSet);
			}else{	
				transform.localPosition = recordPos;
			}
		}
	}

}
