// Stands in for NGUI's UITweener and its tweens: a value moved from `from` to `to` over duration on the engine's clock.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This stub has no delay, animation curve or style field, so every tween plays once, from 0 to 1
/// or back, and then stops. NGUI's UITweener also offers a start delay and Loop or PingPong styles.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished list is running.</summary>
	public static UITweener current;

	/// <summary>Runs on the unscaled clock when set.</summary>
	public bool ignoreTimeScale = true;
	public float duration = 1f;
	/// <summary>UIPlayTween plays only the tweens of its group.</summary>
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mDirection = 1f;
	float mFactor = 0f;

	protected virtual void Start() { Update(); }

	protected virtual void OnDisable() { mStarted = false; }

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (!mStarted) { delta = 0f; mStarted = true; }
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
		if (duration <= 0f || mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (current != this)
			{
				UITweener before = current;
				current = this;
				try { EventDelegate.Execute(onFinished); }
				finally { current = before; }
			}
		}
		else Sample(mFactor, false);
	}

	/// <summary>
	/// The factor reaches OnUpdate unchanged, so every tween here moves in a straight line. NGUI
	/// first passes the factor through animationCurve, which by default eases in and out.
	/// </summary>
	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward = true)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled) { enabled = true; mStarted = false; }
		Update();
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Plays back the way it came, or forward from the start.</summary>
	public void Toggle() { Play(!(mFactor > 0f && mDirection > 0f)); }

	/// <summary>Goes back to the start of the current direction.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	/// <summary>A tween of type T (group 0) on go, set to play forward from the start.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T c in go.GetComponents<T>()) if (c.tweenGroup == 0) { comp = c; break; }
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		// Callbacks already in onFinished are kept here, so a tween that is started again also
		// runs the old ones. NGUI's Begin clears onFinished and resets the delay and the curve.
		comp.enabled = true;
		return comp;
	}

	protected static T Finish<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp);
	}
}

/// <summary>Fades the widget or panel on its object, else the first one below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mAlpha = 1f;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = NGUITools.Existing<UIRect>(gameObject);
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : mAlpha; }
		set { mAlpha = value; if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp);
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.width : from; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		return Finish(comp);
	}
}

/// <summary>Moves the sprite's or texture's fill amount.</summary>
public class TweenFillAmount : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mFill = 1f;

	public float value
	{
		get { UIBasicSprite s = NGUITools.Existing<UIBasicSprite>(gameObject); return s != null ? s.fillAmount : mFill; }
		set { mFill = value; UIBasicSprite s = NGUITools.Existing<UIBasicSprite>(gameObject); if (s != null) s.fillAmount = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

/// <summary>Moves, turns and scales its object from one transform's place to another's; without from, from where it was first.</summary>
public class TweenTransform : UITweener
{
	Transform mFrom;
	Transform mTo;
	bool mCached;
	Vector3 mPos;
	Quaternion mRot;
	Vector3 mScale;

	public Transform from { get { return mFrom; } set { mFrom = value; } }
	public Transform to { get { return mTo; } set { mTo = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mTo == null) return;
		Transform t = transform;
		if (!mCached) { mCached = true; mPos = t.position; mRot = t.rotation; mScale = t.localScale; }
		Vector3 pos = mFrom != null ? mFrom.position : mPos;
		Quaternion rot = mFrom != null ? mFrom.rotation : mRot;
		Vector3 scale = mFrom != null ? mFrom.localScale : mScale;
		t.position = pos * (1f - factor) + mTo.position * factor;
		t.localScale = scale * (1f - factor) + mTo.localScale * factor;
		t.rotation = Quaternion.Slerp(rot, mTo.rotation, factor);
	}
}
