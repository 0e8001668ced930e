/*
 * Drives a replay button that has three states. If the UltimateDance product is in the inventory,
 * a click dispatches "ShowFinalScoreReplay" and invokes unityEvents. If not, and a rewarded ad is
 * both allowed and ready, a click requests the ad and a successful result does the same replay.
 * Otherwise a click opens the mini store limited to that product. The state is recomputed on
 * register and on every RequestRefreshButtonRvSignal, and a failed ad dispatches that signal.
 * Pointer down and up scale the button for press feedback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;

namespace TabTale.Zenmenia {
	public class ShowReplayButtonView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

		/// <summary>
		/// Sent with the ad request and used to filter RewardedAdResultSignal, so results for other
		/// requests are ignored.
		/// </summary>
		private const string rvKey = "Theatre_Replay_RV";
		public GameObject mLockekObj;
		public GameObject mGetFreeObj;
		/// <summary>
		/// Cached by InitLoackStatus and cleared after a successful reward; OnPointerClick reads it
		/// without requerying the ad.
		/// </summary>
		private bool mIsRvReady;

		[Inject] public IRewardedAds rewardedAds {get;set;}
		[Inject] public GameCommonNameButtonSignal nameButtonSignal { get; set; }
		[Inject] public SoundManager soundManager { get; set; }	
		[Inject] public GamePluginManager pluginManager { get; set; }	
		[Inject] public RequestRewardedAdsSignal requestRvSignal {get;set;}
		[Inject] public RewardedAdResultSignal rewardAdResultSignal {get;set;}
		[Inject] public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }


		public GameObject getFreeEffect;	
		public UnityEvent unityEvents;
		/// <summary>
		/// Overwritten from the inventory in InitLoackStatus on every register and refresh.
		/// </summary>
		public bool mIsUnlocked = false;
		public Sprite toSprite;
		public Vector3 toScale = Vector3.one * 1.1f;
		private Vector3 recordScale = Vector3.one;

		[Inject] public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }
		[Inject] public GameData gameData { get; set; }
		[Inject] public GameRecordStateModel recordStateModel { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();	

			// The scale at registration is saved so that pointer-up restores it rather than
			// Vector3.one.
			recordScale = this.transform.localScale;
			InitLoackStatus();

			refreshRvSignal.AddListener(InitLoackStatus);
		}
		
		protected override void OnUnRegister()
		{
			refreshRvSignal.RemoveListener(InitLoackStatus);
			// The result listener is also removed here in case the view unregisters while an ad
			// request is still pending.
			rewardAdResultSignal.RemoveListener(RewardResultEvent);
			base.OnUnRegister();
		}

		#region IPointerClickHandler implementation

		public void OnPointerClick (PointerEventData eventData)
		{
			if(mIsUnlocked == false){
				if(mIsRvReady){
					pluginManager.LogEvent("Rewarded_Videos", "Video_Clicked", rvKey);
					// The result listener is attached just before the request, so the answer
					// reaches RewardResultEvent, which detaches it.
					rewardAdResultSignal.AddListener(RewardResultEvent);
					requestRvSignal.Dispatch(new GameElementData(GameElementType.State, rvKey));
				}else{
					// The limit fields are set before the store signal so that the mini store
					// opens limited to the UltimateDance product.
					gameData.isLimitShowScene = true;
					gameData.LimitShowSceneProductId = GameProductId.UltimateDance;
					showMiniStoreSignal.Dispatch(false);
				}
			}else{
				nameButtonSignal.Dispatch("ShowFinalScoreReplay");
				unityEvents.Invoke();
			}
		}

		#endregion

		#region IPointerDownHandler implementation

		public void OnPointerDown (PointerEventData eventData)
		{
			this.transform.localScale = toScale;
		}

		#endregion
		
		#region IPointerUpHandler implementation

		public void OnPointerUp (PointerEventData eventData)
		{
			this.transform.localScale = recordScale;
		}

		#endregion
		

		/// <summary>
		/// Owning the item hides both the locked and the get-free overlays. Otherwise exactly one
		/// is shown, depending on whether a rewarded ad can be used.
		/// </summary>
		private void InitLoackStatus(){
			var identifier = gameData.GetProductBundleIdentifier (GameProductId.UltimateDance);
			mIsUnlocked = inventoryStateModel.HasItem(identifier);

			if(mIsUnlocked == false){
				// Both conditions must hold. Because of short-circuiting, IsAdReady is not called
				// when CanShowAds is false.
				mIsRvReady = (recordStateModel.CanShowAds) &&
					rewardedAds.IsAdReady();

				if(mIsRvReady){
					// The availability impression is logged every time the status is recomputed
					// while an ad is ready.
					pluginManager.LogEvent("Rewarded_Videos", "Video_Available_Impression", "Theatre_Show_Replay");
				}
				
				mLockekObj.SetActive(!mIsRvReady);
				mGetFreeObj.SetActive(mIsRvReady);
			}else{
				mLockekObj.SetActive(false);
				mGetFreeObj.SetActive(false);
			}
		}
		
		private void RewardResultEvent(bool pResult, GameElementData pData){
			// This return comes before RemoveListener, so the handler stays attached until a
			// result with its own key arrives.
			if(pData.key != rvKey){ return; }

			if(pResult){
				if(getFreeEffect != null){
					var obj = (GameObject)Object.Instantiate (getFreeEffect);
					obj.transform.SetParent(transform);
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localEulerAngles = Vector3.zero;
					// The effect is parented to the button and scaled in local space to 160 by
					// 130.
					obj.transform.localScale = new Vector3(160f, 130f, 1f);
				}

				// The ad is marked used and the get-free overlay hidden before the replay is
				// triggered.
				mIsRvReady = false;
				mGetFreeObj.SetActive(mIsRvReady);
				nameButtonSignal.Dispatch("ShowFinalScoreReplay");
				unityEvents.Invoke();
			}else{
				// On failure the refresh signal runs InitLoackStatus again through this view's own
				// listener and rechecks ad availability.
				refreshRvSignal.Dispatch();
			}

			rewardAdResultSignal.RemoveListener(RewardResultEvent);
		}

	}
}
