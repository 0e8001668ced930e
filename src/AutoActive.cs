/*
 * Activates autoAutoTarget once, delayTime seconds after Start, through Invoke.
 */
using UnityEngine;

public class AutoActive : MonoBehaviour {
	public GameObject autoAutoTarget;
	public float  delayTime = 0.5f;

	void Start () {
		Invoke("ProcessAutoActive",delayTime);
	}

	private void ProcessAutoActive(){
		autoAutoTarget.SetActive(true);
	}
}
