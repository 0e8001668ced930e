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
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		readonly List<UnityAction> persistent = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		/// <summary>A listener as a scene saves it: counted by GetPersistentEventCount, kept by RemoveAllListeners.</summary>
		public void AddPersistentListener(UnityAction a) { persistent.Add(a); }
		public void RemoveListener(UnityAction a) { listeners.Remove(a); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public int GetPersistentEventCount() { return persistent.Count; }
		public void Invoke() { foreach (var l in persistent.Concat(listeners).ToList()) l(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
		public void RemoveAllListeners() { listeners.Clear(); }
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
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem system) { }
		public Vector2 position, pressPosition, delta;
		public int pointerId, clickCount = 1;
		public InputButton button;
		public GameObject pointerPress, pointerDrag, pointerEnter, selectedObject;
		public Camera pressEventCamera, enterEventCamera;
		public bool dragging;
		public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
	}

	public class UIBehaviour : MonoBehaviour
	{
		public bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current;
		/// <summary>The object under the pointer, as the host names it; null when no pointer is down.</summary>
		public static GameObject pointed;
		public int pixelDragThreshold = 10;
		public GameObject currentSelectedGameObject;
		void OnEnable() { current = this; }
		/// <summary>True while the pointer is on a UI object: one with a graphic that takes raycasts.</summary>
		public bool IsPointerOverGameObject() { return pointed != null && pointed.activeInHierarchy && pointed.GetComponents<UnityEngine.UI.Graphic>().Any(g => g.raycastTarget); }
		public bool IsPointerOverGameObject(int id) { return IsPointerOverGameObject(); }
		public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; }
		public void RaycastAll(PointerEventData e, List<RaycastResult> results) { }
	}

	public class EventTrigger : MonoBehaviour { }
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
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
		public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
		public void SetAllDirty() { }
		public void SetVerticesDirty() { }
	}
	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool preserveAspect, fillClockwise = true;
		public int fillOrigin;
		public Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class Font : Object { }
	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public Font font;
		public TextAnchor alignment;
		public FontStyle fontStyle;
		public bool supportRichText = true, resizeTextForBestFit;
		public float preferredWidth { get { return text.Length * fontSize * 0.6f; } }
		public float preferredHeight { get { return fontSize * 1.2f; } }
		public float lineSpacing = 1f;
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

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : Events.UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool mIsOn;
		public bool isOn { get { return mIsOn; } set { if (mIsOn != value) { mIsOn = value; onValueChanged.Invoke(value); } } }
		public Graphic graphic;
		public void OnPointerClick(PointerEventData e) { if (interactable) isOn = !isOn; }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : Events.UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		float mValue;
		public float value { get { return mValue; } set { var v = Mathf.Clamp(value, minValue, maxValue); if (v != mValue) { mValue = v; onValueChanged.Invoke(v); } } }
		public float normalizedValue { get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); } set { this.value = minValue + value * (maxValue - minValue); } }
	}

	public class Scrollbar : Selectable { public float value, size; }

	/// <summary>A click focuses it; while focused, the typed keys go into its text, its text component and onValueChanged.</summary>
	public class InputField : Selectable, IPointerClickHandler
	{
		public class SubmitEvent : Events.UnityEvent<string> { }
		public class OnChangeEvent : Events.UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string mText = "";
		public string text { get { return mText; } set { mText = value ?? ""; if (textComponent != null) textComponent.text = mText; onValueChanged.Invoke(mText); } }
		public int characterLimit;
		public Text textComponent;
		public Graphic placeholder;
		public bool isFocused;
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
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
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public float decelerationRate = 0.135f, elasticity = 0.1f, scrollSensitivity = 1f;
		public Vector2 velocity;
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public MovementType movementType = MovementType.Elastic;
		public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
		float h, v = 1;
		public float horizontalNormalizedPosition { get { return h; } set { h = Mathf.Clamp01(value); onValueChanged.Invoke(normalizedPosition); } }
		public float verticalNormalizedPosition { get { return v; } set { v = Mathf.Clamp01(value); onValueChanged.Invoke(normalizedPosition); } }
		public void StopMovement() { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData e) { }
		public virtual void OnDrag(PointerEventData e)
		{
			if (content != null) content.localPosition += new Vector3(horizontal ? e.delta.x : 0, vertical ? e.delta.y : 0, 0);
			onValueChanged.Invoke(normalizedPosition);
		}
		public virtual void OnEndDrag(PointerEventData e) { }
	}

	public class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth, childForceExpandHeight, childControlWidth, childControlHeight; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize = new Vector2(100, 100), spacing;
		public Constraint constraint;
		public int constraintCount;
	}
	public class RectOffset { public int left, right, top, bottom; }
	public class ContentSizeFitter : UIBehaviour { }
	public class LayoutElement : UIBehaviour { public float preferredWidth, preferredHeight, minWidth, minHeight; public bool ignoreLayout; }
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class Outline : UIBehaviour { public Color effectColor; }
	public class Shadow : UIBehaviour { public Color effectColor; }
	public class CanvasScaler : UIBehaviour { }
	public class GraphicRaycaster : UIBehaviour { }
	public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform t) { } }
}

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public static void ForceUpdateCanvases() { }
	}
	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}
	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector2 local)
		{
			local = screen - new Vector2(Screen.width / 2f, Screen.height / 2f) - (Vector2)rect.position;
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector3 world)
		{
			world = new Vector3(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f, rect.position.z);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screen, Camera cam) { return true; }
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 world) { return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world; }
	}
}
