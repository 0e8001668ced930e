// Stand-in for the LeanTween tweening plug-in: the called members only. Tweens run over the
// engine's frames (scaled game time) on a kept object, ease linearly, and call their handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInOutSine, easeOutBack, easeInBack, easeOutElastic }

public class LTDescr
{
	internal GameObject target;
	internal float duration, elapsed;
	internal Action<float> apply;
	internal bool pingPong, destroyOnComplete, done;
	internal Action onComplete;
	internal Action<float> onUpdate;
	internal float from, to;

	public LTDescr setEase(LeanTweenType type) { return this; }
	public LTDescr setLoopPingPong() { pingPong = true; return this; }
	public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
	public LTDescr setOnUpdate(Action<float> a) { onUpdate = a; return this; }
	public LTDescr setDestroyOnComplete(bool d) { destroyOnComplete = d; return this; }

	internal void Step(float dt)
	{
		elapsed += dt;
		float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
		if (pingPong) { float c = duration <= 0 ? 0 : elapsed / duration % 2f; t = c <= 1 ? c : 2 - c; }
		apply(t);
		if (onUpdate != null) onUpdate(from + (to - from) * t);
		if (pingPong || t < 1) return;
		done = true;
		if (onComplete != null) onComplete();
		if (destroyOnComplete && target != null) UnityEngine.Object.Destroy(target);
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween runner;

	void Update()
	{
		foreach (var d in tweens.ToList())
		{
			if (d.done) continue;
			if (d.target == null) { d.done = true; continue; }
			d.Step(Time.deltaTime);
		}
		tweens.RemoveAll(d => d.done);
	}

	static LTDescr Add(GameObject target, float time, Action<float> apply)
	{
		if (runner == null)
		{
			tweens.Clear();
			var g = new GameObject("LeanTween");
			DontDestroyOnLoad(g);
			runner = g.AddComponent<LeanTween>();
		}
		var d = new LTDescr { target = target, duration = time, apply = apply };
		tweens.Add(d);
		return d;
	}

	static LTDescr Vector(GameObject g, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
	{
		Vector3 from = get();
		return Add(g, time, t => set(Vector3.Lerp(from, to, t)));
	}

	public static void cancel(GameObject g) { foreach (var d in tweens) if (d.target == g) d.done = true; }
	public static bool isTweening(GameObject g) { return tweens.Any(d => d.target == g && !d.done); }

	public static LTDescr move(GameObject g, Vector3 to, float time) { var t = g.transform; return Vector(g, () => t.position, v => t.position = v, to, time); }
	public static LTDescr move(RectTransform r, Vector3 to, float time) { return move(r.gameObject, to, time); }
	public static LTDescr moveLocal(GameObject g, Vector3 to, float time) { var t = g.transform; return Vector(g, () => t.localPosition, v => t.localPosition = v, to, time); }
	public static LTDescr moveLocalX(GameObject g, float x, float time) { var p = g.transform.localPosition; return moveLocal(g, new Vector3(x, p.y, p.z), time); }
	public static LTDescr moveLocalY(GameObject g, float y, float time) { var p = g.transform.localPosition; return moveLocal(g, new Vector3(p.x, y, p.z), time); }
	public static LTDescr scale(GameObject g, Vector3 to, float time) { var t = g.transform; return Vector(g, () => t.localScale, v => t.localScale = v, to, time); }
	public static LTDescr scale(RectTransform r, Vector3 to, float time) { return scale(r.gameObject, to, time); }
	public static LTDescr size(RectTransform r, Vector2 to, float time) { return Vector(r.gameObject, () => r.sizeDelta, v => r.sizeDelta = v, to, time); }

	/// <summary>Along the inner points of the path (the first and last only steer the curve).</summary>
	public static LTDescr moveSplineLocal(GameObject g, Vector3[] path, float time)
	{
		var pts = path.Length > 2 ? path.Skip(1).Take(path.Length - 2).ToArray() : path;
		var tr = g.transform;
		return Add(g, time, t =>
		{
			float f = t * (pts.Length - 1);
			int i = Mathf.Min((int)f, pts.Length - 2);
			tr.localPosition = pts.Length == 1 ? pts[0] : Vector3.Lerp(pts[i], pts[i + 1], f - i);
		});
	}

	public static LTDescr value(GameObject g, float from, float to, float time)
	{
		var d = Add(g, time, t => { });
		d.from = from;
		d.to = to;
		return d;
	}
}
