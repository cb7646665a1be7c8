// Stands in for NGUI's UIInput: a text field's value, with onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange or onSubmit list is running.</summary>
	public static UIInput current;

	/// <summary>The most characters the value keeps; 0 for no limit.</summary>
	public int characterLimit = 0;
	/// <summary>Shown in the label while the value is empty.</summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value; if (mValue == "") ShowInLabel(); }
	}
	[SerializeField] string mDefaultText = "";
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			ShowInLabel();
			UIInput last = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = last; }
		}
	}

	/// <summary>NGUI's input shows its value, or its default text while empty, in its label: here the label on the input's own object.</summary>
	void ShowInLabel()
	{
		UILabel shown = GetComponent<UILabel>();
		if (shown != null) shown.text = mValue == "" ? mDefaultText : mValue;
	}

	/// <summary>What pressing Enter in the field does.</summary>
	public void Submit()
	{
		UIInput last = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = last; }
	}
}
