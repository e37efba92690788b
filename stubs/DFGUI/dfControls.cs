// Stand-in for Daikon Forge GUI (DFGUI): the controls the scripts use (panel, label, button,
// sprite, texture sprite, rich text label with its link click event) and the rich text link tag.
// Each keeps the values set on it; the text of a label, button or rich text label is read through
// its Text property.
using UnityEngine;

public class dfPanel : dfControl
{
	[SerializeField] string backgroundSprite = "";

	public string BackgroundSprite { get { return backgroundSprite; } set { backgroundSprite = value; } }
}

public class dfLabel : dfControl
{
	[SerializeField] string text = "";
	[SerializeField] Color disabledColor = Color.white;
	[SerializeField] RectOffset padding = new RectOffset(0, 0, 0, 0);

	public string Text { get { return text; } set { text = value; } }
	public Color DisabledColor { get { return disabledColor; } set { disabledColor = value; } }
	public RectOffset Padding { get { return padding; } set { padding = value; } }
}

public class dfButton : dfControl
{
	[SerializeField] string text = "";
	[SerializeField] string backgroundSprite = "";
	[SerializeField] string focusSprite = "";
	[SerializeField] string hoverSprite = "";
	[SerializeField] string pressedSprite = "";
	[SerializeField] string disabledSprite = "";

	public string Text { get { return text; } set { text = value; } }
	public string BackgroundSprite { get { return backgroundSprite; } set { backgroundSprite = value; } }
	public string FocusSprite { get { return focusSprite; } set { focusSprite = value; } }
	public string HoverSprite { get { return hoverSprite; } set { hoverSprite = value; } }
	public string PressedSprite { get { return pressedSprite; } set { pressedSprite = value; } }
	public string DisabledSprite { get { return disabledSprite; } set { disabledSprite = value; } }
}

public class dfSprite : dfControl
{
	[SerializeField] string spriteName = "";

	public string SpriteName { get { return spriteName; } set { spriteName = value; } }
}

public class dfTextureSprite : dfControl
{
	[SerializeField] Texture texture;

	public Texture Texture { get { return texture; } set { texture = value; } }
}

public delegate void LinkClickEventHandler(dfRichTextLabel sender, dfMarkupTagAnchor tag);

public class dfRichTextLabel : dfControl
{
	[SerializeField] string text = "";

	public string Text { get { return text; } set { text = value; } }

	/// <summary>Raised when a link of the text is clicked.</summary>
	public event LinkClickEventHandler LinkClicked;

	/// <summary>A click on the text's link to href (the host's one-argument message); nothing when the text has no such link.</summary>
	public void ClickLink(string href)
	{
		if (LinkClicked != null && text.Contains("href=\"" + href + "\"")) LinkClicked(this, new dfMarkupTagAnchor(href));
	}
}

/// <summary>An &lt;a href="..."&gt; tag of a rich text label, as handed to a link click handler.</summary>
public class dfMarkupTagAnchor
{
	public dfMarkupTagAnchor(string href) { HRef = href; }

	public string HRef { get; private set; }
}
