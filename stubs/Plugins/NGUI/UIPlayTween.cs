// Stands in for NGUI's UIPlayTween, UIPlaySound and UIAnchor: what a click starts, and where a widget is pinned.
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	/// <summary>The object whose tweens play; this one when unset.</summary>
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;

	void OnClick()
	{
		if (enabled) Play(true);
	}

	/// <summary>Plays the target's tweens of this group, forward or back (the other way for a Reverse direction).</summary>
	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}
		if (playDirection == Direction.Reverse) forward = !forward;
		foreach (UITweener tw in go.GetComponents<UITweener>())
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (playDirection == Direction.Toggle) tw.Toggle();
			else tw.Play(forward);
		}
	}
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;

	void OnClick()
	{
		if (enabled) NGUITools.PlaySound(audioClip);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}
