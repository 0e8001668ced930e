/*
 * Lets a dish be pressed for its tip and dragged over the mouth to play its feeding animation.
 * Pressing and releasing send the tip signal with true and then false; dragging follows the
 * pointer through the UI camera, and the first time the dish is over the mouth object, the play
 * signal is sent with the dish's id. When a drag ends, the dish snaps back to where it sat at
 * registration.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A dish on the table: pressing it shows the tip, dragging it onto the mouth feeds it once.
	/// </summary>
	public class GameRestaurantFoodView : GameView, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
	{
		public GameRestaurantItemId itemId;
		public GameObject mouthObj;

		private Vector3 mInitPosition;
		private Camera mUICamera;
		private bool mIsCanDrag = true;
		/// <summary>
		/// Never cleared here, so each dish feeds at most once.
		/// </summary>
		private bool mIsPlayed;

		[Inject]
		public RestaurantPlayAniSignal mRestaurantPlayAniSignal { get; set; }
		[Inject]
		public IsRestaurantCanDragSignal mIsCanDragSignal { get; set; }
		[Inject]
		public RestaurantTipSignal mRestaurantTipSignal { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
			mIsCanDragSignal.AddListener(SetIsCanDrag);
			mInitPosition = transform.localPosition;
			// The UI camera is found by the object name Camera_UI.
			mUICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
		}

		protected override void OnUnRegister()
		{
			mIsCanDragSignal.RemoveListener(SetIsCanDrag);
			mUICamera = null;
			base.OnUnRegister();
		}

		private void SetIsCanDrag(bool pIsCanDrag)
		{
			mIsCanDrag = pIsCanDrag;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			mRestaurantTipSignal.Dispatch(itemId, true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			mRestaurantTipSignal.Dispatch(itemId, false);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!mIsCanDrag || mIsPlayed)
				return;
			transform.position = mUICamera.ScreenToWorldPoint(eventData.position);
			RaycastHit hit;
			// The line runs from z -50 to 50 through the dish; its first hit must be the mouth
			// itself.
			if (Physics.Linecast(new Vector3(transform.position.x, transform.position.y, -50),
				new Vector3(transform.position.x, transform.position.y, 50), out hit) && hit.transform.gameObject == mouthObj)
			{
				mIsPlayed = true;
				mRestaurantPlayAniSignal.Dispatch(itemId);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			transform.localPosition = mInitPosition;
		}
	}
}
