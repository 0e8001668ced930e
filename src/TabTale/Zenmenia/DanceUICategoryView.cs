/*
 * A dance category button. All buttons of a DanceStep share curDanceCategorySelectSignal: a click
 * dispatches this button's step and name, and each listener for that step shows selectSprite if
 * the name is its own, else the sprite it had at registration. Pressing dispatches the name on a
 * separate press signal. Selecting a PlayDance button clears IsTeachStep.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

namespace TabTale.Zenmenia{
	public class DanceUICategoryView : GameView, IPointerClickHandler,IPointerDownHandler,IPointerUpHandler{
		[Inject]
		public GameData gameData{get;set;}
		[Inject]
		public SoundManager soundManager{ get; set; }

		[SerializeField]
		private string selfName = string.Empty;
		[SerializeField]
		private DanceStep targetDanceStep;
		private Sprite recordSprite;
		public Sprite selectSprite;
		private UnityEngine.UI.Image targetImage;
		public bool enableClick = true;
		private bool isSelect = false;
		protected override void OnRegister ()
		{
			base.OnRegister ();
			gameData.curDanceCategorySelectSignal.AddListener (OnButtonSelectedEvent);
			targetImage = gameObject.GetComponent<UnityEngine.UI.Image> ();
			// The sprite present at registration is kept as the unselected look that deselection
			// restores.
			recordSprite = targetImage.sprite;
		}
		protected override void OnUnRegister ()
		{
			gameData.curDanceCategorySelectSignal.RemoveListener(OnButtonSelectedEvent);

			base.OnUnRegister ();
		}

        /// <summary>
        /// Raises the pointer down event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
		public void OnPointerDown (PointerEventData eventData)
		{
			gameData.curDanceButtonUIPressSignal.Dispatch (selfName);
		}
		/// <summary>
		/// Raises the pointer up event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerUp (PointerEventData eventData)
		{

		}
        /// <summary>
        /// Raises the pointer click event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
		public void OnPointerClick (PointerEventData eventData)
		{
			if (!enableClick) {
				return;
			}
			soundManager.PlaySound (CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
			// The click sound still plays on an already selected button, but the selection is not
			// dispatched again.
			if (isSelect) {
				return;
			}
			gameData.curDanceCategorySelectSignal.Dispatch (targetDanceStep,selfName);
		}
		void OnButtonSelectedEvent (DanceStep pStep,string pTargetName)
		{
			// Events for other steps, or with a null or empty name, leave this button unchanged.
			if (pStep != targetDanceStep || string.IsNullOrEmpty(pTargetName)) {
				return;
			}
			// Any non-empty name other than selfName deselects, e.g. the "none" sent by
			// AutoDestoryUIView.
			isSelect = pTargetName == selfName;
			targetImage.sprite = isSelect ? selectSprite : recordSprite;
			// Selecting a PlayDance button clears the shared IsTeachStep flag.
			if (isSelect && targetDanceStep == DanceStep.PlayDance) {
				gameData.IsTeachStep = false;
			}
		}
	}
}
