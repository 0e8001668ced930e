using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameButtonFlurryView : GameView, IPointerClickHandler
	{
		public bool needSceneId;
		public string eventName;
		public string[] parameterNams;
		public string[] parameterValues;

		public GameSceneId sceneId;

		/// <summary>
		/// Game plugin manager (Services include billing, analytics, advertisements ... etc.)
		/// </summary>
		[Inject]
		public GamePluginManager pluginManager { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
		}

		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			SendFlurryData ();
		} 

		public void SendFlurryData(){
			// Names and values are paired by index; unequal lengths only log and send nothing.
			if(parameterNams.Length != parameterValues.Length)
			{
				Debug.LogError (transform.name + " Flurry Parameter Count Error !");
				return;
			}

			// A scene value of 100 or more calls EndCurSceneCompleteDurationFlurry before the click
			// itself is recorded.
			if(gameData.GetSceneValue(sceneId) >= 100)
			{
				pluginManager.EndCurSceneCompleteDurationFlurry(sceneId);
			}
			pluginManager.CommonButtonClickRecord (eventName, parameterNams, parameterValues, needSceneId);
		}
	}
}
