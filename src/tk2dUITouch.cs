using UnityEngine;

/// <summary>
/// This structure might be created for a real touch or artificially using the touch simulator.
/// Touch simulator fills in phase, fingerId and position, other parameters are set to zero.
/// </summary>
public struct tk2dUITouch
{
	/// <summary>
	/// All mouse events are seen as done with a finger identified by this constant.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;
	
	/// <summary>
	/// ": this()" zeroes the backing fields first, which a struct needs before setting
	/// auto-properties.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	/// <summary>
	/// Copies a real Unity touch field by field.
	/// </summary>
	public tk2dUITouch(Touch touch) : this()
	{
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}
	
	public TouchPhase phase
	{
		get; private set;
	}
	
	public int fingerId
	{
		get; private set;
	}
	
	public Vector2 position
	{
		get; private set;
	}
	
	public Vector2 deltaPosition
	{
		get; private set;
	}
	
	public float deltaTime
	{
		get; private set;
	}
	
	/// <summary>
	/// Comma-separated, in the same order as the constructor arguments.
	/// </summary>
	public override string ToString ()
	{
		return (phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime);
	}
}
