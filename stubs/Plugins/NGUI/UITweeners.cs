// Stand-in for NGUI's UITweener, TweenAlpha, TweenPosition, TweenRotation and TweenScale (NGUI replacement).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves tweenFactor between 0 and 1 over duration seconds (after delay) while enabled, maps it
/// through animationCurve and applies it. A Once tween that reaches its end disables itself and
/// runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] bool mStarted;
	[System.NonSerialized] bool mReverse;
	[System.NonSerialized] float mDelayLeft;
	[System.NonSerialized] float mFactor;

	public float tweenFactor { get { return mFactor; } }

	/// <summary>Factor change per second, negative while playing in reverse.</summary>
	public float amountPerDelta
	{
		get { float a = duration > 0f ? 1f / duration : 1000f; return mReverse ? -a : a; }
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
				return;
			delta = -mDelayLeft;
		}
		mFactor += amountPerDelta * delta;

		if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mReverse = true;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mReverse = false;
			}
		}

		if (style == Style.Once && (duration == 0f || (mReverse ? mFactor <= 0f : mFactor >= 1f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	protected virtual void OnDisable()
	{
		mStarted = false;
	}

	/// <summary>Applies the value for the given factor, through the curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null && animationCurve.length > 0)
			val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mReverse = !forward;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction (0 forward, 1 in reverse), delay included.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mReverse ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Adds or reuses a T on go and restarts it forward from factor 0.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mReverse = false;
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		comp.enabled = true;
		return comp;
	}

	protected static void EndNow(UITweener comp, float duration)
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
	}
}

/// <summary>Tweens the alpha of the UIRect (widget or panel) on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] UIRect mRect;

	public float value
	{
		get { if (mRect == null) mRect = GetComponent<UIRect>(); return mRect != null ? mRect.alpha : 1f; }
		set { if (mRect == null) mRect = GetComponent<UIRect>(); if (mRect != null) mRect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		EndNow(comp, duration);
		return comp;
	}
}

/// <summary>Tweens transform.localPosition.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.LerpUnclamped(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		EndNow(comp, duration);
		return comp;
	}
}

/// <summary>Tweens transform.localRotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;
	/// <summary>True: spherical interpolation between the two rotations; false: the Euler angles are interpolated.</summary>
	public bool useLerp;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = useLerp ? Quaternion.SlerpUnclamped(Quaternion.Euler(from), Quaternion.Euler(to), factor)
			: Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor));
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		EndNow(comp, duration);
		return comp;
	}
}

/// <summary>Tweens transform.localScale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.LerpUnclamped(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		EndNow(comp, duration);
		return comp;
	}
}
