using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// Popup that screenshots the main camera at half resolution, shows it, writes it as PNG and lets
/// the player save it to the album.
/// </summary>
public class PhotoStudioPhotoPrefabView : GameView
{
    #region Export Values
    public Image mCloseBtnImage;
    public Image mPhotoImageBG;
    public RawImage mPhotoImage;
    #endregion

    #region Inject
    /// <summary>
    /// Command button signal
    /// </summary>
    [Inject]
    public GameCommonIdButtonSignal commonIdButtonSignal
    {
		get;
		set;
	}
    /// <summary>
    /// The photo album save image signal ,Save image to albums
    /// </summary>
    [Inject]
    public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal
    {
        get;
        set;
    }
    /// <summary>
    /// The GamePluginManager, include NativePlugin,AnalyticsPlugin...,etc. 
    /// </summary>
    [Inject]
    public GamePluginManager gamePluginManager
    {
        get;
        set;
    }
    /// <summary>
    /// Sound manager
    /// </summary>
    [Inject]
    public SoundManager soundManager
    {
        get;
        set;
    }
    #endregion

    protected override void Awake ()
	{
		base.Awake ();

        // Widths are scaled by the screen aspect so the frame and photo keep the screen's shape at
        // their set height.
        float bgWidth = Screen.width * (mPhotoImageBG.rectTransform.GetHeight() / Screen.height);
        mPhotoImageBG.rectTransform.SetWidth(bgWidth);
        float photoWidth = Screen.width * (mPhotoImage.rectTransform.GetHeight() / Screen.height);
		// Adds 34 units scaled by the new width over the old, a margin that grows with the
		// stretch.
		mPhotoImage.rectTransform.SetWidth(photoWidth + (photoWidth / mPhotoImage.rectTransform.GetWidth()) * 34);
		// Puts the close button 16 units inside the frame's right edge.
		mCloseBtnImage.rectTransform.localPosition = new Vector3(bgWidth /2-16 ,mCloseBtnImage.rectTransform.localPosition.y,0);
	}

	protected override void Start () 
	{
		base.Start ();

        soundManager.PlaySound(CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main,false);

        // Rendered at half the screen size, e.g. 1920x1080 gives 960x540.
        Texture2D photoImage = CaptureScreen(Camera.main, (int)(Screen.width*0.5f), (int)(Screen.height*0.5f));
		mPhotoImage.texture = photoImage;

        byte[] bytes = photoImage.EncodeToPNG();
        // The file is written at open, so the save button only passes this same path on.
        File.WriteAllBytes(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"), bytes);

        commonIdButtonSignal.AddListener(ProcessButtonClicks);

		prefabViewAppear ();
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
	}

	protected override void OnUnRegister ()
	{
        commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
        Resources.UnloadUnusedAssets();
        base.OnUnRegister ();
	}

    /// <summary>
    /// Prefab view fade-in animation
    /// </summary>
	void prefabViewAppear()
	{
		Debug.LogWarning ("Photo_ScreenShot_Appear "+Time.unscaledTime);
		gameObject.transform.localScale = Vector3.zero;
		LeanTween.scale(gameObject, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}

    /// <summary>
    /// Prefab view fade out animation
    /// </summary>
	public void prefabViewDisAppear () 
	{
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
        StartCoroutine (showDisAppear ());
	}

    /// <summary>
    /// Show disapper prefab view animation.
    /// </summary>
    /// <returns>The disapper.</returns>
	IEnumerator showDisAppear(){
		// Close waits 0.5s to match this tween.
		LeanTween.scale (gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale (true);
		yield return new WaitForSeconds(0.5f);
		GetComponent<AppModalView>().Close();
	}

    /// <summary>
    /// Capture the current screen and make it into a Texture2D
    /// </summary>
    /// <param name="pCamera">Camera</param>
    /// <param name="pWidth">Target Pic Width</param>
    /// <param name="pHeight">Target Pic Height</param>
    /// <returns></returns>
    Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
	{
        // Frame buffer object screen out the picture
        var renderTexture = new RenderTexture(pWidth, pHeight, 24);

        // Set the camera's buffer to the current frame buffer
        pCamera.targetTexture = renderTexture;

        // Force a rendering and record
        pCamera.Render();

        // Set FBO to active buffer
        RenderTexture.active = renderTexture;
		// RGB24 drops alpha; ReadPixels copies from RenderTexture.active, so that must be set
		// first.
		Texture2D targetTexture = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
        targetTexture.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
		targetTexture.Apply();

        // Reset the camera and FBO acquisition settings
        pCamera.targetTexture = null;
        // Both are reset, otherwise the main camera would keep drawing into the texture destroyed
        // below.
        RenderTexture.active = null;

        renderTexture.Release();
        Destroy(renderTexture);

        return targetTexture;
    }

    /// <summary>
    /// CommandButton callback process
    /// </summary>
    /// <param name="pTargetId">Target identifier.</param>
    void ProcessButtonClicks(GameButtonID pTargetId)
    {
        switch (pTargetId) {
        case GameButtonID.Photo_SavePhoto:
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
                // The path must equal the one written in Start.
                photoAlbumSaveImageSignal.Dispatch(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"));
            break;
        default:
            break;
        }

    }
}
