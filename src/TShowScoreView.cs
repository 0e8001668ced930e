/*
 * Shows each value from TShowScoreChangeSignal in a Text on the same object and replays the
 * object's default Animation on every change; the text starts at "0".
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using tabtale;

public class TShowScoreView : TabTale.GameView
{
    [Inject]
    public TShowScoreChangeSignal tShowScoreChangeSignal { get; set; }

    Text mScoreText;
    Animation mScoreAni;

    protected override void Start()
    {
        base.Start();
        mScoreText = GetComponent<Text>();
        mScoreAni = GetComponent<Animation>();
        mScoreText.text = "0";
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        tShowScoreChangeSignal.AddListener(ScoreChange);
    }

    protected override void OnUnRegister()
    {
        tShowScoreChangeSignal.RemoveListener(ScoreChange);
        base.OnUnRegister();
    }

    /// <summary>
    /// The received value replaces the text outright; nothing is accumulated here, so each signal
    /// must carry the figure to display.
    /// </summary>
    void ScoreChange(int pScore)
    {
        mScoreText.text = pScore.ToString();
        mScoreAni.Play();
    }
}

public class TShowScoreChangeSignal : strange.extensions.signal.impl.Signal<int>
{

}
