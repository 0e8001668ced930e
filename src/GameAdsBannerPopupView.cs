/*
 * Closes its banner popup as soon as it registers. OnRegister stores a fixed banner record, sets
 * the click guard and starts the shrink tween. When the tween completes, popupDisappear closes the
 * AppModalView, clears gameData.isADPopupOpen and dispatches AdsBannerPopupCloseSigin.
 * clickCloseBtn logs whether the internet is reachable and runs the same shrink, but only while
 * its guard is false.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

using TabTale.Zenmenia;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TabTale.Events;
using System;
using LitJson;
using TabTaleUtil;

public class GameAdsBannerPopupView : TabTale.GameView {
    public GameObject scaleParent;
    public GameObject grayBg;
    GameAdsBannerData AdsData;
    /// <summary>
    /// Guard for clickCloseBtn: once true, further close clicks do nothing. OnRegister sets it, and
    /// nothing in this class sets it back to false.
    /// </summary>
    private bool isClick;
    /// <summary>
    /// Builds a new GameAdsBannerData on every read, so callers never share one instance. storeId
    /// is left empty.
    /// </summary>
    GameAdsBannerData RoleBannerData
    {
        get
        {
            return new GameAdsBannerData()
            {
                linkUrl = "https://app.appsflyer.com/com.example.promoapp?pid=Native_Button&c=ExamplePromo",
                appId = "com.example.promoapp",
                storeId = string.Empty
            };
        }
    }

    protected override void OnRegister() {
        base.OnRegister();
        AdsData = RoleBannerData;
        isClick = true;
        // The close animation starts straight after registration, with isClick already true.
        popupViewDisAppear();
    }

    protected override void OnUnRegister()
    {
        // Unused assets are released before the base teardown runs.
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    private void popupViewAppear()
    {
    }


    public void popupViewDisAppear()
    {
        grayBg.GetComponent<Image>().color = Color.clear;
        // The gray backdrop clears at once while the content shrinks to zero over 0.5 s.
        // setIgnoreTimeScale keeps the tween running when Time.timeScale is 0. easeInBack swells
        // slightly before shrinking, and popupDisappear runs only when the tween finishes.
        LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
    }

    public void ClickImagepopupViewDisAppear()
    {
        grayBg.GetComponent<Image>().color = Color.clear;
        // Same close as popupViewDisAppear but shorter (0.4 s) and linear, with no overshoot.
        LeanTween.scale(scaleParent, Vector3.zero, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.linear).setOnComplete(popupDisappear);
    }

    [Inject]
    public GamePluginManager pluginManager
    {
        get;
        set;
    }

    [Inject]
    public GameMainController mainController
    {
        get;
        set;
    }

    void showAdsBanner()
    {
    }
    public void clickImageBtn()
    {
    }
    public void clickFreeBtn()
    {
    }

    public void clickCloseBtn()
    {
        // Any later clicks return here, so the event is logged and the tween started at most once.
        if (isClick) return;
        isClick = true;
        if (Application.internetReachability == NetworkReachability.NotReachable)
            pluginManager.LogEvent("cp_ToolPopUp_Xbutton_without_internet");
        else
            pluginManager.LogEvent("cp_ToolPopUp_Xbutton_with_internet");

        popupViewDisAppear();
    }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public AdsBannerPopupCloseSigin adPopupClose { get; set; }

    /// <summary>
    /// The modal closes and the open flag is cleared before the signal fires, so listeners already
    /// see isADPopupOpen as false.
    /// </summary>
    void popupDisappear()
    {
        this.GetComponent<AppModalView>().Close();
        gameData.isADPopupOpen = false;
        adPopupClose.Dispatch();
    }

    private void OpenLink()
    {
    }
}

public class AdsBannerPopupCloseSigin : strange.extensions.signal.impl.Signal
{
}
/// <summary>
/// Each of the three string fields defaults to empty rather than null.
/// </summary>
[Serializable]
public class GameAdsBannerData
{
    /// <summary>
    /// 链接 适配ios与安卓
    /// </summary>
    public string linkUrl = string.Empty;
    /// <summary>
    /// 苹果跳转ID
    /// </summary>
    public string appId = string.Empty;
    /// <summary>
    ///android标识的跳转ID
    /// </summary>
    public string storeId = string.Empty;
}
