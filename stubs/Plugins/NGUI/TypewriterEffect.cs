// Stands in for NGUI's TypewriterEffect: reveals its label's text a character at a time.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	/// <summary>The effect whose onFinished list is running.</summary>
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel mLabel;
	string mFullText = "";
	int mCurrentOffset = 0;
	float mNextChar = 0f;
	bool mReset = true;
	bool mActive = false;

	public bool isActive { get { return mActive; } }

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	/// <summary>Starts again from the label's current text.</summary>
	public void ResetToBeginning()
	{
		Finish();
		mReset = true;
		mActive = true;
		Update();
	}

	/// <summary>Shows the whole text at once and reports the end.</summary>
	public void Finish()
	{
		if (!mActive) return;
		mActive = false;
		if (!mReset && mLabel != null) mLabel.text = mFullText;
		Done();
	}

	void Done()
	{
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
	}

	void Update()
	{
		if (!mActive) return;
		if (mReset)
		{
			mReset = false;
			mCurrentOffset = 0;
			mNextChar = RealTime.time;
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel != null ? mLabel.text : "";
		}
		while (mCurrentOffset < mFullText.Length && mNextChar <= RealTime.time)
		{
			int skip;
			while ((skip = UILabel.SymbolLength(mFullText, mCurrentOffset)) > 0) mCurrentOffset += skip;
			mCurrentOffset = Mathf.Min(mCurrentOffset + 1, mFullText.Length);
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
		}
		if (mLabel != null) mLabel.text = mFullText.Substring(0, mCurrentOffset);
		if (mCurrentOffset >= mFullText.Length)
		{
			mActive = false;
			Done();
		}
	}
}
