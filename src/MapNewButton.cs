/*
 * Pulses this object's scale up to 1.1 and back to 1 once per second with LeanTween, for as long
 * as the object is enabled.
 */
using System.Collections;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;

public class MapNewButton : GameView
{
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
	}
	void OnEnable(){
		// Starting the coroutine by name lets the string form of StopCoroutine in OnDisable stop
		// this loop.
		StartCoroutine ("NewBtnAni");
	}
	void OnDisable(){
		StopCoroutine ("NewBtnAni");
	}
	void Update()
	{
	}
	private IEnumerator NewBtnAni(){
		while (true) {
			LeanTween.scale(gameObject,Vector3.one*1.1f,0.5f);
			yield return new WaitForSeconds (0.5f);
			LeanTween.scale(gameObject,Vector3.one,0.5f);
			yield return new WaitForSeconds (0.5f);
		}
	}
}
