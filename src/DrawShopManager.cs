/*
 * Holds the client-side state of the card-draw shop in a lazily created singleton: the pubs on
 * show, the selected pub and the times when the shop next needs a refresh. Server data arrives
 * through SetShowPubs, updateShowPubs and SetActivePubPools, and each of them recomputes the
 * refresh times. The pub setters re-resolve the selection and redraw drawPanel when one is
 * attached. TimeGo is called repeatedly to count down the free-draw cooldowns and report which
 * kind of refresh is due.
 */
using CommandDataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

public class DrawShopManager{
	public CardDrawPanel drawPanel;

    private static DrawShopManager instance;
    public List<Pubpoolinfo> activePubPools = new List<Pubpoolinfo>();
    public List<DrawPub> showPubs = new List<DrawPub>();
    private DrawPub _currentPub = null;
    public List<HeroCard> newCardList = new List<HeroCard>();
    public List<int> resultNew = new List<int>();
    public List<int> avgNew = new List<int>();
    public List<int> previewNew = new List<int>();
    private int _currentPubId = 1;
    /// <summary>
    /// An id not in showPubs falls back to the first pub and rewrites the stored id. With no pubs
    /// the selection becomes null, and currentPub then hands out a new empty DrawPub.
    /// </summary>
    public int currentPubId{
        get
        {
            return _currentPubId;
        }
        set
        {
            _currentPubId = value;
            var currentPub = showPubs.Find(s => s.pubInfo.pubid == _currentPubId);
            if (currentPub == null && showPubs.Count > 0)
            {
                currentPub = showPubs.First();
                _currentPubId = currentPub.pubInfo.pubid;
            }
            this.currentPub = currentPub;
			if(drawPanel != null)
				drawPanel.updatePage ();
        }
    }
    /// <summary>
    /// Never returns null, but the empty DrawPub it returns is not in showPubs, so curPubIndex is
    /// -1 in that case.
    /// </summary>
    public DrawPub currentPub{
        get
        {
            if (_currentPub == null)
            {
                return new DrawPub();
            }
            return _currentPub;
        }
        set
        {
            _currentPub = value;
        }
    }

	public bool showPageBtn{
		set{
			if(drawPanel != null)
				Util.SetActiveSafe(drawPanel.transform.Find("DrawUI/Camera/UI_CardDraw/DrawPanel/Page"), value);
		}
	}

	public int refreshTime = int.MaxValue;
	public int drawRefreshTime = int.MaxValue;
	public int pubsRefreshTime = int.MaxValue;

	public int refreshCD = 2;
	private int _refreshingCD = 2;
	public int refreshingCD{
		get
		{
			return _refreshingCD;
		}
		set{
			// Negative values are clamped to 0.
			_refreshingCD = value >= 0 ? value : 0;
		}
	}
    public int currentDrawCount = 1;
    
	public enum PubRefreshType
    {
		NONE,
		PUB,
		FREE1
    }

    public int pubCount
    {
        get{ return showPubs.Count; }
    }
    public int curPubIndex
    {
        get{		return showPubs.IndexOf(currentPub);}
    }
	public int lastPubIndex{
		get{
			return showPubs.Count - 1;
		}
	}
    public static DrawShopManager Instance
    {
        get
        {
            if (instance == null)
                instance = new DrawShopManager();
            return instance;
        }
    }

    public void SetActivePubPools(List<CommandDataObjects.Pubpoolinfo> pools)
    {
        activePubPools = pools;
        //读取当前显示酒馆的PubPoolInfo，判断各酒馆入口下一次可开放的时间
        SetRefreshTime();//这个是计算当前显示的酒馆列表中的CD time
    }

    /// <summary>
    /// Only replaces pubs already on show, matched by pubid, and ignores any other ids. Reassigning
    /// currentPubId re-runs its setter so the selection points at the new object.
    /// </summary>
    public void updateShowPubs(List<CommandDataObjects.Pubinfo> pubs)
    {
        foreach (var p in pubs)
        {
            var one = new DrawPub(p);
            var index = showPubs.FindIndex(s => s.pubInfo.pubid == p.pubid);
            if (index >= 0)
                showPubs[index] = one;
        }
        currentPubId = currentPubId;
        SetRefreshTime();
    }
    //获取后台数据
    public void SetShowPubs(List<CommandDataObjects.Pubinfo> pubs)
    {
        List<DrawPub> pc = new List<DrawPub>();
        foreach(var pub in pubs)
        {
			var data = new DrawPub(pub);
			pc.Add(data);
            
        }
        // Higher show_sn comes first, and ties go by ascending pubid. For example, (sn 1, id 5),
        // (sn 3, id 9) and (sn 3, id 2) sort to ids 2, 9, 5.
        pc.Sort((x, y) => (x.pubInfo.show_sn != y.pubInfo.show_sn ? -x.pubInfo.show_sn.CompareTo(y.pubInfo.show_sn) :x.pubInfo.pubid.CompareTo(y.pubInfo.pubid)));
        showPubs = pc;
        currentPubId = currentPubId;

        SetRefreshTime();
    }

