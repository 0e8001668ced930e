using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A venue button on the map: grows while pressed and sends its scene id when tapped.
	/// </summary>
	public class GameLoadLevelMapButtonView : GameUIButtonView, IPointerClickHandler
	{
		[Inject]
		public SendGameSceneIdSignal sendIdSignal { get; set; }

		public GameSceneId targetSceneId;
		public bool allowTouch = true;

		protected override void ProcessButtonPress(PointerEventData eventData, bool pressDown)
		{
			if (allowTouch)
				base.ProcessButtonPress(eventData, pressDown);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (allowTouch)
				sendIdSignal.Dispatch(targetSceneId);
		}
	}
}
