/*
 * Holds the photo view's injected services and a helper that renders one camera into a new texture
 * of the given size. CaptureScreen points the camera at a temporary render texture with a 24-bit
 * depth buffer, renders once, copies the pixels into an RGB24 Texture2D, then detaches and
 * destroys the render texture. The lifecycle overrides only call the base class.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;

public class CoverShootCameraPhotoView : GameView
{
    #region Injects
    
    [Inject]
    public GameMainController gameMainController { get; set; }

    [Inject]
    public GamePluginManager gamePluginManager { get; set;}

    [Inject]
    public GameData gameData { get; set; }


    #endregion

    #region methods
	
    protected override void Awake()
    {
        base.Awake();			
    }
    
    protected override void Start () 
    {
        base.Start();
    }

	protected override void OnRegister() {
        base.OnRegister();
	}
	
	protected override void OnUnRegister() {
        base.OnUnRegister();
	}

    /// <summary>
    /// The caller owns the returned texture, and because Apply is not called here, its pixel data
    /// has not been uploaded to the GPU.
    /// </summary>
    Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
    {
        Texture2D tResult = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
        RenderTexture tRenderTexture = new RenderTexture(pWidth, pHeight, 24);
        
        // Render the camera's view.
        pCamera.targetTexture = tRenderTexture;
        pCamera.Render();
        
        //Make a new texture and read the active Render Texture into it.
        RenderTexture.active = tRenderTexture;
        // ReadPixels reads from RenderTexture.active, which is why the active target is set just
        // before this call.
        tResult.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
        
        //Replace the original active Render Texture.
        pCamera.targetTexture = null;
        // Clearing the active target before destroying it keeps later reads away from the freed
        // texture.
        RenderTexture.active = null;
        tRenderTexture.Release();
        GameObject.Destroy(tRenderTexture);
        
		return tResult;
    }

    #endregion
}
