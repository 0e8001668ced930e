using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A button that sends its object's name on the name-button signal when clicked.
	/// </summary>
	public class GameCommonNameButtonView : GameUIButtonView, IPointerClickHandler
	{
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }

		public void OnPointerClick(PointerEventData eventData)
		{
			nameButtonSignal.Dispatch(transform.name);
		}
	}
}
