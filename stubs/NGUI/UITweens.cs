// Stand-in for NGUI (UI plug-in): tweens (UITweener, TweenPosition, TweenScale, TweenColor) and
// SpringPosition. They run on real time (NGUI's default), so they keep moving at Time.timeScale 0.
using UnityEngine;

/// <summary>Drives a factor 0..1 over `duration` seconds each Update and hands it to the subclass.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;

	float mFactor;
	float mDirection = 1f;

	/// <summary>Starts again from the beginning, going forward.</summary>
	protected void Restart()
	{
		mFactor = 0f;
		mDirection = 1f;
	}

	protected abstract void OnUpdate(float factor);

	protected void Update()
	{
		float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		mFactor += step * mDirection;
		bool finished = false;

		if (style == Style.PingPong)
		{
			// Bounces at either end; the overshoot is reflected back.
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = 1f;
			}
		}
		else if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}

		OnUpdate(mFactor);
		if (finished)
		{
			enabled = false;
		}
	}

	/// <summary>Shared part of the static Begin calls: finds or adds the tween and restarts it.</summary>
	protected static T BeginTween<T>(GameObject go, float duration) where T : UITweener
	{
		var tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.style = Style.Once;
		tween.duration = duration;
		tween.Restart();
		tween.enabled = true;
		return tween;
	}

	/// <summary>A zero-length tween lands on its end at once and stops.</summary>
	protected void FinishIfInstant()
	{
		if (duration <= 0f)
		{
			mFactor = 1f;
			OnUpdate(1f);
			enabled = false;
		}
	}
}

/// <summary>Moves transform.localPosition from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		var tween = BeginTween<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.FinishIfInstant();
		return tween;
	}
}

/// <summary>Scales transform.localScale from `from` to `to`.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		var tween = BeginTween<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.FinishIfInstant();
		return tween;
	}
}

/// <summary>Tints the UIWidget or tk2d sprite on the same object from `from` to `to` while enabled.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor)
	{
		Color c = Color.Lerp(from, to, factor);
		var widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = c;
			return;
		}
		var sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null)
		{
			sprite.color = c;
		}
	}
}

/// <summary>Eases an object toward a target each frame (real time), then switches itself off.</summary>
public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;
	/// <summary>True: target is a world position; false: a local one.</summary>
	public bool worldSpace;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		var spring = go.GetComponent<SpringPosition>();
		if (spring == null)
		{
			spring = go.AddComponent<SpringPosition>();
		}
		spring.target = pos;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		Vector3 current = worldSpace ? transform.position : transform.localPosition;
		float fraction = 1f - Mathf.Exp(-strength * dt);
		Vector3 next = current + (target - current) * fraction;
		bool arrived = (target - next).magnitude < 0.001f;
		if (arrived)
		{
			next = target;
		}
		if (worldSpace)
		{
			transform.position = next;
		}
		else
		{
			transform.localPosition = next;
		}
		if (arrived)
		{
			enabled = false;
		}
	}
}
