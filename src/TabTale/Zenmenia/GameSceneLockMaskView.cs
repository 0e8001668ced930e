/*
 * Animates the scene-lock popup in on registration, then hands off to the mini store. This happens
 * either when the player clicks the map button or half a second after GameSceneLockAutoToMiniStore
 * carries a positive value. Both paths close the modal view and dispatch GameShowMiniStoreSignal
 * with true, and isClick stops the delayed path once the player has clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class GameSceneLockMaskView : GameView
	{
		public GameObject scaleParent;
		public GameObject grayBg;
		public GameObject mapButton;
		private bool isClick;

		[Inject]
		public GameShowMiniStoreSignal miniStore { get; set; }	

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GameSceneLockAutoToMiniStore toMiniStore {get; set;}
		protected override void OnRegister ()
		{
			base.OnRegister ();
			toMiniStore.AddListener(ToMiniStoreCallback);
			AppearUIView();
		}

		protected override void OnUnRegister ()
		{
			toMiniStore.RemoveListener(ToMiniStoreCallback);
			base.OnUnRegister ();
		}

		private void PingpongAnim(){
			// Loops between the current scale of 1 and 1.1 after the elastic entrance finishes.
			LeanTween.scale(this.mapButton,Vector3.one * 1.1f,1).setLoopPingPong();
		}

		private void AppearUIView()
		{
			// The button ignores raycasts until the panel's 0.3 second grow ends, and
			// ProcessButtonAfterAppear then re-enables it.
			mapButton.GetComponent<Image>().raycastTarget = false;
			mapButton.transform.localScale = Vector3.zero;
			LeanTween.scale(this.mapButton,Vector3.one *1f,1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
			scaleParent.transform.localScale = Vector3.zero;
			LeanTween.scale(this.scaleParent,Vector3.one,0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(ProcessButtonAfterAppear);
		}
		private void ProcessButtonAfterAppear()
		{
			mapButton.GetComponent<Image>().raycastTarget = true;
		}

		public void OnLockClick()
		{
			Debug.LogError("yynl GameSceneLockMaskView OnLockClick");
			isClick = true;
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick,SoundLayer.Main,false);
			this.GetComponent<AppModalView>().Close();
			miniStore.Dispatch(true);
		}

		private void ToMiniStoreCallback(int pTime)
		{
			if(pTime > 0)
			{
				StartCoroutine(OpenMiniStore());
			}
		}



		private IEnumerator OpenMiniStore()
		{
			yield return new WaitForSeconds(0.5f);
			// Skips the rest if the player already clicked, so the view is not closed and the
			// store signal is not dispatched a second time.
			if(isClick)
			{
				yield break;
			}
			
			grayBg.GetComponent<Image>().color = Color.clear;
			LeanTween.scale(scaleParent,Vector3.zero,0.2f).setEase(LeanTweenType.easeInBack);
			
			yield return new WaitForSeconds(0.2f);
			this.GetComponent<AppModalView>().Close();
			miniStore.Dispatch(true);
		}
	}
}
