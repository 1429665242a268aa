// Stand-in for 2D Toolkit (tk2d, sprite plug-in): sprite collections, sprites and the text mesh.
// Nothing is drawn; each component keeps what it would draw so the host can show it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A named set of sprites; a sprite is addressed by its name or its index in spriteNames.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName = string.Empty;
	public List<string> spriteNames = new List<string>();

	/// <summary>Index of the sprite of that name, or -1.</summary>
	public int GetSpriteIdByName(string name)
	{
		return spriteNames.IndexOf(name);
	}
}

/// <summary>Common part of tk2d sprites: which sprite, tint and scale.</summary>
public class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>Optional collection; when set, SetSprite only accepts names it holds.</summary>
	public tk2dSpriteCollectionData Collection;

	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Vector3 mScale = Vector3.one;

	public string CurrentSpriteName { get { return mSpriteName; } }
	public string spriteName { get { return mSpriteName; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public Vector3 scale { get { return mScale; } set { mScale = value; } }

	/// <summary>Shows the sprite of that name. Returns false (and keeps the old sprite) when the
	/// collection does not have it, as tk2d does.</summary>
	public bool SetSprite(string name)
	{
		if (Collection != null && Collection.GetSpriteIdByName(name) < 0)
		{
			Debug.LogError("tk2d: sprite '" + name + "' not found in collection '" + Collection.spriteCollectionName + "'");
			return false;
		}
		mSpriteName = name ?? string.Empty;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A text mesh. Changes take effect on Commit() or at the end of the frame, as in tk2d.</summary>
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string mText = string.Empty;
	[SerializeField] TextAnchor mAnchor = TextAnchor.LowerLeft;
	[SerializeField] float mLineSpacing;
	[SerializeField] Color mColor = Color.white;
	bool mDirty = true;
	string[] mLines = new string[0];

	public string text { get { return mText; } set { mText = value ?? string.Empty; mDirty = true; } }
	public TextAnchor anchor { get { return mAnchor; } set { mAnchor = value; mDirty = true; } }
	public float LineSpacing { get { return mLineSpacing; } set { mLineSpacing = value; mDirty = true; } }
	public Color color { get { return mColor; } set { mColor = value; mDirty = true; } }

	/// <summary>The lines as last built into the mesh.</summary>
	public string[] Lines { get { return mLines; } }

	/// <summary>Builds the mesh from the current settings now.</summary>
	public void Commit()
	{
		mLines = mText.Split('\n');
		mDirty = false;
	}

	void LateUpdate()
	{
		if (mDirty)
		{
			Commit();
		}
	}
}

/// <summary>tk2d's camera; ZoomFactor above 1 zooms in (shows less of the world).</summary>
public class tk2dCamera : MonoBehaviour
{
	[SerializeField] float mZoomFactor = 1f;

	/// <summary>Zoom, kept above zero.</summary>
	public float ZoomFactor { get { return mZoomFactor; } set { mZoomFactor = Mathf.Max(0.0001f, value); } }
}
