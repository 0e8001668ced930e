/*
 * Handles the rate-us popup buttons. Close, Later and Now each play a click sound, clear
 * isCanShowRateUs, dispatch RateUsCloseSignal and SetButtonStateSignal(true), then scale the popup
 * out. Only Now also records the choice through setCanRateus. The modal view closes when the scale
 * tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
/// <summary>
/// rate us event listener.
/// </summary>
public class RateUsEventListener : GameView
{
	[Inject]
	public RateUsCloseSignal rateUsClose { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameRecordStateModel mGameRecordStateModel { get; set; } 

	[Inject]
	public GameData gameData{ get; set; } 

	[Inject]
	public SetButtonStateSignal SetButtonStateSignal{ get; set; } 

	protected override void OnRegister ()
	{
		base.OnRegister ();
	}

	protected override void OnUnRegister ()
	{
		Resources.UnloadUnusedAssets ();
		base.OnUnRegister ();
	}

	public void RateUsClose()
	{
		soundManager.PlaySound(new System.Collections.Generic.List<string>(){"1.01"},SoundLayer.Main, false);
		gameData.isCanShowRateUs = false;
		rateUsClose.Dispatch ();
		SetButtonStateSignal.Dispatch (true);
		popupViewDisAppear ();
	}

	public void RateUsLater()
	{
		Debug.Log("Later");
		soundManager.PlaySound(new System.Collections.Generic.List<string>(){"1.01"},SoundLayer.Main, false);
		gameData.isCanShowRateUs = false;
		rateUsClose.Dispatch ();
		SetButtonStateSignal.Dispatch (true);
		popupViewDisAppear ();
	}

	public void RateUsNow()
	{
		Debug.Log("Now");
		soundManager.PlaySound(new System.Collections.Generic.List<string>(){"1.01"},SoundLayer.Main, false);
		// Only this path updates the stored rate-us state; Close and Later just clear the
		// in-memory flag.
		mGameRecordStateModel.setCanRateus (false, true);
		gameData.isCanShowRateUs = false; 
		rateUsClose.Dispatch ();
		SetButtonStateSignal.Dispatch (true);
		popupViewDisAppear ();
	}
	public void popupViewDisAppear () 
	{
		// The background Image turns transparent at once rather than shrinking with the content.
		GetComponent<Image>().color = Color.clear;
		LeanTween.scale (gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale (true).setEase (LeanTweenType.easeInBack).setOnComplete (popupDisappear);
	}

	/// <summary>
	/// Runs as the tween's completion callback, so the modal closes after the 0.5s scale-out.
	/// </summary>
	void popupDisappear(){
		GetComponent<AppModalView> ().Close ();
	}
}
