using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Logs a thought bubble click with its source and target scene and lock state; the Button on
    /// the same object takes the click itself.
    /// </summary>
    public class GameBubbleClickFlurryView : GameView, IPointerClickHandler
    {
        public GameSceneId sceneId;

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A finished current scene ends its completion duration record before the click is
            // logged.
            if (gameData.GetSceneValue(sceneId) >= 100)
            {
                pluginManager.EndCurSceneCompleteDurationFlurry(sceneId);
            }

            string strStatus = string.Empty;
            if (mainController.GetSceneIsLocked(GetComponent<GameLoadLevelButtonView>().targetSceneId))
            {
                strStatus = "locked";
            }
            else
            {
                strStatus = "unlocked";
            }

            pluginManager.CommonButtonClickRecord("Scene_Thougth_Bubble_Clicked", new string[] {
				"From_" + sceneId.ToString ()
			}, new string[] {
				("For_" + GetComponent<GameLoadLevelButtonView>().targetSceneId + "_" + strStatus),
			}, false);
        }
    }
}
