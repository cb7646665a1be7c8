// Stands in for NGUI's UIRect and UIWidget: a rectangle with size, pivot, depth and colour.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	/// <summary>Set when something that changes the drawing was set.</summary>
	public bool isChanged { get; protected set; }

	public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public Pivot pivot { get { return mPivot; } set { mPivot = value; MarkAsChanged(); } }
	public virtual int width { get { return mWidth; } set { mWidth = value; MarkAsChanged(); } }
	public virtual int height { get { return mHeight; } set { mHeight = value; MarkAsChanged(); } }
	public int depth { get { return mDepth; } set { mDepth = value; MarkAsChanged(); } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	/// <summary>The corners in the widget's own space, from the bottom left, clockwise.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public virtual void MarkAsChanged() { isChanged = true; }

	/// <summary>The widget's rectangle in its own space.</summary>
	public Bounds CalculateBounds()
	{
		Vector3[] c = localCorners;
		Bounds b = new Bounds(c[0], Vector3.zero);
		b.Encapsulate(c[2]);
		return b;
	}

	/// <summary>Whole-unit position and unit scale.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
}
