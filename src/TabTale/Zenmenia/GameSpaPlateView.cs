/*
 * Keeps at most one tool plate under this object. Each show or hide signal destroys the current
 * plate; a show then loads, by name, the item prefab of the first big category group that lists
 * the category, and parents it here.
 */
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Holds the tools of the open spa category: its item prefab in place of the last, or none once hidden.
	/// </summary>
	public class GameSpaPlateView : GameView
	{
		[Inject]
		public ShowOrHideSpaPlateSignal showOrHidePlateSignal { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		private GameObject mPlate;

		protected override void OnRegister()
		{
			base.OnRegister();
			showOrHidePlateSignal.AddListener(ShowOrHidePlateEvent);
		}

		protected override void OnUnRegister()
		{
			showOrHidePlateSignal.RemoveListener(ShowOrHidePlateEvent);
			base.OnUnRegister();
		}

		private void ShowOrHidePlateEvent(bool pShow, AssetCategoryType pCategoryType)
		{
			// Every signal, including a show, removes the old plate first.
			if (mPlate != null)
				Destroy(mPlate);
			mPlate = null;
			if (!pShow)
				return;

			// First throws when no group lists the category.
			string tPrefabName = gameData.SceneUIBigCategoryGroup.First(item => item.assetCategoryTypes.Contains(pCategoryType)).itemPrefabName;
			if (string.IsNullOrEmpty(tPrefabName))
				return;
			mPlate = Instantiate(Resources.Load(tPrefabName, typeof(GameObject))) as GameObject;
			mPlate.transform.SetParent(transform, false);
			// Named after its category.
			mPlate.name = pCategoryType.ToString();
		}
	}
}
