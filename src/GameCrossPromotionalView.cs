/*
 * Shows a cross-promotion button whose visibility follows two things: whether the PSDK location
 * "BUTTON_PAGEABLE" is ready, and whether the device has network. Awake fetches the location
 * manager, subscribes to the load and fail events, and sets the starting visibility. OnEnable logs
 * impression events, and ShowCrossPromo reports the location and, when it is ready, logs click
 * events and shows it. Each analytics event is logged twice: once plain and once prefixed with a
 * scene label from GetFlurrySceneName. The event handlers stay attached until OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TabTale;
using TabTale.Plugins.PSDK;

public class GameCrossPromotionalView : GameView
{
    /// <summary>
    /// The one location name used for every location-manager call and matched against in the load
    /// and fail handlers.
    /// </summary>
    private string CROSS_PROMO_LOCATION = "BUTTON_PAGEABLE";

    private IPsdkLocationManagerService _locationManager;

    #region Test
    /// <summary>
    /// Static, so it is shared by every instance of the view; while false, OnEnable logs no
    /// impressions.
    /// </summary>
    public static bool canLogImpression = true;
    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();

        // The location manager can be null here, so visibility is only set from it when it exists.
        _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent += OnPsdkLocationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent += OnPsdkLocationFailed;

        if (_locationManager != null)
            gameObject.SetActive(_locationManager.IsLocationReady(CROSS_PROMO_LOCATION));
    }
    void OnEnable()
    {
        // Runs each time the object becomes active, including reactivation from Update or
        // OnPsdkLocationLoaded, so every reappearance logs another pair, e.g. "cp_button_Imp" and
        // "HairSalon_cp_button_Imp" in the HairSalon scene.
        if (_locationManager != null && _locationManager.IsLocationReady(CROSS_PROMO_LOCATION) && canLogImpression)
        {
            LogEvent("cp_button_Imp", null);
            LogEvent(string.Format("{0}_cp_button_Imp", GetFlurrySceneName(SceneManager.GetActiveScene().name)), null);
        }
    }
    void Update()
    {
        // With no network the button hides. Update does not run while it is hidden, so it comes
        // back when the location loads.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            gameObject.SetActive(false);
        }
        else
        {
            if (!gameObject.activeSelf && _locationManager.IsLocationReady(CROSS_PROMO_LOCATION))
                gameObject.SetActive(true);
        }
    }

    void OnPsdkLocationLoaded(string location, long attributes)
    {
        // Load events arrive for every PSDK location; only this location's load turns the button
        // on.
        if (location == CROSS_PROMO_LOCATION)
        {
            Debug.Log("Location CrossPromo Loaded");
            gameObject.SetActive(true);
        }
    }
    public void OnPsdkLocationFailed(string location, string message)
    {
        // A failed load only writes a log line; the button's visibility is left as it was.
        if (location == CROSS_PROMO_LOCATION)
        {
            Debug.Log("Location CrossPromo Failed");
        }
    }
    #endregion

    public void ShowCrossPromo()
    {
        if (_locationManager == null)
            return;
        // The location is reported before the ready check, so the report is made even when nothing
        // is shown.
        _locationManager.ReportLocation(CROSS_PROMO_LOCATION);
        if (_locationManager.IsLocationReady(CROSS_PROMO_LOCATION))
        {
            LogEvent("cp_button_click", null);
            LogEvent(string.Format("{0}_cp_button_click", GetFlurrySceneName(SceneManager.GetActiveScene().name)), null);
            _locationManager.Show(CROSS_PROMO_LOCATION);
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventParameters)
    {
        // Every event goes to the PSDK analytics service with the same fixed extra arguments; both
        // callers in this class pass null parameters.
        PSDKMgr.Instance.GetAnalyticsService().LogEvent(1, eventName, eventParameters, false);
    }

    /// <summary>
    /// Handlers are added in Awake and removed on destroy, so a hidden button still reacts to
    /// location loaded or failed events.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // With no event system instance left there is nothing to unsubscribe from, so the method
        // stops here.
        if (PsdkSingleton<PsdkEventSystem>.Instance == null)
            return;

        PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent -= OnPsdkLocationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent -= OnPsdkLocationFailed;
    }

    //匹配展示点击事件
    string GetFlurrySceneName(string unitySceneName)
    {
        // Maps Unity scene names to analytics labels; any unlisted scene yields "N_A", so a click
        // there logs "N_A_cp_button_click".
        switch (unitySceneName)
        {
            case "Dressup":
                return "Ballet_Boutique";
            case "MakeUp":
                return "MakeUp";
            case "TrainingRoom":
                return "BalletGym";
            case "HairSalon":
                return "HairSalon";
            default:
                return "N_A";
        }
    }
}
