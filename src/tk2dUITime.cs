using UnityEngine;

public static class tk2dUITime {
	private static double lastRealTime = 0.0;
	private static float _deltaTime = 1f / 60f;
	public static float deltaTime { get { return _deltaTime; } }

	public static void Init()
	{
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}
	
	public static void Update () {
		// Fixed delta time doesn't require this, but game time scale AND delta time do
		float realTime = Time.realtimeSinceStartup;
		// At near-zero scale Time.deltaTime stops, so real elapsed time is used instead.
		if (Time.timeScale < 0.001f) {
			// Capped at 1/15 s, so one long stall gives no big jump.
			_deltaTime = Mathf.Min(1f / 15f, (float)(realTime - lastRealTime));
		}
		else {
			// Undoes the scale: 0.008 s at scale 0.5 gives 0.016 s.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		lastRealTime = realTime;
	}
}
