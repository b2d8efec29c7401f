// Stand-in for the LeanTween tweening library. It is a stand-in because the real library can't be
// had here. Called members only. Tweens really run over their time in the frame loop, driven by a
// hidden "~LeanTween" object, and fire onComplete at their end; a time of 0 completes on the next
// frame. Values are state only (alpha/color on the object's Graphic or Renderer material).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInOutQuad
}

public class LTDescr
{
	internal enum Kind { Alpha, Color, MoveY, RotateY, Scale }

	internal GameObject target;
	internal Kind kind;
	internal float time;
	internal float passed;
	internal float createdAt;
	internal bool started;
	internal bool done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;
	// from/to: x of the vectors for one-value tweens, xyz for scale, rgba (as a Color) for color.
	internal Vector3 from, to;
	internal Color fromColor, toColor;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static Runner runner;

	// A new run in the same process (StandIn.Engine.Reset) starts with no tweens and a new runner.
	static LeanTween()
	{
		UnityEngine.Object.staticCaches.Add(() => {
			tweens.Clear();
			runner = null;
		});
	}

	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Alpha, time);
		d.to = new Vector3(to, 0, 0);
		return d;
	}

	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Color, time);
		d.toColor = to;
		return d;
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.MoveY, time);
		d.to = new Vector3(to, 0, 0);
		return d;
	}

	public static LTDescr rotateY(GameObject gameObject, float to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.RotateY, time);
		d.to = new Vector3(to, 0, 0);
		return d;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Scale, time);
		d.to = to;
		return d;
	}

	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr d in tweens) {
			if (!d.done && d.target == gameObject)
				return true;
		}
		return false;
	}

	// Removes the object's tweens where they stand, without firing their onComplete.
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr d in tweens) {
			if (d.target == gameObject)
				d.done = true;
		}
		tweens.RemoveAll(d => d.done);
	}

	static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, float time)
	{
		EnsureRunner();
		LTDescr d = new LTDescr();
		d.target = gameObject;
		d.kind = kind;
		d.time = time;
		d.createdAt = Time.time;
		tweens.Add(d);
		return d;
	}

	static void EnsureRunner()
	{
		if (runner != null)
			return;
		GameObject go = new GameObject("~LeanTween");
		UnityEngine.Object.DontDestroyOnLoad(go);
		runner = go.AddComponent<Runner>();
	}

	// Advances every tween by one frame, in the order they were made. A tween made in this frame
	// waits for the next one.
	internal static void Step(float deltaTime)
	{
		float now = Time.time;
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done || d.createdAt >= now)
				continue;
			if (d.target == null) {
				d.done = true;
				continue;
			}
			if (!d.started) {
				d.started = true;
				Begin(d);
			} else {
				d.passed += deltaTime;
			}
			float t = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
			Apply(d, Ease(d.ease, t));
			if (t >= 1f) {
				d.done = true;
				tweens.Remove(d);
				if (d.onComplete != null) {
					try {
						d.onComplete();
					} catch (Exception e) {
						Debug.Log("LeanTween onComplete failed: " + e);
					}
				}
			}
		}
		tweens.RemoveAll(d => d.done);
	}

	// Takes the start value when the tween starts (so an earlier tween on the same object has had
	// its say) and counts the first frame.
	static void Begin(LTDescr d)
	{
		Transform tr = d.target.transform;
		switch (d.kind) {
		case LTDescr.Kind.Alpha:
			d.from = new Vector3(GetColor(d.target).a, 0, 0);
			break;
		case LTDescr.Kind.Color:
			d.fromColor = GetColor(d.target);
			break;
		case LTDescr.Kind.MoveY:
			d.from = new Vector3(tr.position.y, 0, 0);
			break;
		case LTDescr.Kind.RotateY:
			d.from = new Vector3(tr.localEulerAngles.y, 0, 0);
			break;
		case LTDescr.Kind.Scale:
			d.from = tr.localScale;
			break;
		}
		d.passed = Time.deltaTime;
	}

	static void Apply(LTDescr d, float k)
	{
		Transform tr = d.target.transform;
		switch (d.kind) {
		case LTDescr.Kind.Alpha: {
			Color c = GetColor(d.target);
			c.a = Lerp(d.from.x, d.to.x, k);
			SetColor(d.target, c);
			break;
		}
		case LTDescr.Kind.Color:
			SetColor(d.target, new Color(
				Lerp(d.fromColor.r, d.toColor.r, k),
				Lerp(d.fromColor.g, d.toColor.g, k),
				Lerp(d.fromColor.b, d.toColor.b, k),
				Lerp(d.fromColor.a, d.toColor.a, k)));
			break;
		case LTDescr.Kind.MoveY: {
			Vector3 p = tr.position;
			p.y = Lerp(d.from.x, d.to.x, k);
			tr.position = p;
			break;
		}
		case LTDescr.Kind.RotateY: {
			Vector3 e = tr.localEulerAngles;
			e.y = Lerp(d.from.x, d.to.x, k);
			tr.localEulerAngles = e;
			break;
		}
		case LTDescr.Kind.Scale:
			tr.localScale = new Vector3(
				Lerp(d.from.x, d.to.x, k),
				Lerp(d.from.y, d.to.y, k),
				Lerp(d.from.z, d.to.z, k));
			break;
		}
	}

	static float Lerp(float a, float b, float k)
	{
		return a + (b - a) * k;
	}

	static float Ease(LeanTweenType type, float t)
	{
		switch (type) {
		case LeanTweenType.easeOutQuad: return t * (2f - t);
		case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		default: return t;
		}
	}

	// The colour the object shows: its UI Graphic's colour, else its Renderer's material colour.
	static Color GetColor(GameObject go)
	{
		Graphic g = go.GetComponent<Graphic>();
		if (g != null)
			return g.color;
		Renderer r = go.GetComponent<Renderer>();
		if (r != null && r.material != null)
			return r.material.color;
		return Color.white;
	}

	static void SetColor(GameObject go, Color c)
	{
		Graphic g = go.GetComponent<Graphic>();
		if (g != null) {
			g.color = c;
			return;
		}
		Renderer r = go.GetComponent<Renderer>();
		if (r != null && r.material != null)
			r.material.color = c;
	}

	// The hidden object that runs the tweens each frame.
	public class Runner : MonoBehaviour
	{
		void Update()
		{
			LeanTween.Step(Time.deltaTime);
		}
	}
}
