/*
 * Shows a tip for a restaurant item when RestaurantTipSignal carries true. The tip objects blink
 * three times while a hand slides three times from just below the item's slot to targetPos, each
 * run lasting about 4.5 seconds. A false signal stops both coroutines, cancels the hand tween and
 * hides the tips and the hand. The coroutines are started by name so that StopCoroutine with the
 * same names can end them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace TabTale.Zenmenia
{
	public class GameRestaurantTipView : GameView
	{
		public Transform TipTrans;
		public Transform handTrans;
		public Vector3 targetPos;
		private Vector3 initPos=Vector3.zero;
		public Transform[] ItemTrans;
		[Inject]
		public RestaurantTipSignal mRestaurantTipSignal{ get; set;}
		protected override void OnRegister ()
		{
			base.OnRegister ();
			mRestaurantTipSignal.AddListener (SetTipState);
		}
		protected override void OnUnRegister ()
		{
			mRestaurantTipSignal.RemoveListener (SetTipState);
			base.OnUnRegister ();
		}
		private void SetTipState(GameRestaurantItemId itemid,bool state){
			if (state) {
				StartCoroutine("StartTip");
				StartCoroutine("StartHandTip");
				SetInitPos(itemid);
			} else {
				StopCoroutine("StartTip");
				StopCoroutine("StartHandTip");
				LeanTween.cancel(handTrans.gameObject);
				OpenOrCloseTipTrans(false);
				SetInitPos(itemid);
				handTrans.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Slots are Hamburg 0, Cake 1, Salad 2, Juice 3 and coffee 4, so ItemTrans needs at least
		/// five entries; other ids leave the hand where it is.
		/// </summary>
		private void SetInitPos(GameRestaurantItemId itemid){
			switch (itemid) {
			case GameRestaurantItemId.Cake:
				handTrans.position = ItemTrans[1].position;
				break;
			case GameRestaurantItemId.coffee:
				handTrans.position = ItemTrans[4].position;
				break;
			case GameRestaurantItemId.Hamburg:
				handTrans.position = ItemTrans[0].position;
				break;
			case GameRestaurantItemId.Juice:
				handTrans.position = ItemTrans[3].position;
				break;
			case GameRestaurantItemId.Salad:
				handTrans.position = ItemTrans[2].position;
				break;
			}
			// Starts the hand 90 units below the slot; a slot at local y 300 gives y 210.
			initPos = handTrans.localPosition - new Vector3 (0, 90, 0);
			handTrans.localPosition = initPos;
		}
		private IEnumerator StartTip(){
			OpenOrCloseTipTrans (false);
			yield return new WaitForSeconds(0.5f);
			OpenOrCloseTipTrans (true);
			yield return new WaitForSeconds(1);
			OpenOrCloseTipTrans (false);
			yield return new WaitForSeconds(0.5f);
			OpenOrCloseTipTrans (true);
			yield return new WaitForSeconds(1);
			OpenOrCloseTipTrans (false);
			yield return new WaitForSeconds(0.5f);
			OpenOrCloseTipTrans (true);
			yield return new WaitForSeconds(1);
			OpenOrCloseTipTrans (false);
		}
		private void OpenOrCloseTipTrans(bool state){
			// Enumerating a Transform visits its direct children, so each child of TipTrans is
			// toggled, not TipTrans itself.
			foreach (Transform tip in TipTrans) {
				tip.gameObject.SetActive(state);
			}
		}

		private IEnumerator StartHandTip(){
			handTrans.gameObject.SetActive (true);
			handTrans.localPosition = initPos;
			// Each pass resets the hand to initPos, tweens it for 1 second, then rests 0.5
			// seconds.
			LeanTween.moveLocal (handTrans.gameObject, targetPos, 1);
			yield return new WaitForSeconds(1.5f);
			handTrans.localPosition = initPos;
			LeanTween.moveLocal (handTrans.gameObject, targetPos, 1);
			yield return new WaitForSeconds(1.5f);
			handTrans.localPosition = initPos;
			LeanTween.moveLocal (handTrans.gameObject, targetPos, 1);
			yield return new WaitForSeconds(1.5f);
			handTrans.gameObject.SetActive (false);
		}
	}
}
