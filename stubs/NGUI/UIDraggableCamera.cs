// Stand-in for NGUI (UI plug-in): the scrollable map camera (UIDraggableCamera), the component that
// forwards drags on buttons to it (UIDragCamera) and NGUITools.SetLayer.
using UnityEngine;

/// <summary>A camera moved by dragging; it knows the extent of the content under rootForBounds.</summary>
public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>Content whose children give the scroll bounds.</summary>
	public Transform rootForBounds;
	/// <summary>How far the camera moves per screen unit dragged, per axis.</summary>
	public Vector2 scale = Vector2.one;
	/// <summary>Speed left from the last drag, in world units per frame at 60 fps.</summary>
	public Vector2 momentum;

	Vector3 mMin, mMax;
	bool mHasBounds;
	bool mScrollDirty;
	bool mPressed;
	Vector2 mScrollValue;

	public bool HasBounds { get { return mHasBounds; } }
	public Vector3 BoundsMin { get { return mMin; } }
	public Vector3 BoundsMax { get { return mMax; } }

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

	/// <summary>Finger down or up on content that drags this camera.</summary>
	public void Press(bool isPressed)
	{
		mPressed = isPressed;
		if (isPressed)
		{
			ResetMomentum();
		}
	}

	/// <summary>Drags the content by a screen delta: the camera moves the other way, kept inside the bounds.</summary>
	public void Drag(Vector2 delta)
	{
		var offset = new Vector2(-delta.x * scale.x, -delta.y * scale.y);
		MoveBy(offset);
		momentum = momentum * 0.5f + offset * 0.5f;
	}

	void MoveBy(Vector2 offset)
	{
		Vector3 p = transform.position + new Vector3(offset.x, offset.y, 0f);
		if (mHasBounds)
		{
			p.x = Mathf.Clamp(p.x, mMin.x, mMax.x);
			p.y = Mathf.Clamp(p.y, mMin.y, mMax.y);
		}
		transform.position = p;
		mScrollDirty = true;
	}

	void Update()
	{
		// After the finger lifts the camera glides on and slows down (real time, like NGUI).
		if (!mPressed && momentum.magnitude > 0.01f)
		{
			float dt = Time.unscaledDeltaTime;
			MoveBy(momentum * (dt * 60f));
			momentum *= Mathf.Exp(-9f * dt);
		}
	}

	void LateUpdate()
	{
		if (mScrollDirty)
		{
			ComputeScrollValue();
		}
	}
}

/// <summary>Put on a button so that dragging it scrolls draggableCamera.</summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed)
	{
		if (draggableCamera != null)
		{
			draggableCamera.Press(isPressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (draggableCamera != null)
		{
			draggableCamera.Drag(delta);
		}
	}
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
