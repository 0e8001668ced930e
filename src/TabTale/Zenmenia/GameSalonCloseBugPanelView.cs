/*
 * A close button for the bacteria panel: a click or a back press dispatches
 * CloseBactrtiaPanleSignal, which the comb view handles. Press and release dispatch the shared
 * touch down/up animation signals for this transform when useAnimation is set. The button
 * registers itself with the back button service on registration and removes itself on
 * unregistration.
 */
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    public class GameSalonCloseBugPanelView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBackButtonListener
    {
        [Inject]
        public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }
        [Inject]
        public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }
        [Inject]
        public CloseBactrtiaPanleSignal mCloseBactrtiaPanleSignal { get; set; }
        [Inject]
        public IBackButtonService backButtonService { get; set; }

        /// <summary>
        /// Serialized so the inspector can set it; the useAnimation property reads and writes this
        /// field.
        /// </summary>
        [SerializeField]
        private bool _useAnimation = true;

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

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unlike the back press, a click does not check whether the parent is active.
            mCloseBactrtiaPanleSignal.Dispatch();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (useAnimation)
            {
                touchDownAnimSignal.Dispatch(transform);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (useAnimation)
            {
                touchUpAnimSignal.Dispatch(transform);
            }
        }

        /// <summary>
        /// Subscribe to on-screen-back button events
        /// </summary>
        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            SubscribeToBackButtonEvent();
        }

        protected override void OnUnRegister()
        {
            UnSubscribeFromBackButtonEvent();
            base.OnUnRegister();
        }

        /// <summary>
        /// Unsubscribe from on-screen-back button events
        /// </summary>
        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        public bool HandleBackButtonPress()
        {
            // activeSelf reads only the parent's own flag, so a back press while that parent is
            // inactive is left unhandled.
            if (!gameObject.transform.parent.gameObject.activeSelf)
            {
                return false;
            }

            mCloseBactrtiaPanleSignal.Dispatch();
            // Returning true reports the press as handled by this listener.
            return true;
        }
    }
}
