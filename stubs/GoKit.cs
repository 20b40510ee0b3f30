// Replaces the GoKit tween library: a small working replacement written from its callers in src/,
// with only the members that they call. Tweens advance on each frame of the engine stand-in, on
// scaled time or, with TimeScaleIndependentUpdate, on unscaled time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, SineIn, BackIn, BackOut, BackInOut, ExpoIn, ExpoOut, BounceOut }

public enum GoUpdateType { Update, TimeScaleIndependentUpdate }

public enum GoLoopType { RestartFromBeginning, PingPong }

/// <summary>A path through its nodes, travelled at an even speed.</summary>
public class GoSpline
{
	readonly Vector3[] nodes;

	public GoSpline(Vector3[] nodes) { this.nodes = nodes; }

	/// <summary>
	/// Unlike GoKit, where a spline through more than two nodes curves, this path runs in straight
	/// lines between nodes. t is clamped to 0..1 and spread by length, so for nodes (0,0,0),
	/// (1,0,0) and (3,0,0), t = 0.5 lands at (1.5,0,0).
	/// </summary>
	internal Vector3 PointAt(float t)
	{
		float total = 0;
		for (int i = 1; i < nodes.Length; i++)
			total += Vector3.Distance(nodes[i - 1], nodes[i]);
		float left = Math.Clamp(t, 0f, 1f) * total;
		for (int i = 1; i < nodes.Length; i++)
		{
			float segment = Vector3.Distance(nodes[i - 1], nodes[i]);
			if (left <= segment || i == nodes.Length - 1)
				return Vector3.LerpUnclamped(nodes[i - 1], nodes[i], segment > 0 ? Math.Min(1f, left / segment) : 1f);
			left -= segment;
		}
		return nodes[0];
	}
}

public class GoTweenConfig
{
	/// <summary>Each property reads its start from the target when the tween starts and gives back its setter.</summary>
	internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
	internal GoEaseType easeType;
	internal GoUpdateType updateType;
	internal int iterations = 1;
	internal GoLoopType loopType;

	public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Vector3Property(t => t.localScale, (t, v) => t.localScale = v, endValue, isRelative);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Vector3Property(t => t.localPosition, (t, v) => t.localPosition = v, endValue, isRelative);
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return Vector3Property(t => t.position, (t, v) => t.position = v, endValue, isRelative);
	}

	public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
	{
		return Vector3Property(t => ((RectTransform)t).anchoredPosition, (t, v) => ((RectTransform)t).anchoredPosition = v, endValue, isRelative);
	}

	public GoTweenConfig sizeDelta(Vector2 endValue, bool isRelative = false)
	{
		return Vector3Property(t => ((RectTransform)t).sizeDelta, (t, v) => ((RectTransform)t).sizeDelta = v, endValue, isRelative);
	}

	/// <summary>Euler angles; each angle turns the short way from where it starts.</summary>
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(target =>
		{
			Transform t = (Transform)target;
			Vector3 start = t.localRotation.eulerAngles;
			Vector3 end = isRelative ? start + endValue : endValue;
			start = new Vector3(Near(start.x, end.x), Near(start.y, end.y), Near(start.z, end.z));
			return f => t.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(start, end, f));
		});
		return this;
	}

	public GoTweenConfig positionPath(GoSpline path, bool isRelative = false)
	{
		// isRelative is ignored here, unlike GoKit, which offsets the path by the target's
		// starting position: the target always moves along the path's own world points.
		properties.Add(target => f => ((Transform)target).position = path.PointAt(f));
		return this;
	}

	/// <summary>A public float property of the target.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		properties.Add(target =>
		{
			PropertyInfo p = target.GetType().GetProperty(propertyName);
			float start = (float)p.GetValue(target);
			float end = isRelative ? start + endValue : endValue;
			return f => p.SetValue(target, start + (end - start) * f);
		});
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		this.updateType = updateType;
		return this;
	}

	/// <summary>-1 runs forever.</summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	GoTweenConfig Vector3Property(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 endValue, bool isRelative)
	{
		properties.Add(target =>
		{
			Transform t = (Transform)target;
			Vector3 start = get(t), end = isRelative ? start + endValue : endValue;
			return f => set(t, Vector3.LerpUnclamped(start, end, f));
		});
		return this;
	}

	static float Near(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f)
			d -= 360f;
		else if (d < -180f)
			d += 360f;
		return to - d;
	}
}

public class GoTween
{
	readonly float duration;
	readonly Action<float>[] setters;
	readonly int iterations;
	readonly GoLoopType loopType;
	readonly bool unscaled;
	float elapsed;
	Action<GoTween> onComplete;
	internal bool finished;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		easeType = config.easeType;
		iterations = config.iterations;
		loopType = config.loopType;
		unscaled = config.updateType == GoUpdateType.TimeScaleIndependentUpdate;
		setters = config.properties.ConvertAll(p => p(target)).ToArray();
	}

	public object target { get; private set; }

	public GoEaseType easeType { get; set; }

	/// <summary>Stops the tween where it is.</summary>
	public void destroy() { finished = true; }

	/// <summary>Called once, when the tween ends.</summary>
	public void setOnCompleteHandler(Action<GoTween> onComplete) { this.onComplete = onComplete; }

	internal void Advance()
	{
		if (target is UnityEngine.Object o && o == null)
		{
			finished = true;
			return;
		}
		elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		bool done = iterations > 0 && elapsed >= duration * iterations;
		int iteration = done ? iterations - 1 : (duration > 0 ? (int)(elapsed / duration) : 0);
		float t = done || duration <= 0 ? 1f : elapsed / duration - iteration;
		if (loopType == GoLoopType.PingPong && iteration % 2 == 1)
			t = 1f - t;
		float eased = Ease(easeType, t);
		foreach (Action<float> set in setters)
			set(eased);
		if (done)
		{
			finished = true;
			onComplete?.Invoke(this);
		}
	}

	static float Ease(GoEaseType type, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (type)
		{
		case GoEaseType.SineIn:
			return 1f - (float)Math.Cos(t * Math.PI / 2);
		case GoEaseType.BackIn:
			return t * t * ((s + 1) * t - s);
		case GoEaseType.BackOut:
			t -= 1;
			return t * t * ((s + 1) * t + s) + 1;
		case GoEaseType.BackInOut:
			t *= 2;
			if (t < 1)
				return t * t * ((s2 + 1) * t - s2) / 2;
			t -= 2;
			return (t * t * ((s2 + 1) * t + s2) + 2) / 2;
		case GoEaseType.ExpoIn:
			return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
		case GoEaseType.ExpoOut:
			return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
		case GoEaseType.BounceOut:
			if (t < 1 / 2.75f)
				return 7.5625f * t * t;
			if (t < 2 / 2.75f)
				return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f)
				return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		default:
			return t;
		}
	}
}

/// <summary>Starts tweens; a runner object, made on first use, advances them every frame.</summary>
public static class Go
{
	static List<GoTween> tweens = new List<GoTween>();
	static GameObject runner;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (runner == null)
		{
			runner = new GameObject("GoKit");
			runner.AddComponent<GoRunner>();
		}
		GoTween tween = new GoTween(target, duration, config);
		tweens.Add(tween);
		return tween;
	}

	internal static void Tick()
	{
		foreach (GoTween tween in tweens.ToArray())
			if (!tween.finished)
				tween.Advance();
		tweens.RemoveAll(t => t.finished);
	}

	class GoRunner : MonoBehaviour
	{
		void Update() { Tick(); }
	}
}

public static class GoKitTweenExtensions
{
	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween rotationTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localRotation(endValue, isRelative));
	}
}
