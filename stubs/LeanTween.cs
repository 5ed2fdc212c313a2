// Stand-in for LeanTween, the tweening library the game calls (outside code that no registry serves):
// a working replacement written from its callers. Tweens move, turn and fade transforms, canvas
// groups and UI colours over their time with an ease, and delayedCall runs code later; all of it
// advances on the host's frames (Frames.Step calls RunFrame after the behaviours' Update).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeOutSine, easeInOutSine, easeOutBounce }

/// <summary>
/// One tween or delayed call; the set* methods change it and return it, as LeanTween's LTDescr does.
/// </summary>
public class LTDescr
{
	internal enum Kind { Call, Move, MoveLocal, MoveLocalY, Rotate, RotateLocal, RotateY, RotateAroundLocal, Alpha, Color }

	internal Kind kind;
	internal GameObject gameObject;     // the object the tween belongs to (null for a delayed call)
	internal UnityEngine.Object target; // what it changes; the tween is dropped once this is destroyed
	internal Vector3 from, to;          // single values use x; RotateAroundLocal keeps its axis in from
	internal Color fromColor, toColor;
	internal float time, delay, lastAngle;
	internal double start, legStart;    // LeanTween clock at creation / at the start of the running leg
	internal int legs = 1;              // legs left to run; below 0 runs forever
	internal bool begun, reverse, alive = true;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;

	public int id { get; internal set; }

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		legStart = start + delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	/// <summary>Runs to the target and back, loops times (0 or less: forever).</summary>
	public LTDescr setLoopPingPong(int loops)
	{
		legs = loops > 0 ? loops * 2 : -1;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	internal double Due { get { return legStart + time; } }

	// Reads the starting values when the tween begins (after its delay), as LeanTween does.
	internal void Begin()
	{
		Transform t = gameObject != null ? gameObject.transform : null;
		switch (kind)
		{
			case Kind.Move: from = t.position; break;
			case Kind.MoveLocal: from = t.localPosition; break;
			case Kind.MoveLocalY: from.x = t.localPosition.y; break;
			case Kind.Rotate: from = t.eulerAngles; to = Closest(from, to); break;
			case Kind.RotateLocal: from = t.localEulerAngles; to = Closest(from, to); break;
			case Kind.RotateY: from.x = t.eulerAngles.y; to.x = Closest(from.x, to.x); break;
			case Kind.Alpha: from.x = ((CanvasGroup)target).alpha; break;
			case Kind.Color: if (target is Graphic) fromColor = ((Graphic)target).color; break;
		}
	}

	internal void Apply(float ratio)
	{
		float e = Ease(ease, ratio);
		Transform t = gameObject != null ? gameObject.transform : null;
		switch (kind)
		{
			case Kind.Move: t.position = from + (to - from) * e; break;
			case Kind.MoveLocal: t.localPosition = from + (to - from) * e; break;
			case Kind.MoveLocalY:
				Vector3 p = t.localPosition;
				p.y = from.x + (to.x - from.x) * e;
				t.localPosition = p;
				break;
			case Kind.Rotate: t.eulerAngles = from + (to - from) * e; break;
			case Kind.RotateLocal: t.localEulerAngles = from + (to - from) * e; break;
			case Kind.RotateY:
				Vector3 a = t.eulerAngles;
				a.y = from.x + (to.x - from.x) * e;
				t.eulerAngles = a;
				break;
			case Kind.RotateAroundLocal:
				float angle = to.x * e;
				t.localRotation = t.localRotation * Quaternion.AngleAxis(angle - lastAngle, from);
				lastAngle = angle;
				break;
			case Kind.Alpha: ((CanvasGroup)target).alpha = from.x + (to.x - from.x) * e; break;
			case Kind.Color:
				if (target is Graphic)
				{
					Color c0 = fromColor, c1 = toColor;
					((Graphic)target).color = new Color(c0.r + (c1.r - c0.r) * e, c0.g + (c1.g - c0.g) * e, c0.b + (c1.b - c0.b) * e, c0.a + (c1.a - c0.a) * e);
				}
				break;
		}
	}

	// The target angle the short way round from the start, so a turn never goes the long way.
	static float Closest(float from, float to)
	{
		float d = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + d;
	}

	static Vector3 Closest(Vector3 from, Vector3 to)
	{
		return new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
	}

	static float Ease(LeanTweenType ease, float r)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutSine: return (float)Math.Sin(r * Math.PI / 2);
			case LeanTweenType.easeInOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * r) - 1));
			case LeanTweenType.easeOutBounce:
				if (r < 1 / 2.75f) return 7.5625f * r * r;
				if (r < 2 / 2.75f) { r -= 1.5f / 2.75f; return 7.5625f * r * r + 0.75f; }
				if (r < 2.5f / 2.75f) { r -= 2.25f / 2.75f; return 7.5625f * r * r + 0.9375f; }
				r -= 2.625f / 2.75f;
				return 7.5625f * r * r + 0.984375f;
			default: return r;
		}
	}
}

