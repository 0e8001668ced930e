// Stand-in for the UGUI event-trigger helper: a component fetched (or added) per object whose
// onDown delegate is called when the pointer goes down on it.
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : MonoBehaviour, IPointerDownHandler
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onDown;

	public static EventTriggerListener Get(GameObject go)
	{
		var listener = go.GetComponent<EventTriggerListener>();
		return listener != null ? listener : go.AddComponent<EventTriggerListener>();
	}

	public void OnPointerDown(PointerEventData eventData) { if (onDown != null) onDown(gameObject); }
}
