/*
 * Models server-configured game activities and the reward tasks inside them. Each GameActivity
 * subclass is built from an ActiveInfo record and parses its json_info into task objects
 * (AvtCondition, AvtDayConditions, AvtPercent), each stamped with the owning activity id and a
 * mainKey/paramKey pair. Status queries go through TaskGetStatus, which asks AlreadyGet, CanGet
 * and CanReplacement in that order. Subclasses answer these from taskStateStr for claimed flags
 * and from GameActivityFactory.conditionSum for progress. A task resolves its own status by
 * looking its activity up again through the factory, so the id stamped on tasks must match the
 * activity's id. AvtAward turns the raw award strings into lists of integer triples.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

#region 基础概念
/*
天条件
{
    天数:  
    达成率: x/x     //跳转条件前的全部完成
    自身条件  //跳转后可做的
 * 
 * 天完成条件
*/

public class AvtDayConditions : AvtTask
{
    /// <summary>
    /// Filled from keys condition1..condition_count in index order; a missing key is skipped, so
    /// the list can be shorter than the count.
    /// </summary>
    public List<AvtCondition> conditions = new List<AvtCondition>();

    public AvtDayConditions() { }
    /// <summary>
    /// 解析天条件的时候
    /// </summary>
    /// <param name="dayKey"></param>
    /// <param name="jsonData"></param>
    public AvtDayConditions(int avtId, int dayKey,string jsonData)
    {
        this.gameActivityId = avtId;
        this.mainKey = dayKey;
        // paramKey 0 makes this object the (day, 0) key that DaysTasks treats as the day award and
        // returns from getTask.
        paramKey = 0;
        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        int condition_count = 0;
        if (dic.ContainsKey("condition_count"))
        {
            // An unparsable count stays 0, so no conditions are read.
            int.TryParse(dic["condition_count"].ToString(), out condition_count);
        }

        // Keys are 1-based and each condition's paramKey is its index, e.g. "condition2" gets
        // paramKey 2 even when condition1 is absent.
        for (int i = 1; i <= condition_count; i++)
        {
            string key = "condition" + i;
            if (dic.ContainsKey(key))
            {
                AvtCondition condition = new AvtCondition(gameActivityId, dayKey, i, dic[key].ToString());
                conditions.Add(condition);
            }
        }
    }
}

/// <summary>
/// 活动条件
/// </summary>
public class AvtCondition : AvtTask
{
    /// <summary>
    /// Condition kind; passed to GameActivityFactory for task text and module id, and DaysTasks
    /// counts only type 21 conditions toward a day's completion.
    /// </summary>
    public int type = 0;
    public string param;
    /// <summary>
    /// Target compared against GetTaskProgress in CanGet: claimable once progress &gt;= need.
    /// </summary>
    public int need = 0;
    /// <summary>
    /// In ProgressActivity, added to the activity's percentage progress once this condition has
    /// been claimed.
    /// </summary>
    public int percent = 0;
    public AvtAward award = null;        //奖励物品：金钱&装备&英灵&物资，数量随机

    public AvtCondition() { }
    public AvtCondition(int avtId, int mainKey, int paramKey, string jsonData)
    {
        this.gameActivityId = avtId;
        this.mainKey = mainKey;
        this.paramKey = paramKey;

        parseInitData(jsonData);
    }

    /// <summary>
    /// Every key is optional; a missing or unparsable number keeps its default. Values are read
    /// through ToString, so a number given as a JSON number or a JSON string parses the same way.
    /// </summary>
    void parseInitData(string jsonData)
    {
        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        if (dic.ContainsKey("type"))
        {
            int.TryParse(dic["type"].ToString(), out type);
        }
        if (dic.ContainsKey("param"))
        {
            param = dic["param"].ToString();
        }
        if (dic.ContainsKey("need"))
        {
            int.TryParse(dic["need"].ToString(), out need);
        }
        if (dic.ContainsKey("percent"))
        {
            int.TryParse(dic["percent"].ToString(), out percent);
        }
        
        if (dic.ContainsKey("award"))
        {
            // A nested JSON object comes back as a parsed object; ToString turns it back into JSON
            // text for AvtAward to parse again.
            award = new AvtAward(dic["award"].ToString());
        }
    }
}

/// <summary>
/// Threshold reward for ProgressActivity, claimable once the summed percent of claimed conditions
/// reaches percent.
/// </summary>
public class AvtPercent : AvtTask
{
    public int percent = 0;
    public AvtAward award = null;        //奖励物品：金钱&装备&英灵&物资，数量随机
    public AvtPercent() { }

