// The engine's part: starts the game, loads scenes and prefabs from the scene table, runs frames
// and delivers typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class GameHost
	{
		public const string FirstScene = "CoverPage";

		/// <summary>A fresh engine with the scene table, the root object, then the cover page.</summary>
		public static void Start()
		{
			Engine.Reset();
			PlayerPrefs.Reload();
			SceneTable.Install();
			var root = new GameObject("GameRoot");
			root.AddComponent<GameRoot>();
			TabTale.GameApplication.Instance.SceneManager.SwitchScene(FirstScene);
			Engine.Run(0.5f);
		}

		/// <summary>Runs one typed command; false once the game is to stop.</summary>
		public static bool Execute(string line)
		{
			var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			switch (words[0])
			{
				case "click":
					Click(string.Join(" ", words.Skip(1)));
					break;
				case "drag":
				case "drag2":
					Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), Number(words[words.Length - 2]), Number(words[words.Length - 1]), words[0] == "drag" ? "OnDrag" : "OnTwoFingerDrag");
					break;
				case "pinch":
					Pinch(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Number(words[words.Length - 1]));
					break;
				case "swipe":
					Swipe(string.Join(" ", words.Skip(1).Take(words.Length - 3)), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(words[1], true, out key)) { Input.Press(key); Engine.Step(); }
					else Console.WriteLine("no key " + words[1]);
					break;
				case "wait":
					Engine.Run(Number(words[1]));
					break;
				case "screen":
					Console.Write(Screen());
					break;
				case "quit":
					Quit();
					return false;
				default:
					Console.WriteLine("commands: click NAME | drag NAME DX DY | drag2 NAME DX DY | pinch NAME D | swipe NAME DX DY | key KEY | wait SECONDS | screen | quit");
					break;
			}
			return !Application.quitRequested;
		}

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationFocus", false);
			Engine.Broadcast("OnApplicationQuit");
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>The active object of that name; a name may be a path of parents, as "Parent/Child".</summary>
		public static GameObject Find(string name)
		{
			return Engine.ActiveObjects().LastOrDefault(g => Named(g.transform, name));
		}

		static bool Named(Transform t, string path)
		{
			var parts = path.Split('/');
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != parts[i]) return false;
			return true;
		}

		/// <summary>A popup whose grey background catches rays keeps the pointer from what lies outside it.</summary>
		static bool Covered(GameObject target)
		{
			var bg = Engine.ActiveObjects().LastOrDefault(g => g.name == "grayBg" && g.GetComponent<Image>() != null && g.GetComponent<Image>().raycastTarget);
			return bg != null && !target.transform.IsChildOf(bg.transform.parent);
		}

		/// <summary>Sends the event to every enabled handler on the nearest of the target and its parents that has one.</summary>
		static void Send<T>(GameObject target, Action<T> send) where T : class
		{
			for (var t = target.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(c => !(c is Behaviour) || ((Behaviour)(object)c).isActiveAndEnabled).ToList();
				foreach (var h in handlers) send(h);
				if (handlers.Count > 0) return;
			}
		}

		/// <summary>Pointer down, up and click on the active object of that name.</summary>
		public static void Click(string name)
		{
			var target = Find(name);
			if (target == null) { Console.WriteLine("no active object " + name); return; }
			var graphic = target.GetComponent<Graphic>();
			if (graphic != null && !graphic.raycastTarget) { Console.WriteLine("not a raycast target " + name); return; }
			if (Covered(target)) { Console.WriteLine(name + " is under the open popup's mask"); return; }
			var e = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = target, pointerEnter = target };
			e.pointerCurrentRaycast = new RaycastResult { gameObject = target };
			Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(e));
			EventSystem.pointed = target;
			Send<IPointerDownHandler>(target, h => h.OnPointerDown(e));
			Engine.Step();
			Gesture("OnTap", new TapGesture { Position = e.position });
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(e));
			Send<IPointerClickHandler>(target, h => h.OnPointerClick(e));
			Send<IPointerExitHandler>(target, h => h.OnPointerExit(e));
			EventSystem.pointed = null;
			Engine.Step();
		}

		/// <summary>Hands a finger gesture to every active behaviour with a method of that name taking it, as the gesture recognizers do.</summary>
		public static void Gesture(string message, global::Gesture gesture)
		{
			foreach (var b in Engine.ActiveObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
			{
				var m = b.GetType().GetMethod(message, new[] { gesture.GetType() });
				if (m != null && b.isActiveAndEnabled) m.Invoke(b, new object[] { gesture });
			}
		}

		/// <summary>The active object of that name if the pointer can reach it, else null with the reason printed.</summary>
		static GameObject Reach(string name)
		{
			var target = Find(name);
			if (target == null) Console.WriteLine("no active object " + name);
			else if (Covered(target)) Console.WriteLine(name + " is under the open popup's mask");
			else return target;
			return null;
		}

		/// <summary>How many steps of at most 20 pixels a move by DX,DY takes.</summary>
		static int Steps(float dx, float dy) { return Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(dx), Math.Abs(dy)) / 20f)); }

		/// <summary>Begin, drag and end on the active object of that name, in steps of at most 20 pixels, with that drag gesture (one finger's, or two fingers' moving together).</summary>
		public static void Drag(string name, float dx, float dy, string gesture = "OnDrag")
		{
			var target = Reach(name);
			if (target == null) return;
			var e = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerDrag = target, pointerPress = target, dragging = true };
			e.pointerCurrentRaycast = new RaycastResult { gameObject = target };
			EventSystem.pointed = target;
			Send<IPointerDownHandler>(target, h => h.OnPointerDown(e));
			Send<IBeginDragHandler>(target, h => h.OnBeginDrag(e));
			int steps = Steps(dx, dy);
			var step = new Vector2(dx / steps, dy / steps);
			Gesture(gesture, new DragGesture { Phase = ContinuousGesturePhase.Started, Position = e.position, DeltaMove = step });
			for (int i = 0; i < steps; i++)
			{
				e.delta = step;
				e.position += e.delta;
				Input.mousePosition = e.position;
				Send<IDragHandler>(target, h => h.OnDrag(e));
				Gesture(gesture, new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = e.position, DeltaMove = step, TotalMove = step * (i + 1) });
				Engine.Step();
			}
			Send<IEndDragHandler>(target, h => h.OnEndDrag(e));
			Gesture(gesture, new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = e.position, TotalMove = new Vector2(dx, dy) });
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(e));
			EventSystem.pointed = null;
			Engine.Step();
		}

		/// <summary>A pinch on the active object of that name: the fingers' gap changes by D pixels, in steps of at most 20 pixels.</summary>
		public static void Pinch(string name, float d)
		{
			var target = Reach(name);
			if (target == null) return;
			EventSystem.pointed = target;
			int steps = Steps(d, 0);
			Gesture("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Started, Position = Input.mousePosition });
			for (int i = 0; i < steps; i++)
			{
				Gesture("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Updated, Position = Input.mousePosition, Delta = d / steps });
				Engine.Step();
			}
			Gesture("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Ended, Position = Input.mousePosition });
			EventSystem.pointed = null;
			Engine.Step();
		}

		/// <summary>A swipe on the active object of that name by DX,DY pixels, in the direction of the larger of the two.</summary>
		public static void Swipe(string name, float dx, float dy)
		{
			var target = Reach(name);
			if (target == null) return;
			EventSystem.pointed = target;
			var direction = Math.Abs(dx) >= Math.Abs(dy) ? (dx < 0 ? FingerGestures.SwipeDirection.Left : FingerGestures.SwipeDirection.Right) : (dy < 0 ? FingerGestures.SwipeDirection.Down : FingerGestures.SwipeDirection.Up);
			Gesture("OnSwipe", new SwipeGesture { Position = Input.mousePosition, Direction = direction });
			EventSystem.pointed = null;
			Engine.Step();
		}

		/// <summary>The active objects with their texts, images and states.</summary>
		public static string Screen()
		{
			var s = new StringBuilder();
			s.AppendLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			foreach (var root in Engine.AllObjects().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
				Describe(root.transform, 0, s);
			return s.ToString();
		}

		static void Describe(Transform t, int depth, StringBuilder s)
		{
			if (!t.gameObject.activeInHierarchy) return;
			var parts = new List<string>();
			foreach (var c in t.gameObject.GetComponents<Component>())
			{
				if (c is Text) parts.Add("text \"" + ((Text)c).text + "\"");
				else if (c is TextMesh) parts.Add("text \"" + ((TextMesh)c).text + "\"");
				else if (c is Image && ((Image)c).sprite != null) parts.Add("image " + ((Image)c).sprite.name + (((Image)c).fillAmount < 1 ? " fill " + ((Image)c).fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
				else if (c is RawImage && ((RawImage)c).texture != null) parts.Add("texture " + ((RawImage)c).texture.name);
				else if (c is Animator) parts.Add("animator " + ((Animator)c).CurrentState);
				else if (c is Animation && ((Animation)c).isPlaying) parts.Add("animation " + ((Animation)c).Cast<AnimationState>().First(a => ((Animation)c).IsPlaying(a.name)).name);
				else if (c is Button && !((Button)c).interactable) parts.Add("disabled");
				else if (c is MonoBehaviour && !(c is Graphic) && !(c is Selectable)) parts.Add(c.GetType().Name);
				else if (c is SkinnedMeshRenderer && ((Renderer)c).enabled) parts.Add("mesh");
			}
			s.Append(new string(' ', depth * 2)).Append(t.name);
			if (parts.Count > 0) s.Append(" [").Append(string.Join(", ", parts)).Append("]");
			s.AppendLine();
			foreach (Transform child in t) Describe(child, depth + 1, s);
		}
	}
}
