/*
 * Scales the button up while it is pressed and back down when released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A button view that grows while pressed.
	/// </summary>
	public class GameUIButtonView : GameView, IPointerDownHandler, IPointerUpHandler
	{
		public void OnPointerDown(PointerEventData eventData)
		{
			ProcessButtonPress(eventData, true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			ProcessButtonPress(eventData, false);
		}

		protected virtual void ProcessButtonPress(PointerEventData eventData, bool pressDown)
		{
			// 1.1 while held and 1 once released; subclasses may override this.
			transform.localScale = pressDown ? Vector3.one * 1.1f : Vector3.one;
		}
	}
}
