// The scenes and prefabs the game loads, as the engine would have them: for each, the view
// components on its root and the named child objects the code looks up or clicks. Serialized
// fields the table leaves out get blank placeholders named after the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>An object of a scene or prefab: its name, components, children, tag and the setup a scene would have saved.</summary>
	public class Node
	{
		public string name;
		public string tag;
		public bool inactive;
		public readonly List<Type> components = new List<Type>();
		public readonly List<Node> children = new List<Node>();
		public readonly List<Action<GameObject>> setup = new List<Action<GameObject>>();
		/// <summary>Array lengths for serialized fields the code indexes.</summary>
		public readonly Dictionary<string, int> sizes = new Dictionary<string, int>();
	}

	public static partial class SceneTable
	{
		/// <summary>An object: each item is a component type, a child Node, a setup action, "tag:X", "inactive", or "field=length".</summary>
		public static Node N(string name, params object[] items)
		{
			var n = new Node { name = name };
			foreach (var i in items)
			{
				if (i is Type) n.components.Add((Type)i);
				else if (i is Node) n.children.Add((Node)i);
				else if (i is Action<GameObject>) n.setup.Add((Action<GameObject>)i);
				else if (i is string && ((string)i).StartsWith("tag:")) n.tag = ((string)i).Substring(4);
				else if ((i as string) == "inactive") n.inactive = true;
				else if (i is string && ((string)i).Contains("=")) { var kv = ((string)i).Split('='); n.sizes[kv[0]] = int.Parse(kv[1]); }
			}
			return n;
		}

		/// <summary>A setup step on the object's component T.</summary>
		public static Action<GameObject> Set<T>(Action<T> a) where T : Component { return g => a(g.GetComponent<T>()); }

		/// <summary>A button whose click calls the view's method, as a scene's persistent listener would.</summary>
		public static Node ButtonTo<T>(string name, Action<T> onClick, params object[] items) where T : Component
		{
			var list = new List<object> { typeof(Image), typeof(Button) };
			list.AddRange(items);
			list.Add(ClickTo(onClick));
			return N(name, list.ToArray());
		}

		/// <summary>A setup step giving the object's button a persistent listener that calls the view's method.</summary>
		public static Action<GameObject> ClickTo<T>(Action<T> onClick) where T : Component
		{
			return g => { var v = g.GetComponentInParent<T>(); g.GetComponent<Button>().onClick.AddPersistentListener(() => onClick(v)); };
		}

		/// <summary>Registers the scene builder, the prefabs and the assets with the engine.</summary>
		public static void Install()
		{
			Engine.SceneBuilder = BuildScene;
			foreach (var p in prefabs)
			{
				var make = p.Value;
				Resources.RegisterPrefab(p.Key, () => Build(make()));
			}
			Resources.Register("CustomSoundMapping", () => ScriptableObject.CreateInstance<CustomSoundMapping>());
			foreach (var a in assets) Resources.Register(a.Key, a.Value);
			AssetBundle.ModelComponents = ModelComponents;
			InstallShow();
			foreach (var t in spaTextures) Resources.Register("Spa/" + t, () => White(t));
		}

		static void BuildScene(string name)
		{
			Func<Node[]> make;
			var nodes = new List<Node> { N("EventSystem", typeof(EventSystem)) };
			if (scenes.TryGetValue(name, out make)) nodes.AddRange(make());
			else Debug.LogWarning("scene " + name + " has no table entry: empty scene");
			if (!nodes.Any(n => n.tag == "MainCamera")) nodes.Insert(0, N("Main Camera", typeof(Camera), "tag:MainCamera"));
			var roots = nodes.Select(n => Build(n)).ToList();
			for (int i = 0; i < roots.Count; i++) roots[i].SetActive(!nodes[i].inactive);
		}

		/// <summary>Builds the object tree inactive, fills the placeholders, runs the setup; the caller activates it.</summary>
		public static GameObject Build(Node n)
		{
			var g = Create(n, null);
			Fill(g.transform, n);
			return g;
		}

		static GameObject Create(Node n, Transform parent)
		{
			var g = new GameObject(n.name, n.components.Any(t => typeof(UIBehaviour).IsAssignableFrom(t)) ? new[] { typeof(RectTransform) } : new Type[0]);
			g.SetActive(false);
			if (parent != null) g.transform.SetParent(parent, false);
			if (n.tag != null) g.tag = n.tag;
			foreach (var t in n.components) g.AddComponent(t);
			foreach (var c in n.children) Create(c, g.transform);
			if (parent != null) g.SetActive(!n.inactive);
			return g;
		}

		static void Fill(Transform t, Node n)
		{
			foreach (var c in t.gameObject.GetComponents<MonoBehaviour>()) FillFields(c, n);
			for (int i = 0; i < n.children.Count; i++) Fill(t.Find(n.children[i].name), n.children[i]);
			foreach (var s in n.setup) s(t.gameObject);
		}

		static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), true)) || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Null serialized fields of engine types get the child of that name, else a blank placeholder named after the field.</summary>
		static void FillFields(MonoBehaviour c, Node n)
		{
			for (var type = c.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var current = f.GetValue(c);
					if (!Serialized(f) || (current is UnityEngine.Object ? (UnityEngine.Object)current != null : current != null)) continue;
					if (f.FieldType.IsArray && Placeable(f.FieldType.GetElementType()))
					{
						int size;
						n.sizes.TryGetValue(f.Name, out size);
						var array = Array.CreateInstance(f.FieldType.GetElementType(), size);
						for (int i = 0; i < size; i++) array.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name + i, c.transform), i);
						f.SetValue(c, array);
					}
					else if (Placeable(f.FieldType))
						f.SetValue(c, Placeholder(f.FieldType, f.Name, c.transform));
				}
		}

		/// <summary>Engine objects and assets get placeholders; the game's own types do not.</summary>
		static bool Placeable(Type type)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly && !type.IsAbstract;
		}

		static UnityEngine.Object Placeholder(Type type, string name, Transform owner)
		{
			var child = owner.Find(name);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (child == null)
				{
					var g = new GameObject(name);
					g.SetActive(false);
					g.transform.SetParent(owner, false);
					child = g.transform;
				}
				if (type == typeof(GameObject)) return child.gameObject;
				if (type == typeof(Transform)) return child;
				return child.GetComponent(type) ?? child.gameObject.AddComponent(type);
			}
			var asset = (UnityEngine.Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
	}
}
