using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that tells every listener its name when clicked.
/// </summary>
public class ButtonClick : MonoBehaviour, IPointerClickHandler
{
	public static event Action<string> OnButtonClicked;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnButtonClicked != null)
			OnButtonClicked(gameObject.name);
	}
}
