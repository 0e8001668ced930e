/*
 * Connects a Unity scene object to the game's injected models, signals and analytics service, and
 * keeps several app-wide concerns in one place. On registration it sets up device camera-flip
 * tables, session timing, the UI language and the permission bit map. It then applies the fan loss
 * for the time the app was closed and requests notifications and dress codes. Focus and quit
 * callbacks stamp the close time, so the next focus or launch can apply the loss again and refresh
 * rewarded-video state. Everything else is helpers: screenshots and texture files, image download,
 * many analytics event builders that share a scene-name table, and an Android permission flow that
 * can show an alert and open the app settings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using TabTale.Analytics;


namespace TabTale.Zenmenia
{
/// <summary>
/// Lifecycle hooks (OnRegister, OnUnRegister, OnApplicationFocus, OnApplicationQuit, Update) drive
/// the state. The public methods are called by other views and commands to record analytics or to
/// load and save images. Injected properties are filled before OnRegister runs, and OnRegister uses
/// several of them right away.
/// </summary>
public class GamePluginManager : GameView
{

    //***********************App Internal Signals****************************

    [Inject]
    public RequestGeneralLocalNotificationSignal requestGeneralLocalNotificationSignal { get; set; }

    [Inject]
    public RequestDressCodesSignal requestDressCodesSignal { get; set; }

    [Inject]
    public DressCodesChangeSignal dressCodesChangeSignal { get; set; }

    [Inject]
    public IAnalyticsService flurryAnalytics { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public RewardedAdReadySignal rewardedAdReadySignal { get; set; }

    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public RankAttenuationSignal rankAttenuationSignal { get; set; }

    public bool MusicIsOn { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GameCommonNameButtonSignal namebuttonSignal { get; set; }


    /// <summary>
    /// The order matters: the device lists and the permission map are filled here, and the camera
    /// getters and RequestPermission read them without null checks. RankAttenuation runs last, so
    /// it reads the CloseAppTime saved on the previous focus loss or quit before anything else
    /// writes it in this session.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();

        MusicIsOn = true;

        // Each listener added here is removed in OnUnRegister, so a destroyed view receives no
        // further signals.
        dressCodesChangeSignal.AddListener(DressUpCodeRequiredFlurry);
        rewardedAdReadySignal.AddListener(ProcessRvReadyEvent);

        InitScaleReverseDevices();
        // Each registration counts as one session: totalSessionNum goes up by one, and the
        // 60-second minute timer starts from now.
        InitRecordTime();
        InitLanguage();
        requestGeneralLocalNotificationSignal.Dispatch();
        requestDressCodesSignal.Dispatch();
        InitPermissionFlagMapping();
        RankAttenuation();
    }

    /// <summary>
    /// Lowers the saved fan count for each whole hour since CloseAppTime, then tells listeners
    /// through rankAttenuationSignal. It runs at registration and again each time focus returns
    /// after a loss. The hourly drop is derived from how far the balance sits above the target for
    /// the current rank, so a balance at or below that target loses nothing.
    /// </summary>
    private void RankAttenuation()
    {
        DateTime nowTime = DateTime.Now;
        DateTime lastTime = recordStateModel.CloseAppTime;
        TimeSpan ts = nowTime - lastTime;
        // Only whole hours count: days times 24 plus the leftover hours, with minutes dropped. A
        // negative span, for example after the clock moved back, becomes 0. Example: 1 day 3 hours
        // 50 minutes gives 27.
        int hour = ts.Days * 24 + ts.Hours >= 0 ? ts.Days * 24 + ts.Hours : 0;
        int attenuationTime = 24;
        int rankMaxFans =
            gameData.getLevelNum(gameData.getLevelCount() - recordStateModel.rankValue); //基础困难粉丝量

        var bundleId = gameData.GetProductBundleIdentifier(GameProductId.DanceMoves);
        // Owning the DanceMoves product raises the bonus, and the bonus scales the random jitter
        // added to each hour's drop.
        int bonusFans = inventoryStateModel.HasItem(bundleId) ? 5400 : 2900;

		// The jitter is a fresh random value in 0 to 0.2 on every call, so two runs with the same
		// saved state can subtract different amounts.
		float jitter = UnityEngine.Random.Range (0f, 0.2f);
		int fansBalance = recordStateModel.fansValue;
        // Example: fansValue 10000, rankMaxFans 4000, jitter 0.1, bonus 2900 gives (10000 - 4000 +
        // 290) / 24 = 262.08. The int cast truncates this to 262 fans per hour.
        int subFansOfHourConst = (int) ((fansBalance - rankMaxFans + jitter * bonusFans) / attenuationTime);     
        // A zero or negative product clamps to 0, so this step never adds fans. Example: 5 hours
        // times 262 gives 1310 to subtract.
        int subFansOfAllHoursConst = hour * subFansOfHourConst <= 0 ? 0 : hour * subFansOfHourConst;
        // The result is floored at 0. Continuing the example, 10000 - 1310 leaves 8690.
        recordStateModel.fansValue = recordStateModel.fansValue - subFansOfAllHoursConst <= 0
            ? 0
            : recordStateModel.fansValue - subFansOfAllHoursConst;
        // Dispatched after the model is written, so listeners read the reduced value.
        rankAttenuationSignal.Dispatch();
    }

    public void InitLevelDropNotifications(bool pCancelAllOldOnes)
    {
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    void OnApplicationQuit()
    {
        // A focus loss sets IsRegisterLevelDropNotifications to true and already stamped
        // CloseAppTime. Quitting after such a loss keeps that earlier stamp; only a quit without a
        // preceding focus loss writes the time here.
        if (IsRegisterLevelDropNotifications == false)
        {
            recordStateModel.CloseAppTime = DateTime.Now;
            InitLevelDropNotifications(true);
        }
    }

    /// <summary>
    /// True between a focus loss and the next focus gain; OnApplicationQuit reads it to avoid
    /// stamping the close time twice.
    /// </summary>
    bool IsRegisterLevelDropNotifications = false;

    /// <summary>
    /// Stays at default(DateTime) until the first focus loss. That default is how the focus handler
    /// tells the launch-time focus apart from a real return.
    /// </summary>
    DateTime m_LoseFocusTime;

    void OnApplicationFocus(bool focus)
    {
        // Losing focus records when the app left. CloseAppTime feeds the next RankAttenuation, and
        // m_LoseFocusTime feeds the rewarded-video timeout check.
        if (focus == false)
        {
            IsRegisterLevelDropNotifications = true;
            recordStateModel.CloseAppTime = DateTime.Now;
            InitLevelDropNotifications(true);
            m_LoseFocusTime = DateTime.Now;
        }
        else
        {
            // Clearing the flag lets a later quit stamp its own close time again.
            IsRegisterLevelDropNotifications = false;
            requestGeneralLocalNotificationSignal.Dispatch();
            // The focus the app gets at launch follows no focus loss; registration already
            // applied the loss for that absence.
            if (m_LoseFocusTime != default(DateTime))
                RankAttenuation();

            //返回时间过长就刷新rv视频状态
            var timeSpan = DateTime.Now - m_LoseFocusTime;
            // Away for more than 5 minutes clears the rewarded-video release state and asks
            // buttons to refresh. On the launch-time focus, m_LoseFocusTime is still the default,
            // so the span is huge and this branch runs as well.
            if (timeSpan.TotalMinutes > 5)
            {
                gameData.ClearRvRelease();
                if (refreshRvSignal != null)
                {
                    refreshRvSignal.Dispatch();
                }
            }
        }
    }

    /// <summary>
    /// Removes the two listeners added in OnRegister before the base teardown runs.
    /// </summary>
    protected override void OnUnRegister()
    {
        dressCodesChangeSignal.RemoveListener(DressUpCodeRequiredFlurry);
        rewardedAdReadySignal.RemoveListener(ProcessRvReadyEvent);
        base.OnUnRegister();
    }

    /// <summary>
    /// Runs every frame only to advance the one-minute play-time counter.
    /// </summary>
    void Update()
    {
        CheckRecordTime();
    }

    /// <summary>
    /// The ready flag is not read; any rewarded-ad readiness change triggers the same button
    /// refresh.
    /// </summary>
    void ProcessRvReadyEvent(bool pIsReady)
    {
        refreshRvSignal.Dispatch();
    }

    public string ScreenshotPath(string pName)
    {
        return Application.temporaryCachePath + pName + ".png";
    }

    static public T LoadResourceMatchDevice<T>(string pResName) where T : UnityEngine.Object 
    {
        T t1 = Resources.Load(pResName, typeof(T)) as T;

        if (t1 != null)
        {
            return t1;
        }

        T t2 = Resources.Load(pResName, typeof(T)) as T;

        return t2;
    }

    /// <summary>
    /// Renders pCamera once into an off-screen target of the given size with a 24-bit depth buffer,
    /// and copies the pixels into a new RGB24 texture without mipmaps. The returned Texture2D
    /// belongs to the caller and is not destroyed here.
    /// </summary>
    public Texture2D TakeCameraScreenCapture(Camera pCamera, int pImageWidth, int pImageHeight)
    {
        RenderTexture FrozenCameraTexture = new RenderTexture(pImageWidth, pImageHeight, 24);
        pCamera.targetTexture = FrozenCameraTexture;
        pCamera.Render();
        // ReadPixels copies from RenderTexture.active, so the render target must be made active
        // before the read, and the camera must have rendered into it first.
        RenderTexture.active = FrozenCameraTexture;
        Texture2D lShowRecordTexture = new Texture2D(pImageWidth, pImageHeight, TextureFormat.RGB24, false);
        lShowRecordTexture.ReadPixels(new Rect(0, 0, pImageWidth, pImageHeight), 0, 0);
        lShowRecordTexture.Apply();
        // The camera target and the active render texture are set to null afterwards, not restored
        // to earlier values. A camera that had its own target texture before this call loses it.
        pCamera.targetTexture = null;
        RenderTexture.active = null;
        // The temporary render texture is released and destroyed, so each capture allocates a new
        // one instead of reusing it.
        FrozenCameraTexture.Release();
        Destroy(FrozenCameraTexture);
        return lShowRecordTexture;
    }

    public Texture2D TempScreenCaptureTexture { get; set; }

    private String mTempTextureName = "ShowRecordTexture_";

    public String TempTextureName { get { return mTempTextureName; } }

    private String mCharacterAvatarImagePath = "characterAvatarImage";

    public String characterAvatarImagePath { get { return mCharacterAvatarImagePath; } }

    /// <summary>
    /// Encodes the texture as PNG and writes it under persistentDataPath as pTextureName plus
    /// ".png". File.WriteAllBytes replaces any file already at that path.
    /// </summary>
    public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, String pTextureName)
    {
        byte[] bytes = pTargetTexture.EncodeToPNG();
        System.IO.File.WriteAllBytes(GetTexturePersistentDataPath(pTextureName), bytes);
    }

    /// <summary>
    /// Also used to read back files written by SaveTextureToPersistentDataPath, so both must build
    /// the path the same way.
    /// </summary>
    public String GetTexturePersistentDataPath(String pTextureName)
    {
        return Application.persistentDataPath + "/" + pTextureName + ".png";
    }

    /// <summary>
    /// Same as the persistent variant but in temporaryCachePath, which the platform may clear.
    /// </summary>
    public void SaveTextureToTemporaryCachePath(Texture2D pTargetTexture, String pTextureName)
    {
        byte[] bytes = pTargetTexture.EncodeToPNG();
        System.IO.File.WriteAllBytes(GetTextureTemporaryCachePath(pTextureName), bytes);
    }

    public String GetTextureTemporaryCachePath(String pTextureName)
    {
        return Application.temporaryCachePath + "/" + pTextureName + ".png";
    }

    /// <summary>
    /// Coroutine: waits for the WWW request on pImagePath to finish, then hands a texture to the
    /// callback. The request is made before the path is checked, and the WWW object is disposed
    /// when the using block ends.
    /// </summary>
    public IEnumerator ProcessDownloadImage(string pImagePath, System.Action<Texture2D> pImageCallBack)
    {
        using (var www = new UnityEngine.WWW(pImagePath))
        {
            yield return www;

            // A failed load calls back with no texture.
            if (string.IsNullOrEmpty( pImagePath) == false)
            {
                Texture2D texture = null;
                if (string.IsNullOrEmpty(www.error))
                {
                    // A texture is created only when the request reports no error; otherwise the
                    // callback still runs and receives null.
                    texture = new Texture2D (512, 512, TextureFormat.RGB24, false);
                    www.LoadImageIntoTexture(texture);
                }

                pImageCallBack(texture);
            }
            else
            {
                Debug.Log(" Capture Image Error: local path is null");
            }
        }
    }


    /// <summary>
    /// Device model substrings whose camera image needs an extra flip on one axis. They are filled
    /// by InitScaleReverseDevices, and the four getters below iterate them, so those getters must
    /// not be read before OnRegister.
    /// </summary>
    private List<string> listFrontCamScaleXReverseDevices;
    private List<string> listFrontCamScaleYReverseDevices;
    private List<string> listBackCamScaleXReverseDevices;
    private List<string> listBackCamScaleYReverseDevices;


    /// <summary>
    /// Each entry is matched with Contains against SystemInfo.deviceModel, so a partial model name
    /// flags every model that includes it.
    /// </summary>
    void InitScaleReverseDevices()
    {
        listFrontCamScaleXReverseDevices = new List<string>();
        listFrontCamScaleYReverseDevices = new List<string>();

        listBackCamScaleXReverseDevices = new List<string>();
        listBackCamScaleYReverseDevices = new List<string>();

        listFrontCamScaleXReverseDevices.Add("Amazon KF");
        listFrontCamScaleXReverseDevices.Add("KFJW");

        listFrontCamScaleYReverseDevices.Add("Amazon KF");
        listFrontCamScaleYReverseDevices.Add("KFJW");

        listBackCamScaleXReverseDevices.Add("Amazon KF");
        listBackCamScaleXReverseDevices.Add("Nexus 5X");

        listBackCamScaleYReverseDevices.Add("Amazon KF");
        listBackCamScaleYReverseDevices.Add("Nexus 5X");

    }

    /// <summary>
    /// Base factor is -1 on Android and 1 elsewhere; a matching device flips the sign once.
    /// Example: on Android a model containing "KFJW" gives -1 flipped to 1. The loop stops at the
    /// first match, so a device matching two entries still flips only once.
    /// </summary>
    public float FrontCamScaleXReverse
    {
        get
        {
            float lReverseFactor = Application.platform != RuntimePlatform.Android ? 1f : -1f;
            
            foreach (string lDevice in listFrontCamScaleXReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(lDevice))
                {
                    lReverseFactor = -lReverseFactor;
                    break;
                }
            }
            return lReverseFactor;
        }
    }

    /// <summary>
    /// Base factor is 1 on every platform; only a matching device model flips it to -1.
    /// </summary>
    public float FrontCamScaleYReverse
    {
        get
        {
            float lReverseFactor = 1;
            foreach (string lDevice in listFrontCamScaleYReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(lDevice))
                {
                    lReverseFactor = -lReverseFactor;
                    break;
                }
            }
            return lReverseFactor;
        }
    }

    /// <summary>
    /// Same rule as the front Y factor, using the back-camera X list.
    /// </summary>
    public float BackCamScaleXReverse
    {
        get
        {
            float lReverseFactor = 1.0f;
            foreach (string lDevice in listBackCamScaleXReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(lDevice))
                {
                    lReverseFactor = -lReverseFactor;
                    break;
                }
            }
            return lReverseFactor;
        }
    }

    /// <summary>
    /// Mirrors the front X rule: -1 on Android, 1 elsewhere, flipped once for a listed model.
    /// Example: on Android a "Nexus 5X" gives 1.
    /// </summary>
    public float BackCamScaleYReverse
    {
        get
        {
            float lReverseFactor = Application.platform != RuntimePlatform.Android ? 1f : -1f;
            foreach (string lDevice in listBackCamScaleYReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(lDevice))
                {
                    lReverseFactor = -lReverseFactor;
                    break;
                }
            }
            return lReverseFactor;
        }
    }


    /// <summary>
    /// Set once by InitLanguage during registration; Language exposes it read-only.
    /// </summary>
    GameLanguage mLanguage;

    public GameLanguage Language
    {
        get
        {
            return mLanguage;
        }
    }

    public bool IsGFWCustomized
    {
        get
        {
            return false;
        }
    }


    private enum ProcessResult
    {
        None,
    };


    /// <summary>
    /// Chooses a GameLanguage from the device, defaulting to English, and then sets the matching
    /// localization key. Only Chinese, Japanese, Korean and Russian are recognised; any other
    /// language stays English.
    /// </summary>
    void InitLanguage()
    {
        mLanguage = GameLanguage.English;

        // Off Android the engine's SystemLanguage is used. A plain Chinese value maps to
        // Simplified here, so Traditional can only be chosen on Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                    mLanguage = GameLanguage.ChineseSimplified;
                    break;
                case SystemLanguage.Japanese:
                    mLanguage = GameLanguage.Japanese;
                    break;
                case SystemLanguage.Korean:
                    mLanguage = GameLanguage.Korean;
                    break;
		case SystemLanguage.Russian:
			mLanguage = GameLanguage.Russia;
			break;

            }
        }
        else
        {
            // On Android the locale string from the native helper is matched by prefix.
            string lLanguageFlag = CocoCommonAndroid.GetCurrentLanguage();

            // "zh_CN" is checked before the Traditional prefixes, and Chinese locales without a
            // listed region such as "zh_SG" match none of the branches and fall back to English.
            if (lLanguageFlag.StartsWith("zh_CN"))
            {
                mLanguage = GameLanguage.ChineseSimplified;
            }
            else if (lLanguageFlag.StartsWith("ja"))
            {
                mLanguage = GameLanguage.Japanese;
            }
            else if (lLanguageFlag.StartsWith("ko"))
            {
                mLanguage = GameLanguage.Korean;
            }
            else if (lLanguageFlag.StartsWith("zh_TW") || lLanguageFlag.StartsWith("zh_HK"))
            {
                mLanguage = GameLanguage.ChineseTraditional;
            }
            else if (lLanguageFlag.StartsWith("ru"))
            {
                mLanguage = GameLanguage.Russia;
            }
	    
        }

	// Setting localizationHasBeenSet before the key marks the language as chosen; the key names
	// follow a "language_" plus code pattern.
	GameLocalization.localizationHasBeenSet = true;
	switch (mLanguage)
	{
		case GameLanguage.ChineseSimplified:
			GameLocalization.language = "language_zh_hans";
			break;
		case GameLanguage.Japanese:
			GameLocalization.language = "language_ja";
			break;
		case GameLanguage.Korean:
			GameLocalization.language = "language_ko";
			break;
		case GameLanguage.ChineseTraditional:
			GameLocalization.language = "language_zh_hant";
			break;
		case GameLanguage.Russia:
			GameLocalization.language = "language_ru";
			break;
		// English, and any GameLanguage without a case here, map to the English key.
		default:
			GameLocalization.language = "language_en";
			break;
	}
    }

    /// <summary>
    /// Sends an event with an empty parameter dictionary and the third argument false. The debug
    /// line goes to the error log, unlike the warning logs of the other overloads.
    /// </summary>
    public void LogEvent(string pEventName)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { };
        Debug.LogError("LogEvent: -> {" + pEventName + " : <, >}");
        flurryAnalytics.LogEvent(pEventName, parameters, false);
    }

    /// <summary>
    /// Same as LogEvent but passes true as the third argument. LogEndEvent calls EndLogEvent with
    /// the same name, so a start and its end must use identical event names to pair up.
    /// </summary>
    public void LogStartEvent(string pEventName)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { };
        Debug.LogWarning("LogStartEvent: -> {" + pEventName + " : <, >}");
        flurryAnalytics.LogEvent(pEventName, parameters, true);
    }

    public void LogEndEvent(string pEventName)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { };
        Debug.LogWarning("LogEndEvent: -> {" + pEventName + " : <, >}");
        flurryAnalytics.EndLogEvent(pEventName, parameters);
    }


    /// <summary>
    /// Single-parameter forms: the dictionary holds one pair of pParaName and pParaValue, and most
    /// record methods below go through this LogEvent overload.
    /// </summary>
    public void LogEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { { pParaName, pParaValue } };
        Debug.LogWarning("LogEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
        flurryAnalytics.LogEvent(pEventName, parameters, false);
    }

    public void LogStartEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { { pParaName, pParaValue } };
        Debug.LogWarning("LogStartEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
        flurryAnalytics.LogEvent(pEventName, parameters, true);
    }

    public void LogEndEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { { pParaName, pParaValue } };
        Debug.LogWarning("LogEndEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
        flurryAnalytics.EndLogEvent(pEventName, parameters);
    }

    /// <summary>
    /// Pairs names and values by index and logs no debug line. pParaValues must be at least as long
    /// as pParaNames, or indexing throws. A repeated name makes Dictionary.Add throw
    /// ArgumentException before anything is sent.
    /// </summary>
    public void LogEvent(string pEventName, string[] pParaNames, string[] pParaValues)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() { };

        for (int i = 0; i < pParaNames.Length; i++)
        {
            parameters.Add(pParaNames[i], pParaValues[i]);
        }

        flurryAnalytics.LogEvent(pEventName, parameters, false);
    }


    /// <summary>
    /// timeRecord is the Time.time deadline for the next one-minute tick, and recordDuration is the
    /// tick length in seconds.
    /// </summary>
    float timeRecord;
    const float recordDuration = 60f;

    void InitRecordTime()
    {
        timeRecord = Time.time + recordDuration;
        recordStateModel.totalSessionNum++;
    }

    void CheckRecordTime()
    {
        // When the deadline passes, totalTime grows by exactly one and the next deadline counts
        // from now. A gap spanning several minutes between frames therefore adds only one.
        // Game_Duration and Game_Duration_min report this counter.
        if (timeRecord < Time.time)
        {
            timeRecord = Time.time + recordDuration;
            recordStateModel.totalTime++;
        }
    }

    /// <summary>
    /// Maps a scene id to the name used in analytics event strings. Any id without a case,
    /// including None, yields "Empty_Scene".
    /// </summary>
    string GetFlurryStringBySceneId(GameSceneId pTargetSceneId)
    {
        string lSceneString = "Empty_Scene";
        switch (pTargetSceneId)
        {
            case GameSceneId.Map:
                lSceneString = "Map";
                break;
            case GameSceneId.Dress:
                lSceneString = "Dressup";
                break;
            case GameSceneId.Spa:
                lSceneString = "Spa";
                break;
            case GameSceneId.MakeUp:
                lSceneString = "Makeup";
                break;
            case GameSceneId.PhotoStudio:
                lSceneString = "Photo_Booth";
                break;
            case GameSceneId.Show:
                lSceneString = "Theater";
                break;
            case GameSceneId.Home:
                lSceneString = "Face";
                break;
            case GameSceneId.HairSalon:
                lSceneString = "HairSalon";
                break;
            case GameSceneId.Clinic:
                lSceneString = "Clinic";
                break;
            case GameSceneId.Restaurant:
                lSceneString = "Restaurant";
                break;
            case GameSceneId.CoverPage:
                lSceneString = "Cover_Page";
                break;
            case GameSceneId.TrainingRoom:  
                lSceneString = "GYM";
                break;
                
        }
        return lSceneString;
    }

    /// <summary>
    /// Counts the purchase in the model, then sends On_Purchase with the session number, the minute
    /// counter and "&lt;scene&gt;_&lt;store type&gt;". Example: in Dress with type X, the last
    /// value is "Dressup_X".
    /// </summary>
    public void PurchaseRecord(StoreType type)
    {
        recordStateModel.totalPurchaseNum++;
        Debug.LogWarning(GetFlurryStringBySceneId(gameData.currentSceneId) + "_" + type);
        Dictionary<string, object> lParameters = new Dictionary<string, object>() 
        {
            { "Session_Number",recordStateModel.totalSessionNum.ToString()},
            { "Game_Duration",recordStateModel.totalTime.ToString()},
            { "Scene_Name_Popup_Name",GetFlurryStringBySceneId(gameData.currentSceneId) + "_" + type},
        };
        flurryAnalytics.LogEvent("On_Purchase", lParameters, false);
    }

    /// <summary>
    /// Event name is "Scene_Completed_" plus the scene name, with the stored completion count for
    /// that scene as "Number".
    /// </summary>
    public void SceneCompleteRecord(GameSceneId pSceneID)
    {
        LogEvent("Scene_Completed_" + GetFlurryStringBySceneId(pSceneID), "Number", recordStateModel.GetSceneCompleteCount(pSceneID).ToString());
    }

    /// <summary>
    /// Sends one separate event per name/value pair, not one event holding all pairs. With
    /// pNeedSceneId the current scene name is prefixed. Example: "Shoe" in Map becomes "Map_Shoe".
    /// pParameterValues must be at least as long as pParameterNames.
    /// </summary>
    public void CommonButtonClickRecord(string pEventName, string[] pParameterNames, string[] pParameterValues, bool pNeedSceneId)
    {
        if (pNeedSceneId == true)
        {
            pEventName = GetFlurryStringBySceneId(gameData.currentSceneId) + "_" + pEventName;
        }

        for (int i = 0; i < pParameterNames.Length; i++)
        {
            Debug.LogError(pEventName + "     " + pParameterNames[i] + "    " + pParameterValues[i]);
            LogEvent(pEventName, pParameterNames[i], pParameterValues[i]);
        }
    }


    /// <summary>
    /// Builds the rewarded-video label from a value's text, stripping any "Dressup_" or "Makeup_"
    /// part. Example: value "Dressup_Hat", index 0, current scene Dress gives "Dressup_Hat_1",
    /// because the index is shown 1-based.
    /// </summary>
    public void ButtonRvAvailableRecord(System.Object pParameterValues, System.Object pIndex)
    {
        string eventName = pParameterValues.ToString();
        string[] prefixes = {"Dressup_", "Makeup_"};
        for (int index = 0; index < prefixes.Length; index++)
        {
            if (eventName.Contains(prefixes[index]))
            {
                eventName = eventName.Replace(prefixes[index], string.Empty);
            }
        }

        // pIndex must hold a boxed int; the cast throws InvalidCastException for any other boxed
        // type.
        eventName = GetFlurryStringBySceneId(gameData.currentSceneId) + "_" +eventName + "_" + ((int)pIndex + 1).ToString();
        LogEvent("Rewarded_Videos", "Video_Available_Impression", eventName);
    }

    /// <summary>
    /// Same label rules as ButtonRvAvailableRecord, logged as Video_Clicked instead of
    /// Video_Available_Impression.
    /// </summary>
    public void ButtonRvClickedRecord(System.Object pParameterValues, System.Object pIndex)
    {
        string eventName = pParameterValues.ToString();
        string[] prefixes = { "Dressup_", "Makeup_" };
        for (int index = 0; index < prefixes.Length; index++)
          if (eventName.Contains(prefixes[index]))
          {
                eventName = eventName.Replace(prefixes[index], string.Empty);
          }
        
        eventName = GetFlurryStringBySceneId(gameData.currentSceneId) +"_" + eventName+"_"+((int)pIndex + 1).ToString();
        LogEvent("Rewarded_Videos", "Video_Clicked", eventName);
    }

    /// <summary>
    /// Restaurant and hair-salon variants use the current scene name and the item id or type text
    /// with no index suffix.
    /// </summary>
    public void ButtonRestaurantRvAvailableRecord(GameRestaurantItemId id)
    {
        LogEvent("Rewarded_Videos", "Video_Available_Impression", GetFlurryStringBySceneId(gameData.currentSceneId)+"_"+id);
    }

    public void ButtonRestaurantRvClickedRecord(GameRestaurantItemId id)
    {
        LogEvent("Rewarded_Videos", "Video_Clicked", GetFlurryStringBySceneId(gameData.currentSceneId)+"_"+id);
    }

    public void ButtonHairSalonRvAvailableRecord(string type)
    {
        LogEvent("Rewarded_Videos", "Video_Available_Impression", GetFlurryStringBySceneId(gameData.currentSceneId)+"_"+type);
    }

    public void ButtonHairSalonRvClickedRecord(string type)
    {
        LogEvent("Rewarded_Videos", "Video_Clicked", GetFlurryStringBySceneId(gameData.currentSceneId) + "_" + type);
    }


    /// <summary>
    /// Starts a duration event named "&lt;scene&gt;_duration_locked" or "_duration_unlocked".
    /// EndCurSceneDurationFlurry must be called with the same id and lock state to close the same
    /// name.
    /// </summary>
    public void StartCurSceneDurationFlurry(GameSceneId id, bool pLock)
    {        
        if (pLock == true)
        {
            LogStartEvent(GetFlurryStringBySceneId(id) + "_duration_locked");
        }
        else
        {
            LogStartEvent(GetFlurryStringBySceneId(id) + "_duration_unlocked");
        }
    }

    /// <summary>
    /// Closes the current scene's locked duration and opens its unlocked one, so a scene unlocked
    /// mid-visit is split into two timed parts. It uses gameData.currentSceneId, so it only matches
    /// a locked start made for that same scene.
    /// </summary>
    public void ChangeCurSceneDurationFlurry()
    {
        LogEndEvent(GetFlurryStringBySceneId(gameData.currentSceneId) + "_duration_locked");
        LogStartEvent(GetFlurryStringBySceneId(gameData.currentSceneId) + "_duration_unlocked");
    }

    public void EndCurSceneDurationFlurry(GameSceneId id, bool pLock)
    {
        if (pLock == true)
        {
            LogEndEvent(GetFlurryStringBySceneId(id) + "_duration_locked");
        }
        else
        {
            LogEndEvent(GetFlurryStringBySceneId(id) + "_duration_unlocked");
        }
    }

    /// <summary>
    /// Starts "&lt;current scene&gt;_After_Completed"; the matching end takes an explicit id, which
    /// must name the same scene.
    /// </summary>
    public void StartCurSceneCompleteDurationFlurry()
    {
        LogStartEvent(GetFlurryStringBySceneId(gameData.currentSceneId) + "_After_Completed");
    }

    public void EndCurSceneCompleteDurationFlurry(GameSceneId sceneId)
    {
        LogEndEvent(GetFlurryStringBySceneId(sceneId) + "_After_Completed");
    }



    /// <summary>
    /// Logs Back_to_Map with "&lt;scene&gt;_&lt;locked&gt;"; the overload below puts the popup name
    /// in front, as "&lt;popup&gt;_&lt;scene&gt;_&lt;locked&gt;".
    /// </summary>
    public void SceneBackToMapFlurry(GameSceneId pSceneId, string locked)
    {
        LogEvent("Back_to_Map", "From_Scene", GetFlurryStringBySceneId(pSceneId) + "_"+locked);
    }

    public void SceneBackToMapFlurry(GameSceneId pSceneId,string PopUpName, string locked)
    {
        LogEvent("Back_to_Map", "From_Scene", PopUpName+"_"+GetFlurryStringBySceneId(pSceneId) + "_" + locked);
        Debug.LogWarning("From_Scene:  " + PopUpName + "_" + GetFlurryStringBySceneId(pSceneId) + "_" + locked);
    }

    public void DressUpCodeRequiredFlurry()
    {
    }


    /// <summary>
    /// Keeps a per-scene entry counter in the record model under "&lt;scene&gt;_EnteredCount",
    /// starting from 0 when the key is missing. It sends an event named
    /// "&lt;scene&gt;_duration_locked" or "_duration_unlocked" with session and minute counters.
    /// </summary>
    public void RecordSceneEnteredFlurry(GameSceneId pSceneId, bool pLock)
    {
        string lockType = pLock == true ? "_duration_locked" : "_duration_unlocked";
        string scene = GetFlurryStringBySceneId(pSceneId) + lockType;
        string sceneStr = GetFlurryStringBySceneId(pSceneId) + "_EnteredCount";
        int count = recordStateModel.HasIntKey(sceneStr) ? recordStateModel.GetInt(sceneStr) : 0;
        count++;
        // Scene_Entries_Count is read with GetInt before SetInt writes the incremented count, so
        // the sent value is the stored count as it was before this entry.
        Dictionary<string, object> lParameters = new Dictionary<string, object>() 
        {
            { "Session_Number",recordStateModel.totalSessionNum.ToString()},
            { "Game_Duration",recordStateModel.totalTime.ToString()},
            { "Scene_Entries_Count",recordStateModel.GetInt(sceneStr).ToString()},
        };
        recordStateModel.SetInt(sceneStr, count);
        flurryAnalytics.LogEvent(scene, lParameters, false);
    }


    /// <summary>
    /// Logs Scene_Entry with the entry source as the parameter name and a scene label as the value,
    /// then logs the progress counter. pId defaults to None, which means the current scene.
    /// </summary>
    public void StartSceneEntryFlurry(bool pLock, GameSceneId pId = GameSceneId.None)
    {
        GameSceneId lSceneId = pId == GameSceneId.None ? gameData.currentSceneId : pId;
        string eventType = "From_Other";
        string eventChildType = GetFlurryStringBySceneId(lSceneId);
        string lockType = "_unlocked";
        string progressStr = "2_";

        if (pLock == true)
        {
            lockType ="_locked";
        }

        // The progress prefix is "1_" while showTimes is below 2 and "2_" from then on. It is used
        // in the Done-click label and in the progress event name.
        if (recordStateModel.showTimes < 2)
        {
            progressStr = "1_";
        }

        // Click sources other than From_Other add the lock suffix; only From_Done_Click also adds
        // the progress prefix. Example: a locked Makeup scene reached from the map logs
        // From_Map_Click = "Makeup_locked".
        switch (gameData.ClickEnteySceneType)
        {
            case EnteySceneClickType.From_Other:
                eventType = "From_Other";
                eventChildType = GetFlurryStringBySceneId(lSceneId);
                break;
            case EnteySceneClickType.From_Phone_Click:
                eventType = "From_Phone_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId)+ lockType;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                eventType = "From_Thought_Bubble_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Invite_Click:
                eventType = "From_Invite_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Map_Click:
                eventType = "From_Map_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Done_Click:
                // Only a Done-click entry advances clickNumVbutton, and it does so before
                // RecordSceneEntryProgressFlurry reports the counter, so the sent progress already
                // includes this click.
                gameData.clickNumVbutton += 1;
                eventType = "From_Done_Click";
                eventChildType = progressStr + GetFlurryStringBySceneId(lSceneId) + lockType ;
                break;
            default:
                eventType = "From_Other";
                eventChildType = GetFlurryStringBySceneId(lSceneId);
                break;
        }

        LogEvent("Scene_Entry", eventType, eventChildType);
        RecordSceneEntryProgressFlurry(progressStr);
    }

    /// <summary>
    /// Party-dance entries are always logged as Done clicks with an "_unlocked" suffix. The label
    /// is the funnel step name, not a scene name. Example: showTimes 3 at PlayDance gives
    /// "2_ShowPlay_unlocked".
    /// </summary>
    public void StartSceneEntryFlurryForPartyDance(DanceStep pDanceStep)
    {
        string progressStr = recordStateModel.showTimes < 2 ? "1_" : "2_";
        gameData.clickNumVbutton += 1;
        string eventType  = "From_Done_Click";
        string sceneFunnel = "StageDesign";
        switch (pDanceStep)
        {
            case DanceStep.DesignStage:
                sceneFunnel = "StageDesign";
                break;
            case DanceStep.DesignDance:
                sceneFunnel = "ShowDesign";
                break;
            case DanceStep.PlayDance:
                sceneFunnel = "ShowPlay";
                break;
        }
        string eventChildType = progressStr +sceneFunnel + "_unlocked";
        LogEvent("Scene_Entry", eventType, eventChildType);
        RecordSceneEntryProgressFlurry(progressStr);
    }

    /// <summary>
    /// Builds the same source and label as StartSceneEntryFlurry but for App_Closed. A Done click
    /// here does not advance clickNumVbutton.
    /// </summary>
    public void StartAppCloseFlurry(bool pLock, GameSceneId pId = GameSceneId.None)
    {
        GameSceneId lSceneId = pId == GameSceneId.None ? gameData.currentSceneId : pId;
        string eventType = "From_Other";
        string eventChildType = GetFlurryStringBySceneId(lSceneId);
        string lockType = "_unlocked";
        string progressStr = "2_";
        
        if (pLock == true)
        {
            lockType = "_locked";
        }

        if (recordStateModel.showTimes < 2)
        {
            progressStr = "1_";
        }

        switch (gameData.ClickEnteySceneType)
        {
            case EnteySceneClickType.From_Other:
                eventType = "From_Other";
                eventChildType = GetFlurryStringBySceneId(lSceneId);
                break;
            case EnteySceneClickType.From_Phone_Click:
                eventType = "From_Phone_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                eventType = "From_Thought_Bubble_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Invite_Click:
                eventType = "From_Invite_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Map_Click:
                eventType = "From_Map_Click";
                eventChildType = GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            case EnteySceneClickType.From_Done_Click:
                eventType = "From_Done_Click";
                eventChildType = progressStr + GetFlurryStringBySceneId(lSceneId) + lockType;
                break;
            default:
                eventType = "From_Other";
                eventChildType = GetFlurryStringBySceneId(lSceneId);
                break;
        }



        // When closing from the map through no tracked click, an open map popup replaces the scene
        // label with the popup's short name. Without a popup, the label stays "Map".
        if (eventType == "From_Other" && lSceneId == GameSceneId.Map)
        {
            if (gameData.curMapPopupStatus != GameData.MapPopupStatus.None)
            {
                switch (gameData.curMapPopupStatus)
                {
                    case 1:
                        eventChildType = "ranking";
                        break;
                    case 2:
                        eventChildType = "videos";
                        break;
                    case GameData.MapPopupStatus.PhoneMessageAuto:
                        eventChildType = "map_phone";
                        break;
                }
            }
        }

        // An app close sends three events: the close itself, the minute counter and the progress
        // counter.
        LogEvent("App_Closed", eventType, eventChildType);
        RecordAppClosedGameDurationMinFlurry();
        RecordAppClosedProgressFlurry(progressStr);
    }

    /// <summary>
    /// Party-dance form of the close events, using the same funnel names as
    /// StartSceneEntryFlurryForPartyDance and leaving clickNumVbutton unchanged.
    /// </summary>
    public void StartAppCloseFlurryForPartyDance(DanceStep pDanceStep)
    {
        string progressStr = recordStateModel.showTimes < 2 ? "1_" : "2_";

        string eventType = "From_Done_Click";
        string sceneFunnel = "StageDesign";
        switch (pDanceStep)
        {
            case DanceStep.DesignStage:
                sceneFunnel = "StageDesign";
                break;
            case DanceStep.DesignDance:
                sceneFunnel = "ShowDesign";
                break;
            case DanceStep.PlayDance:
                sceneFunnel = "ShowPlay";
                break;
        }
        string eventChildType = progressStr + sceneFunnel + "_unlocked";
        LogEvent("App_Closed", eventType, eventChildType);
        RecordAppClosedGameDurationMinFlurry();
        RecordAppClosedProgressFlurry(progressStr);
    }


    /// <summary>
    /// Progress events use "&lt;prefix&gt;_Progress" as the parameter name and the Done-click count
    /// as the value. Example: prefix "1_" sends "1__Progress".
    /// </summary>
    public void RecordSceneEntryProgressFlurry(string pFunnelType)
    {
        LogEvent("Scene_Entry", pFunnelType + "_Progress", gameData.clickNumVbutton.ToString());
    }
    public void RecordAppClosedProgressFlurry(string pFunnelType)
    {
        LogEvent("App_Closed", pFunnelType + "_Progress", gameData.clickNumVbutton.ToString());
    }

    /// <summary>
    /// totalTime advances once per minute in CheckRecordTime, which is why it is sent as
    /// Game_Duration_min.
    /// </summary>
    public void RecordAppClosedGameDurationMinFlurry()
    {
        LogEvent("App_Closed", "Game_Duration_min", recordStateModel.totalTime.ToString());
    }







    /// <summary>
    /// The suffix is appended to the caller's name. The matching ShowSceneEndDurationFlurry must
    /// get the same name and lock flag to close this event.
    /// </summary>
    public void ShowSceneStartDurationFlurry(string pEvent, bool isLocked = false)
    {
        string lockType = isLocked == true ? "_duration_locked" : "_duration_unlocked";
        pEvent += lockType;
        LogStartEvent(pEvent);
    }


    public void ShowSceneEndDurationFlurry(string pEvent, bool isLocked = false)
    {
        string lockType = isLocked == true ? "_duration_locked" : "_duration_unlocked";
        pEvent += lockType;
        LogEndEvent(pEvent);
    }

    /// <summary>
    /// Sends to one of two progress events depending on isTutorial, under the fixed parameter
    /// "Process".
    /// </summary>
    public void ShowSceneProcessFlurry(string pValue,bool isTutorial = false)
    {
        string key = isTutorial == false ? "Theather_Progress" : "Theather_Tutorial_Progress";
        string lParameterName = "Process";

        LogEvent(key, lParameterName, pValue);
    }

    public void ShowSceneSkillClickFlurry(string pValue)
    {
        string key = "Theather_Moves_Click";
        string lParameterName = "Move_Clicked";

        LogEvent(key, lParameterName, pValue);
    }

    public void ShowSceneSkillSlideFlurry(string pValue)
    {
        string key = "Theather_Moves_Slider";
        string lParameterName = "Slider";

        LogEvent(key, lParameterName, pValue);

    }

    public void ShowTheatherResultFlurry(string pScoreType, string pValue)
    {
        string key = "Theather_Result";

        LogEvent(key, pScoreType, pValue);
    }

    public void ShowVideoAccumulateFlurry(string pValue)
    {
        string key = "Videos_Accumulated";
        string lParameterName = "Videos";

        LogEvent(key, lParameterName, pValue);
    }

    public void ShowVideoDeleteFlurry(string pValue)
    {
        string key = "Videos_Delete";
        string lParameterName = "Videos";

        LogEvent(key, lParameterName, pValue);
    }

    public void ShowVideoUIPopupFlurry(string pKey, string pValue)
    {
        string key = "Videos_PopUp";

        LogEvent(key, pKey, pValue);
    }


    public void ShowVideoManagerFlurry(string pEvent)
    {
        LogEvent(pEvent);
    }

    /// <summary>
    /// Sends each event name at most once across sessions: the bool key with the same name marks it
    /// as sent. The key is stored before logging, and an empty or null name is ignored.
    /// </summary>
    public void RecordFirstFlowFlurry(string pEventName)
    {
        if (string.IsNullOrEmpty(pEventName))
        {
            return;
        }

        if (recordStateModel.HasBoolKey(pEventName))
        {
            return;
        }
        recordStateModel.SetBool(pEventName, true);
        Dictionary<string, object> lParameters = new Dictionary<string, object>() 
        {
            { "Session_Number", recordStateModel.totalSessionNum.ToString()},
            { "Game_Duration",recordStateModel.totalTime.ToString()}
        };
        flurryAnalytics.LogEvent(pEventName, lParameters, false);
    }


    /// <summary>
    /// Unlike RecordFirstFlowFlurry, the first call only stores the key and sends nothing; every
    /// later call with that name sends the event.
    /// </summary>
    public void RecordDicFlurry(string pEventName)
    {
        if (string.IsNullOrEmpty(pEventName))
        {
            return;
        }

        if (recordStateModel.HasBoolKey(pEventName))
        {
            Dictionary<string, object> lParameters = new Dictionary<string, object>() 
            {
                { "Session_Number", recordStateModel.totalSessionNum.ToString()},
                { "Game_Duration",recordStateModel.totalTime.ToString()},
            };
            flurryAnalytics.LogEvent(pEventName, lParameters, false);

        }

        recordStateModel.SetBool(pEventName, true);
    }

    public const string PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    public const string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const string PERMISSION_CAMERA = "android.permission.CAMERA";

    /// <summary>
    /// Maps each permission to a bit in recordStateModel.PermissionRequestFlag, which stores which
    /// permissions have been asked for before.
    /// </summary>
    private Dictionary<string, int> mPermissionFlagsMapping;

    /// <summary>
    /// Read and write storage share bit 2, so asking for either one marks both as already
    /// requested.
    /// </summary>
    void InitPermissionFlagMapping()
    {
        mPermissionFlagsMapping = new Dictionary<string, int>();
        mPermissionFlagsMapping.Add(PERMISSION_CAMERA, 1);
        mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, 2);
        mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, 2);
    }

    /// <summary>
    /// Coroutine that ends by passing the grant result to pEndAction. Permissions missing from the
    /// map skip every step and report false. A held permission reports true without any prompt.
    /// Otherwise it may show a rationale alert, may open the app settings, and then runs the system
    /// request when lWillOpenSettingsForRationale is true.
    /// </summary>
    public IEnumerator RequestPermission(string pPermission, string pRequestRationale,
                                         System.Action<bool> pEndAction)
    {
        bool granted = false;
        Debug.LogWarning("RequestPremission: [" + pPermission + "] " + pRequestRationale);

        if (mPermissionFlagsMapping.ContainsKey(pPermission))
        {
            AndroidPermissionsWrapper lAndroidPermissions = AndroidPermissionsWrapper.Instance;

            bool lRequestRationaleIfNeeded = false;
            bool lWillOpenSettingsForRationale = true;

            // Already granted: no alert and no request, and lWillOpenSettingsForRationale is
            // cleared so the request block is skipped.
            if (lAndroidPermissions.CheckSelfPermission(pPermission))
            {
                granted = true;
                lWillOpenSettingsForRationale = false;
            }
            // permission denied
            else
            {
                // When the system asks for a rationale, an alert explains it, and the request
                // still follows, because lWillOpenSettingsForRationale stays true.
                if (lAndroidPermissions.ShouldShowRequestPermissionRationale(pPermission))
                {
                    Debug.Log("RequestPremission: ShouldShowRequestPermissionRationale -> true");

                    lRequestRationaleIfNeeded = true;
                }
                else if ((recordStateModel.PermissionRequestFlag & mPermissionFlagsMapping[pPermission]) != 0)
                {
                    // Denied with no system rationale but asked before: the alert offers to open
                    // settings, and the request only runs if the user accepts.
                    lRequestRationaleIfNeeded = true;
                    lWillOpenSettingsForRationale = false;

                    Debug.Log("RequestPremission: already request");
                }
            }

            // Denied, no system rationale and never asked before: no alert is shown and the flow
            // goes straight to the request.
            if (lRequestRationaleIfNeeded)
            {
                Debug.Log("RequestPremission: show request rationale");

                string title = GameLocalization.Get("txt_prompt_title_info");
                string okBtnLabel = GameLocalization.Get("txt_prompt_button_ok");
                // In the rationale-only case, an OK label and an empty second label go to
                // ShowAlert; the settings case replaces both labels.
                string cancelBtnLabel = string.Empty;
                if (!lWillOpenSettingsForRationale)
                {
                    okBtnLabel = GameLocalization.Get("txt_permission_open_settings");
                    cancelBtnLabel = GameLocalization.Get("txt_prompt_button_no");
                }

                bool lConfirmedToOpenSettings = false;

                // Waits for the alert coroutine to finish; the callback stores whether the first
                // button was pressed.
                yield return StartCoroutine(ShowAlert(title, pRequestRationale,
                                                                      okBtnLabel, cancelBtnLabel, (ok) =>
                {
                    lConfirmedToOpenSettings = ok;
                }));


                // Declining in the settings case leaves lWillOpenSettingsForRationale false, so no
                // request runs and granted stays false.
                if (!lWillOpenSettingsForRationale)
                {
                    if (lConfirmedToOpenSettings)
                    {
                        Debug.Log("RequestPremission: OpenAppSettings start");

                        OpenAppSettings();

                        // Two end-of-frame waits after starting the settings activity, before the
                        // system request is made.
                        yield return new WaitForEndOfFrame();
                        yield return new WaitForEndOfFrame();

                        lWillOpenSettingsForRationale = true;

                        Debug.Log("RequestPremission: OpenAppSettings end");

                    }
                }
            }

            if (lWillOpenSettingsForRationale)
            {
                // The bit is stored before the request, so a later call that finds the permission
                // denied without a rationale takes the open-settings path.
                recordStateModel.PermissionRequestFlag |= mPermissionFlagsMapping[pPermission];

                Debug.Log("RequestPremission: request start");

                bool requesting = true;
                // Copies the grant for pPermission from the result arrays and clears requesting in
                // every case. If pPermission is absent from the result, granted keeps its earlier
                // value.
                System.Action<string[], bool[]> lPermissionResultHandler = (permissions, grants) =>
                {
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        Debug.Log("RequestPremission: [" + permissions[i] + "]<->[" + pPermission + "]: " + grants[i]);
                        if (permissions[i] == pPermission)
                        {
                            granted = grants[i];
                            break;
                        }
                    }

                    requesting = false;
                };

                // Subscribed before RequestPermissions, so a result delivered during the call is
                // not missed.
                lAndroidPermissions.OnRequestPermissionsResultEvent += lPermissionResultHandler;

                lAndroidPermissions.RequestPermissions(new string[] { pPermission });

                // On Android the coroutine waits frame by frame until the handler clears
                // requesting.
                if (Application.platform == RuntimePlatform.Android)
                {
                    // when android permission request result returned, at least 1 frame has passed
                    while (requesting)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    // On other platforms it waits one second and grants at random with even odds.
                    yield return new WaitForSeconds(1.0f);
                    granted = UnityEngine.Random.value < 0.5f;
                    requesting = false;
                }

                // Unsubscribing here keeps earlier requests' handlers from writing this call's
                // locals on later results.
                lAndroidPermissions.OnRequestPermissionsResultEvent -= lPermissionResultHandler;

                Debug.Log("RequestPremission: request end -> granted: " + granted);
            }
        }

        // Runs on every path, including unmapped permissions, so the caller always gets one result
        // unless pEndAction is null.
        if (pEndAction != null)
        {
            pEndAction(granted);
        }
    }


    /// <summary>
    /// Shows the alert prefab as a modal without a mask, fills its texts, then waits each frame
    /// until any button name arrives on namebuttonSignal. Any button name received counts as a
    /// close. ok is true only for "ShowAlertViewOne", and the result goes to pEndAction.
    /// </summary>
    IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, System.Action<bool> pEndAction)
    {
        bool ok = false;

        bool lNoButtonTwo = string.IsNullOrEmpty (pButtonTwo);
        bool lWaiting = true;

        System.Action<string> lListener = (button) =>
        {
            ok = button == "ShowAlertViewOne";
            lWaiting = false;
        };
        // The listener is added before the modal opens and removed once a button arrives, so each
        // alert has its own listener.
        namebuttonSignal.AddListener(lListener);
        IModalHandle lParent = modalityManager.Add (new AppModalHandle ("UIPrefabs/ShowAlertViewUIPrefab", IModalMaskType.NonMasked), true, false);

        var lContent = lParent.Parent.GetComponentInChildren<GameUIAlertViewContentAdjuster>();
        lContent.UpdateContent (pTitle, pMessage, pButtonOne, pButtonTwo);

        while (lWaiting)
        {
            yield return null;
        }

        namebuttonSignal.RemoveListener(lListener);

        if (pEndAction != null)
        {
            pEndAction(ok);
        }
    }

    /// <summary>
    /// Uses JNI to start Android's application details settings screen for this package, built as a
    /// "package:" URI from the current activity's package name.
    /// </summary>
    void OpenAppSettings()
    {
        AndroidJavaClass lUnityPlayerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = lUnityPlayerClass.GetStatic<AndroidJavaObject> ("currentActivity");

        AndroidJavaClass settingsClass = new AndroidJavaClass ("android.provider.Settings");
        string settingsActionAppDetailsName = settingsClass.GetStatic<string> ("ACTION_APPLICATION_DETAILS_SETTINGS");

        string packageName = activity.Call<string> ("getPackageName");

        AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
        AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject> ("parse", "package:" + packageName);

        AndroidJavaObject intent = new AndroidJavaObject ("android.content.Intent", settingsActionAppDetailsName, uri);
        activity.Call ("startActivity", intent);
    }
}

}
