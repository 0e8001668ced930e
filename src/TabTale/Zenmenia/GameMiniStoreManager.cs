/*
 * Shows a store popup that scales in on register and leaves by one of two exits. A store-close
 * signal shrinks it, clears the background, releases the lock mask and closes the modal. A
 * "GoStore" button shrinks it, then opens the normal store and closes. The isActive flag lets only
 * the first exit run, so a second click or signal during the half-second tween is ignored. Tweens
 * ignore time scale, so they play even when Time.timeScale is zero.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.implicitBind;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameMiniStoreManager : GameView
	{
		public GameObject scaleParent;
		public GameObject grayBg;

		[Inject] public GameCommonNameButtonSignal commonIdButtonSignal { get; set; }
		[Inject] public GameShowNormalStoreSignal showNormalStoreSignal { get; set; }
		[Inject] public GameSceneLockMaskSignal lockMaskSignal { get; set; }
		[Inject] public StorePopupCloseSignal storePopupCloseSignal {get;set;}

		protected override void OnRegister()
		{
			base.OnRegister();
			commonIdButtonSignal.AddListener(OnCommonIdButtonClicked);
            storePopupCloseSignal.AddListener(popupViewDisAppear);
			popupViewAppear();
		}

		protected override void OnUnRegister()
		{
			commonIdButtonSignal.RemoveListener(OnCommonIdButtonClicked);
			storePopupCloseSignal.RemoveListener(popupViewDisAppear);

			Resources.UnloadUnusedAssets();
			base.OnUnRegister();
		}

		/// <summary>
		/// Only the "GoStore" name is handled; other names are ignored.
		/// </summary>
		private void OnCommonIdButtonClicked(string pTargetName)
		{
			switch (pTargetName)
			{
			case "GoStore":
				ProcessGoToStore();
				break;
			}
		}

		private void popupViewAppear()
		{
			scaleParent.transform.localScale = Vector3.zero;
			LeanTween.scale(scaleParent, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		}

		public void popupViewDisAppear()
		{
			if(!isActive)
				return ;
			isActive = false;
			grayBg.GetComponent<Image>().color = Color.clear;
			LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
		}

		private void popupDisappear()
		{
			// The listener is removed before the modal closes, so a further close signal does not
			// reach this popup while it shuts.
			storePopupCloseSignal.RemoveListener(popupViewDisAppear);
			lockMaskSignal.Dispatch(false);
			GetComponent<AppModalView>().Close();
		}

		private bool isActive = true;
		public void ProcessGoToStore()
		{
			if(!isActive)
				return ;
			isActive = false;
			LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(GoToStore);
		}
		private void GoToStore()
		{
			showNormalStoreSignal.Dispatch();
			GetComponent<AppModalView>().Close();
		}
	}
}
