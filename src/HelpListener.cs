/*
 * Opens a help popup when this object is clicked. The popup is spawned under the first active
 * child of CityMainUIBase, filled with content and title, and closed by a click on its background.
 * Clicks are ignored while a guide is running or when no such child exists.
 */
using UnityEngine;
using System;
public class HelpListener : MonoBehaviour {
	UITable table;
	public string content = string.Empty;
	public string title = string.Empty;
	void Start () {
		table = transform.GetComponentInParent<UITable> ();
		// Without a BoxCollider no click handler is registered, so this object never shows help.
		if(GetComponent<BoxCollider>() == null)
			return;
		try{
			// Mutes the click sound during a guide; any exception, such as one from a missing
			// UIPlaySound, is swallowed.
			GetComponent<UIPlaySound>().enabled = !GuideManager.Instance.guideing;
		}catch(Exception){
		}

		Util.OnClick (gameObject, (who) => {
			if(parent == null)
				return;
			if(GuideManager.Instance.guideing)
				return;
			GameObject go = NGUITools.AddChild(parent, ResLoader.Load ("UI/UI_Help")  as GameObject);
			go.name = "help";

			if(HelixSingleton<SceneMgr>.Instance.Cur.name == "UI_CardDraw")
			{
				go.transform.SetParent(HelixSingleton<SceneMgr>.Instance.Cur.transform.Find("DrawUI/Camera/UI_CardDraw"));
				go.transform.localPosition = Vector3.zero;
			}
			UILabel label = go.transform.Find("panel/1/Label").GetComponent<UILabel>();
			// A '|' in content marks a line break.
			label.text = content.Replace("|", "\n");
			float y = 421;
			float y2 = label.GetComponent<UIWidget>().localSize.y;
			// Centres the label in a 421-unit-high area: a label 101 high gives y = (421 - 101) /
			// 2 = 160.
			y = (y - y2) / 2f;
			Debug.Log(y);
			label.transform.localPosition = new Vector3(43, y, 0);


			if(!string.IsNullOrEmpty(title))
			{
				Util.Text(go.transform.Find("box/Label"), StrUtil.GetText(title));
			}
			Util.OnClick(go.transform.Find("bg").gameObject, (o) => {
				Destroy(go);
			}, true);
		}, true);
	}
	void Update()
	{
		if(table != null) {
			table.Reposition ();
		}
	}
	/// <summary>
	/// Looked up again on every click, so the popup always attaches to whichever child is active at
	/// that moment.
	/// </summary>
	public GameObject parent
	{
		get
		{
			GameObject cityUI = GameObject.Find("CityMainUIBase");
			if(cityUI == null)
				return null;
			for (int i = 0; i < cityUI.transform.childCount; i ++)
			{
				GameObject ui = cityUI.transform.GetChild(i).gameObject;
				if(ui.activeInHierarchy)
					return ui;
			}
			return null;
		}
	}
}
