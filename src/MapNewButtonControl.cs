/*
 * Shows a marker object and a hand object until the record-state flag named by TargetKey is set.
 * Clicking sets the flag and hides both, and updateNewFlagUISignal re-applies the stored flag to
 * their visibility.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class MapNewButtonControl : GameView, IPointerClickHandler
{
	public string TargetKey;
	public GameObject TargetObj;
	public GameObject TargetHandObj;

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		gameData.updateNewFlagUISignal.AddListener (UpdateUIStatus);
		// Applying the stored flag right away covers a flag that was set before this view
		// registered.
		UpdateUIStatus ();
	}
	protected override void OnUnRegister(){
		gameData.updateNewFlagUISignal.RemoveListener (UpdateUIStatus);
		base.OnUnRegister();
	}
	private void UpdateUIStatus(){
		if (recordStateModel.GetBool (TargetKey)) {
			if (TargetObj != null) {
				TargetObj.SetActive (false);
			}
			if (TargetHandObj != null) {
				TargetHandObj.SetActive (false);
			}
		} else {
			if (TargetObj != null) {
				TargetObj.SetActive (true);
			}
			if (TargetHandObj != null) {
				TargetHandObj.SetActive (true);
			}
		}
	}
	public void OnPointerClick(PointerEventData eventData)
	{
		// The flag is stored before the objects are hidden, so later UpdateUIStatus calls keep
		// both hidden.
		recordStateModel.SetBool (TargetKey, true);
		if (TargetObj != null) {
			TargetObj.SetActive (false);
		}
		if (TargetHandObj != null) {
			TargetHandObj.SetActive (false);
		}
	}
}