    public DrawPub first()
    {
        if (showPubs.Count == 0)
            return null;
        currentPubId = showPubs[0].pubInfo.pubid;
        return currentPub;
    }
    public DrawPub last()
    {
        if (showPubs.Count == 0)
            return null;
        int current = showPubs.Count - 1;
        currentPubId = showPubs[current].pubInfo.pubid;
        return currentPub;
    }
    public DrawPub goByPubId(int pubId)
    {
        currentPubId = pubId;
        return currentPub;
    }
    /// <summary>
    /// Wraps around: with 3 pubs, next from index 2 goes to 0. When the selection is not in the
    /// list, index -1 steps to 0.
    /// </summary>
    public DrawPub next()
    {
        if (showPubs.Count == 0)
            return null;
        int current = curPubIndex;
        int max = showPubs.Count - 1;

        current += 1;
        if(current < 0)
            current = max;
        else if (current > max)
            current = 0;

        currentPubId = showPubs[current].pubInfo.pubid;
        return currentPub;
    }
    /// <summary>
    /// From index 0 this goes to the last pub. From index -1 it reaches -2 and also wraps to the
    /// last pub.
    /// </summary>
    public DrawPub previous()
    {
        if (showPubs.Count == 0)
            return null;
        int current = curPubIndex;
        int max = showPubs.Count - 1;

        current -= 1;
        if (current < 0)
            current = max;
        else if (current > max)
            current = 0;

        currentPubId = showPubs[current].pubInfo.pubid;
        return currentPub;
    }
		
    /// <summary>
    /// drawRefreshTime is the server time when the soonest free single draw returns, using only
    /// pubs whose free1 is false. The pool time is the earliest start of an unshown future pool or
    /// end of a shown pool, and refreshTime is the smaller of the two. Example: now 1000, lowest
    /// freeCD 60 and a shown pool ending at 1030 give 1060 and 1030, so refreshTime is 1030.
    /// int.MaxValue means nothing is due.
    /// </summary>
    public void SetRefreshTime()
    {
        int drawTime = int.MaxValue;
        int newRefreshTime = int.MaxValue;
        int poolsTime = int.MaxValue;
        foreach (DrawPub dp in showPubs)
        {
            if (drawTime > dp.freeCD && !dp.free1)
            {
                drawTime = dp.freeCD;
                newRefreshTime = drawTime + TimeManager.Instance.NowIntServer;
            }
        }
        refreshTime = newRefreshTime;
		drawRefreshTime = newRefreshTime;
        foreach (CommandDataObjects.Pubpoolinfo pi in activePubPools)
        {
            var showing = showPubs.Exists(s => s.pubInfo.id == pi.id);
            if (!showing)
            {
                if (pi.starttm >= TimeManager.Instance.NowIntServer)
                {
                    poolsTime = poolsTime <= pi.starttm ? poolsTime : pi.starttm;
                }
            }
            else
            {
                poolsTime = poolsTime <= pi.endtm ? poolsTime : pi.endtm;
            }
        }
		pubsRefreshTime = poolsTime;
        refreshTime = refreshTime <= poolsTime ? refreshTime : poolsTime;
        UnityEngine.Debug.Log("更新时间: " + TimeManager.Timestamp2DateTime(refreshTime));


    }

	/// <summary>
	/// Adds timeDelt to every pub's freeCD, so the default -1 counts down one unit per call. A pool
	/// change takes precedence: when both times have passed, PUB is returned rather than FREE1.
	/// </summary>
	public PubRefreshType TimeGo(int timeDelt = -1)
	{
		foreach(DrawPub dp in Instance.showPubs)
		{
			dp.freeCD += timeDelt;
		}

        //根据本地时间确定单抽是否到期
		if(TimeManager.Instance.NowIntServer >= Instance.pubsRefreshTime)
		{
            UnityEngine.Debug.Log("酒馆类型刷新");
			return PubRefreshType.PUB;
		}
		if(TimeManager.Instance.NowIntServer >= Instance.drawRefreshTime)
		{
            UnityEngine.Debug.Log("酒馆免费单抽刷新");
			return PubRefreshType.FREE1;
		}
		return PubRefreshType.NONE;
	}
}
