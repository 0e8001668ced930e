using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Persistent controller: scene transition state and the scene locks that purchases lift.
	/// </summary>
	public class GameMainController : GameView
	{
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		public bool isCanDrag { get; set; }

		public bool canShowRateus
		{
			get { return recordStateModel.getCanRateus() && gameData.isCanShowRateUs && gameData.RateusSceneList.Count > 0; }
		}

		public System.TimeSpan dailyRemaining
		{
			get { return recordStateModel.nextDailyTime - System.DateTime.Now; }
		}

		public bool SceneTransitionFinished { get; set; }

		public bool shouldShowInterstitial { get; set; }

		public bool IsUGUITouched
		{
			get { return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); }
		}

		protected override void Awake()
		{
			SceneTransitionFinished = true;
			base.Awake();
		}

		/// <summary>
		/// A product is locked until it or the full version is owned.
		/// </summary>
		public bool GetProdectIsLocked(GameProductId pProductId)
		{
			return !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(pProductId))
				&& !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.FullVersion));
		}

		/// <summary>
		/// The Spa and the Clinic are locked until their product is owned; the theatre while its
		/// entry check fails (stars short of maxStar and UltimateDance not owned); other scenes
		/// are open.
		/// </summary>
		public bool GetSceneIsLocked(GameSceneId pSceneId)
		{
			switch (pSceneId)
			{
				case GameSceneId.Spa:
					return GetProdectIsLocked(GameProductId.Spa);
				case GameSceneId.Clinic:
					return GetProdectIsLocked(GameProductId.Clinic);
				case GameSceneId.Show:
					return recordStateModel.currentStar + gameData.sceneStarCount < recordStateModel.maxStar
						&& !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.UltimateDance));
				default:
					return false;
			}
		}

		public bool getCurSceneLock
		{
			get { return GetSceneIsLocked(gameData.currentSceneId); }
		}

		public void SetNextDailyTime()
		{
			recordStateModel.nextDailyTime = System.DateTime.Now.AddDays(1);
		}

		public void StartActivityIndicator(string pText)
		{
			Debug.Log("activity indicator: " + pText);
		}

		public void StopActivityIndicator()
		{
			Debug.Log("activity indicator off");
		}
	}
}
