// Stand-in for 2D Toolkit (tk2d, sprite plug-in): tk2dSpriteAnimator, the clip player. It keeps the
// clip time and the frame it would show; tk2dUISpriteAnimator (game file) drives it on UI time.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Frames per second of the clip.</summary>
	public float ClipFps = 30f;
	/// <summary>Frames in the clip; the clip lasts ClipFrameCount / ClipFps seconds.</summary>
	public int ClipFrameCount = 1;
	/// <summary>Loops forever when true; otherwise stops on the last frame.</summary>
	public bool Loop = true;
	/// <summary>Starts playing when the component starts.</summary>
	public bool playAutomatically;

	float mClipTime;
	bool mPlaying;

	public float ClipTimeSeconds { get { return mClipTime; } }
	public bool Playing { get { return mPlaying; } }

	/// <summary>Frame shown at the current clip time.</summary>
	public int CurrentFrame
	{
		get
		{
			int frames = Mathf.Max(1, ClipFrameCount);
			int frame = (int)(mClipTime * ClipFps);
			return Loop ? frame % frames : Mathf.Min(frame, frames - 1);
		}
	}

	float ClipLength { get { return ClipFps > 0f ? Mathf.Max(1, ClipFrameCount) / ClipFps : 0f; } }

	void Start()
	{
		if (playAutomatically)
		{
			Play();
		}
	}

	/// <summary>Plays the clip from its start.</summary>
	public void Play()
	{
		mClipTime = 0f;
		mPlaying = true;
	}

	public void Stop()
	{
		mPlaying = false;
	}

	/// <summary>Advances the clip while playing; a clip that does not loop stops at its end.</summary>
	public void UpdateAnimation(float deltaTime)
	{
		if (!mPlaying)
		{
			return;
		}
		mClipTime += deltaTime;
		float length = ClipLength;
		if (!Loop && length > 0f && mClipTime >= length)
		{
			mClipTime = length;
			mPlaying = false;
		}
	}

	public virtual void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}
}
