using UnityEngine;
using System;

public class LevelupAnimation : MonoBehaviour {
    /// <summary>
    /// Gates closing the panel: the click handler set up in Reload destroys the object only after
    /// this becomes true, either from Update's timer check or from OnFinished.
    /// </summary>
    private bool pass = false;
	void Start () {
        if (HelixSingleton<SceneMgr>.Instance.current == GScene.CardDraw)
        {
            this.transform.localPosition = new Vector3(0, 0, 869);
        }        
    }
	
	void Update () {
        // The Animator is fetched every frame; with none attached, pass never becomes true here,
        // so only OnFinished can enable closing.
        Animator anim = this.GetComponent<Animator>();
        try
        {
            if (anim == null)
            {
                return;
            }
            if (anim.GetTime() > 3.5) pass = true;
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so the check simply runs again next frame.
            Debug.Log(ex);
        }        
    }
    public void Reload(int from, int to)
    {
        GameObject levelup = this.gameObject;
        Transform info = levelup.transform.Find("info/info");
        Transform unlock = levelup.transform.Find("unlock");

        string tgt = string.Empty;
        // Target levels without a case leave tgt empty, which hides the unlock panel below.
        switch (to)
        {
            case 5: tgt = StrUtil.GetText("str_10113"); break;
            case 7: tgt = StrUtil.GetText("str_10115"); break;
            case 8: tgt = StrUtil.GetText("str_10116"); break;
            case 10: tgt = StrUtil.GetText("str_10117"); break;
            case 11: tgt = StrUtil.GetText("str_10263"); break;
            case 12: tgt = StrUtil.GetText("str_10120"); break;
            case 14: tgt = StrUtil.GetText("str_10118"); break;
            case 15: tgt = StrUtil.GetText("str_10119"); break;
            case 20: tgt = StrUtil.GetText("str_10121"); break;
            case 24: tgt = StrUtil.GetText("str_10398"); break;
            case 27: tgt = StrUtil.GetText("str_10114"); break;
            case 28: tgt = StrUtil.GetText("str_10399"); break;
            case 30: tgt = StrUtil.GetText("str_unlock_gem"); break;
        }
        // This match replaces any text chosen by the switch.
        if (to == PlayerData.Instance.Switch.second_pick10_free_lv)
        {
            tgt = StrUtil.GetText("str_10493");
        }
        info.Find("Label_1_1").GetComponent<UILabel>().text = from.ToString();
        info.Find("Label_1_2").GetComponent<UILabel>().text = to.ToString();

        info.Find("Label_3_1").GetComponent<UILabel>().text = from.ToString();
        info.Find("Label_3_2").GetComponent<UILabel>().text = to.ToString();

        info.Find("Label_2_1").GetComponent<UILabel>().text = DataLoader.Instance.getPlayerAp(from).ToString();
        info.Find("Label_2_2").GetComponent<UILabel>().text = DataLoader.Instance.getPlayerAp(to).ToString();

        // Integer division rounds down to a multiple of ten from level 20 up, e.g. to = 27 gives
        // 27/10*10 = 20; any lower level shows 10.
        Util.Text(info.Find("Label_4_1"), to >= 20 ? to /10 * 10 : 10);

        unlock.gameObject.SetActive(tgt.Length > 0);
        unlock.Find("content").GetComponent<UILabel>().text = tgt;
        // The handler captures levelup; clicks before pass is true do nothing, and a later click
        // raises Guide_Ended with the loaded level name before destroying the panel.
        Util.OnClick(levelup.transform.Find("Black"), (go) => {
            if(pass){
                EventMgr.Ins.DoEvent(EvtType.Guide_Ended,new object[]{Application.loadedLevelName});
                Destroy(levelup);
            }
		}, false);

        this.gameObject.SetActive(true);
        Debug.Log(string.Format("level up !{0}->{1}", from, to));
    }
    /// <summary>
    /// Sets the flag directly, enabling closing without waiting for the 3.5 time check.
    /// </summary>
    public void OnFinished()
    {
        pass = true;
    }
}
