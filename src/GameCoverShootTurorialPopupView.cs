/*
 * Shows the cover-shoot tutorial popup. On Start the character slides to local Y 95, and 0.2 s
 * later the speech bubble slides to X 40 while scaling up. popupViewDisAppear shrinks the whole
 * popup and closes its AppModalView, and the popup listens to the shared button ID signal while
 * registered.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;

public class GameCoverShootTurorialPopupView : GameView
{
    public GameObject mCharacter;
    public GameObject mTalk;

    [Inject]
    public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        popupViewAppear();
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

    //--------------------CoverShootTurorialPopUp---------------------

    private void popupViewAppear()
    {
        StartCoroutine(showAppear());
    }

    public void popupViewDisAppear()
    {
        StartCoroutine(showDisAppear());
    }

    IEnumerator showAppear()
    {
        LeanTween.moveLocalY(mCharacter, 95, 0.2f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocalX(mTalk, 40, 0.2f);
        LeanTween.scale(mTalk, Vector3.one, 0.2f);

        yield return new WaitForSeconds(0.2f);
    }

    IEnumerator showDisAppear()
    {
        // Close is called from the tween's completion callback, so the modal is removed only after
        // the 0.5 s shrink ends, even when time scale is zero.
        LeanTween.scale(gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setOnComplete(gameObject.GetComponent<AppModalView>().Close);
        yield break;
    }

    void ProcessButtonClicks(GameButtonID pTargetId)
    {
    }
}
