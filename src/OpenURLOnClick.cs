/*
 * On an NGUI click, asks each child label for a link at the last touch position and opens every
 * link it finds.
 */
using UnityEngine;

public class OpenURLOnClick : MonoBehaviour
{
	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void OnClick()
	{
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		foreach (UILabel l in labels)
		{
			string url = l.GetUrlAtPosition(UICamera.lastWorldPosition);
			if (!string.IsNullOrEmpty(url))
			{
				Debug.Log("url:" + url);
				Application.OpenURL(url);
			}
		}
	}
}
