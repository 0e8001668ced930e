using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One item of a show menu (a stage prop or an effect): a click picks it for its step by name.
	/// </summary>
	public class DesignDanceItemView : GameView, IPointerClickHandler
	{
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		public DanceStep targetDanceStep;

		public void OnPointerClick(PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
			gameData.curDanceItemSelectSignal.Dispatch(targetDanceStep, transform.name);
		}
	}
}
