/*
 * A phone message button: a click dispatches the close signal with this button's status, and press
 * and release dispatch touch animation signals with its transform when useAnimation is set. Every
 * handler returns early once allowTouch is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

namespace TabTale.Zenmenia
{
	public class GamePhoneMessageButtonView : GameView, IUIButton
	{
		public PhoneMessageCloseStatus btnStatus;

		[SerializeField]
		private ButtonLayerType _type = ButtonLayerType.All;
		[SerializeField]
		private bool _useAnimation = true;
		[SerializeField]
		private bool _allowTouch = true;


		[Inject]
		public GamePhoneMessageCloseSignal closeSignal { get; set; }

		[Inject]
		public GameUITouchDownAnimationSignal downSignal { get; set; }
		[Inject]
		public GameUITouchUpAnimationSignal upSignal { get; set; }

		public bool handleButtonClick = true;

		public ButtonLayerType type {
			get { return _type; }
			set { _type = value; }
		}
		public bool useAnimation {
			get { return _useAnimation; }
			set { _useAnimation = value; }
		}
		public bool allowTouch {
			get { return _allowTouch; }
			set { _allowTouch = value; }
		}

		public void OnButtonClick()
		{
			if (!allowTouch)  return;

			// Cleared before dispatching, so the button closes the popup only once; later clicks
			// and press animations are ignored until allowTouch is set again.
			allowTouch = false;

			closeSignal.Dispatch(btnStatus);
            
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (handleButtonClick)  OnButtonClick();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!allowTouch)  return;
            

			if (useAnimation)  upSignal.Dispatch(transform);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!allowTouch)  return;
            
            
			if (useAnimation)  downSignal.Dispatch(transform);
		}

	}
}
