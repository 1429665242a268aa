// Stand-in for 2D Toolkit (tk2d, sprite plug-in): sprite collections, sprites and the text mesh.
// Nothing is drawn; each component keeps what it would draw so the host can show it.
using UnityEngine;

/// <summary>A named set of sprites (the game's scripts only name the type).</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
}

/// <summary>Common part of tk2d sprites: which sprite and tint.</summary>
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] Color mColor = Color.white;

	public string CurrentSpriteName { get { return mSpriteName; } }
	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>Shows the sprite of that name.</summary>
	public void SetSprite(string name)
	{
		mSpriteName = name ?? string.Empty;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A text mesh: the text it would draw, its anchor and line spacing.</summary>
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string mText = string.Empty;
	[SerializeField] TextAnchor mAnchor = TextAnchor.LowerLeft;
	[SerializeField] float mLineSpacing;

	public string text { get { return mText; } set { mText = value ?? string.Empty; } }
	public TextAnchor anchor { get { return mAnchor; } set { mAnchor = value; } }
	public float LineSpacing { get { return mLineSpacing; } set { mLineSpacing = value; } }
}

/// <summary>tk2d's camera; ZoomFactor above 1 zooms in (shows less of the world).</summary>
public class tk2dCamera : MonoBehaviour
{
	[SerializeField] float mZoomFactor = 1f;

	/// <summary>Zoom, kept above zero.</summary>
	public float ZoomFactor { get { return mZoomFactor; } set { mZoomFactor = Mathf.Max(0.0001f, value); } }
}
