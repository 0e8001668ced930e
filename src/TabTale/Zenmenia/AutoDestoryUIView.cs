/*
 * Removes targetDestoryObj once delayTime seconds pass after registration. It tweens the object to
 * toPos (0.2s if afterMove, else 0.1s), destroys it on completion, and dispatches the
 * dance-category select signal with "none". While the pointer hovers, the timer is suspended;
 * leaving restarts the full delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.UI;
namespace TabTale.Zenmenia{
	public class AutoDestoryUIView : GameView,IPointerEnterHandler,IPointerExitHandler{
		[Inject]
		public GameData gameData{get;set;}

		public float delayTime = 2;
		public GameObject targetDestoryObj;
		public Vector3 toPos = Vector3.zero;
		private float recordTime;
		/// <summary>
		/// Stops Update from firing again, and also serves as the hover pause flag.
		/// </summary>
		private bool worked = false;
		public bool afterMove = false;
		public DanceStep targetDanceStep;
		protected override void OnRegister ()
		{
			base.OnRegister ();
			// E.g. a delayTime of 2 at registration time 10 fires on the first frame after 12.
			recordTime = Time.time + delayTime;
		}
		protected override void OnUnRegister (){
			targetDestoryObj = null;

			base.OnUnRegister ();
		}
		void Update(){
			if (worked) {
				return;
			}
			if (recordTime < Time.time) {
				worked = true;
				float time = afterMove?0.2f:0.1f;
				LeanTween.moveLocal (targetDestoryObj, toPos, time).setDestroyOnComplete (true);
				// "none" is non-empty, so DanceUICategoryView deselects every button of
				// targetDanceStep whose selfName differs.
				gameData.curDanceCategorySelectSignal.Dispatch (targetDanceStep,"none");
			}
		}
		/// <summary>
		/// Raises the pointer enter event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerEnter (PointerEventData eventData)
		{
			worked = true;
		}
		/// <summary>
		/// Raises the pointer exit event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerExit (PointerEventData eventData)
		{
			// Leaving restarts the whole delay from now rather than resuming the remaining time.
			recordTime = Time.time + delayTime;
			worked = false;
		}
	}
}
