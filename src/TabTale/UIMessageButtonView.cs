/*
 * Runs a phone-style message button that rings while gameData reports a message and dispatches
 * msgSignal on click. Ringing rotates the phone, plays a sound, logs an event and shows the
 * sender's sprite. Touch stays off until canClickButtonSignal fires, and is also blocked while
 * this button's layer is forbidden or mainCtrl.isCanDrag is false. An idle timer in Update picks a
 * daily invitation, or a star-enough message when stars reach the maximum and the product is not
 * in the inventory. HaveMessageNowSignal holds that timer at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale.Zenmenia;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale
{
	public class UIMessageButtonView : GameView,IUIButton,IPointerClickHandler,IPointerDownHandler, IPointerUpHandler
	{
		public Transform tipTrans;
		public bool canUpdateMsg;
		private bool canClick;
		/// <summary>
		/// Seconds of clickable, message-free time that Update counts before it assigns a new
		/// current message.
		/// </summary>
		private float infoTime = 30f;
		private float updateTime;

		private bool haveMessage;

		[SerializeField]
		private TabTale.Zenmenia.ButtonLayerType _type = ButtonLayerType.None;

		[SerializeField]
		private bool _useAnimation = true;
		[SerializeField]
		private bool _allowTouch = true;

		public Zenmenia.PhoneSenderSpriteMap[] SenderSprite;
		public Transform phoneTrans;
		private string pId;
		private bool mIsUnlocked;

		private Sprite mOriginSprite;

		[Inject]
		public Zenmenia.GameUITouchDownAnimationSignal touchDownAnim { set; get; }
		[Inject]
		public Zenmenia.GameUITouchUpAnimationSignal touchUpanim { set; get; }
		[Inject]
		public Zenmenia.GameData gameData { set; get; }
		[Inject]
		public GamePhoneMessageSignal msgSignal { set; get; }	
		[Inject]
		public Zenmenia.ForbidButtonUITouchSignal forbidTouchSignal { set; get; }
		[Inject]
		public Zenmenia.GamePluginManager pluginMgr { set; get; }
		[Inject]
		public SoundManager soundMgr { get; set; }
		[Inject]
		public TabTale.Zenmenia.GameRecordStateModel recordStateModel { get; set; }
		[Inject]
		public TabTale.Zenmenia.CanClickButtonSignal canClickButtonSignal { get; set; }
		[Inject]
		public HaveMessageNowSignal haveMessageNowSignal { get; set; }
		[Inject]
		public TabTale.Zenmenia.GameMainController mainCtrl { get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		private bool _AnimStatus = false;

		public ButtonLayerType type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}
		public bool useAnimation
		{
			get
			{
				return _useAnimation;
			}
			set
			{
				_useAnimation = value;
			}
		}
		public bool allowTouch 
		{
			get
			{
				return _allowTouch;
			}
			set
			{
				_allowTouch = value;
			}
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			forbidTouchSignal.AddListener(ForbidTouchSignalCallBack);
			canClickButtonSignal.AddListener(CanClickOrNot);
			haveMessageNowSignal.AddListener(IsHaveMessage);
		}

		protected override void OnUnRegister()
		{
			forbidTouchSignal.RemoveListener(ForbidTouchSignalCallBack);
			canClickButtonSignal.RemoveListener(CanClickOrNot);
			haveMessageNowSignal.RemoveListener(IsHaveMessage);
			base.OnUnRegister();
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			if(!allowTouch || !canClick || !mainCtrl.isCanDrag)
			{
				return;
			}
			// A click sends msgSignal only after maxStar exceeds 1, the same threshold Update uses
			// to show and time messages.
			if(recordStateModel.maxStar > 1)
			{
				msgSignal.Dispatch();
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(!allowTouch || !canClick || !mainCtrl.isCanDrag)
			{
				return;
			}
			if(useAnimation)
			{
				touchUpanim.Dispatch(transform);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if(!allowTouch || !canClick || !mainCtrl.isCanDrag)
			{
				return;
			}
			if(useAnimation)
			{
				touchDownAnim.Dispatch(transform);
			}
		}

		protected override void Start ()
		{

			base.Start ();
			if(tipTrans != null)
				tipTrans.gameObject.SetActive(false);
			// Ownership is read once here, and mIsUnlocked is not refreshed later in this class.
			pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
			mIsUnlocked = inventoryStateModel.HasItem(pId);
			// Saved so PlayAnim(false) can restore the phone after a sender sprite has been
			// swapped in.
			mOriginSprite = this.phoneTrans.GetComponent<Image>().sprite;
		}
		private void Update()
		{
			// ShowRank and FirstMainFinish messages suppress both ringing and the idle timer.
			if( recordStateModel.maxStar > 1 && gameData.curMsg != PhoneMsgType.ShowRank && gameData.curMsg != PhoneMsgType.FirstMainFinish)
			{
				if(gameData.hasMsg)
				{
					// Ringing needs canClick, but stopping does not.
					if(canClick){
						if(tipTrans != null)
							tipTrans.gameObject.SetActive(true);
						PlayAnim(true);
					}
				}
				else
				{
					if(tipTrans != null)
						tipTrans.gameObject.SetActive(false);
					PlayAnim(false);
				}
				if(updateTime < infoTime)
				{
					// At 60 frames per second, about 1800 qualifying frames reach infoTime.
					if(haveMessage == false && canClick)
					{
								updateTime = updateTime + Time.deltaTime;
					}
				}
				else
				{
					// A pending message is kept, and either way the timer restarts.
					if(!gameData.hasMsg){
						gameData.curMsg = PhoneMsgType.DailyInviation;
						if(!mIsUnlocked && recordStateModel.currentStar >= recordStateModel.maxStar){
							gameData.curMsg = PhoneMsgType.StarEnough;
						}
					}
					updateTime = 0;
				}

			}
			// This runs even when the block above is skipped, so the timer stays at zero while a
			// message is flagged.
			if(haveMessage == true)
			{
				updateTime = 0;
			}
		}
		/// <summary>
		/// _AnimStatus guards both branches. Calling this every frame therefore starts the tween,
		/// sound and event only once per ring, and stops them only once.
		/// </summary>
		private void PlayAnim(bool pStatus){
			if(pStatus){
				if(!this._AnimStatus){
					LeanTween.rotateZ(this.phoneTrans.gameObject,5f,1f).setFrom(-5).setLoopPingPong().setEase(LeanTweenType.easeOutElastic);
					this._AnimStatus = true;
					pluginMgr.LogEvent("Phone_Ring","Phone_Ring","Phone_Ring");
					soundMgr.PlaySound(new List<string>{"1.20"},SoundLayer.Main,false);	
				if(this.tipTrans != null)
					tipTrans.gameObject.SetActive(true);

					for(int i = 0; i < SenderSprite.Length;++i)
					{
						// The first sender match wins; with no match, the current sprite stays.
						if(SenderSprite[i].name == gameData.GetCurSender(gameData.curMsg))
						{
							phoneTrans.GetComponent<Image>().sprite = SenderSprite[i].sprite;
							break;
						}
					}
				}
			}
			else{
				if(this._AnimStatus){
					// Cancels the loop, then turns the phone back to zero over 0.1 seconds.
					LeanTween.cancel(this.phoneTrans.gameObject);
					LeanTween.rotateZ(this.phoneTrans.gameObject,0,0.1f);
					this._AnimStatus = false;
				if(this.tipTrans != null)
					tipTrans.gameObject.SetActive(false);
					this.phoneTrans.GetComponent<Image>().sprite = this.mOriginSprite;
				}
			}
		}
		private void ForbidTouchSignalCallBack(ButtonLayerType pLayer)
		{
			// None always re-enables touch.
			if(pLayer == ButtonLayerType.None)
			{
				allowTouch = true;
				return ;
			}
			// Subset test on flags: touch is disabled when pLayer contains every bit of type, for
			// example pLayer 0b0110 with type 0b0010. Otherwise allowTouch is left as it was.
			if((pLayer | type) == pLayer)
			{
				allowTouch = false;
			}
		}
		private void CanClickOrNot()
		{
			// Nothing in this class sets canClick back to false.
			canClick = true;
		}
		private void IsHaveMessage(bool isMessage)
		{
			haveMessage = isMessage;
		}
	}	
}
