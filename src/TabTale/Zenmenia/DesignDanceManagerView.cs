/*
 * Drives the dance-design screen. Each dance step signal slides the skill list, buttons and dance
 * list in or out with LeanTween, and the DesignDance step also clears the skill selection and may
 * start a drag tutorial. A placed skill arrives as effect data: a copy of the source icon flies to
 * its target, and then the slot init signal and the design-over check are dispatched. That check
 * counts filled slots in gameData.designDanceDataArray against listAvailableDanceItem, and it
 * makes the OK button clickable and animates it only when the two counts match. Listeners are
 * added in OnRegister and removed in OnUnRegister.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	public class DesignDanceManagerView : GameView
	{
		[Inject]
		public ProcessDanceStepSignal danceStepSignal {
			get;
			set;
		}
		
		[Inject]
		public GameData gameData {
			get;
			set;
		}
		
		[Inject]
		public GameRecordStateModel recordStateModel {
			get;
			set;
		}
		
		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal {
			get;
			set;
		}
		
		[Inject]
		public GamePluginManager pluginManager {
			get;
			set;
		}
		
		private bool isSelfStep {
			get;
			set;
		}
		
		public GameObject danceListParent;
		
		public GameObject skillListParent;
		
		public GameObject buttonsParent;
		
		public GameObject designDanceOkButton;
		
		private List<DanceSkillData> listDanceSkillDatas;
		
		public GameObject secondStep;
		
		public GameObject secondHandParent;
		
		public GameObject tipShield;
		
		public GameObject effectParent;
		
		public GameObject particleEffect;
		
		/// <summary>
		/// The dance list and the buttons use these Y values as given, while the skill list uses
		/// them negated, so it sits at -450 when hidden and -325 when shown.
		/// </summary>
		public float showPosY = 325f;
		public float hidePosY = 450f;
		
		protected override void OnRegister ()
		{
			base.OnRegister ();
			
			this.secondStep.SetActive (false);
			
			this.danceStepSignal.AddListener (ProcessDanceStepEvent);
			this.gameData.checkDesignDanceOverSignal.AddListener (CheckDesignDanceOverEvent);
			this.gameData.initDanceListItemDataSignal.AddListener (ProcessInitDanceListItemData);
			this.requestUpdatePriceSignal.AddListener (CheckDesignDanceOverEvent);
			
			this.listDanceSkillDatas = new  List<DanceSkillData> ();
			
			this.gameData.curDanceListIndex = 0;
			
			// Both lists start at their hidden positions, so the first step tween moves them from
			// there.
			this.danceListParent.transform.localPosition = new Vector3 (this.danceListParent.transform.localPosition.x, hidePosY, 0f);
			this.skillListParent.transform.localPosition = new Vector3 (this.skillListParent.transform.localPosition.x, -hidePosY, 0f);
			
			// The scroll viewport is sized to the width of the canvas scaler's rect.
			CanvasScaler uiCanvasScaler = this.skillListParent.GetComponentInParent<CanvasScaler> ();
			float gridAreaWidth = uiCanvasScaler.GetComponent<RectTransform> ().GetWidth ();
			
			ScrollRect skillScrollRect = this.skillListParent.GetComponentInChildren<ScrollRect> ();
			skillScrollRect.GetComponent<RectTransform> ().SetWidth (gridAreaWidth);
			
			GridLayoutGroup skillGridLayout = this.skillListParent.GetComponentInChildren<GridLayoutGroup> ();
			
			// The content width is n cells plus n-1 gaps; for example, 5 cells of 200 with spacing
			// 20 give 1000 + 80 = 1080.
			gridAreaWidth = skillGridLayout.cellSize.x * skillGridLayout.transform.childCount + skillGridLayout.spacing.x * (skillGridLayout.transform.childCount - 1);
			skillGridLayout.GetComponent<RectTransform> ().SetWidth (gridAreaWidth);
			
			// The content is offset right by its own width, and then the scroll position is reset
			// to the left end.
			skillGridLayout.GetComponent<RectTransform> ().localPosition = Vector3.right * gridAreaWidth;
			
			skillScrollRect.horizontalNormalizedPosition = 0f;
			
			// The OK button and its first child start non-clickable; CheckDesignDanceOverEvent
			// turns the button's raycast on only when every slot is filled.
			this.designDanceOkButton.GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;
			this.designDanceOkButton.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;
			
			// Passing DanceStep.None runs the non-design branch, which tweens everything to hidden
			// and clears IsTeachStep.
			this.ProcessDanceStepEvent (DanceStep.None);
		}
		
		protected override void OnUnRegister ()
		{
			this.gameData.initDanceListItemDataSignal.RemoveListener (ProcessInitDanceListItemData);
			this.danceStepSignal.RemoveListener (ProcessDanceStepEvent);
			this.requestUpdatePriceSignal.RemoveListener (CheckDesignDanceOverEvent);
			this.gameData.checkDesignDanceOverSignal.RemoveListener (CheckDesignDanceOverEvent);
			
			base.OnUnRegister ();
		}
		
		/// <summary>
		/// Pairs each Show_Design start call with one end call, even if the same step is signalled
		/// twice in a row.
		/// </summary>
		private bool isProcessingFlurry;
		
		private void ProcessDanceStepEvent (DanceStep pStep)
		{
			this.isSelfStep = (pStep == DanceStep.DesignDance);
			
			// Outside DesignDance, the skill list and the buttons tween to their hidden positions.
			float moveValue = !this.isSelfStep ? hidePosY : showPosY;
			
			LeanTween.moveLocalY (this.skillListParent, -moveValue, 0.2f);
			
			LeanTween.moveLocalY (this.buttonsParent, moveValue, 0.2f);
			
			// The dance list also stays shown during PlayDance, so the designed dance remains
			// visible while it plays.
			moveValue = (pStep == DanceStep.DesignDance || pStep == DanceStep.PlayDance) ? showPosY : hidePosY;
			
			LeanTween.moveLocalY (this.danceListParent, moveValue, 0.2f);
			
			if (this.isSelfStep) {
				
				if(!isProcessingFlurry){
					this.pluginManager.ShowSceneStartDurationFlurry("Show_Design");
					isProcessingFlurry = true;
				}
				
				// Each skill item compares this value with its targetAnimIndex, so -1 deselects
				// every item whose index differs.
				this.gameData.curDanceSkillSelectSignal.Dispatch (-1);
				
				ScrollRect skillScrollRect = this.skillListParent.GetComponentInChildren<ScrollRect> ();
				
				skillScrollRect.horizontalNormalizedPosition = 0f;
				
				// The tutorial runs only while ShowTeachStep is 0; the first tap on a skill item
				// sets it to 1.
				if (this.recordStateModel.ShowTeachStep == 0) {
					StartCoroutine (StartShowDragTip ());
				}

			} else {
				
				if(isProcessingFlurry){
					this.pluginManager.ShowSceneEndDurationFlurry("Show_Design");
					isProcessingFlurry = false;
				}
				
				this.gameData.IsTeachStep = false;
				
				if (pStep == DanceStep.PlayDance) {
					// -100 is stored and dispatched so that skill items with other indices show no
					// selection.
					this.gameData.curDanceSkillIndex = -100;
					this.gameData.curDanceSkillSelectSignal.Dispatch (this.gameData.curDanceSkillIndex);
				}
			}
		}
		
		/// <summary>
		/// Negative entries count as empty slots. For example, {2, -1, 5} with 3 available items
		/// gives 2 filled, so the button is reset and made non-clickable.
		/// </summary>
		private void CheckDesignDanceOverEvent ()
		{
			int filledCount = 0;
			for (int i = 0; i < this.gameData.designDanceDataArray.Length; i++) {
				
				if (gameData.designDanceDataArray [i] < 0) {
					continue;
				}
				filledCount++;
			}
			
			if (filledCount != this.gameData.listAvailableDanceItem.Count) {
				
				// Cancelling stops any running pop-in or ping-pong tween, and the scale is
				// restored so the button doesn't freeze mid-animation.
				LeanTween.cancel (this.designDanceOkButton);
				this.designDanceOkButton.transform.localScale = Vector3.one;
				
				this.designDanceOkButton.GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;
				this.designDanceOkButton.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;
				
				this.designDanceOkButton.transform.GetChild (0).localScale = Vector3.one;
				
				return;
			}
			
			
			// Only the button image becomes clickable; the first child stays non-clickable and is
			// hidden by scaling it to zero.
			this.designDanceOkButton.GetComponent<UnityEngine.UI.Image> ().raycastTarget = true;
			this.designDanceOkButton.transform.GetChild (0).localScale = Vector3.zero;
			
			LeanTween.cancel (this.designDanceOkButton);
			this.designDanceOkButton.transform.localScale = Vector3.zero;
			
			GameObject tempParticleEffect = Instantiate(this.particleEffect);
			tempParticleEffect.layer = this.designDanceOkButton.layer;
			tempParticleEffect.transform.localScale = Vector3.one;
			
			tempParticleEffect.transform.position = this.designDanceOkButton.transform.position;
			
			// The button pops in from zero over 1 s with an elastic ease, and then PingpongAnim
			// loops its scale between 1 and 1.1 until the next check cancels it.
			LeanTween.scale (this.designDanceOkButton, Vector3.one * 1f, 1f).setEase (LeanTweenType.easeOutElastic).setOnComplete (PingpongAnim);
			
		}
		
		private void PingpongAnim ()
		{
			LeanTween.scale (this.designDanceOkButton, Vector3.one * 1.1f, 1f).setLoopPingPong ();
		}
		
		/// <summary>
		/// Without both transforms nothing happens, so this view neither flies an icon nor
		/// initialises the slot.
		/// </summary>
		private void ProcessInitDanceListItemData (DesignDanceEffectData pData)
		{
			
			if (pData.fromTrans == null || pData.toTrans == null) {
				return;
			}
			
			GameObject iconCopy = Instantiate(pData.fromTrans.gameObject);
			
			iconCopy.transform.SetParent (this.effectParent.transform);
			iconCopy.transform.localScale = Vector3.one;
			iconCopy.transform.position = pData.fromTrans.position;
			// Swapping in the copy means the coroutine moves and destroys the copy, and the
			// original icon stays in the skill list.
			pData.fromTrans = iconCopy.transform;
			
			
			StartCoroutine (this.ProcessEffectFinished (pData));
		}
		
		private IEnumerator ProcessEffectFinished (DesignDanceEffectData pTargetData)
		{
			
			LeanTween.move (pTargetData.fromTrans.gameObject, pTargetData.toTrans.position, 0.3f);
			
			// The wait matches the 0.3 s tween, so the slot is initialised as the copy arrives.
			yield return new WaitForSeconds (0.3f);
			
			this.gameData.initDanceListItemSignal.Dispatch (pTargetData.targetIndex, pTargetData.targetImage, pTargetData.targetAnimIndex, pTargetData.isAdvanced);
			
			Destroy (pTargetData.fromTrans.gameObject);
			pTargetData = null;
			
			// Checks again now that a slot is filled, which may enable the OK button.
			this.gameData.checkDesignDanceOverSignal.Dispatch ();
		}
		
		/// <summary>
		/// Shows the shield and a hand over the first skill, and keeps IsTeachStep true so skill
		/// items ignore every press except one on isFirstSkill.
		/// </summary>
		private IEnumerator StartShowDragTip ()
		{
			this.gameData.IsTeachStep = true;
			this.tipShield.SetActive (true);
			
			yield return new WaitForSeconds (0.3f);
			UnityEngine.UI.GridLayoutGroup gridLayoutGroup = this.skillListParent.GetComponentInChildren<UnityEngine.UI.GridLayoutGroup> ();
			// The grid image stops taking raycasts during the tutorial; the end of this coroutine
			// restores it.
			gridLayoutGroup.GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;
			
			this.secondStep.SetActive (true);
			
			this.secondHandParent.transform.position = gridLayoutGroup.transform.GetChild (0).position;
			this.secondHandParent.SetActive (true);
			
			float tempTime = 0;
			// Waits frame by frame until a skill tap sets ShowTeachStep to a nonzero value.
			while (this.recordStateModel.ShowTeachStep == 0) {
				
				if (tempTime < Time.time) {
					tempTime = Time.time + 1f;
					
					
				}
				
				yield return new WaitForEndOfFrame ();
			}
			
			this.secondHandParent.SetActive (false);
			this.secondStep.SetActive (false);
			// The shield is drawn above its siblings for one frame before it is hidden.
			this.tipShield.transform.SetAsLastSibling ();
			
			yield return new WaitForEndOfFrame ();
			this.tipShield.SetActive (false);
			this.gameData.IsTeachStep = false;
			
			
			gridLayoutGroup.GetComponent<UnityEngine.UI.Image> ().raycastTarget = true;
		}

		[System.Serializable]
		private class DanceSkillData
		{
			public Vector2 targetScreenPos;
			public Texture2D targetUITexture;
			public int targetAnimIndex;
			
			public DanceSkillData (Vector2 pPos, Texture2D pTexture, int pIndex)
			{
				
				this.targetScreenPos = pPos;
				this.targetUITexture = pTexture;
				this.targetAnimIndex = pIndex;
			}
		}
	}
}
