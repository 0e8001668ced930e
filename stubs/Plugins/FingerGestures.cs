// Stand-in for the FingerGestures plug-in's gesture events: plain data objects that the view
// which recognises the input fills in and hands on through the gesture signals.
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class FingerGestures
{
	public enum SwipeDirection { None, Right, Left, Up, Down }
}

public class Gesture
{
	public Vector2 Position { get; set; }
}

public class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase { get; set; }
}

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove { get; set; }
	public Vector2 TotalMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
	public float Delta { get; set; }
}

public class TapGesture : Gesture { }

public class SwipeGesture : Gesture
{
	public FingerGestures.SwipeDirection Direction { get; set; }
}
