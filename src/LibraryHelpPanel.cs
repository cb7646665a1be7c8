using UnityEngine;
using System;
using System.Collections.Generic;

#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

using Data;
using UnityEngine.UI;

using System.Linq;


public class LibraryHelpPanel : MonoBehaviour
{
    MyWrapContent wrap
    {
        get
        {
            return Util.GetComponetSafe<MyWrapContent>(transform.Find("Stages/WrapContent"));
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        if (wrap == null) return;

        if (HelpText.items == null) HelpText.create(0);
        List<KeyValuePair<int, HelpText>> data = HelpText.items.ToList();

        wrap.ResetIndex(data.Count, true);
        wrap.onInitializeItem = (go, i, r) =>
        {
            var trans = go.transform;
            int realIndex = -r;
            bool valid = realIndex >= 0 && realIndex < data.Count;
            NGUITools.SetActiveChildren(go, valid);

            var col = trans.Find("box").GetComponent<BoxCollider>();
            if (col != null) col.isTrigger = false;

            if (valid)
            {
                HelpText info = data[realIndex].Value;
                var ls = trans.GetComponentsInChildren<HelpListener>();
                foreach (var c in ls)
                {
                    GameObject.DestroyObject(c);
                }
                var help = trans.GetComponent<HelpListener>();
                if (help == null && !string.IsNullOrEmpty(info.content))
                {
                    help = trans.Find("box").gameObject.AddComponent<HelpListener>();
                    help.content = info.content;
                    help.title = info.title;
                }
                Util.Text(trans.Find("Label"), info.title.GetText());

                Util.OnClick(trans.Find("box"), oo =>
                {
                    if (string.IsNullOrEmpty(info.content))
                    {
                        if (help != null) GameObject.DestroyObject(help); 
                        if (info.title == "help_title_18")
                        {
                            RaidGuideLayer.create(1, this.gameObject);
                        }
                        else if (info.title == "help_title_19")
                        {
                            RaidGuideLayer.create(2, this.gameObject);
                        }
                    }
                    else
                    {
                        if (help != null) help.content = info.content.GetText();
                    }

                }, false);
            }
        };
        wrap.ResetPosition();
        wrap.UpdateAllItem();
    }
}
