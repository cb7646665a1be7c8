// Stands in for NGUI's UILabel: text with its colour, size and a plain layout (no font is drawn).
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	/// <summary>NGUI's inline symbols: colours, [-], style tags and links. They take no room.</summary>
	static readonly Regex symbol = new Regex(@"\G\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?[bius]|/?sub|/?sup|/?c|url=[^\]]*|/url)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount = 0;

	public Color effectColor = Color.black;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; ProcessText(); }
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(1, value); ProcessText(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }
	/// <summary>The most lines shown; 0 for no limit.</summary>
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Mathf.Max(0, value); ProcessText(); } }

	public override int width { get { return mWidth; } set { mWidth = value; ProcessText(); } }
	public override int height { get { return mHeight; } set { mHeight = value; ProcessText(); } }

	/// <summary>The size the text takes as laid out.</summary>
	public Vector2 printedSize { get { Vector2 size; Layout(new Vector2(-1f, -1f), out size); return size; } }

	/// <summary>The length of the symbol starting at index i, or 0.</summary>
	internal static int SymbolLength(string s, int i)
	{
		if (i >= s.Length || s[i] != '[') return 0;
		Match m = symbol.Match(s, i);
		return m.Success ? m.Length : 0;
	}

	/// <summary>
	/// Lays the text out: a character below U+0800 takes half the font size in width, a wider one the
	/// whole; lines break at '\n' and, unless the label resizes freely, where the width is used up.
	/// Returns the index of the character whose cell holds probe (label space, origin top left, y down).
	/// </summary>
	int Layout(Vector2 probe, out Vector2 size)
	{
		bool wrap = mOverflow != Overflow.ResizeFreely;
		float x = 0f, maxX = 0f;
		int line = 0, hit = -1;
		for (int i = 0; i < mText.Length; ++i)
		{
			int skip = SymbolLength(mText, i);
			if (skip > 0) { i += skip - 1; continue; }
			char c = mText[i];
			if (c == '\n')
			{
				if (mMaxLineCount > 0 && line + 1 >= mMaxLineCount) break;
				++line; x = 0f;
				continue;
			}
			float cw = c < 0x800 ? mFontSize * 0.5f : mFontSize;
			if (wrap && x > 0f && x + cw > mWidth)
			{
				if (mMaxLineCount > 0 && line + 1 >= mMaxLineCount) break;
				++line; x = 0f;
			}
			if (probe.x >= x && probe.x < x + cw && probe.y >= line * mFontSize && probe.y < (line + 1) * mFontSize) hit = i;
			x += cw;
			maxX = Mathf.Max(maxX, x);
		}
		size = new Vector2(maxX, mText.Length > 0 ? (line + 1) * mFontSize : 0f);
		return hit;
	}

	void ProcessText()
	{
		Vector2 size = printedSize;
		if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.CeilToInt(size.x);
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) mHeight = Mathf.CeilToInt(size.y);
		MarkAsChanged();
	}

	/// <summary>The [url=...] link under a world position, or null.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 local = transform.InverseTransformPoint(worldPos);
		Vector3 topLeft = localCorners[1];
		Vector2 size;
		int index = Layout(new Vector2(local.x - topLeft.x, topLeft.y - local.y), out size);
		if (index < 0) return null;
		int linkStart = mText.LastIndexOf("[url=", index, System.StringComparison.Ordinal);
		if (linkStart < 0) return null;
		linkStart += 5;
		int linkEnd = mText.IndexOf(']', linkStart);
		int urlEnd = mText.IndexOf("[/url]", linkStart, System.StringComparison.Ordinal);
		if (linkEnd < 0 || (urlEnd >= 0 && urlEnd < index)) return null;
		return mText.Substring(linkStart, linkEnd - linkStart);
	}
}