    /// <summary>
    /// The condition's need value becomes the percentage threshold; ids and award are shared with
    /// the condition.
    /// </summary>
    public AvtPercent(AvtCondition condition)
    {
        this.gameActivityId = condition.gameActivityId;
        this.mainKey = condition.mainKey;
        this.paramKey = condition.paramKey;

        this.percent = condition.need;
        this.award = condition.award;
    }

}

/// <summary>
/// Holds the four raw reward strings; each getter parses them again on every call and returns
/// triples of integers.
/// </summary>
public class AvtAward
{
    public string money = string.Empty;
    public string eqplist = string.Empty;
    public string herolist = string.Empty;
    public string itemlist = string.Empty;
    public AvtAward() { }

    public AvtAward(string jsonData)
    {
        var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
        if (dic.ContainsKey("money"))
        {
            money = dic["money"];
        }
        if (dic.ContainsKey("eqplist"))
        {
            eqplist = dic["eqplist"];
        }
        if (dic.ContainsKey("herolist"))
        {
            herolist = dic["herolist"];
        }
        if (dic.ContainsKey("itemlist"))
        {
            itemlist = dic["itemlist"];
        }
    }

    /// <summary>
    /// Comma-separated amounts where position i selects resType[i]. For example, "0,50" yields one
    /// triple {201, resType[1], 50}. Zero, negative and unparsable amounts are dropped, so an empty
    /// string yields an empty list.
    /// </summary>
    public List<List<int>> getMoney()
    {
        List<List<int>> list = new List<List<int>>();
        string[] moneyList = money.Split(',');
        for (int i = 0; i < moneyList.Length; i++)
        {
            int mOut = 0;
            int.TryParse(moneyList[i], out mOut);
            if (mOut > 0)
                list.Add(new List<int>() { 201, (int)(GameActivityFactory.Instance.resType[i]), mOut });
        }
        return list;
    }

    /// <summary>
    /// Entries are "type:num" separated by ';'. Parsing stops at the first entry with fewer than
    /// two parts, so an empty string or a trailing ';' ends it. For example, "3:2;7:1" gives
    /// {5,3,2} and {5,7,1}.
    /// </summary>
    public List<List<int>> getEqplist()
    {
        List<List<int>> list = new List<List<int>>();
        string[] _eqplist = eqplist.Split(';');
        foreach (var one in _eqplist)
        {
            var item = one.Split(':');
            if (item.Length < 2)
            {
                break;
            }
            int _type = 0;
            int _num = 0;
            int.TryParse(item[0], out _type);
            int.TryParse(item[1], out _num);
            if (_num > 0)
                list.Add(new List<int>() { 5, _type, _num });
        }
        return list;
    }

    /// <summary>
    /// Same "type:num;..." format as getEqplist, with 4 as the first element of each triple.
    /// </summary>
    public List<List<int>> getHerolist()
    {
        List<List<int>> list = new List<List<int>>();
        string[] _herolist = herolist.Split(';');
        foreach (var one in _herolist)
        {
            var item = one.Split(':');
            if (item.Length < 2)
            {
                break;
            }
            int _type = 0;
            int _num = 0;
            int.TryParse(item[0], out _type);
            int.TryParse(item[1], out _num);
            if (_num > 0)
                list.Add(new List<int>() { 4, _type, _num });
        }
        return list;
    }

    /// <summary>
    /// Entries need three parts, "type:itemId:num", and become {itemId, type, num}. The item id
    /// comes first here, unlike the other lists, where the first element is a fixed number.
    /// </summary>
    public List<List<int>> getItemlist()
    {
        //考虑订单为物料活动
        List<List<int>> list = new List<List<int>>();
        string[] _itemlist = itemlist.Split(';');
        foreach (var one in _itemlist)
        {
            var item = one.Split(':');
            if (item.Length < 3)
            {
                break;
            }
            int _type = 0;
            int _itemId = 0;
            int _num = 0;
            int.TryParse(item[0], out _type);
            int.TryParse(item[1], out _itemId);
            int.TryParse(item[2], out _num);
            if (_num > 0)
                list.Add(new List<int>() { _itemId, _type, _num });
        }
        return list;
    }

    /// <summary>
    /// Concatenates in the order money, heroes, equipment, items; callers that display rewards see
    /// them in this order.
    /// </summary>
    public List<List<int>> getRewards()
    {
        List<List<int>> list = new List<List<int>>();
        list.AddRange(getMoney());
        list.AddRange(getHerolist());
        list.AddRange(getEqplist());
        list.AddRange(getItemlist());       //考虑订单为物料活动
        return list;
    }

}




#endregion


#region 活动

