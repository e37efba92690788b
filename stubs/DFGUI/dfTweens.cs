// Stand-in for Daikon Forge GUI (DFGUI): the Vector2/Vector3 tween components and the sprite
// animation. A tween moves one member of its target from StartValue to EndValue over Length
// seconds after StartDelay, advanced each Update by Time.deltaTime (linear, played once).
// The target is Target's member named MemberName; with no Target set it is the dfControl on the
// same object, and the member defaults to "Position".
using System;
using System.Reflection;
using UnityEngine;

public abstract class dfTweenBase : MonoBehaviour
{
	public string TweenName = "";
	public Component Target;
	public string MemberName = "Position";
	public float StartDelay;
	public float Length = 1f;

	bool playing;
	float elapsed;

	public void Play()
	{
		playing = true;
		elapsed = 0f;
	}

	protected abstract object ValueAt(float t);

	void Update()
	{
		if (!playing) return;
		elapsed += Time.deltaTime;
		if (elapsed < StartDelay) return;
		float t = Length > 0f ? (elapsed - StartDelay) / Length : 1f;
		if (t >= 1f) { t = 1f; playing = false; }
		Apply(ValueAt(t));
	}

	void Apply(object value)
	{
		object target = Target != null ? Target : GetComponent<dfControl>();
		if (target == null) return;
		Type type = target.GetType();
		PropertyInfo p = type.GetProperty(MemberName);
		if (p != null) { p.SetValue(target, Fit(value, p.PropertyType)); return; }
		FieldInfo f = type.GetField(MemberName);
		if (f != null) f.SetValue(target, Fit(value, f.FieldType));
	}

	static object Fit(object value, Type type)
	{
		if (type == typeof(Vector3) && value is Vector2 v2) return new Vector3(v2.x, v2.y, 0f);
		if (type == typeof(Vector2) && value is Vector3 v3) return new Vector2(v3.x, v3.y);
		return value;
	}
}

public class dfTweenVector2 : dfTweenBase
{
	public Vector2 StartValue;
	public Vector2 EndValue;

	protected override object ValueAt(float t) { return StartValue + (EndValue - StartValue) * t; }
}

public class dfTweenVector3 : dfTweenBase
{
	public Vector3 StartValue;
	public Vector3 EndValue;

	protected override object ValueAt(float t) { return StartValue + (EndValue - StartValue) * t; }
}

/// <summary>
/// Steps Target's SpriteName through Frames over Length seconds: PlayForward runs from the
/// current frame to the last, PlayReverse back to the first. With no Target set it animates the
/// dfSprite on the same object.
/// </summary>
public class dfSpriteAnimation : MonoBehaviour
{
	public dfSprite Target;
	public string[] Frames = new string[0];
	public float Length = 1f;

	float position;
	int direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }

	void Update()
	{
		if (direction == 0 || Frames.Length == 0) return;
		position += direction * (Length > 0f ? Time.deltaTime / Length : 1f);
		if (position >= 1f || position <= 0f) { position = Math.Max(0f, Math.Min(1f, position)); direction = 0; }
		dfSprite sprite = Target != null ? Target : GetComponent<dfSprite>();
		if (sprite != null) sprite.SpriteName = Frames[(int)Math.Round(position * (Frames.Length - 1))];
	}
}
