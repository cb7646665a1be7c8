// Stands in for NGUI's SpringPosition: eases its object to a target position, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	float mThreshold = 0f;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 now = worldSpace ? t.position : t.localPosition;
		if (mThreshold == 0f) mThreshold = (target - now).sqrMagnitude * 0.001f;
		now = NGUIMath.SpringLerp(now, target, strength, delta);
		bool done = mThreshold >= (target - now).sqrMagnitude;
		if (done) now = target;
		if (worldSpace) t.position = now;
		else t.localPosition = now;
		if (!done) return;
		enabled = false;
		// NGUI's SpringPosition sets its static current to this spring while onFinished runs; this
		// stub has no current and calls onFinished directly.
		if (onFinished != null) onFinished();
	}
}
