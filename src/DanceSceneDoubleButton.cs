/*
 * Drives one two-button tap prompt in a dance scene: it places two buttons with a stretched flash
 * between them, scores each press by the current x scale of that button's background, shows a
 * rating effect and sends a trail to the score position, then dispatches the points on
 * TShowSendScoreSignal. Init must run before setButtonPosition, because setButtonPosition moves
 * the children that Init looks up. Each button passes through two flags, an in-flight flag set on
 * press and a done flag set one second later. The object destroys itself once both buttons are
 * done. onButtonShowEnd settles the prompt by scoring any untouched button as a miss worth zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TabTale.Zenmenia;
using TabTale;

public class DanceSceneDoubleButton : TabTale.GameView
{
    [Inject]
    public TShowSendScoreSignal mTShowSendScoreSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    bool isClicked = false;
    /// <summary>
    /// Set by setButtonPosition; when false, every press is ignored and onButtonShowEnd dispatches
    /// zero for both buttons.
    /// </summary>
    bool mIsCanClick;
    /// <summary>
    /// Points of the latest press (40, 45 or 50, or 0 for a miss); showClickEffects picks the
    /// rating effect from this field, not from its argument.
    /// </summary>
    int mOnceScore;
    //--------------------------------
    public GameObject[] mScorePerfect;
    public GameObject[] mScoreGood;
    public GameObject[] mScoreCool;
    public GameObject[] mScoreMiss;
    public ParticleSystem[] mTralling;
    public ParticleSystem[] mBoom;
    /// <summary>
    /// World position that the trail and boom particles fly to; set in setButtonPosition.
    /// </summary>
    Vector3 mScoreWorldPos;
    //-------------------------------
    public GameObject mButton1Obj;
    public GameObject mButton2Obj;
    /// <summary>
    /// Shown on both buttons when the prompt cannot be clicked.
    /// </summary>
    public Sprite mNotCanClickSpr;
    GameObject mDanceButton1;
    GameObject mDanceButton2;
    /// <summary>
    /// mCurClickButton and mBtnScoreObj hold the last pressed button and its background, and the
    /// next press overwrites them, so running effect coroutines read whichever button was pressed
    /// most recently.
    /// </summary>
    GameObject mCurClickButton;
    GameObject mFlash;
    /// <summary>
    /// Divisor that turns the distance between the buttons into the flash's x scale.
    /// </summary>
    float mFlashWidth;
    GameObject mBtnScoreObj;
    /// <summary>
    /// isButtonNClicked marks a press whose one-second effect is still running, and buttonNClicked
    /// marks a finished button; a button counts as touched when either flag is true.
    /// </summary>
    bool isButton1Clicked = false;
    bool isButton2Clicked = false;
    bool button1Clicked = false;
    bool button2Clicked = false;
    /// <summary>
    /// Set by onButtonShowEnd when both buttons were already touched; it blocks any further
    /// presses.
    /// </summary>
    bool mDanceEffectOver = false;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnRegister()
    {
        base.OnRegister();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    /// <summary>
    /// Finds the two button children and the flash by name and wires pointer-down handlers on
    /// mButton1Obj and mButton2Obj; must run before setButtonPosition.
    /// </summary>
    public void Init()
    {
        mDanceButton1 = transform.FindChild("Obj - Button - Dance - DoubleClick1").gameObject;
        mDanceButton2 = transform.FindChild("Obj - Button - Dance - DoubleClick2").gameObject;
        mFlash = transform.FindChild("Obj - Flash").gameObject;
        mFlashWidth = 479;
        EventTriggerListener.Get(mButton1Obj).onDown = Button1Down;
        EventTriggerListener.Get(mButton2Obj).onDown = Button2Down;
    }

    /// <summary>
    /// Places both buttons at the local positions in pButtonData, keeping each button's z, then
    /// lays the flash from one button to the other.
    /// </summary>
    public void setButtonPosition(CocoDanceTwoButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
    {
        Vector3 buttonPos = new Vector3(pButtonData.Button1PosX, pButtonData.Button1PosY, mDanceButton1.transform.localPosition.z);
        mDanceButton1.transform.localPosition = buttonPos;

        Vector3 buttonPos2 = new Vector3(pButtonData.Button2PosX, pButtonData.Button2PosY, mDanceButton2.transform.localPosition.z);
        mDanceButton2.transform.localPosition = buttonPos2;
        mScoreWorldPos = pScoreWorldPos;

        Vector2 pos = new Vector2(mDanceButton1.transform.localPosition.x, mDanceButton1.transform.localPosition.y);
        Vector2 pos2 = new Vector2(mDanceButton2.transform.localPosition.x, mDanceButton2.transform.localPosition.y);

        //计算两个点之间的距离
        float distance = Mathf.Sqrt(Mathf.Abs(pos.x - pos2.x) * Mathf.Abs(pos.x - pos2.x)
            + Mathf.Abs(pos.y - pos2.y) * Mathf.Abs(pos.y - pos2.y));
        // Worked example: buttons at (0,0) and (100,100) give a distance of about 141.4, an angle
        // of 45 degrees, a flash centred at (50,50) and an x scale of about 141.4 / 479 = 0.295.
        float angle;
        // Equal x values would make the slope divide by zero, so a vertical pair gets 90 degrees
        // directly; otherwise Atan of the slope gives -90 to 90 degrees, which covers every line
        // since a line looks the same from either end.
        if ((pos2.x - pos.x) == 0)
        {
            angle = 90;
        }
        else
        {
            // 57.29578 is 180 divided by pi, which converts radians to degrees.
            angle = 57.29578f * Mathf.Atan((pos2.y - pos.y) / (pos2.x - pos.x));
        }

        mFlash.transform.localPosition = new Vector3((pos.x + pos2.x) / 2, (pos.y + pos2.y) / 2
            , mFlash.transform.localPosition.z);
        // Rotate adds to the flash's current rotation rather than replacing it.
        mFlash.transform.Rotate(new Vector3(0, 0, angle));
        mFlash.transform.localScale = new Vector3(distance / mFlashWidth, mFlash.transform.localScale.y, mFlash.transform.localScale.z);

        mIsCanClick = canClick;
        // A prompt that cannot be clicked stops both buttons from receiving raycasts and shows the
        // disabled sprite; nothing in this class turns raycasts back on.
        if(!mIsCanClick)
        {
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton1Obj.GetComponent<Image>().sprite = mNotCanClickSpr;
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton2Obj.GetComponent<Image>().sprite = mNotCanClickSpr;
        }
    }

    void onButtonShowEnd()
    {
        // Zero is dispatched twice, once per button, and the object is destroyed at once with no
        // effect.
        if (!mIsCanClick)
        {
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
			mTShowSendScoreSignal.Dispatch(mOnceScore);
            Destroy(this.gameObject);
            return;
        }
        // Neither button touched: both score zero, every Image under the prompt is hidden, both
        // miss effects play, and the prompt is destroyed one second later.
        if (!(isButton1Clicked || button1Clicked) && !(isButton2Clicked || button2Clicked))
        {
            isButton1Clicked = true;
            isButton2Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
			mTShowSendScoreSignal.Dispatch(mOnceScore);
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            Image[] images = transform.GetComponentsInChildren<Image>();
            foreach (Image i in images)
            {
                i.enabled = false;
            }
            mFlash.SetActive(false);
            foreach(GameObject mobj in mScoreMiss)
            {
                mobj.SetActive(true);
                mobj.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }        
            StartCoroutine(showMissEffect());
        }
        else if ((isButton1Clicked || button1Clicked) && !(isButton2Clicked || button2Clicked))
        {
            // Only the first button was touched: the second button gets one zero dispatch and its
            // own miss effect.
            isButton2Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            Image[] images = mDanceButton2.transform.GetComponentsInChildren<Image>();
            foreach (Image i in images)
            {
                i.enabled = false;
            }
            mFlash.SetActive(false);
            mScoreMiss[1].SetActive(true);
            mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            StartCoroutine(showMissEffect());
        }
        else if (!(isButton1Clicked || button1Clicked) && (isButton2Clicked || button2Clicked))
        {
            // Mirror of the branch above, for an untouched first button.
            isButton1Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            Image[] images = mDanceButton1.transform.GetComponentsInChildren<Image>();
            foreach (Image i in images)
            {
                i.enabled = false;
            }
            mFlash.SetActive(false);
            mScoreMiss[0].SetActive(true);
            mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            StartCoroutine(showMissEffect());
        }
        else
        { mDanceEffectOver = true; }
    }

    /// <summary>
    /// Waits one second so the miss animation can play, then destroys the prompt.
    /// </summary>
    IEnumerator showMissEffect()
    {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Ignores the press if the prompt cannot be clicked, this button is in flight or done, or the
    /// prompt was already settled; otherwise marks the button in flight, stops further raycasts on
    /// it and scores it.
    /// </summary>
    void Button1Down(GameObject pObj)
    {
        if(!mIsCanClick)
        {
            return;
        }
        if(button1Clicked)
        {
            return;
        }
        if(isButton1Clicked)
        {
            return;
        }
        if(mDanceEffectOver)
        {
            return;
        }
        mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton1Clicked = true;

        // Records which button was pressed, so onButtonPress and the effect coroutines know whose
        // background to read and which effect slot to use.
        mCurClickButton = mDanceButton1;
        mBtnScoreObj = mDanceButton1.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress();
    }

    /// <summary>
    /// Same as Button1Down, for the second button.
    /// </summary>
    void Button2Down(GameObject pObj)
    {
        if (!mIsCanClick)
        {
            return;
        }
        if(button2Clicked)
        {
            return;
        }
        if(isButton2Clicked)
        {
            return;
        }
        if(mDanceEffectOver)
        {
            return;
        }
        mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton2Clicked = true;

        mCurClickButton = mDanceButton2;
        mBtnScoreObj = mDanceButton2.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress();
    }

    /// <summary>
    /// Maps the background's x scale at press time to points: 1 or more gives 40, 0.7 up to 1 gives
    /// 45, 0.3 up to 0.7 gives 50, 0.2 up to 0.3 gives 45, 0 up to 0.2 gives 40, and a negative
    /// scale gives 0. For example, a scale of 0.5 scores 50 and a scale of 0.8 scores 45.
    /// </summary>
    void onButtonPress()
    {
        if (mBtnScoreObj.transform.localScale.x >= 1)
        {
            mOnceScore = 40;
        }
        else
        {
            if (mBtnScoreObj.transform.localScale.x >= 0.7f)
            {
                mOnceScore = 45;
            }
            else
            {
                if (mBtnScoreObj.transform.localScale.x >= 0.3f)
                {
                    mOnceScore = 50;
                }
                else
                {
                    if (mBtnScoreObj.transform.localScale.x >= 0.2f)
                    {
                        mOnceScore = 45;
                    }
                    else
                    {
                        if (mBtnScoreObj.transform.localScale.x >= 0)
                        {
                            mOnceScore = 40;
                        }
                        else
                        {
                            mOnceScore = 0;
                        }
                    }
                }
            }
        }

        StartCoroutine(showClickEffects(mOnceScore));
    }

    /// <summary>
    /// Hides the pressed button's images and the flash, shows the rating effect for its slot, and
    /// starts its particles and trail; after one second it turns an in-flight flag into a done
    /// flag.
    /// </summary>
    IEnumerator showClickEffects(int pScore)
    {
        Image[] images = mCurClickButton.transform.GetComponentsInChildren<Image>();
        foreach (Image i in images)
        {
            i.enabled = false;
        }

        mFlash.SetActive(false);

        // 50 shows the perfect effect, 45 cool, 40 good, and any other value miss; all of them
        // play the same clip name.
        if (mOnceScore == 50)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScorePerfect[0].SetActive(true);
                mScorePerfect[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScorePerfect[1].SetActive(true);
                mScorePerfect[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }
        else if (mOnceScore == 45)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreCool[0].SetActive(true);
                mScoreCool[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreCool[1].SetActive(true);
                mScoreCool[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }
        else if (mOnceScore == 40)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreGood[0].SetActive(true);
                mScoreGood[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreGood[1].SetActive(true);
                mScoreGood[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }
        else
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreMiss[0].SetActive(true);
                mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreMiss[1].SetActive(true);
                mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }

        // Plays every particle system under the pressed button except the trail and boom systems,
        // which showTrailingBoom starts on its own schedule.
        ParticleSystem[] pstrailing = mCurClickButton.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pstrailing)
        {
            if (ps == mTralling[0] || ps == mBoom[0]
                || ps == mTralling[1] || ps == mBoom[1])
            { }
            else
            {
                ps.Play();
            }
        }

        // Started as a separate coroutine so the trail runs while this coroutine waits.
        StartCoroutine(showTrailingBoom(pScore));

        yield return new WaitForSeconds(1f);

        // When both in-flight flags are set, the flags of the button other than mCurClickButton
        // are cleared and marked done; otherwise the current button's flags are. Either way, each
        // call turns one in-flight flag into a done flag.
        if(isButton1Clicked && isButton2Clicked)
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
            else
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
        }
        else
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
            else
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
        }

        // Once both buttons are done, the prompt removes itself.
        if (button1Clicked && button2Clicked)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Moves the current button's trail and boom to mScoreWorldPos over 0.5 seconds, then stops the
    /// trail, plays the boom and dispatches pScore, so the score bar fills as the trail arrives; a
    /// 50-point press adds 0.5 to the bar's fill.
    /// </summary>
    IEnumerator showTrailingBoom(int pScore)
    {
        if (mCurClickButton == mDanceButton1)
        {
            mTralling[0].Play();
            LeanTween.move(mTralling[0].gameObject, mScoreWorldPos, 0.5f);
            LeanTween.move(mBoom[0].gameObject, mScoreWorldPos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            mTralling[0].Stop();
            mBoom[0].Play();
            mTShowSendScoreSignal.Dispatch(pScore);
        }
        else
        {
            mTralling[1].Play();
            LeanTween.move(mTralling[1].gameObject, mScoreWorldPos, 0.5f);
            LeanTween.move(mBoom[1].gameObject, mScoreWorldPos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            mTralling[1].Stop();
            mBoom[1].Play();
            mTShowSendScoreSignal.Dispatch(pScore);
        }
    }
}
