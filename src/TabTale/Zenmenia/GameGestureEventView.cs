namespace TabTale.Zenmenia
{
	/// <summary>
	/// Hands the finger gestures that reach the root on through the gesture signals.
	/// </summary>
	public class GameGestureEventView : GameView
	{
		[Inject]
		public TapGestureSignal tapGestureSignal { get; set; }

		[Inject]
		public DragGestureSignal dragGestureSignal { get; set; }

		[Inject]
		public PinchGestureSignal pinchGestureSignal { get; set; }

		[Inject]
		public SwipeGestureSignal swipeGestureSignal { get; set; }

		[Inject]
		public TwoFingerDragGestureSignal twoFingerDragGestureSignal { get; set; }

		public void OnTap(TapGesture pGesture)
		{
			tapGestureSignal.Dispatch(pGesture);
		}

		public void OnDrag(DragGesture pGesture)
		{
			dragGestureSignal.Dispatch(pGesture);
		}

		public void OnPinch(PinchGesture pGesture)
		{
			pinchGestureSignal.Dispatch(pGesture);
		}

		public void OnSwipe(SwipeGesture pGesture)
		{
			swipeGestureSignal.Dispatch(pGesture);
		}

		/// <summary>
		/// Two-finger drags also arrive as DragGesture, but they go out on their own signal so
		/// single-drag listeners never see them.
		/// </summary>
		public void OnTwoFingerDrag(DragGesture pGesture)
		{
			twoFingerDragGestureSignal.Dispatch(pGesture);
		}
	}
}