/// <summary>
/// Base activity. The defaults mean a plain activity reports every task as CANTGET with zero
/// progress, and getTask searches the tasks list.
/// </summary>
public abstract class GameActivity
{
    /// <summary>
    /// Static and shared by all activities; set only through Select.
    /// </summary>
    public static GameActivity current;
    public GameActivityFactory.UseType useType = GameActivityFactory.UseType.Normal;
    public int id = 0;
    public int order = 0;
    public string ui = "";
    public string bannerUrl = "";
    public string iconUrl = "";
    public string content;
    public int startTime;
    public int endTime;
    public int typeInt;
    /// <summary>
    /// Raw configuration JSON, parsed again by subclass constructors after the base constructor has
    /// run.
    /// </summary>
    public string json_info;

    /// <summary>
    /// Filled by subclasses such as ProgressActivity; the base ActivityGetStatus and getTask search
    /// this list.
    /// </summary>
    public List<AvtCondition> tasks = new List<AvtCondition>();
    /// <summary>
    /// JSON of claimed flags read by the AlreadyGet overrides; DaysTasks treats an empty string as
    /// nothing claimed.
    /// </summary>
    public string taskStateStr = string.Empty;
    
    #region 本地缓存下载进度位置保存
    /// <summary>
    /// Local resource paths, set only for the customized activity types in the constructor;
    /// otherwise null.
    /// </summary>
    string _bannerPath;
    string _iconPath;

    #endregion

    /// <summary>
    /// Set false for recall activities, whose end time comes from the player's recall data.
    /// </summary>
    public bool endRefresh = true;   //结束刷新界面
    public GameActivity(CommandDataObjects.ActiveInfo info)
    {
        id = info.id;
        order = info.active_order;
        content = info.content;
        iconUrl = info.icon;
        bannerUrl = info.banner;
        startTime = info.start_time;
        endTime = info.end_time;
        typeInt = info.active_type;
        json_info = info.json_info;

        ui = info.active_name;
        // is_show 0 means the time range is shown; any other value makes GetTimeContent return the
        // hidden-time text.
        showAvtTime = info.is_show==0;
        //UI与资源图定制
        var data = Data.Activity.create(info.active_type);
        if (data != null)
        {
            // Types 5–19, 38 and 39 take ui and content from Data.Activity and build resource
            // paths from its banner name; the icon path adds "_s".
            if ((info.active_type>4 && info.active_type <20) || (info.active_type == 38 || info.active_type == 39))
            {
                ui = data.ui;
                _iconPath = "banner/event/" + data.banner + "_s";
                _bannerPath = "banner/event/" + data.banner;
                content = data.content;
            }
        }

        // A parse error is logged and swallowed, so construction still finishes with the normal
        // type and end time.
        try
        {
            if (!String.IsNullOrEmpty(json_info))
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(json_info);
                // Only the string "1" marks a recall activity; the end time is then replaced by
                // the player's recall end time.
                if (dic.ContainsKey("is_recall_player") && dic["is_recall_player"].ToString() == "1")
                {
                    this.useType = GameActivityFactory.UseType.Recall;
                    endTime = PlayerData.Instance.recallInfo.recall_end_time;
                    endRefresh = false;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// 活动类型
    /// </summary>
    public ACTIVITY_TYPE type
    {
        get
        {
            return (ACTIVITY_TYPE)this.typeInt;
        }
    }

    public string typeInt2Str
    {
        get
        {
            return this.typeInt + "";
        }
    }

    /// <summary>
    /// Status strings for this activity's type from the factory, keyed by the type number as text;
    /// a new empty list when the type has no entry.
    /// </summary>
    public List<string> statusList
    {
        get
        {
            var dic = GameActivityFactory.Instance.activeStatus;
            List<string> result = new List<string>();
            if (dic.ContainsKey(typeInt2Str))
            {
                 result =dic[typeInt2Str];
            }
            return result;
        }
    }

    /// <summary>
    /// A non-empty bannerUrl maps to a cached file under persistentDataPath/Image named by the URL
    /// string's hash code; otherwise the fallback path is returned, which may be null.
    /// </summary>
    public string bannerPath
    {
        get
        {
            string v = string.IsNullOrEmpty(bannerUrl) ? null : Application.persistentDataPath + "/Image/" + bannerUrl.GetHashCode();
            if (!string.IsNullOrEmpty(bannerUrl))
                return v;
           
            return _bannerPath;
        }
    }

    public string iconPath
    {
        get
        {
            // Same rule as bannerPath, using iconUrl and the "_s" fallback path.
            string v = string.IsNullOrEmpty(iconUrl) ? null : Application.persistentDataPath + "/Image/" + iconUrl.GetHashCode();
            if (!string.IsNullOrEmpty(iconUrl))
               return v;
            return _iconPath;
        }
    }

    public bool showAvtTime
    {
        get; private set;
    }



    /// <summary>
    /// 任务是否完成
    /// </summary>
    /// <param name="mainKey"></param>
    /// <param name="paramKey"></param>
    /// <returns></returns>
    public virtual bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        return false;
    }

    /// <summary>
    /// 完成次数
    /// </summary>
    /// <param name="mainKey"></param>
    /// <param name="paramKey"></param>
    /// <returns></returns>
    public virtual bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        return false;
    }
    public virtual bool CanReplacement(int mainKey = 0, int paramKey = 0)
    {
        return false;
    }

    public virtual int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        return 0;
    }

