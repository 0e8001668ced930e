using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A tool that grows while pressed, as long as touch is allowed.
	/// </summary>
	public class GameButtonTouchDownUpView : GameUIButtonView
	{
		public bool allowTouch = true;

		protected override void ProcessButtonPress(PointerEventData eventData, bool pressDown)
		{
			if (allowTouch)
				base.ProcessButtonPress(eventData, pressDown);
		}
	}
}
