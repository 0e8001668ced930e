using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

/// <summary>
/// An item of the age wheel, or its background: relays its click and its drags to the wheel.
/// </summary>
public class GameAgeGateDragView : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public int targetAge;

	public Signal<GameObject> onClickSignal = new Signal<GameObject>();
	public Signal<PointerEventData> onBeginDragSignal = new Signal<PointerEventData>();
	public Signal<PointerEventData> onDragSignal = new Signal<PointerEventData>();
	public Signal<PointerEventData> onEndDragSignal = new Signal<PointerEventData>();

	public void OnPointerClick(PointerEventData eventData)
	{
		onClickSignal.Dispatch(gameObject);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		onBeginDragSignal.Dispatch(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		onDragSignal.Dispatch(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		onEndDragSignal.Dispatch(eventData);
	}
}