public static class LeanTween
{
	const double Eps = 1e-5;
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static double now;
	static int lastId;

	static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, UnityEngine.Object target, float time)
	{
		LTDescr d = new LTDescr { kind = kind, gameObject = gameObject, target = target, time = time, start = now, legStart = now, id = ++lastId };
		tweens.Add(d);
		return d;
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, Vector3 to, float time)
	{
		LTDescr d = Add(kind, gameObject, gameObject, time);
		d.to = to;
		return d;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.Move, gameObject, to, time); }

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.MoveLocal, gameObject, to, time); }

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, gameObject, new Vector3(to, 0, 0), time); }

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.Rotate, gameObject, to, time); }

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.RotateLocal, gameObject, to, time); }

	public static LTDescr rotateY(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.RotateY, gameObject, new Vector3(to, 0, 0), time); }

	/// <summary>Turns the object by add degrees about its own axis over the time.</summary>
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		LTDescr d = Add(LTDescr.Kind.RotateAroundLocal, gameObject, new Vector3(add, 0, 0), time);
		d.from = axis;
		return d;
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		LTDescr d = Add(LTDescr.Kind.Alpha, canvasGroup.gameObject, canvasGroup, time);
		d.to = new Vector3(to, 0, 0);
		return d;
	}

	/// <summary>Tweens the colour of the UI graphic (Image or Text) on the rect transform's object.</summary>
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		Graphic graphic = rectTrans.GetComponent<Graphic>();
		LTDescr d = Add(LTDescr.Kind.Color, rectTrans.gameObject, graphic != null ? (UnityEngine.Object)graphic : rectTrans, time);
		d.toColor = to;
		return d;
	}

	/// <summary>Calls back once delayTime seconds of frames have passed.</summary>
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		LTDescr d = Add(LTDescr.Kind.Call, null, null, delayTime);
		d.onComplete = callback;
		return d;
	}

	public static bool isTweening(GameObject gameObject)
	{
		if (gameObject == null) return false;
		foreach (LTDescr d in tweens)
			if ((object)d.gameObject == gameObject) return true;
		return false;
	}

	public static bool isTweening(int uniqueId)
	{
		foreach (LTDescr d in tweens)
			if (d.id == uniqueId) return true;
		return false;
	}

	/// <summary>Drops every tween of the object without calling back.</summary>
	public static void cancel(GameObject gameObject)
	{
		if ((object)gameObject == null) return;
		foreach (LTDescr d in tweens.ToArray())
			if ((object)d.gameObject == gameObject) Remove(d);
	}

	public static void cancel(int uniqueId)
	{
		foreach (LTDescr d in tweens.ToArray())
			if (d.id == uniqueId) Remove(d);
	}

	static void Remove(LTDescr d)
	{
		d.alive = false;
		tweens.Remove(d);
	}

	/// <summary>
	/// Advances every tween by dt. Those that end are handled in the order they fall due; a tween added
	/// by a callback starts on the next frame, one cancelled by a callback is skipped.
	/// </summary>
	internal static void RunFrame(float dt)
	{
		now += dt;
		List<LTDescr> batch = new List<LTDescr>(tweens);
		batch.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.id.CompareTo(b.id));
		foreach (LTDescr d in batch)
		{
			if (!d.alive) continue;
			if (d.kind != LTDescr.Kind.Call && (d.target == null || d.gameObject == null)) { Remove(d); continue; }
			if (now + Eps < d.legStart) continue;
			if (!d.begun) { d.Begin(); d.begun = true; }
			bool done = now + Eps >= d.Due;
			while (done && d.legs != 1 && d.time > 0)
			{
				if (d.legs > 1) d.legs--;
				d.legStart += d.time;
				d.reverse = !d.reverse;
				done = now + Eps >= d.Due;
			}
			float ratio = done || d.time <= 0 ? 1f : (float)Math.Clamp((now - d.legStart) / d.time, 0, 1);
			d.Apply(d.reverse ? 1f - ratio : ratio);
			if (done)
			{
				Remove(d);
				if (d.onComplete != null) d.onComplete();
			}
		}
	}

	/// <summary>Drops every tween and call (Frames.Reset).</summary>
	internal static void ResetAll()
	{
		foreach (LTDescr d in tweens) d.alive = false;
		tweens.Clear();
		now = 0;
	}
}