    public virtual string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        return this.content;
    }
    public virtual int GetTaskModuleId(int mainKey = 0, int paramKey = 0) 
    {
        return 0;
    }

    public virtual string GetTimeContent()
    {
        // When showAvtTime is false the localized "hide time" text is returned instead of the
        // factory's time text.
        string result = showAvtTime ? GameActivityFactory.Instance.GetTimeContent(this) : StrUtil.GetText("hide time");
        return result;
    }

    /// <summary>
    /// Checks in priority order, so a task that is both claimed and claimable reports ALREDYGET;
    /// CANTGET only when all three checks fail.
    /// </summary>
    public virtual ACTIVITY_TASK_STATUS TaskGetStatus(int mainKey = 0, int paramKey = 0)
    {
        ACTIVITY_TASK_STATUS status = ACTIVITY_TASK_STATUS.CANTGET;
        if (AlreadyGet(mainKey, paramKey))
        {
            status = ACTIVITY_TASK_STATUS.ALREDYGET;
        }
        else if (CanGet(mainKey, paramKey))
        {
            status = ACTIVITY_TASK_STATUS.CANGET;
        }
        else if (CanReplacement(mainKey, paramKey))
        {
            status = ACTIVITY_TASK_STATUS.REPLACEMENTGET;
        }
        return status;
    }

    /// <summary>
    /// Returns CANGET if any task is claimable; otherwise the status of the last task checked; an
    /// empty list gives ALREDYGET.
    /// </summary>
    public virtual ACTIVITY_TASK_STATUS ActivityGetStatus()
    {
        ACTIVITY_TASK_STATUS status = ACTIVITY_TASK_STATUS.ALREDYGET;

        foreach (var one in tasks)
        {
            status = TaskGetStatus(one.mainKey, one.paramKey);
            if(status == ACTIVITY_TASK_STATUS.CANGET)
            {
                break;
            }
        }

        return status;
    }



    /// <summary>
    /// An unknown key gets a blank condition with an empty award, so callers can read need, type
    /// and award without checking for null.
    /// </summary>
    public virtual AvtTask getTask(int mainKey, int paramKey = 0)
    {

        AvtCondition task = tasks.Find(t => (t.mainKey == mainKey && t.paramKey == paramKey));
        if (task == null)
        {
            task = new AvtCondition();
            task.award = new AvtAward();
        }

        return task;
    }

    /// <summary>
    /// Marks this activity as the shared current one for any code that reads GameActivity.current.
    /// </summary>
    public void Select()
    {
        current = this;
    }
    public virtual bool IsShow()
    {
        bool result = true;
        return result;
    }

    /// <summary>
    /// Inclusive at both ends: a time equal to startTime or endTime counts as active.
    /// </summary>
    public virtual bool InActiveTm()
    {
        int timeNow = TimeManager.Instance.NowIntServer;
        return (timeNow >= startTime && timeNow <= endTime);
    }

    /// <summary>
    /// Positive before the start, zero at the start and negative after.
    /// </summary>
    public virtual int toStartTm
    {
        get {
            return startTime - TimeManager.Instance.NowIntServer;
        }
    }
}

/// <summary>
/// Adds nothing to the base, so all tasks use the base defaults.
/// </summary>
public class NoticeActivity : GameActivity
{
    public NoticeActivity(CommandDataObjects.ActiveInfo info) : base(info)
    {
        

    }


}

#region 组合活动1-天

/// <summary>
/// Multi-day activity keyed three ways: (0, 0) is the grand award, (day, 0) a day award and (day,
/// condition) a single condition award.
/// </summary>
public class DaysTasks : GameActivity
{
    /// <summary>
    /// Each day's mainKey is the number N from its "dayN" key.
    /// </summary>
    public List<AvtDayConditions> tasksDays = new List<AvtDayConditions>();
    /// <summary>
    /// Number of finished days needed before the grand award can be claimed.
    /// </summary>
    public int daysNeed = 0;
    public AvtAward totalAward = null;              //所有完成后，奖励物品：装备碎片&物资，数量随机

