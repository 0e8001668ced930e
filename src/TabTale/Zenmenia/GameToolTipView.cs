using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Holds a tip child per category: shows the one named after the category, or hides them all.
	/// </summary>
	public class GameToolTipView : GameView
	{
		[Inject]
		public ShowOrHideToolTipSignal showToolTipSignal { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
			showToolTipSignal.AddListener(ShowOrHideToolTipEvent);
			ShowOrHideToolTipEvent(AssetCategoryType.None, false);
		}

		protected override void OnUnRegister()
		{
			showToolTipSignal.RemoveListener(ShowOrHideToolTipEvent);
			base.OnUnRegister();
		}

		private void ShowOrHideToolTipEvent(AssetCategoryType pCategoryType, bool pShow)
		{
			foreach (Transform tTip in transform)
				tTip.gameObject.SetActive(pShow && tTip.name == pCategoryType.ToString());
		}
	}
}
