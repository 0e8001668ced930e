using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A venue button on the map: grows while pressed and sends its scene id when tapped.
	/// </summary>
	public class GameLoadLevelMapButtonView : GameButtonTouchDownUpView, IPointerClickHandler
	{
		[Inject]
		public SendGameSceneIdSignal sendIdSignal { get; set; }

		public GameSceneId targetSceneId;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (allowTouch)
				sendIdSignal.Dispatch(targetSceneId);
		}
	}
}
