// Stand-in for the LeanTween plug-in: tweens of position, scale, rotation, colour, size and plain
// values, advanced each frame by a hidden driver object ("~LeanTween") in the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInOutQuad, easeInOutSine, easeInBack, easeOutBack, easeOutElastic }

/// <summary>One running tween; the set* calls shape it and return it for chaining.</summary>
public class LTDescr
{
	internal GameObject target;
	internal Func<Vector3> read;
	internal Action<Vector3> write;
	internal Vector3 from, to;
	internal Vector3[] path;
	internal bool spline, hasFrom, started, orientToPath, ignoreTimeScale, destroyOnComplete, pingPong, backward;
	internal float time, passed;
	internal int loops;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;
	internal Action<float> onUpdate;

	public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
	public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
	public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
	public LTDescr setFrom(Vector3 value) { from = value; hasFrom = true; return this; }
	public LTDescr setFrom(float value) { return setFrom(new Vector3(value, 0, 0)); }
	public LTDescr setRepeat(int count) { loops = count; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; if (loops == 0) loops = -1; return this; }
	public LTDescr setIgnoreTimeScale(bool value) { ignoreTimeScale = value; return this; }
	public LTDescr setDestroyOnComplete(bool value) { destroyOnComplete = value; return this; }
	public LTDescr setOrientToPath(bool value) { orientToPath = value; return this; }

	/// <summary>Advances by dt seconds; false once finished.</summary>
	internal bool Update(float dt)
	{
		if (!started)
		{
			started = true;
			if (!hasFrom && read != null) from = read();
		}
		passed += dt;
		float t = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
		Apply(backward ? 1 - t : t);
		if (t < 1) return true;
		if (loops == -1 || loops > 1)
		{
			if (loops > 1) loops--;
			passed = 0;
			if (pingPong) backward = !backward;
			return true;
		}
		if (onComplete != null) onComplete();
		if (destroyOnComplete && target != null) UnityEngine.Object.Destroy(target);
		return false;
	}

	void Apply(float t)
	{
		float e = LeanTween.Ease(ease, t);
		Vector3 v = path == null ? from + (to - from) * e : LeanTween.PointOnPath(path, spline, e);
		if (orientToPath && path != null)
		{
			var ahead = LeanTween.PointOnPath(path, spline, Mathf.Min(1, e + 0.01f)) - v;
			if (ahead.sqrMagnitude > 1e-8f) target.transform.localRotation = Quaternion.LookRotation(ahead);
		}
		if (write != null) write(v);
		if (onUpdate != null) onUpdate(v.x);
	}
}

