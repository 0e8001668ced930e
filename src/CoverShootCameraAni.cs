/*
 * Makes a camera object sway slightly in a slow loop, and snaps it to a preset pose when a reset
 * signal arrives. When CameraResetSignal fires with an index, cameraReset cancels running tweens,
 * copies the matching entries of mCameraPos and mCameraAngel into the local transform, then turns
 * the sway on through CanShowCameraAni. Setting that property restarts the showCameraAni
 * coroutine, which repeats six 5-second tween steps of 0.005 units per axis. Unregistering removes
 * the listener and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;


public class CoverShootCameraAni : GameView
{
	public bool mCanShowCameraAni = false;
	public Vector3[] mCameraPos;
	public Vector3[] mCameraAngel;
	#region Injects

	[Inject]
	public CameraResetSignal cameraResetSignal { get; set; }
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

	
	/// <summary>
	/// Setting true restarts the sway coroutine and false stops it, so only one copy runs.
	/// </summary>
	public bool CanShowCameraAni
	{
		set
		{
			mCanShowCameraAni = value;
			if(mCanShowCameraAni)
			{
				StopCoroutine("showCameraAni");
				StartCoroutine("showCameraAni");
			}
			else
			{
				StopCoroutine("showCameraAni");
			}			
		}
		get
		{
			return mCanShowCameraAni;
		}
	}
	
	
	/// <summary>
	/// Each target is computed from the position when that step starts, and the six steps cancel
	/// out over one pass: X moves +, -, -, +, +, - and Y moves 0, +, -, -, +, 0, each by 0.005.
	/// </summary>
	IEnumerator showCameraAni(){
		// The flag is checked only once per 30-second pass, so turning the sway off relies on the
		// setter's StopCoroutine rather than on this test.
		while(CanShowCameraAni)			
		{
			LeanTween.moveX(gameObject, transform.position.x + 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z + 0.005f, 5f);
			yield return new WaitForSeconds(5f);

			LeanTween.moveX(gameObject, transform.position.x - 0.005f, 5f);
			LeanTween.moveY(gameObject, transform.position.y + 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z - 0.005f, 5f);
			yield return new WaitForSeconds(5f);
			
			LeanTween.moveX(gameObject, transform.position.x - 0.005f, 5f);
			LeanTween.moveY(gameObject, transform.position.y - 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z - 0.005f, 5f);
			yield return new WaitForSeconds(5f);
			
			LeanTween.moveX(gameObject, transform.position.x + 0.005f, 5f);
			LeanTween.moveY(gameObject, transform.position.y - 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z + 0.005f, 5f);
			yield return new WaitForSeconds(5f);
			
			LeanTween.moveX(gameObject, transform.position.x + 0.005f, 5f);
			LeanTween.moveY(gameObject, transform.position.y + 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z + 0.005f, 5f);
			yield return new WaitForSeconds(5f);
			
			LeanTween.moveX(gameObject, transform.position.x - 0.005f, 5f);
			LeanTween.moveZ(gameObject, transform.position.z - 0.005f, 5f);
			yield return new WaitForSeconds(5f);
		}	
	}
	
	protected override void OnRegister() {
		base.OnRegister();
		cameraResetSignal.AddListener(cameraReset);
	}
	
	protected override void OnUnRegister() {
		cameraResetSignal.RemoveListener(cameraReset);
		// Stops the sway so it no longer starts tweens on this object once the view is
		// unregistered.
		StopCoroutine ("showCameraAni");
		base.OnUnRegister();
	}
	
	/// <summary>
	/// pTimer must be a valid index into both mCameraPos and mCameraAngel, or the array access
	/// throws.
	/// </summary>
	void cameraReset(int pTimer)
	{
		// Cancels first so an unfinished sway tween cannot keep moving the camera away from the
		// pose set below.
		LeanTween.cancel(gameObject);
		transform.localPosition = mCameraPos [pTimer];
		transform.localEulerAngles = mCameraAngel [pTimer];
		CanShowCameraAni = true;
	}
	
	#endregion
}
