// Stand-in for NGUI (UI plug-in): input side. UIEventListener turns the "OnClick" message into its
// onClick delegate; UICamera holds the camera and touch of the event being handled (set by the host).
using UnityEngine;

/// <summary>Per-object event hub: scripts assign onClick, the host taps with go.SendMessage("OnClick").</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	/// <summary>Returns the listener on the object, adding one when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}

	// Message handler: a click on this object's collider.
	void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}
}

/// <summary>NGUI's event camera. The statics describe the event in progress; the host sets them
/// before sending OnPress/OnDrag/OnClick messages.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>One pointer: where it is on the screen.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	/// <summary>Camera that sees the touched object.</summary>
	public static Camera currentCamera;

	/// <summary>Pointer of the event in progress.</summary>
	public static MouseOrTouch currentTouch;

	// A UICamera placed in the scene becomes the event camera when none is set yet.
	void Awake()
	{
		if (currentCamera == null)
		{
			currentCamera = GetComponent<Camera>();
		}
	}
}
