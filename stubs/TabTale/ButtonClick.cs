// Stand-in for the publisher's named UI button: a click announces the object's name to every
// listener of the static OnButtonClicked event.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonClick : MonoBehaviour, IPointerClickHandler
{
	public static event Action<string> OnButtonClicked;

	public void OnPointerClick(PointerEventData eventData) { if (OnButtonClicked != null) OnButtonClicked(name); }
}
