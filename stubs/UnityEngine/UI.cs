// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// components keep their plain state; pointer and drag events come from the host's input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		readonly List<UnityAction> persistent = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		/// <summary>A listener as a scene saves it: counted by GetPersistentEventCount.</summary>
		public void AddPersistentListener(UnityAction a) { persistent.Add(a); }
		public void RemoveListener(UnityAction a) { listeners.Remove(a); }
		public int GetPersistentEventCount() { return persistent.Count; }
		public void Invoke() { foreach (var l in persistent.Concat(listeners).ToList()) l(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
		public void Invoke(T0 v) { foreach (var l in listeners.ToList()) l(v); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem system) { }
		public Vector2 position, delta;
		public GameObject pointerPress, pointerDrag, pointerEnter;
		public bool dragging;
		public RaycastResult pointerCurrentRaycast;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current;
		/// <summary>The object under the pointer, as the host names it; null when no pointer is down.</summary>
		public static GameObject pointed;
		public int pixelDragThreshold = 10;
		void OnEnable() { current = this; }
		/// <summary>True while the pointer is on a UI object: one with a graphic that takes raycasts.</summary>
		public bool IsPointerOverGameObject() { return pointed != null && pointed.activeInHierarchy && pointed.GetComponents<UnityEngine.UI.Graphic>().Any(g => g.raycastTarget); }
		public bool IsPointerOverGameObject(int id) { return IsPointerOverGameObject(); }
		/// <summary>
		/// Leaves the results list untouched, whereas Unity clears it and fills it with the raycast
		/// hits.
		/// </summary>
		public void RaycastAll(PointerEventData e, List<RaycastResult> results) { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}
	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		/// <summary>
		/// Reads and writes sprite itself; in Unity overrideSprite is a separate value, and setting
		/// it leaves sprite unchanged.
		/// </summary>
		public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
		public Type type;
		public float fillAmount = 1f;
		public Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public FontStyle fontStyle;
		/// <summary>
		/// Estimates width as 0.6 × fontSize per character, so "Hello" at size 14 gives 5 × 14 ×
		/// 0.6 = 42, where Unity measures the font's glyphs.
		/// </summary>
		public float preferredWidth { get { return text.Length * fontSize * 0.6f; } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool IsInteractable() { return interactable; }
		public virtual void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData e) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : Events.UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		float mValue;
		public float value { get { return mValue; } set { var v = Mathf.Clamp(value, minValue, maxValue); if (v != mValue) { mValue = v; onValueChanged.Invoke(v); } } }
	}

	/// <summary>A click focuses it; while focused, the typed keys go into its text, its text component and onValueChanged.</summary>
	public class InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : Events.UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string mText = "";
		/// <summary>
		/// Fires onValueChanged even when the new text equals the old, where Unity returns early
		/// and fires nothing.
		/// </summary>
		public string text { get { return mText; } set { mText = value ?? ""; if (textComponent != null) textComponent.text = mText; onValueChanged.Invoke(mText); } }
		public Text textComponent;
		public Graphic placeholder;
		public bool isFocused;
		public void ActivateInputField() { isFocused = true; }
		public void OnPointerClick(PointerEventData e) { if (IsInteractable()) ActivateInputField(); }
		void Update()
		{
			if (!isFocused) return;
			foreach (char c in Input.inputString)
				if (c != '\b') text = mText + c;
				else if (mText.Length > 0) text = mText.Substring(0, mText.Length - 1);
		}
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class ScrollRectEvent : Events.UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		public Vector2 velocity;
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public MovementType movementType = MovementType.Elastic;
		public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
		float h, v = 1;
		/// <summary>
		/// Setting a normalized position only stores the clamped value and raises the event; unlike
		/// Unity, it does not move content.
		/// </summary>
		public float horizontalNormalizedPosition { get { return h; } set { h = Mathf.Clamp01(value); onValueChanged.Invoke(normalizedPosition); } }
		public float verticalNormalizedPosition { get { return v; } set { v = Mathf.Clamp01(value); onValueChanged.Invoke(normalizedPosition); } }
		public virtual void OnBeginDrag(PointerEventData e) { }
		public virtual void OnDrag(PointerEventData e)
		{
			// Moves content by the raw drag delta with no clamping or elastic pull, whatever
			// movementType is, and leaves the normalized positions unchanged.
			if (content != null) content.localPosition += new Vector3(horizontal ? e.delta.x : 0, vertical ? e.delta.y : 0, 0);
			onValueChanged.Invoke(normalizedPosition);
		}
		public virtual void OnEndDrag(PointerEventData e) { }
	}

	public class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100), spacing;
		public int constraintCount;
	}
	public class CanvasScaler : UIBehaviour { }
}

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Canvas : Behaviour { }
	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}
}
