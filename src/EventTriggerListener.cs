using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands a pointer down on its object to onDown; Get adds it to the object the first time.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerDownHandler
{
	public delegate void VoidDelegate(GameObject pObj);
	public VoidDelegate onDown;

	public static EventTriggerListener Get(GameObject pObj)
	{
		EventTriggerListener tListener = pObj.GetComponent<EventTriggerListener>();
		return tListener != null ? tListener : pObj.AddComponent<EventTriggerListener>();
	}

	public void OnPointerDown(PointerEventData pEventData)
	{
		if (onDown != null)
			onDown(gameObject);
	}
}
