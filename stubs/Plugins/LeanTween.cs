// Stand-in for the LeanTween plug-in (only the scale tweens the progress views call): tweens of an
// object's local scale, advanced each frame by a hidden driver object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutElastic, easeOutBack }

public class LTDescr
{
	internal Transform trans;
	internal Vector3 from, to;
	internal float time, passed;
	internal int loopCount;
	internal bool pingPong;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType pEase) { ease = pEase; return this; }
	public LTDescr setOnComplete(Action pOnComplete) { onComplete = pOnComplete; return this; }
	/// <summary>How many runs the tween makes; below 0 without end.</summary>
	public LTDescr setRepeat(int pRepeat) { loopCount = pRepeat; return this; }
	/// <summary>Each run goes back the way the last came; without a repeat count, without end.</summary>
	public LTDescr setLoopPingPong() { pingPong = true; if (loopCount == 0) loopCount = -1; return this; }
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween driver;

	public static LTDescr scale(GameObject pObject, Vector3 pTo, float pTime) { return Add(pObject.transform, pTo, pTime); }
	public static LTDescr scale(RectTransform pTrans, Vector3 pTo, float pTime) { return Add(pTrans, pTo, pTime); }

	static LTDescr Add(Transform pTrans, Vector3 pTo, float pTime)
	{
		if (driver == null)
		{
			tweens.Clear();
			var g = new GameObject("LeanTween");
			DontDestroyOnLoad(g);
			driver = g.AddComponent<LeanTween>();
		}
		var d = new LTDescr { trans = pTrans, from = pTrans.localScale, to = pTo, time = pTime };
		tweens.Add(d);
		return d;
	}

	static float Ease(LeanTweenType pEase, float t)
	{
		switch (pEase)
		{
			case LeanTweenType.easeOutBack:
				t -= 1f;
				return t * t * (2.70158f * t + 1.70158f) + 1f;
			case LeanTweenType.easeOutElastic:
				return t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
			default:
				return t;
		}
	}

	void Update()
	{
		foreach (var d in tweens.ToList())
		{
			if (d.trans == null) { tweens.Remove(d); continue; }
			d.passed += Time.deltaTime;
			float k = d.time > 0f ? Mathf.Min(1f, d.passed / d.time) : 1f;
			d.trans.localScale = Vector3.LerpUnclamped(d.from, d.to, Ease(d.ease, k));
			if (k < 1f) continue;
			if (d.loopCount < 0 || d.loopCount > 1)
			{
				if (d.loopCount > 1) d.loopCount--;
				d.passed = 0f;
				if (d.pingPong) { var tFrom = d.from; d.from = d.to; d.to = tFrom; }
				continue;
			}
			tweens.Remove(d);
			if (d.onComplete != null) d.onComplete();
		}
	}
}
