using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Persistent controller: scene transition state and scene locks.
	/// </summary>
	public class GameMainController : GameView
	{
		[Inject]
		public GameData gameData { get; set; }

		public bool SceneTranstionFinished { get; set; }

		public bool shouldShowInsterstitial { get; set; }

		protected override void Awake()
		{
			SceneTranstionFinished = true;
			base.Awake();
		}

		public bool GetSceneIsLocked(GameSceneId pSceneId)
		{
			return false;
		}

		public bool getCurSceneLock
		{
			get { return GetSceneIsLocked(gameData.currentSceneId); }
		}
	}
}
