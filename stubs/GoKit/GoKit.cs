// Stand-in for the GoKit tween library: Go.to, GoTween, GoTweenChain and their configs, with
// the tween properties, ease and loop types the scripts use. Not the library: each tween moves
// its properties from the values found at its start to the configured end values over its
// duration (QuadInOut eased, otherwise linear), honouring iterations and ping-pong; a chain plays
// its tweens and delays in turn. Running tweens are advanced with Time.deltaTime by a hidden
// MonoBehaviour kept across scene loads; a tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GoEaseType { Linear, QuadInOut }

public enum GoLoopType { RestartFromBeginning, PingPong }

public static class Go
{
	static GoDriver driver;
	static readonly List<GoTweenBase> running = new List<GoTweenBase>();

	/// <summary>Creates a tween of target's properties to the config's end values and plays it.</summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		tween.play();
		return tween;
	}

	internal static void add(GoTweenBase tween)
	{
		if (driver == null)
		{
			GameObject go = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<GoDriver>();
		}
		if (!running.Contains(tween)) running.Add(tween);
	}

	internal static void update(float deltaTime)
	{
		foreach (GoTweenBase tween in running.ToArray())
		{
			if (tween.targetDestroyed()) { running.Remove(tween); continue; }
			if (tween.complete) continue;
			tween.complete = tween.step(deltaTime);
			if (tween.complete && tween.autoRemoveOnComplete) running.Remove(tween);
		}
	}
}

/// <summary>The hidden object that advances the running tweens every frame.</summary>
class GoDriver : MonoBehaviour
{
	void Update() { Go.update(Time.deltaTime); }
}

public abstract class GoTweenBase
{
	public bool autoRemoveOnComplete = true;
	internal bool complete;

	public void play() { Go.add(this); }

	/// <summary>Advances by deltaTime; true once finished.</summary>
	internal abstract bool step(float deltaTime);
	internal abstract bool targetDestroyed();
}

public class GoTween : GoTweenBase
{
	readonly object target;
	readonly float duration;
	readonly GoTweenConfig config;
	object[] startValues;
	float elapsed;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	internal override bool step(float deltaTime)
	{
		if (startValues == null) startValues = config.properties.Select(p => p.read(target)).ToArray();
		elapsed += deltaTime;
		float cycles = elapsed / Math.Max(duration, 0.0001f);
		bool done = config.iterations >= 0 && cycles >= config.iterations;
		int cycle = done ? Math.Max(config.iterations, 1) - 1 : (int)cycles;
		float t = done ? 1f : cycles - cycle;
		if (config.loopType == GoLoopType.PingPong && cycle % 2 == 1) t = 1f - t;
		if (config.easeType == GoEaseType.QuadInOut) t = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		for (int i = 0; i < startValues.Length; i++) config.properties[i].write(target, startValues[i], t);
		return done;
	}

	internal override bool targetDestroyed() { return target is UnityEngine.Object o && o == null; }

	internal void reset()
	{
		elapsed = 0f;
		startValues = null;
	}
}

public class GoTweenChain : GoTweenBase
{
	readonly GoTweenCollectionConfig config;
	readonly List<object> items = new List<object>();	// a GoTween or a delay in seconds
	int index, iteration;
	float waited;

	public GoTweenChain(GoTweenCollectionConfig config) { this.config = config; }

	public GoTweenChain append(GoTween tween) { items.Add(tween); return this; }
	public GoTweenChain appendDelay(float delay) { items.Add(delay); return this; }

	internal override bool step(float deltaTime)
	{
		if (index < items.Count)
		{
			if (items[index] is GoTween tween) { if (tween.step(deltaTime)) index++; }
			else if ((waited += deltaTime) >= (float)items[index]) { waited = 0f; index++; }
		}
		if (index < items.Count) return false;
		iteration++;
		if (config.iterations >= 0 && iteration >= config.iterations) return true;
		index = 0;
		foreach (GoTween tween in items.OfType<GoTween>()) tween.reset();
		return false;
	}

	internal override bool targetDestroyed() { return items.OfType<GoTween>().Any(t => t.targetDestroyed()); }
}

public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;

	/// <summary>Tweens the colour of the target's renderer material (the main "_Color").</summary>
	public GoTweenConfig materialColor(Color endValue, string propertyName, bool isRelative)
	{
		properties.Add(new MaterialColorProperty { end = endValue, relative = isRelative });
		return this;
	}

	/// <summary>Tweens a float property or field of the target, found by name.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative)
	{
		properties.Add(new FloatProperty { name = propertyName, end = endValue, relative = isRelative });
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }

	/// <summary>-1 repeats forever; with PingPong every other iteration runs backward.</summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}
}

public class GoTweenCollectionConfig
{
	internal int iterations = 1;

	public GoTweenCollectionConfig setIterations(int iterations) { this.iterations = iterations; return this; }
}

abstract class GoTweenProperty
{
	public bool relative;

	/// <summary>The target's current value, or null when the target has no such property.</summary>
	public abstract object read(object target);
	public abstract void write(object target, object start, float t);
}

class MaterialColorProperty : GoTweenProperty
{
	public Color end;

	static Material material(object target)
	{
		if (target is Material m) return m;
		Renderer r = target is Component c ? c.renderer : (target as GameObject)?.renderer;
		return r != null ? r.material : null;
	}

	public override object read(object target)
	{
		Material m = material(target);
		return m != null ? (object)m.color : null;
	}

	public override void write(object target, object start, float t)
	{
		Material m = material(target);
		if (m == null || start == null) return;
		Color from = (Color)start;
		Color to = relative ? new Color(from.r + end.r, from.g + end.g, from.b + end.b, from.a + end.a) : end;
		m.color = Color.Lerp(from, to, t);
	}
}

class FloatProperty : GoTweenProperty
{
	public string name;
	public float end;

	public override object read(object target)
	{
		object value = target.GetType().GetProperty(name)?.GetValue(target) ?? target.GetType().GetField(name)?.GetValue(target);
		return value is float ? value : null;
	}

	public override void write(object target, object start, float t)
	{
		if (start == null) return;
		float from = (float)start, value = from + ((relative ? from + end : end) - from) * t;
		if (target.GetType().GetProperty(name) is var p && p != null) p.SetValue(target, value);
		else target.GetType().GetField(name)?.SetValue(target, value);
	}
}
