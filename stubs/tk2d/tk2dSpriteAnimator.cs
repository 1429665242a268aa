// Stand-in for 2D Toolkit (tk2d, sprite plug-in): tk2dSpriteAnimator, the clip player. It keeps the
// clip time and the frame it would show; tk2dUISpriteAnimator (game file) drives it on UI time.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Frames per second of the clip.</summary>
	const float ClipFps = 30f;
	/// <summary>Frames in the clip; the clip lasts ClipFrameCount / ClipFps seconds and loops.</summary>
	public int ClipFrameCount = 1;

	float mClipTime;
	bool mPlaying;

	public float ClipTimeSeconds { get { return mClipTime; } }
	public bool Playing { get { return mPlaying; } }

	/// <summary>Frame shown at the current clip time.</summary>
	public int CurrentFrame
	{
		get { return (int)(mClipTime * ClipFps) % Mathf.Max(1, ClipFrameCount); }
	}

	/// <summary>Plays the clip from its start.</summary>
	public void Play()
	{
		mClipTime = 0f;
		mPlaying = true;
	}

	/// <summary>Advances the clip while playing.</summary>
	public void UpdateAnimation(float deltaTime)
	{
		if (!mPlaying)
		{
			return;
		}
		mClipTime += deltaTime;
	}

	public virtual void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}
}
