/*
 * Shows a short-lived clickable daily task notice. On the main scene, clicking it opens the daily
 * task screen. Calls that arrive less than 0.2 seconds after a newer tip are dropped. Otherwise
 * older tips shift up 100 units so new ones stack below them.
 */
using UnityEngine;

public class DailyTip : MonoBehaviour
{
    public float life = 0;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Counts seconds since the tip became active. panel() uses it to throttle new tips.
        life += Time.deltaTime;
    }

    public void TweenFinished()
    {
        // The tip is removed 3.5 seconds after this is called.
        Destroy(gameObject, 3.5f);
    }

    /// <summary>
    /// 抽卡居然盖住，写死了
    /// </summary>
    public static void panel(string content, System.Action cbk = null)
    {
        bool isDraw = HelixSingleton<SceneMgr>.Instance.current == GScene.CardDraw;
        var tipPanel = FindObjectOfType<DailyTip>();
        var p = HelixSingleton<SceneMgr>.Instance.Cur;
        if(p == null)
        {
            // With no current scene root, the tip falls back to the UI Root object. In the card
            // draw scene, it attaches beside that scene's camera instead.
            p = GameObject.Find("UI Root");
        }
        else if(isDraw)
        {
            p = p.transform.Find("DrawUI/Camera").gameObject;
        }
        if(p == null)
        {
            return;
        }

        // FindObjectOfType returns one tip, so the 0.2 second check uses whichever tip it finds.
        if(tipPanel == null || (tipPanel != null && tipPanel.life > 0.2f))
        {
            if(tipPanel != null)
            {
                var arr = FindObjectsOfType<DailyTip>();
                foreach(var popup in arr)
                {
                    popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, 
                        popup.transform.localPosition.y + 100, 
                        popup.transform.localPosition.z);
                }
            }

            // Existing tips have already moved up by this point, even if no new tip is created
            // here.
            if(p.transform.parent == null)
            {
                return;
            }
            var go = NGUITools.AddChild(p.transform.parent.gameObject, ResLoader.Load("UI/UI_Daily_Popup") as GameObject);
            go.name = "UI_Daily_Popup";
            if(isDraw)
            {
                go.transform.localPosition = new Vector3(0, 0, 869);
            }
            Util.Text(go.transform.Find("info"), StrUtil.GetText(content));
            Util.OnClick(go.transform.Find("info"), delegate(GameObject o)
            {
                if(GuideManager.Instance.softGuideing || GuideManager.Instance.guideing)
                {
                    return;
                }

                if(Application.loadedLevelName.Contains("Main"))
                {
                    HelixSingleton<SceneMgr>.Instance.Push(GScene.DailyTask);
                    Destroy(go);
                }
            });
            // The callback only runs when a tip was actually created.
            if(cbk != null)
            {
                cbk();
            }
            Debug.Log("show tip");
        }
    }
}
