using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A button that asks for the switch to its target scene.
	/// </summary>
	public class GameLoadLevelButtonView : GameView
	{
		[Inject]
		public GameLoadLevelSignal loadLevelSignal { get; set; }

		public GameSceneId targetSceneId;

		protected override void OnRegister()
		{
			base.OnRegister();
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		protected override void OnUnRegister()
		{
			GetComponent<Button>().onClick.RemoveListener(OnClick);
			base.OnUnRegister();
		}

		private void OnClick()
		{
			loadLevelSignal.Dispatch(targetSceneId);
		}
	}
}
