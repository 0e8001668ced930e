/*
 * Runs a coin's drop, wobble and flight into the status icon, then credits its value. Update steps
 * through a timed sequence: the drop animation plays, 2.7 seconds later stars and random punch
 * wobbles start, and after 4 more seconds FlyToTarget is called. A click, or a drag passing over
 * the coin, calls FlyToTarget early. The flight tween starts only once, and when it ends the
 * coin's value goes out on GoldMoveFinishSignal and the coin's parent is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameRestaurantGoldMoveView : GameView ,IPointerClickHandler, IDragHandler,IEndDragHandler
	{
		private float destroyTime = 4f;
		private Camera uiCamera;
		public bool isLeft = false;

		public int value;
		public ParticleSystem starPar;

		public bool isPlaingAni = false;
		private int curStatusIndex =0; //0 idle 1 selected.
		private bool isPlayDownAudio = false;

		private float timeRecord =0;
		private bool  playShakePos=false;
		/// <summary>
		/// Sequence step: 0 drop, 1 wobble, 2 fly, 3 done; step 3 has no case, so nothing more
		/// happens.
		/// </summary>
		private int playAnimStepIndex =0;
		private float shakePosTimeRecord = 0;
		private bool isDragging = false;
		[Inject]
		public GoldMoveFinishSignal mGoldMoveFinishSignal{ get; set;}

		[Inject]
		public GameData mGameData{ get; set;}
		[Inject]
		public SoundManager soundManager { get; set; }

		protected override void OnRegister ()
		{
			base.OnRegister ();
			uiCamera = GameObject.Find ("Camera_UI").GetComponent<Camera> ();
		}
		protected override void OnUnRegister ()
		{
			// A coin that flies off and is destroyed mid-drag never gets its end-drag event.
			if (isDragging) {
				mGameData.dressCanDrag = true;
			}
			base.OnUnRegister ();
		}
		#region IPointerClickHandler implementation
		public void OnPointerClick (PointerEventData eventData)
		{
			FlyToTarget ();
		}
		#endregion

		public void OnDrag (PointerEventData eventData)
		{
			// Blocks other dragging while this drag lasts; OnEndDrag sets it back, or OnUnRegister
			// does if the coin is destroyed first.
			mGameData.dressCanDrag = false;
			isDragging = true;
			// Every coin under the pointer is collected, not only this one, so one swipe sends
			// each coin it crosses that is not already flying.
			List<GameRestaurantGoldMoveView> coins = GoldGetComponents<GameRestaurantGoldMoveView> (uiCamera, eventData.position);

			foreach (GameRestaurantGoldMoveView coin in coins) {
				if (coin.isPlaingAni == false) {
					coin.FlyToTarget ();
				}
			}

		}
		public void OnEndDrag (PointerEventData eventData)
		{
			mGameData.dressCanDrag = true;
			isDragging = false;
		}
		private void Update(){

			if(!isPlayDownAudio){
				// Plays the landing sound once, when local y first comes within 10 of 120, i.e.
				// between 110 and 130.
				if (Mathf.Abs(this.transform.localPosition.y - 120) <10 ){
					isPlayDownAudio = true;
					soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main, false);
				}
			}

			switch (curStatusIndex){
			case 0://idle
				if (timeRecord < Time.time){
					PlayTargetAnimation();
				}
				break;
			case 1:
				break;
			}
			PlayShakePosition ();
		}
		private void PlayTargetAnimation(){
			switch (playAnimStepIndex){
			case 0:
				timeRecord = Time.time + 2.7f;
				if (isLeft && mGameData.currentSceneId == GameSceneId.Clinic){
					GetComponent<Animation>().Play("GoldLeftMove");
				}else {
					GetComponent<Animation>().Play("GoldMove");
				}
				playAnimStepIndex = 1;
				break;
			case 1://play soft shake of position.
				starPar.Play();
				playShakePos = true;
				playAnimStepIndex =2;
				// After destroyTime (4 seconds) of wobbling, step 2 sends the coin to the target.
				timeRecord = Time.time + destroyTime;
				// The int overload of Random.Range excludes its upper bound, so the first punch
				// comes 2 or 3 seconds later; PlayShakePosition repeats that interval.
				shakePosTimeRecord = Time.time + UnityEngine.Random.Range(2,4);
				break;
			case 2:
				FlyToTarget();
				playAnimStepIndex = 3;
				break;
			}
		}
		private void PlayShakePosition(){
			if (playShakePos){
				if ( shakePosTimeRecord < Time.time) {
					shakePosTimeRecord = Time.time + UnityEngine.Random.Range(2,4);
					GetComponent<Animation> ().Play ("GoldPunch");
				}
			}
		}
		public void FlyToTarget(){
			// These resets run even when the flight is refused below, so the sequence and the
			// wobble stop either way.
			curStatusIndex = 1;
			isPlayDownAudio= true;
			playShakePos = false;
			GetComponent<Animation>().Stop();
			// Once StartToTarget has run, raycastTarget is off and isPlaingAni is set, so a coin
			// never starts its flight twice.
			if (!GetComponent<Image> ().raycastTarget || isPlaingAni) {
				return;
			}
			StartToTarget ();
		}
		private void StartToTarget(){
			GetComponent<Image> ().raycastTarget = false;
			isPlaingAni = true;
			if (GameObject.Find ("statesIcon") != null) {
				GameObject go1 = new GameObject ();
				go1.transform.parent = this.transform.parent;
				go1.transform.position = GameObject.Find ("statesIcon").transform.position;
				Vector3[] path = new Vector3[4];
				path[0] = transform.localPosition;
				path[3] = go1.transform.localPosition;
				// Both inner points are the midpoint, e.g. coin (0,0) and icon (200,400) give
				// (100,200), so the path runs straight to the icon.
				path[1] = new Vector3((transform.localPosition.x + go1.transform.localPosition.x)/2, (transform.localPosition.y + go1.transform.localPosition.y)/2, 0);
				path[2] = path[1];
				Hashtable args = new Hashtable (); 
				args.Add ("path", path);
				LeanTween.moveLocal(this.gameObject,path,0.8f);
				// Both tweens last 0.8 seconds; only the completion of the scale tween calls
				// GoldDestroySelf.
				LeanTween.scale(this.gameObject,new Vector3(0.48f,0.48f,0f),0.8f).setOnComplete(GoldDestroySelf);
			}
		}
		private void GoldDestroySelf(){
			mGoldMoveFinishSignal.Dispatch (value);
			soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
			Destroy (this.transform.parent.gameObject);
		}
		public static List<T> GoldGetComponents<T>(Camera camera ,Vector3 ScreenPos) where T : MonoBehaviour
		{
			// Casts a 3D physics ray 1000 units long through the screen point and keeps the first
			// T in each hit object or its children; with no hits the list is empty.
			Ray ray = camera.ScreenPointToRay (ScreenPos);
			RaycastHit[] hits = Physics.RaycastAll (ray,1000);
			List<RaycastHit> listHit = new List<RaycastHit>(hits);
			List<T> listResult = new List<T> ();
			foreach (RaycastHit hit in listHit) {
				T t = hit.transform.GetComponentInChildren<T> ();
				if (t != null) {
					listResult.Add (t);
				}
			}
			return listResult;
		}
	}
}
