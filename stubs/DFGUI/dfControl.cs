// Stand-in for Daikon Forge GUI (DFGUI): the dfControl base of every control and the
// dfAnchorStyle flags. Not the library: a control only keeps its state (visibility, opacity,
// size, position, anchor, interactivity, colour, z-index); nothing is laid out or drawn.
using System;
using UnityEngine;

[Flags]
public enum dfAnchorStyle
{
	None = 0,
	Top = 1,
	Bottom = 2,
	Left = 4,
	Right = 8,
	CenterHorizontal = 16,
	CenterVertical = 32
}

public class dfControl : MonoBehaviour
{
	// State lives in serialized fields so Instantiate copies it.
	[SerializeField] bool isVisible = true;
	[SerializeField] float opacity = 1f;
	[SerializeField] Vector2 size;
	[SerializeField] Vector3 relativePosition;
	[SerializeField] dfAnchorStyle anchor = dfAnchorStyle.Top | dfAnchorStyle.Left;
	[SerializeField] bool isInteractive = true;
	[SerializeField] Color color = Color.white;
	public int zindex;

	/// <summary>True only when this control and every dfControl above it are visible and the object is active.</summary>
	public bool IsVisible
	{
		get
		{
			if (!isVisible || !gameObject.activeInHierarchy) return false;
			for (Transform p = transform.parent; p != null; p = p.parent)
			{
				dfControl c = p.GetComponent<dfControl>();
				if (c != null && !c.isVisible) return false;
			}
			return true;
		}
		set { isVisible = value; }
	}

	public void Show() { isVisible = true; }
	public void Hide() { isVisible = false; }

	public float Opacity
	{
		get { return opacity; }
		set { opacity = Math.Max(0f, Math.Min(1f, value)); }
	}

	public Vector2 Size { get { return size; } set { size = value; } }
	public float Width { get { return size.x; } set { size = new Vector2(value, size.y); } }
	public float Height { get { return size.y; } }

	/// <summary>Offset from the parent's top left corner, y growing downward.</summary>
	public Vector3 RelativePosition { get { return relativePosition; } set { relativePosition = value; } }

	/// <summary>The same offset with y growing upward (downward offsets are negative).</summary>
	public Vector3 Position
	{
		get { return new Vector3(relativePosition.x, -relativePosition.y, relativePosition.z); }
		set { relativePosition = new Vector3(value.x, -value.y, value.z); }
	}

	public dfAnchorStyle Anchor { get { return anchor; } set { anchor = value; } }
	public bool IsInteractive { get { return isInteractive; } set { isInteractive = value; } }
	public Color Color { get { return color; } set { color = value; } }
}
