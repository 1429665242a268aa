// Stand-in for NGUI (UI plug-in): the widget components the game reads and writes
// (UIWidget, UILabel, UISprite, UIPanel). They hold what a renderer would draw; the host prints it.
using UnityEngine;

/// <summary>Base of every drawn NGUI element: a tint and a draw order.</summary>
public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;

	/// <summary>Tint of the widget; white draws it as authored.</summary>
	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>Draw order inside its panel; higher draws on top.</summary>
	public int depth { get { return mDepth; } set { mDepth = value; } }
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;

	/// <summary>The shown text; null is stored as an empty string, as NGUI does.</summary>
	public string text { get { return mText; } set { mText = value ?? string.Empty; } }
}

/// <summary>An atlas sprite widget, optionally drawn partly (progress bars).</summary>
public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? string.Empty; } }

	/// <summary>Drawn part of the sprite, kept within 0..1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

/// <summary>Groups widgets into one draw batch; panels of higher depth draw on top.</summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] int mDepth;

	public int depth { get { return mDepth; } set { mDepth = value; } }
}