public class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static GameObject driver;

	class Driver : MonoBehaviour
	{
		void Update()
		{
			foreach (var d in tweens.ToList())
			{
				if (!tweens.Contains(d)) continue;
				if (d.target == null || d.target.destroyed) { tweens.Remove(d); continue; }
				if (!d.Update(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)) tweens.Remove(d);
			}
		}
		void OnDestroy() { tweens.Clear(); }
	}

	static LTDescr Add(GameObject target, float time, Func<Vector3> read, Action<Vector3> write, Vector3 to)
	{
		if (driver == null || driver.destroyed)
		{
			driver = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(driver);
			driver.AddComponent<Driver>();
		}
		var d = new LTDescr { target = target, time = time, read = read, write = write, to = to };
		tweens.Add(d);
		return d;
	}

	static LTDescr Axis(GameObject g, int axis, bool local, float to, float time)
	{
		var tr = g.transform;
		return Add(g, time, () => new Vector3(local ? tr.localPosition[axis] : tr.position[axis], 0, 0), v =>
		{
			var p = local ? tr.localPosition : tr.position;
			p[axis] = v.x;
			if (local) tr.localPosition = p; else tr.position = p;
		}, new Vector3(to, 0, 0));
	}

	public static LTDescr move(GameObject g, Vector3 to, float time) { var t = g.transform; return Add(g, time, () => t.position, v => t.position = v, to); }
	/// <summary>
	/// LeanTween moves a RectTransform through its anchoredPosition3D; this stub reads and writes
	/// its localPosition instead.
	/// </summary>
	public static LTDescr move(RectTransform rt, Vector3 to, float time) { return Add(rt.gameObject, time, () => rt.localPosition, v => rt.localPosition = v, to); }
	public static LTDescr moveX(GameObject g, float to, float time) { return Axis(g, 0, false, to, time); }
	public static LTDescr moveY(GameObject g, float to, float time) { return Axis(g, 1, false, to, time); }
	public static LTDescr moveZ(GameObject g, float to, float time) { return Axis(g, 2, false, to, time); }
	public static LTDescr moveLocal(GameObject g, Vector3 to, float time) { var t = g.transform; return Add(g, time, () => t.localPosition, v => t.localPosition = v, to); }
	public static LTDescr moveLocalX(GameObject g, float to, float time) { return Axis(g, 0, true, to, time); }
	public static LTDescr moveLocalY(GameObject g, float to, float time) { return Axis(g, 1, true, to, time); }

	/// <summary>Moves along the points in order, at an even speed along the whole path.</summary>
	public static LTDescr moveLocal(GameObject g, Vector3[] path, float time)
	{
		var d = moveLocal(g, path[path.Length - 1], time);
		// Once the path is set, PointOnPath joins the points with straight segments. LeanTween
		// instead reads such an array as Bézier curves, with four points to each curve, and needs
		// at least four points.
		d.path = path;
		return d;
	}

	/// <summary>Moves along a smooth curve through the inner points; the first and last points only shape its ends.</summary>
	public static LTDescr moveSplineLocal(GameObject g, Vector3[] path, float time)
	{
		var d = moveLocal(g, path, time);
		d.spline = true;
		return d;
	}

	public static LTDescr scale(GameObject g, Vector3 to, float time) { var t = g.transform; return Add(g, time, () => t.localScale, v => t.localScale = v, to); }
	public static LTDescr scale(RectTransform rt, Vector3 to, float time) { return scale(rt.gameObject, to, time); }
	public static LTDescr rotateLocal(GameObject g, Vector3 to, float time) { var t = g.transform; return Add(g, time, () => t.localEulerAngles, v => t.localEulerAngles = v, to); }

	public static LTDescr rotateZ(GameObject g, float to, float time)
	{
		var t = g.transform;
		return Add(g, time, () => new Vector3(t.localEulerAngles.z, 0, 0), v => { var e = t.localEulerAngles; t.localEulerAngles = new Vector3(e.x, e.y, v.x); }, new Vector3(to, 0, 0));
	}

	/// <summary>Fades the colour of the graphic (image, text) on the object.</summary>
	public static LTDescr color(RectTransform rt, Color to, float time)
	{
		var gr = rt.GetComponent<Graphic>();
		Color from = gr != null ? gr.color : to;
		return Add(rt.gameObject, time, () => Vector3.zero, v => { if (gr != null) gr.color = Color.Lerp(from, to, v.x); }, Vector3.one);
	}

	public static LTDescr size(RectTransform rt, Vector2 to, float time) { return Add(rt.gameObject, time, () => rt.sizeDelta, v => rt.sizeDelta = v, to); }

	/// <summary>A plain number from one value to another, handed to setOnUpdate each frame.</summary>
	public static LTDescr value(GameObject g, float from, float to, float time)
	{
		return Add(g, time, null, null, new Vector3(to, 0, 0)).setFrom(from);
	}

	public static void cancel(GameObject g) { tweens.RemoveAll(d => d.target == g); }
	public static bool isTweening(GameObject g) { return tweens.Any(d => d.target == g); }

	internal static float Ease(LeanTweenType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return t * (2 - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case LeanTweenType.easeInOutSine: return 0.5f * (1 - Mathf.Cos(Mathf.PI * t));
			case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
			case LeanTweenType.easeOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
			case LeanTweenType.easeOutElastic: return t <= 0 || t >= 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
			default: return t;
		}
	}

	/// <summary>The point a share t of the way along the path, by length.</summary>
	internal static Vector3 PointOnPath(Vector3[] pts, bool spline, float t)
	{
		if (spline && pts.Length >= 4)
		{
			int n = pts.Length - 3;
			// Each of the n inner segments gets an equal share of t whatever its length, so the
			// speed changes from one segment to the next. LeanTween's LTSpline instead spaces its
			// points for constant speed by default. Example: with 6 points and t = 0.5, n = 3 and
			// f = 1.5, so i = 1 and u = 0.5, halfway through the segment between pts[2] and
			// pts[3].
			float f = Mathf.Clamp01(t) * n;
			int i = Mathf.Min((int)f, n - 1);
			float u = f - i;
			Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
			return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
		}
		float total = 0;
		for (int i = 0; i + 1 < pts.Length; i++) total += Vector3.Distance(pts[i], pts[i + 1]);
		float left = Mathf.Clamp01(t) * total;
		for (int i = 0; i + 1 < pts.Length; i++)
		{
			float len = Vector3.Distance(pts[i], pts[i + 1]);
			if (left <= len && len > 0) return Vector3.Lerp(pts[i], pts[i + 1], left / len);
			left -= len;
		}
		return pts[pts.Length - 1];
	}
}
