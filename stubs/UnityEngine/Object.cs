// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform). It keeps the object tree and the life cycle; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool keepOnLoad;
		string mName;
		public virtual string name { get { return mName; } set { mName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Uses the short type name, giving "Cube (GameObject)" where Unity writes the full name,
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var o = Engine.Clone(original, null);
			var t = Engine.TransformOf(o);
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (o != null) Engine.Destroy(o, t); }
		public static void DestroyImmediate(Object o) { if (o != null) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			var t = Engine.TransformOf(o);
			// Marks the root of the object's hierarchy, so passing a child keeps its whole tree,
			// while Unity accepts only root objects and warns for a child.
			if (t != null) t.root.gameObject.keepOnLoad = true; else if (o != null) o.keepOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.ActiveObjects().SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		/// <summary>Builds a fresh copy of a prefab asset; set by the host's prefab table.</summary>
		public Func<GameObject> builder;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = (typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault() ?? typeof(object)))
				? new RectTransform() : new Transform();
			transform.gameObject_ = this;
			components.Add(transform);
			Engine.roots.Add(this);
			foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t);
			c.gameObject_ = this;
			c.name = name;
			components.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public void SendMessage(string method) { SendMessage(method, null); }
		public void SendMessage(string method, object value)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToList()) Engine.Call(c, method, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				var r = Engine.AllObjects().FirstOrDefault(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]);
				var t = r == null ? null : r.transform.Find(parts[1]);
				return t == null || !t.gameObject.activeInHierarchy ? null : t.gameObject;
			}
			return Engine.ActiveObjects().FirstOrDefault(g => g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.ActiveObjects().FirstOrDefault(g => g.tag == tag);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;
		public GameObject gameObject { get { return gameObject_; } }
		public virtual Transform transform { get { return gameObject_.transform; } }
		public override string name { get { return gameObject_ != null ? gameObject_.name : base.name; } set { if (gameObject_ != null) gameObject_.name = value; else base.name = value; } }
		public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }
		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public Component GetComponent(Type t) { return gameObject_.GetComponent(t); }
		public Component GetComponent(string t) { return gameObject_.GetComponent(t); }
		public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
		public void SendMessage(string method, object value = null) { gameObject_.SendMessage(method, value); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (gameObject_ != null && gameObject_.activeInHierarchy && !destroyed)
				{
					if (value) Engine.Enable(this); else Engine.Disable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && gameObject_.activeInHierarchy; } }
	}

	public class Transform : Component, System.Collections.IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public override Transform transform { get { return this; } }
		public Transform parent { get { return parent_; } set { SetParent(value); } }
		public Transform root { get { return parent_ == null ? this : parent_.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public System.Collections.IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children.IndexOf(this); }
		public void SetSiblingIndex(int i) { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Insert(Math.Min(Math.Max(i, 0), parent_.children.Count), this); } }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			bool was = gameObject_.activeInHierarchy;
			var pos = position;
			if (parent_ != null) parent_.children.Remove(this); else Engine.roots.Remove(gameObject_);
			parent_ = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject_);
			// Only the world position is restored; world rotation and scale change with the new
			// parent, while Unity keeps all three when worldPositionStays is true.
			if (worldPositionStays) position = pos;
			bool now = gameObject_.activeInHierarchy;
			if (!was && now) Engine.Activate(gameObject_); else if (was && !now) Engine.Deactivate(gameObject_);
		}
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent_) if (t == p) return true; return false; }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void LookAt(Transform t) { LookAt(t.position); }
		public void LookAt(Vector3 p) { var d = p - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => !c.gameObject_.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		internal IEnumerable<Transform> Walk(bool includeInactive)
		{
			if (gameObject_.destroyed || (!includeInactive && !gameObject_.activeInHierarchy)) yield break;
			yield return this;
			foreach (var c in children.ToList()) foreach (var t in c.Walk(includeInactive)) yield return t;
		}
		public new T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Walk(includeInactive).SelectMany(t => t.gameObject_.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
		}
		public new T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>()
		{
			var l = new List<T>();
			for (var t = this; t != null; t = t.parent_) l.AddRange(t.gameObject_.GetComponents<T>());
			return l.ToArray();
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Reads and writes localPosition directly, where Unity measures the anchored position from
		/// the anchors' reference point rather than from the parent's pivot.
		/// </summary>
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// Anchors default to (0, 0), where a new Unity RectTransform starts at (0.5, 0.5);
		/// offsetMin and offsetMax are plain fields here, not derived from size, pivot and anchored
		/// position as in Unity.
		/// </summary>
		public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f), offsetMin, offsetMax;
		/// <summary>
		/// Size comes from sizeDelta alone, ignoring anchors and parent, whereas Unity adds the
		/// anchor spread times the parent's size; with sizeDelta (100, 100) and the default pivot
		/// this gives a rect from (-50, -50) sized 100 by 100.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
		public enum Axis { Horizontal, Vertical }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// Writes the size straight into sizeDelta; Unity first takes away the anchor spread
			// over the parent, so the two agree only when anchorMin equals anchorMax.
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}

	// Size and child helpers from a UI kit the code uses beside the engine.
	public static class RectTransformExtensions
	{
		public static float GetWidth(this RectTransform t) { return t.sizeDelta.x; }
		public static float GetHeight(this RectTransform t) { return t.sizeDelta.y; }
		public static void SetWidth(this RectTransform t, float w) { t.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w); }
		public static void SetHeight(this RectTransform t, float h) { t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h); }
	}
	public static class TransformExtensions
	{
		public static IEnumerable<Transform> GetChildren(this Transform t) { return t.children.ToList(); }
	}
}
