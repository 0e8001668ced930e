/*
 * Subscribes this view to BackButtonService while it is registered. On a back press it sends the
 * click analytics of a sibling GameButtonFlurryView and/or fires the sibling Button's onClick, and
 * it returns true when either ran.
 */
using UnityEngine;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class GameBackButtonHandleView : GameView, IBackButtonListener
	{
		[Inject]
		public BackButtonService backButtonService { get; set; }
		public bool handleFlurryEvent = true;
		public bool handleClickEvent = true;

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

		public void SubscribeToBackButtonEvent() {
			this.backButtonService.AddListener(this);
		}
		public void UnSubscribeFromBackButtonEvent() {
			this.backButtonService.RemoveListener(this);
		}

		public bool HandleBackButtonPress()
		{
			bool done = false;
			if(handleFlurryEvent && this.GetComponent<GameButtonFlurryView> () != null)
			{
				this.GetComponent<GameButtonFlurryView> ().SendFlurryData ();
				done = true;
			}

			// GetPersistentEventCount counts only listeners set in the Inspector, so a Button
			// whose listeners were all added from code is not fired here.
			if(handleClickEvent && this.GetComponent<UnityEngine.UI.Button>() != null
				&& this.GetComponent<UnityEngine.UI.Button>().onClick.GetPersistentEventCount() > 0)
			{
				this.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				done = true;
			}

			return done;
		}
	}
}