    public DaysTasks(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        // Days are read from "day1".."dayN" up to day_count; a missing day key is skipped, so day
        // numbers can have gaps.
        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(info.json_info);
        int day_count = 0;
        if (dic.ContainsKey("day_count"))
        {
            int.TryParse(dic["day_count"].ToString(), out day_count);
        }
        for (int i = 1; i <= day_count; i++)
        {
            string day = "day" + i;
            if (dic.ContainsKey(day))
            {
                tasksDays.Add(new AvtDayConditions(this.id, i, dic[day].ToString()));
            }
        }

        if (dic.ContainsKey("need"))
        {
            int.TryParse(dic["need"].ToString(), out daysNeed);
        }
        if (dic.ContainsKey("award"))
        {
            totalAward = new AvtAward(dic["award"].ToString());
        }
    }

    /// <summary>
    /// 返回今天是第几天
    /// </summary>
    public int todayIndex
    {
        get
        {
            //开始日期
            var avtStartDate = TimeManager.DeltDate("" + startTime, -18000);
            // A negative Days value gives day 1; otherwise Days + 1, e.g. 0 → 1 and 2 → 3.
            int start_index = avtStartDate.Days;
            return (start_index >= 0 ? start_index + 1 : 1);   //开始的话就返回1
        }
    }

    public AvtDayConditions todayAvtDayConditions
    {
        get
        {
            // Null when no configured day matches, such as after the last configured day.
            var ty = tasksDays.Find(td => td.mainKey == todayIndex);
            return ty;
        }
    }

    /// <summary>
    /// Checks the grand award (0, 0) first. It then scans today's conditions through their status
    /// property, which goes back through the factory to this activity. If no CANGET is found the
    /// result is the last condition's status, or ALREDYGET when today has no entry.
    /// </summary>
    public override ACTIVITY_TASK_STATUS ActivityGetStatus()
    {
        ACTIVITY_TASK_STATUS status = ACTIVITY_TASK_STATUS.ALREDYGET;

        if (TaskGetStatus() == ACTIVITY_TASK_STATUS.CANGET)      //总奖励领取
        {
            status = ACTIVITY_TASK_STATUS.CANGET;
        }
        else if (todayAvtDayConditions != null)
        {
            foreach (var one in todayAvtDayConditions.conditions)
            {
                status = one.status;
                if (status == ACTIVITY_TASK_STATUS.CANGET)
                {
                    break;
                }
            }

        }

        return status;
    }

