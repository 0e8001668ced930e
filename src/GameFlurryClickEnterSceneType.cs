/*
 * Records which scene-entry type was clicked: a pointer click when handleClick is set, or a direct
 * OnButtonClick call, writes mType into the injected shared GameData and logs it.
 */
using UnityEngine;
using TabTale;
using TabTale.Plugins;

using TabTale.Zenmenia;
using UnityEngine.EventSystems;

public class GameFlurryClickEnterSceneType : GameView, IPointerClickHandler
{
    public EnteySceneClickType mType;
    public bool handleClick;

    #region inject 
    [Inject]
    public GameData gameData { get; set; }
    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        if (handleClick)
        {
            OnButtonClick();
        }
    }

    public void OnButtonClick()
    {
        gameData.ClickEnteySceneType = mType;
        Debug.LogWarning("OnButtonClick ClickEnteySceneType is : " + gameData.ClickEnteySceneType);
    }
}
