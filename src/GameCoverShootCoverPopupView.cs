/*
 * Popup where the player picks a cover; it animates its parts in on Start and uses IsCanClick to
 * block clicks while animations run. showAppear raises the three backgrounds in the order 1, 3, 2,
 * staggered by 0.2 s, then slides in the character and speech bubble. selectCoverShoot waits one
 * second, closes the popup and dispatches CoverShootSelectCoverSignal, while popupViewDisAppear
 * shrinks the popup to zero and closes it when the shrink ends.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;


public class GameCoverShootCoverPopupView : GameView
{
	public GameObject mCoverBG1;
	public GameObject mCoverBG2;
	public GameObject mCoverBG3;
	public GameObject mCharacter;
	public GameObject mTalk;
	
	#region Injects
	
	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public CoverShootSelectCoverSignal coverShootSelectCoverSignal { get; set;}
	
	#endregion
	
	#region methods
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		popupViewAppear();
	}
	
	protected override void OnRegister() {
		base.OnRegister();
		commonIdButtonSignal.AddListener(ProcessButtonClicks);
	}
	
	protected override void OnUnRegister() {
		commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
		base.OnUnRegister();
	}

	/// <summary>
	/// CoverView reads this flag and ignores clicks while it is false.
	/// </summary>
	public bool IsCanClick = true;
	void popupViewAppear()
	{
		StartCoroutine (showAppear ());
	}

	/// <summary>
	/// The waits add up to 0.2 + 0.2 + 0.8 + 0.2 + 0.2 = 1.6 s before clicks are allowed again.
	/// </summary>
	IEnumerator showAppear()
	{
		IsCanClick = false;

		LeanTween.moveLocalY (mCoverBG1, 50f, 0.8f).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds (0.2f);
		LeanTween.moveLocalY (mCoverBG3, 50f, 0.8f).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds (0.2f);
		LeanTween.moveLocalY (mCoverBG2, 50f, 0.8f).setEase(LeanTweenType.easeOutBack);
		// The last background's 0.8 s tween has finished by the end of this wait, so the character
		// moves only after all three covers are in place.
		yield return new WaitForSeconds (0.8f);

		LeanTween.moveLocalY (mCharacter, 95f, 0.2f);
		yield return new WaitForSeconds (0.2f);
		LeanTween.moveLocalX (mTalk, 40f, 0.2f);
		LeanTween.scale (mTalk, Vector3.one, 0.2f);
		yield return new WaitForSeconds (0.2f);

		IsCanClick = true;
	}
	
	public void popupViewDisAppear()
	{
		StartCoroutine (showDisAppear ());
	}
	
	IEnumerator showDisAppear()
	{
		// Ignores time scale, and closes when the shrink completes, so a paused game closes it too.
		LeanTween.scale (gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale (true).setOnComplete (GetComponent<AppModalView>().Close);
		yield break;
	}
	
	public void selectCoverShoot()
	{
		StartCoroutine (ShowEffectClosePopup ());
	}
	
	IEnumerator ShowEffectClosePopup()
	{
		// Blocks further cover clicks during the one-second delay before closing.
		IsCanClick = false;

		yield return new WaitForSeconds(1f);
		GetComponent<AppModalView>().Close();
		
		// Dispatched after Close has been called, so listeners run once the popup is closing.
		coverShootSelectCoverSignal.Dispatch();

		IsCanClick = true;
	}
	
	void ProcessButtonClicks(GameButtonID pTargetId)
	{
	}
	
	#endregion
}