    /// <summary>
    /// Parses taskStateStr on every call; it has the shape {"award": 1, "dayN": {"conditionM": 1,
    /// ...}}, where 1 marks a claimed award.
    /// </summary>
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool result = false;
        if (!String.IsNullOrEmpty(taskStateStr))
        {
            try
            {
                int dayId = mainKey;
                int conditionId = paramKey;
                string keyDay = "day" + dayId;
                string keyCondition = "condition" + conditionId;
                var dicState = JsonConvert.DeserializeObject<Dictionary<string, object>>(taskStateStr);
                if (dayId == 0)      //大奖
                {
                    string keyAward = "award";
                    if (dicState.ContainsKey(keyAward))
                    {
                        // Only the text "1" counts as claimed.
                        result = dicState[keyAward].ToString() == "1";      //这里标志[领取了的] 
                    }
                }
                else if (dayId != 0 && conditionId == 0)    //天奖
                {
                    AvtDayConditions avtDay = tasksDays.Find(td => td.mainKey == dayId);
                    if (dicState.ContainsKey(keyDay) && avtDay != null)
                    {
                        //查找天奖条件
                        var conditions = avtDay.conditions.FindAll(c => c.type == 21);
                        var tmp = JsonConvert.DeserializeObject<Dictionary<string, int>>(dicState[keyDay].ToString());
                        foreach (var one in conditions)
                        {
                            if (tmp.ContainsKey("condition" + one.paramKey))
                            {
                                result = (tmp["condition" + one.paramKey] == 1);
                                if (result == false)
                                    break;
                            }
                        }
                    }
                }
                else if (dayId != 0 && conditionId != 0)    //条件奖
                {
                    if (dicState.ContainsKey(keyDay))
                    {
                        var tmp = JsonConvert.DeserializeObject<Dictionary<string, int>>(dicState[keyDay].ToString());
                        if (tmp.ContainsKey(keyCondition))
                        {
                            result = tmp[keyCondition] == 1;
                        }
                    }

                }
                else
                {
                    Debug.Log("AlreadyGet: 条件未判断");
                }

            }
            catch (Exception e)
            {
                Debug.Log("====AlreadyGet: " + e);
            }
        }
        return result;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        int dayId = mainKey;
        int conditionId = paramKey;
        bool result = false;
        if (dayId == 0)      //大奖
        {
            // For example, with 3 finished days and daysNeed 3 the grand award is claimable; a
            // daysNeed of 0 is met at once.
            result = GetTaskProgress(mainKey, paramKey) >= daysNeed;
        }
        else if (dayId != 0 && conditionId == 0)    //天奖
        {
            // Day awards are always claimable, so their status depends only on AlreadyGet.
            return true;     //天奖永远满足
        }
        else if (dayId != 0 && conditionId != 0)    //条件奖
        {
            AvtCondition condition = getTask(mainKey, paramKey) as AvtCondition;
            // Progress comes from conditionSum, matched by this activity's id, the day and the
            // condition index.
            result = condition.need <= GetTaskProgress(mainKey, paramKey);
        }
        else
        {
            Debug.Log("CanGet: 条件未判断");
        }
        return result;
    }

    public override bool CanReplacement(int mainKey = 0, int paramKey = 0)
    {
        //这种情况一般是特定条件，自己指定
        return false;
    }

    /// <summary>
    /// The grand award yields "--" because getTask returns null for (0, 0); day awards use a
    /// day-numbered text.
    /// </summary>
    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {

        int dayId = mainKey;
        int conditionId = paramKey;
        string content = "--";

        AvtTask task = getTask(mainKey, paramKey);
        if (task == null)
        {
            return content;
        }

        if (dayId == 0)      //大奖
        {
        }
        else if (dayId != 0 && conditionId == 0)    //天奖
        {
            content = StrUtil.GetText("str_10562", dayId);
        }
        else if (dayId != 0 && conditionId != 0)    //条件奖
        {
            AvtCondition condition = task as AvtCondition;
            content = GameActivityFactory.Instance.GetTaskContent(condition.type, condition.need, condition.param);
        }
        else
        {
            Debug.Log("GetTaskContent: 条件未判断");
        }
        return content;
    }

    /// <summary>
    /// Only condition awards have a module id, taken from the factory by condition type; the grand
    /// award and day awards return 0.
    /// </summary>
    public override int GetTaskModuleId(int mainKey = 0, int paramKey = 0)
    {
        int dayId = mainKey;
        int conditionId = paramKey;
        int mId = 0;
        AvtTask task = getTask(mainKey, paramKey);
        if (task == null)
        {
            return 0;
        }

        if (dayId == 0)      //大奖
        {
        }
        else if (dayId != 0 && conditionId == 0)    //天奖
        {
        }
        else if (dayId != 0 && conditionId != 0)    //条件奖
        {
            AvtCondition condition = task as AvtCondition;
            mId = GameActivityFactory.Instance.GetTaskModuleId((condition.type));
        }
        return mId;
    }

    /// <summary>
    /// For the grand award, counts finished days. For a day award, returns the type 21 sum for that
    /// day. For a condition, returns the sum matched by id, condition index and day. A missing sum
    /// record gives 0.
    /// </summary>
    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        int dayId = mainKey;
        int conditionId = paramKey;
        var conditionSum = GameActivityFactory.Instance.conditionSum;
        int result = 0;
        if (dayId == 0)      //大奖
        {
            foreach (var one in tasksDays)      //统计完成多少条件
            {
                bool allFinished = true;
                foreach (var item in one.conditions)
                {
                    // A day counts as finished when none of its type 21 conditions has any status
                    // other than ALREDYGET, so a day with no type 21 condition counts. With three
                    // days where days 1 and 3 are fully claimed, the result is 2.
                    if (item.type == 21 && item.status != ACTIVITY_TASK_STATUS.ALREDYGET)
                    {
                        allFinished = false;
                        break;
                    }
                }
                result += allFinished ? 1 : 0;
            }
        }
        else if (dayId != 0 && conditionId == 0)    //天奖
        {
            var avtSum = conditionSum.Find(s => s.id == this.id && s.type == 21 && s.day_index == dayId);
            if (avtSum != null)
            {
                result = avtSum.sum;
            }
        }
        else if (dayId != 0 && conditionId != 0)    //条件奖
        {
            var avtSum = conditionSum.Find(s => s.id == this.id && s.index == conditionId && s.day_index == dayId);
            if (avtSum != null)
            {
                result = avtSum.sum;
            }
        }
        else
        {
            Debug.Log("GetTaskProgress: index=" + dayId + "条件未判断");
        }
        return result;

    }

    /// <summary>
    /// Returns null for (0, 0), the day object for (day, 0), which is null for an unknown day, and
    /// a blank condition with an empty award for an unknown condition.
    /// </summary>
    public override AvtTask getTask(int mainKey, int paramKey = 0)
    {
        int dayId = mainKey;
        int conditionId = paramKey;

        AvtCondition task = null;
        if (mainKey == 0)      //大奖
        {
            Debug.Log("getTask: 条件未处理");
        }
        else if (dayId != 0 && conditionId == 0)    //天奖
        {
            AvtDayConditions avtDay = tasksDays.Find(td => td.mainKey == dayId);
            return avtDay;
        }
        else if (dayId != 0 && conditionId != 0)    //条件奖
        {
            var avtDay = tasksDays.Find(td => td.mainKey == dayId);
            if (avtDay != null)
            {
                task = avtDay.conditions.Find(c => c.paramKey == conditionId);
            }
            if (task == null)
            {
                task = new AvtCondition();
                task.award = new AvtAward();
            }
        }
        else
        {
            Debug.Log("getTask: 条件未判断");
        }

        return task;
    }



}
#endregion

