using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A button that sends its object's name when tapped.
	/// </summary>
	public class GameCommonNameButtonView : GameView, IPointerClickHandler
	{
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }

		public void OnPointerClick(PointerEventData eventData)
		{
			nameButtonSignal.Dispatch(gameObject.name);
		}
	}
}
