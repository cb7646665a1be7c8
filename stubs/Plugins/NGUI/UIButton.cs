// Stands in for NGUI's UIButton: runs its onClick list when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled, and its collider (where it has one) too.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = NGUITools.Existing<Collider>(gameObject);
			return col == null || col.enabled;
		}
		set
		{
			Collider col = NGUITools.Existing<Collider>(gameObject);
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}
}
