/*
 * Runs the cover-shoot result popup. On Start it slides three photo views and a character into
 * place, then starts a 30-second countdown shown as 00:SS. The selection phase ends either when
 * the countdown reaches zero or when BtnSelectShotOKClick stops it, and both paths run the same
 * selection effect. That effect flies away each photo view whose index differs from
 * GameData.CurSelectPhotoIndex, enlarges the matching one, plays its particles and sound, and
 * reveals the Save and Done buttons. IsCanClick is the flag PhotoView checks before a tap may
 * change the selection, and of the button IDs arriving through the injected signal only the
 * save-photo ID is acted on.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;
using CustomSoundMapping = TabTale.Zenmenia.CustomSoundMapping;

public class GameCoverShootPhotoPopupView : GameView
{
    public PhotoView mPhotoView1;
    public PhotoView mPhotoView2;
    public PhotoView mPhotoView3;
    public GameObject mCharacter;
    public GameObject mPeopleTalk;
    public GameObject mBtnOk;
    public GameObject mBtnSave;
    public GameObject mBtnDone;
    public Text mClockText;

    [Inject]
    public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }


    /// <summary>
    /// Countdown length in seconds, and also the first value shown, as 00:30.
    /// </summary>
    private static int TimeCount = 30;
    /// <summary>
    /// Read by PhotoView.PhotoClicked, and while it is false a tap on a photo does not change the
    /// selection. It is lowered during the entrance and from the start of the selection effect, and
    /// this class does not raise it again after that effect.
    /// </summary>
    public bool IsCanClick = true;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        popupViewAppear();
    }

    IEnumerator Countdown()
    {
        // The first frame uses plain ToString, so the default reads 00:30. Later ticks pad with
        // D2, so 9 seconds shows as 00:09.
        int time = TimeCount;
        mClockText.text = "00:" + time.ToString();

        while (time > 0)
        {
            yield return new WaitForSeconds(1);
            time--;
            mClockText.text = string.Format("00:{0:D2}", time);
        }
        // Reached once the timer runs out, so the selection effect starts without the player
        // pressing OK. If OK was pressed first, this coroutine was stopped before getting here.
        if (time == 0)
        {
            StartCoroutine(showSelectShotEffects());
        }
    }

    //--------------------Register---------------------

    protected override void OnRegister()
    {
        base.OnRegister();
        commonIdButtonSignal.AddListener(ProcessButtonClicks);
    }

    protected override void OnUnRegister()
    {
        commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
        base.OnUnRegister();
    }

    //--------------------CoverShootPhotoPopUp---------------------

    void popupViewAppear()
    {
        StartCoroutine(showAppear());
        // Started by name so that BtnSelectShotOKClick can stop it with
        // StopCoroutine("Countdown"). A Unity coroutine started from an IEnumerator cannot be
        // stopped by its name.
        StartCoroutine("Countdown");
    }

    IEnumerator showAppear()
    {
        // Blocks photo taps for the whole entrance, which lasts about 1.6 s (0.2 + 0.2 + 0.8 + 0.2
        // + 0.2).
        IsCanClick = false;
        LeanTween.moveLocalY(mPhotoView1.gameObject, 50, 0.8f).setEase(LeanTweenType.easeOutBack);
        // Staggers the three photos by 0.2 s each. The middle one settles higher, at 100 instead
        // of 50.
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocalY(mPhotoView2.gameObject, 100, 0.8f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocalY(mPhotoView3.gameObject, 50, 0.8f).setEase(LeanTweenType.easeOutBack);
        // Waits out the third photo's 0.8 s tween before the character moves in.
        yield return new WaitForSeconds(0.8f);
        LeanTween.moveLocalY(mCharacter, 95, 0.2f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocalX(mPeopleTalk, 40, 0.2f);
        LeanTween.scale(mPeopleTalk, Vector3.one, 0.2f);
        mBtnOk.SetActive(true);
        // Shrunk to zero right after activation so the following tween pops it in from nothing.
        // Save and Done use the same pattern.
        mBtnOk.transform.localScale = Vector3.zero;
        LeanTween.scale(mBtnOk, Vector3.one, 0.2f);
        yield return new WaitForSeconds(0.2f);

        IsCanClick = true;
    }

    public void popupViewDisAppear()
    {
        StartCoroutine(showDisAppear());
    }

    IEnumerator showDisAppear()
    {
        // Ignores time scale so the close animation still plays if the game is paused. Close runs
        // when the shrink finishes.
        LeanTween.scale(gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setOnComplete(gameObject.GetComponent<AppModalView>().Close);
        yield break;
    }

    public void BtnSelectShotOKClick()
    {
        // Stops the timer first so that reaching zero cannot start a second selection effect.
        StopCoroutine("Countdown");
        StartCoroutine(showSelectShotEffects());
    }

    IEnumerator showSelectShotEffects()
    {
        // Selection is locked from here on, so taps during or after the effect leave the chosen
        // photo unchanged.
        IsCanClick = false;

        LeanTween.moveLocalX(mPeopleTalk, -300, 0.2f);
        LeanTween.scale(mPeopleTalk, Vector3.zero, 0.2f);
        // Hidden so OK cannot be pressed again to restart the effect.
        mBtnOk.SetActive(false);

        // Each unselected photo slides to local Y 768, and the next one waits 0.2 s. With photo 2
        // selected, photo 1 leaves at 0 s and photo 3 at 0.2 s.
        if (mPhotoView1.mPhotoIndex != gameData.CurSelectPhotoIndex)
        {
            LeanTween.moveLocalY(mPhotoView1.gameObject, 768, 0.5f);
            yield return new WaitForSeconds(0.2f);
        }
        if (mPhotoView2.mPhotoIndex != gameData.CurSelectPhotoIndex)
        {
            LeanTween.moveLocalY(mPhotoView2.gameObject, 768, 0.5f);
            yield return new WaitForSeconds(0.2f);
        }
        if (mPhotoView3.mPhotoIndex != gameData.CurSelectPhotoIndex)
        {
            LeanTween.moveLocalY(mPhotoView3.gameObject, 768, 0.5f);
            yield return new WaitForSeconds(0.2f);
        }

        string[] tTxts = new string[] { "txt_message_9.1", "txt_message_9.2", "txt_message_9.3", "txt_message_9.4" };
        // Shows the localized text of one of the four message keys, picked through GetRandomItem,
        // in the speech bubble before the bubble slides back in.
        mPeopleTalk.GetComponentInChildren<Text>().text = GameLocalization.Get(tTxts.GetRandomItem());
        LeanTween.moveLocalX(mPeopleTalk, 40, 0.2f);
        LeanTween.scale(mPeopleTalk, Vector3.one, 0.2f);

        // Defaults to the first photo. If no view matches CurSelectPhotoIndex, no photo is
        // enlarged, but particles still play on photo 1.
        GameObject mTarget = mPhotoView1.gameObject;
        // The matching view moves to (0, 80), grows to scale 1.2 and tilts -5 degrees, all over
        // 0.5 s.
        if (gameData.CurSelectPhotoIndex == mPhotoView1.mPhotoIndex)
        {
            mTarget = mPhotoView1.gameObject;
            LeanTween.moveLocal(mPhotoView1.gameObject, new Vector3(0, 80, 0), 0.5f);
            LeanTween.scale(mPhotoView1.gameObject, Vector3.one * 1.2f, 0.5f);
            LeanTween.rotateLocal(mPhotoView1.gameObject, new Vector3(0, 0, -5), 0.5f);
        }
        else if (gameData.CurSelectPhotoIndex == mPhotoView2.mPhotoIndex)
        {
            mTarget = mPhotoView2.gameObject;
            LeanTween.moveLocal(mPhotoView2.gameObject, new Vector3(0, 80, 0), 0.5f);
            LeanTween.scale(mPhotoView2.gameObject, Vector3.one * 1.2f, 0.5f);
            LeanTween.rotateLocal(mPhotoView2.gameObject, new Vector3(0, 0, -5), 0.5f);
        }
        else if (gameData.CurSelectPhotoIndex == mPhotoView3.mPhotoIndex)
        {
            mTarget = mPhotoView3.gameObject;
            LeanTween.moveLocal(mPhotoView3.gameObject, new Vector3(0, 80, 0), 0.5f);
            LeanTween.scale(mPhotoView3.gameObject, Vector3.one * 1.2f, 0.5f);
            LeanTween.rotateLocal(mPhotoView3.gameObject, new Vector3(0, 0, -5), 0.5f);
        }
        // Waits for the 0.5 s enlarge to finish before playing particles on the chosen photo.
        yield return new WaitForSeconds(0.5f);
        mTarget.GetComponentInChildren<ParticleSystem>().Play();

        soundManager.PlaySound(CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);

        mBtnSave.SetActive(true);
        mBtnSave.transform.localScale = Vector3.zero;
        LeanTween.scale(mBtnSave, Vector3.one, 0.2f);
        mBtnDone.SetActive(true);
        mBtnDone.transform.localScale = Vector3.zero;
        LeanTween.scale(mBtnDone, Vector3.one, 0.2f);
    }

    /// <summary>
    /// Only CoverShoot_SavePhoto is acted on: it sends GameData's current photo path to the
    /// album-save signal. Every other ID falls through the switch.
    /// </summary>
    void ProcessButtonClicks(GameButtonID pTargetId)
    {
        switch (pTargetId)
        {
            case GameButtonID.CoverShoot_SavePhoto:
                photoAlbumSaveImageSignal.Dispatch(gameData.getCurPhotoPath());
                break;
        }
    }
}