#region 组合活动2-事件

/// <summary>
/// Conditions go into tasks with mainKey 1 and thresholds into percents with mainKey 2. Percentage
/// progress is the summed percent of claimed conditions, which each threshold's CanGet compares
/// against.
/// </summary>
public class ProgressActivity : GameActivity
{
    public List<AvtPercent> percents = new List<AvtPercent>();

    public ProgressActivity(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(json_info);
        // A null parse leaves both lists empty.
        if (dic == null)
            return;

        int condition_count = 0;
        if (dic.ContainsKey("condition_count"))
        {
            int.TryParse(dic["condition_count"].ToString(), out condition_count);
        }
        for (int i = 1; i <= condition_count; i++)
        {
            string key = "condition" + i;
            if (dic.ContainsKey(key))
            {
                // Fields are filled directly from the JSON, not through parseInitData; the ids are
                // set afterwards.
                var avt = Newtonsoft.Json.JsonConvert.DeserializeObject<AvtCondition>(dic[key].ToString());
                avt.gameActivityId = info.id;
                avt.mainKey = 1;
                avt.paramKey = i;
                this.tasks.Add(avt);
            }
        }
        int percent_count = 0;
        if (dic.ContainsKey("percent_count"))
        {
            int.TryParse(dic["percent_count"].ToString(), out percent_count);
        }
        for (int i = 1; i <= percent_count; i++)
        {
            string key = "percent" + i;
            if (dic.ContainsKey(key))
            {
                var avt = Newtonsoft.Json.JsonConvert.DeserializeObject<AvtPercent>(dic[key].ToString());
                avt.gameActivityId = info.id;
                avt.mainKey = 2;
                avt.paramKey = i;
                this.percents.Add(avt);
            }
        }

    }

    /// <summary>
    /// State is a flat map such as {"condition1": 1, "percent2": 0}; any mainKey other than 1 reads
    /// the percent keys.
    /// </summary>
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool result = false;
        var _taskStatus = JsonConvert.DeserializeObject<Dictionary<string, int>>(taskStateStr);
        if (_taskStatus == null)
            return result;

