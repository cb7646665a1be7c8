// Stands in for NGUI's UIScrollView, UIDragScrollView, UICenterOnChild and SpringPanel: content moved under a panel's clip region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>The widgets' bounds in the scroll view's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// <summary>Puts the content's top left at the clip region's top left.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Moves the content so that x, y (0 to 1 from the top left) of its overhang is in view.</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// <summary>Moves the content by relative, keeping the clip region where it is on screen.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel == null) return;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	/// <summary>A scroll-wheel step of 25 units per unit of delta: positive moves back towards the start.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		float step = delta * 25f;
		MoveRelative(new Vector3(canMoveHorizontally ? step : 0f, canMoveVertically ? -step : 0f, 0f));
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
	}
}

public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScroll;

	/// <summary>The scroll view that drags on this object move; the nearest one above by default.</summary>
	public UIScrollView scrollView
	{
		get { if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject); return mScroll; }
		set { mScroll = value; }
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView sv = scrollView;
		if (!enabled || sv == null) return;
		sv.MoveRelative(new Vector3(sv.canMoveHorizontally ? delta.x : 0f, sv.canMoveVertically ? delta.y : 0f, 0f));
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	const float springStrength = 8f;
	/// <summary>Called with the child that was centred.</summary>
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	/// <summary>Centres the active child nearest to the middle of the clip region.</summary>
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || sv.panel == null) return;
		Transform panelTrans = sv.panel.transform;
		Vector4 clip = sv.panel.finalClipRegion;
		Vector3 center = panelTrans.TransformPoint(new Vector3(clip.x, clip.y, 0f));
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = (t.position - center).sqrMagnitude;
			if (sqrDist < min) { min = sqrDist; closest = t; }
		}
		if (closest == null) return;
		Vector3 offset = panelTrans.InverseTransformPoint(closest.position) - panelTrans.InverseTransformPoint(center);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(sv.panel.gameObject, panelTrans.localPosition - offset, springStrength);
		mCenteredObject = closest.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Springs the panel on go towards pos, moving its clip offset the other way.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) { after = target; enabled = false; }
		t.localPosition = after;
		UIPanel panel = NGUITools.Existing<UIPanel>(gameObject);
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			panel.clipOffset = co;
		}
		if (done && onFinished != null) onFinished();
	}
}
