// Stand-in for NGUI (UI plug-in): the scrollable map camera (UIDraggableCamera), the component that
// links buttons to it (UIDragCamera) and NGUITools.SetLayer.
using UnityEngine;

/// <summary>A scrolling camera; it knows the extent of the content under rootForBounds.</summary>
public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>Content whose children give the scroll bounds.</summary>
	public Transform rootForBounds;
	/// <summary>Speed left from the last drag, in world units per frame at 60 fps; ResetMomentum zeroes it.</summary>
	public Vector2 momentum;

	Vector3 mMin, mMax;
	bool mHasBounds;
	bool mScrollDirty;
	Vector2 mScrollValue;

	/// <summary>Where the camera sits inside the bounds, 0..1 per axis (0 = left/bottom): what scroll bars would show.</summary>
	public Vector2 ScrollValue { get { return mScrollValue; } }

	/// <summary>Recomputes the bounds from the world positions of every object under rootForBounds.</summary>
	public void UpdateBounds()
	{
		mHasBounds = false;
		if (rootForBounds != null)
		{
			AddToBounds(rootForBounds, false);
		}
		mScrollDirty = true;
	}

	void AddToBounds(Transform t, bool include)
	{
		if (include)
		{
			Vector3 p = t.position;
			if (!mHasBounds)
			{
				mMin = mMax = p;
				mHasBounds = true;
			}
			else
			{
				mMin = Vector3.Min(mMin, p);
				mMax = Vector3.Max(mMax, p);
			}
		}
		for (int i = 0; i < t.childCount; i++)
		{
			AddToBounds(t.GetChild(i), true);
		}
	}

	/// <summary>Refreshes ScrollValue now (immediate) or at the end of this frame.</summary>
	public void UpdateScrollBars(bool immediate)
	{
		if (!mHasBounds)
		{
			UpdateBounds();
		}
		if (immediate)
		{
			ComputeScrollValue();
		}
		else
		{
			mScrollDirty = true;
		}
	}

	void ComputeScrollValue()
	{
		mScrollDirty = false;
		if (!mHasBounds)
		{
			mScrollValue = Vector2.zero;
			return;
		}
		Vector3 p = transform.position;
		float sx = mMax.x > mMin.x ? (p.x - mMin.x) / (mMax.x - mMin.x) : 0f;
		float sy = mMax.y > mMin.y ? (p.y - mMin.y) / (mMax.y - mMin.y) : 0f;
		mScrollValue = new Vector2(Mathf.Clamp01(sx), Mathf.Clamp01(sy));
	}

	/// <summary>Stops any glide left from an earlier drag.</summary>
	public void ResetMomentum()
	{
		momentum = Vector2.zero;
	}

	void LateUpdate()
	{
		if (mScrollDirty)
		{
			ComputeScrollValue();
		}
	}
}

/// <summary>Put on a button to name the camera that dragging it would scroll.</summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}

public static class NGUITools
{
	/// <summary>Puts the object and everything under it on the given layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}
}
