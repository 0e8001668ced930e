/*
 * Fills a bar image from 0 to 1 as points arrive on TShowSendScoreSignal, each point worth one
 * ScoreValueCount-th of the bar, and dispatches ScoreBarFullSignal when the bar fills.
 * ScoreValueResetSignal empties it again, and both listeners are added on register and removed on
 * unregister.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using tabtale;

public class TShowScoreBarView : TabTale.GameView
{
    [Inject]
    public TShowSendScoreSignal mTShowSendScoreSignal { get; set; }
    [Inject]
    public ScoreValueResetSignal mScoreValueResetSignal { get; set; }
    [Inject]
    public ScoreBarFullSignal mScoreBarFullSignal { get; set; }

    /// <summary>
    /// Static, so a change affects every bar; with 100, fifty points fill half the bar.
    /// </summary>
    public static int ScoreValueCount = 100;
    Image mScoreBarImage;

    protected override void Start()
    {
        base.Start();
        mScoreBarImage = GetComponent<Image>();
        mScoreBarImage.fillAmount = 0;
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        mTShowSendScoreSignal.AddListener(addScore);
        mScoreValueResetSignal.AddListener(resetValue);
    }

    protected override void OnUnRegister()
    {
        mTShowSendScoreSignal.RemoveListener(addScore);
        mScoreValueResetSignal.RemoveListener(resetValue);
        base.OnUnRegister();
    }

    void resetValue()
    {
        mScoreBarImage.fillAmount = 0;
    }

    void addScore(int pScore)
    {
        // A full bar ignores further points, so the full signal goes out only once until
        // resetValue empties the bar.
        if (mScoreBarImage.fillAmount >= 1)
        {
            return;
        }
        float fillAmount = (float)pScore / (float)ScoreValueCount;
        // Example: a fill of 0.8 plus 45 points gives 1.25, which is clamped to 1 and dispatches
        // the full signal.
        if (mScoreBarImage.fillAmount + fillAmount >= 1)
        {
            mScoreBarImage.fillAmount = 1;
            mScoreBarFullSignal.Dispatch();
        }
        else
        {
            mScoreBarImage.fillAmount += fillAmount;
        }
    }

    void ScoreChange(int pScore)
    {
        float score = pScore / ScoreValueCount;
        if (score > 1)
        {
            score = 1;
        }
        mScoreBarImage.fillAmount = score;
    }
}

public class ScoreValueResetSignal : strange.extensions.signal.impl.Signal
{

}

public class ScoreBarFullSignal : strange.extensions.signal.impl.Signal
{

}
