using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The gift popup: a tap opens the gift, its gold flies out, then the popup closes and the gift's
	/// gold is reported once.
	/// </summary>
	public class GameGiftView : GameView, IPointerClickHandler
	{
		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }

		private bool mIsOpened;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (mIsOpened)
			{
				return;
			}
			mIsOpened = true;
			StartCoroutine(OpenGift());
		}

		private IEnumerator OpenGift()
		{
			soundManager.PlaySound(CustomSoundMapping.Map.OpenGift, SoundLayer.Main);
			yield return new WaitForSeconds(0.5f);
			soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);
			LeanTween.scale(gameObject, Vector3.zero, 0.8f);
			yield return new WaitForSeconds(0.8f);
			GetComponentInParent<AppModalView>().Close();
			giftGoldMoveFinishSignal.Dispatch();
		}
	}
}
