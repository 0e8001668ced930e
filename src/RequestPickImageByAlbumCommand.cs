/*
 * Command that asks for storage permission, opens the Android album chooser, and reports the
 * picked image path through ResultPickImageByAlbumSignal. Execute retains the command and runs the
 * work as a coroutine on GameMainController. Chooser callbacks set targetImagePath and
 * mProcessResult, which the coroutine polls. OnPickImageFinished then dispatches the asset data
 * and releases the command. If permission is denied or the pick is cancelled, the signal still
 * fires with an empty path.
 */
using UnityEngine;
using strange.extensions.command.impl;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using TabTale.Zenmenia;

public class RequestPickImageByAlbumCommand : Command
{
    #region Signals

    #endregion

    #region private members

    /// <summary>
    /// None means no chooser answer yet; the waiting loop polls for a change from it.
    /// </summary>
    private enum ProcessResult
    {
        None = 0,
        ProcessSucceed = 1,
        ProcessFailed = 2,
        ProcessCancelled = 3
    }

    private ProcessResult mProcessResult;
	private string targetImagePath = string.Empty;


    #endregion

    #region Injects

    [Inject]
    public GameMainController mainController { get; set;}

    [Inject]
    public ResultPickImageByAlbumSignal resultPickImageSignal { get; set;}

    [Inject]
    public TallenorAssetData tallenorAssetData { get; set;}

    [Inject]
    public GamePluginManager pluginManager { get; set; }
    #endregion

    public override void Execute()
    {
        // Keeps the command alive across frames until OnPickImageFinished calls Release.
        Retain();

        mainController.StartCoroutine(ProcessPickImageByAlbum());
    }

    private IEnumerator ProcessPickImageByAlbum()
    {
        mProcessResult = ProcessResult.None;

        bool isPassed = false;

        // Waits for the permission coroutine to finish; its callback writes the result into
        // isPassed.
        yield return pluginManager.StartCoroutine(pluginManager.RequestPermission("android.permission.READ_EXTERNAL_STORAGE", GameLocalization.Get("txt_permission_rationale_pick_from_gallery"), passed => { isPassed = passed; }));

        if(isPassed) {
            // Subscribed only for this one request and removed again after the wait, so later
            // picks do not reach this command.
            EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumImagePicked;
            EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumImagePickCancelled;

            // Passes the last part of the cache path with its extension removed, e.g. a path
            // ending in "/cache" gives "cache".
            string tempFileName = Path.GetFileNameWithoutExtension(Application.temporaryCachePath);
            EtceteraAndroid.promptForPictureFromAlbum(tempFileName);

            if (Application.platform == RuntimePlatform.Android)
            {
                // There is no timeout here: the loop waits until a pick or cancel callback changes
                // the result.
                while (mProcessResult == ProcessResult.None)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // Off Android the chooser may not answer; if no pick or cancel has come after one
                // second, a bundled texture path is reported as picked.
                yield return new WaitForSeconds(1f);
                if (mProcessResult == ProcessResult.None)
                {
                    string testImagePath = Application.dataPath + @"/TallenorCommon/CommonTools/Textures/texture_loading_indicator.png";
                    PhotoAlbumImagePicked(testImagePath);
                }
            }

            EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumImagePicked;
            EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumImagePickCancelled;
        }

        // Also reached when permission was denied, in which case the path is still string.Empty.
        tallenorAssetData.targetCategoryType = AssetCategoryType.Photo_AlbumImage;
        tallenorAssetData.targetIconPaths = new string[] { targetImagePath };

        OnPickImageFinished();
    }

    private void OnPickImageFinished()
    {
        resultPickImageSignal.Dispatch(tallenorAssetData);
        Release();
    }

    private void PhotoAlbumImagePicked(string pPath)
    {
        targetImagePath = pPath;
        mProcessResult = ProcessResult.ProcessSucceed;
    }

    private void PhotoAlbumImagePickCancelled()
    {
		targetImagePath = string.Empty;
        mProcessResult = ProcessResult.ProcessCancelled;
    }
}