        if (mainKey == 1)      //条件
        {
            string key_cond = "condition" + paramKey;
            if (_taskStatus.ContainsKey(key_cond))
            {
                result = (_taskStatus[key_cond] == 1);
            }
        }
        else    //百分比
        {
            string key_per = "percent" + paramKey;
            if (_taskStatus.ContainsKey(key_per))
            {
                result = (_taskStatus[key_per] == 1);
            }
        }
        return result;
    }

    /// <summary>
    /// For example, if claimed conditions are worth 30 and 20, progress is 50, so a threshold of 50
    /// can be claimed and one of 60 cannot.
    /// </summary>
    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool result = false;
        if (mainKey == 1)
        {
            AvtCondition task = getTask(mainKey, paramKey) as AvtCondition;
            result = (task.need <= GetTaskProgress(mainKey, paramKey));
        }
        else
        {
            AvtPercent task = getPercent(mainKey, paramKey);
            result = (task.percent <= GetTaskProgress(mainKey, paramKey));
        }
        return result;

    }

    public override bool CanReplacement(int mainKey = 0, int paramKey = 0)
    {
        return false;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        // Progress for a condition comes from conditionSum, matched by activity id and condition
        // index only; a missing record gives 0.
        if (mainKey == 1)       //当前条件进度
        {
            var conditionSum = GameActivityFactory.Instance.conditionSum;
            var avtSum = conditionSum.Find(s => s.id == this.id && s.index == paramKey);
            if (avtSum != null)
            {
                return avtSum.sum;
            }
            
        }
        else
        {
            int sum = 0;
            foreach (var one in tasks)
            {
                // Only claimed conditions count, since TaskGetStatus returns ALREDYGET only when
                // AlreadyGet is true.
                var sta = TaskGetStatus(one.mainKey, one.paramKey);
                if (sta == ACTIVITY_TASK_STATUS.ALREDYGET)
                {
                    sum += one.percent;
                }
            }
            return sum;
        }

        return 0;
    }

    /// <summary>
    /// Conditions are checked before thresholds and the first CANGET returns at once. Otherwise the
    /// result is the last status seen, or ALREDYGET when both lists are empty.
    /// </summary>
    public override ACTIVITY_TASK_STATUS ActivityGetStatus()
    {
        ACTIVITY_TASK_STATUS status = ACTIVITY_TASK_STATUS.ALREDYGET;

        foreach (var one in tasks)
        {
            status = TaskGetStatus(one.mainKey, one.paramKey);
            if (status == ACTIVITY_TASK_STATUS.CANGET)
            {
                return status;
            }
        }
        foreach (var one in percents)
        {
            status = TaskGetStatus(one.mainKey, one.paramKey);
            if (status == ACTIVITY_TASK_STATUS.CANGET)
            {
                return status;
            }
        }
        return status;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        string content = "--";

        if (mainKey == 1)      //条件奖
        {
            AvtCondition condition = getTask(mainKey, paramKey) as AvtCondition;
            if (condition != null)
            {
                content = GameActivityFactory.Instance.GetTaskContent(condition.type, condition.need, condition.param);
            }
        }
        else          //百分比奖
        {
            AvtPercent percent = getPercent(mainKey, paramKey);
            if (percent != null)
            {
                // A threshold's text is just its percent number.
                content = percent.percent + "";
            }
        }

        return content;
    }

    public override int GetTaskModuleId(int mainKey = 0, int paramKey = 0)
    {
        int mId = 0;

        if (mainKey == 1)      //条件奖
        {
            AvtCondition condition = getTask(mainKey, paramKey) as AvtCondition;
            if (condition != null)
            {
                mId = GameActivityFactory.Instance.GetTaskModuleId((condition.type));
            }
        }

        return mId;
    }

    public AvtPercent getPercent(int mainKey, int paramKey)
    {
        // Null when no threshold has these keys.
        AvtPercent task = percents.Find(p => (p.mainKey == mainKey && p.paramKey == paramKey));

        return task;
    }


}


#endregion

#region 体力倾销               Data.Activity.TiLiQingXiao
public class TiLiQingXiao : GameActivity
{
    public TiLiQingXiao(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }

    /// <summary>
    /// Claimed when the first status entry is "0"; CanGet keeps the base false, so the task is
    /// otherwise CANTGET.
    /// </summary>
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool result = false;

        if (this.statusList.Count > 0 && this.statusList[0] == "0")
        {
            result = true;
        }

        return result;
    }
}
#endregion

#region 寻络整顿               Data.Activity.XunLuoZhengDun
public class XunLuoZhengDun : GameActivity
{
    public XunLuoZhengDun(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}
#endregion


#region 斗技场王者
public class DouJiChangWangZhe : GameActivity
{
    public DouJiChangWangZhe(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }

    /// <summary>
    /// Same rule as TiLiQingXiao: the first status entry "0" means claimed.
    /// </summary>
    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool result = false;

        if (this.statusList.Count > 0 && this.statusList[0] == "0")
        {
            result = true;
        }

        return result;
    }
}
#endregion

#region 闪耀星辰商团(转盘抽物料活动) 
public class ShanYaoXingChenShangTuan : GameActivity
{
    public ShanYaoXingChenShangTuan(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}
#endregion

#region 鳗颇神江林(捞海鲜活动) 
public class ManPoShenJiangLin : GameActivity
{
    public ManPoShenJiangLin(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}
#endregion

#region 十二时辰　(时辰装备活动) 

public class TiaoZaoShiChang : GameActivity
{
    public TiaoZaoShiChang(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}

#endregion

#region 猎魔猎手　(做超级提炼小游戏结算奖励物料) 

public class LieMoLieShou : GameActivity
{
    public LieMoLieShou(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
    }
}

#endregion

#endregion
