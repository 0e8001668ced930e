using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A button that sends its id when tapped.
	/// </summary>
	public class GameCommonIdButtonView : GameView, IPointerClickHandler
	{
		[Inject]
		public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

		public GameButtonID selfButtonId;

		public void OnPointerClick(PointerEventData eventData)
		{
			commonIdButtonSignal.Dispatch(selfButtonId);
		}
	}
}
