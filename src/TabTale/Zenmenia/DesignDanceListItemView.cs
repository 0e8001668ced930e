using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One slot of the dance list: holds the move put in it and shows its icon.
	/// </summary>
	public class DesignDanceListItemView : GameView
	{
		[Inject]
		public GameData gameData { get; set; }

		public int targetIndex;
		public Image targetImage;

		protected override void OnRegister()
		{
			base.OnRegister();
			if (targetImage == null)
			{
				targetImage = GetComponent<Image>();
			}
			gameData.listAvailableDanceItem.Add(this);
			gameData.initDanceListItemSignal.AddListener(ProcessInitDanceListItemEvent);
			gameData.setDanceItemListItemDataSignal.AddListener(ProcessSetDataEvent);
		}

		protected override void OnUnRegister()
		{
			gameData.listAvailableDanceItem.Remove(this);
			gameData.initDanceListItemSignal.RemoveListener(ProcessInitDanceListItemEvent);
			gameData.setDanceItemListItemDataSignal.RemoveListener(ProcessSetDataEvent);
			base.OnUnRegister();
		}

		private void ProcessInitDanceListItemEvent(int pIndex, Texture2D pImage, int pAnimIndex, bool pIsAdvanced)
		{
			if (pIndex != targetIndex)
				return;
			gameData.designDanceDataArray[targetIndex] = pAnimIndex;
			gameData.designDanceAdvancedArray[targetIndex] = pIsAdvanced;
			ProcessSetDataEvent(pIndex, pImage);
		}

		private void ProcessSetDataEvent(int pIndex, Texture2D pImage)
		{
			if (pIndex != targetIndex)
				return;
			if (pImage == null)
			{
				gameData.designDanceDataArray[targetIndex] = -1;
				gameData.designDanceAdvancedArray[targetIndex] = false;
			}
			targetImage.sprite = pImage == null ? null : Sprite.Create(pImage, new Rect(0, 0, pImage.width, pImage.height), Vector2.one * 0.5f);
		}
	}
}
