/*
 * Runs a timed quiz activity inside daily open windows. DayCycleMgr turns a JSON object with
 * "point" (hours of the day) and "duration" (seconds) into absolute open timestamps from today to
 * the activity end. It also answers whether now lies in a window and how long remains.
 * QuestionAnswer owns a QuestionMgr holding that schedule plus the current questions. Callers Init
 * the question ids, then call StartAnswer, SelectAnswer and EndAnswer for each question, and
 * finally GetDoneResult to build the submission string. Rank reward tiers from
 * ActiveQuestionRankBonus become tasks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class DayCycleMgr
{

    /// <summary>
    /// Window length in seconds; left at zero when absent, which makes inAvtTm always true.
    /// </summary>
    public int duration;
    public List<int> dayOpenTms;   //每日什么时间开放

    public List<int> openTms;  //从今天开始到活动结束，开放时间

    public DayCycleMgr(string jsonInfo, int endTime)
    {

        dayOpenTms = new List<int>();
        openTms = new List<int>();

        duration = 0;
        openTms = new List<int>();
        dayOpenTms = new List<int>();

        if (!string.IsNullOrEmpty(jsonInfo))
        {
            try
            {
                var jsonone = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonInfo);

                if (jsonone.ContainsKey("point"))
                {
                    foreach (string hm in jsonone["point"].Split(','))
                    {
                        // An hour of "20" becomes 72000, the seconds after midnight.
                        dayOpenTms.Add(int.Parse(hm) * 60 * 60); //一天中开放时间 秒
                    }
                }
                if (jsonone.ContainsKey("duration"))
                {
                    duration = int.Parse(jsonone["duration"]);
                }
            }
            catch (Exception ee)
            {
                Debug.Log(ee);
            }

            // totalDays counts calendar days from today to the end date, so the loop covers today
            // through the end day inclusive. Entries are ordered by day, then by the order of
            // points, and each is kept only if not after endTime. With points 12,20 and an end
            // tomorrow at 13:00, the entries are today 12:00, today 20:00 and tomorrow 12:00.
            int totalDays = (endTime.ToDateTime().Date - TimeManager.Instance.Today).Days;

            for (int i = 0; i <= totalDays; i++)
            {
                foreach (int pp in dayOpenTms)
                {
                    int todayTimestamp = pp + i * 24 * 60 * 60 + TimeManager.DateTime2Timestamp(TimeManager.Instance.Today); //今天 + 每日开放时间
                    if (todayTimestamp <= endTime) openTms.Add(todayTimestamp);
                }

            }
        }
    }

    public bool inAvtTm
    {
        get
        {
            // Otherwise now must lie in some window from its start to start plus duration, with
            // both ends inclusive.
            if (duration == 0) return true;
            foreach (int tm in openTms)
            {
                if (TimeManager.Instance.NowIntServer >= tm && TimeManager.Instance.NowIntServer <= tm + duration) return true;
            }
            return false;
        }
    }

    public int nextAvtTm
    {
        get
        {
            // Returns the first listed open time at or after now, or 0 when none remains, in which
            // case avtNextLeftTm is 0 minus now.
            for (int i = 0; i < openTms.Count; i++)
            {
                int ctm = openTms[i];
                if (TimeManager.Instance.NowIntServer <= ctm)
                {
                    return ctm;
                }

            }
            return 0;
        }
    }

    public int curAvtBeginTm
    {

        get
        {
            // Returns the entry just before the first one still in the future, or 0 if even the
            // first is ahead. When all have passed it returns the last entry, or 0 for an empty
            // list, so the result is the latest start not after now only when openTms ascends.
            for (int i = 0; i < openTms.Count; i++)

            {

                int ctm = openTms[i];
                if (TimeManager.Instance.NowIntServer < ctm)
                {
                    if (i == 0) //还没到
                    {
                        return 0;
                    }
                    else
                    {
                        return openTms[i - 1];
                    }
                }
            }

            return openTms.LastOrDefault();
        }

    }

    public int avtLeftTm
    {
        get
        {
            // With openings at 1000 and 5000, duration 600 and now 1200, this is 1000+600-1200 =
            // 400; it goes negative once the window has closed.
            return curAvtBeginTm + duration - TimeManager.Instance.NowIntServer;
        }
    }

    public int avtNextLeftTm
    {
        get
        {
            return nextAvtTm - TimeManager.Instance.NowIntServer;
        }
    }


}
public class QuestionAnswer : GameActivity
{
    public QuestionAnswer.QuestionMgr questionMgr;
    public CommandDataObjects.QuestionRankResponce rankInf;

    public QuestionAnswer(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        questionMgr = new QuestionAnswer.QuestionMgr(json_info, endTime);
        //初始化活动奖励礼包

        Data.ActiveQuestionRankBonus.create(0);

        foreach (Data.ActiveQuestionRankBonus bx in Data.ActiveQuestionRankBonus.items.Values)
        {
            // Tiers with lv 0 are skipped, and each other tier's lv serves as both mainKey and
            // need.
            if (bx.lv == 0) continue;
            AvtCondition tCond = new AvtCondition();
            tCond.gameActivityId = info.id;
            tCond.mainKey = bx.lv;
            tCond.paramKey = 0;

            tCond.need = bx.lv;
            tCond.award = new AvtAward();

            // Same money encoding as the other activities, with jewel stored in the Diamond slot.
            int[] tmpMoney = new int[GameActivityFactory.Instance.resType.Count];
            if (bx.guild_coin > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.GuildPoint; })] = bx.guild_coin;
            }
            if (bx.pvp_coin > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.PvpPoint; })] = bx.pvp_coin;
            }
            if (bx.jewel > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.Diamond; })] = bx.jewel;
            }
            if (bx.ap > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.Ap; })] = bx.ap;
            }
            if (bx.gold > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.Gold; })] = bx.gold;
            }
            if (bx.sula_coin > 0)
            {
                tmpMoney[GameActivityFactory.Instance.resType.FindIndex((i) => { return i == ResType.SuLaPoint; })] = bx.sula_coin;
            }
            tCond.award.money = tmpMoney[0] + "";

            for (int i = 1; i < tmpMoney.Length; i++)
            {
                tCond.award.money += "," + tmpMoney[i];
            }

            GameActivityFactory.Instance.parseToAvtAward(bx.hero_list, bx.item_list, bx.eqp_list, ref tCond.award);
            tasks.Add(tCond);
        }

    }


    public void InitQuestions(List<int> ques)
    {
        questionMgr.Init(ques);
    }

    public override bool AlreadyGet(int mainKey = 0, int paramKey = 0)
    {
        bool already = false;

        return already;
    }

    public override bool CanGet(int mainKey = 0, int paramKey = 0)
    {
        bool canGet = true;//默认必满足
        // The initial true is overwritten, so claims depend only on being inside an open window.
        canGet = questionMgr.dayCycleMgr.inAvtTm;
        return canGet;
    }

    public override int GetTaskProgress(int mainKey = 0, int paramKey = 0)
    {
        //条件进度
        return 0;
    }

    public override string GetTaskContent(int mainKey = 0, int paramKey = 0)
    {
        string content = "---";

        return content;
    }

    #region 辅助类
    /// <summary>
    /// Holds one question's state: endTm is set by StartAnswer, the chosen answer by SelectAnswer,
    /// and the done flag and elapsed time by EndAnswer.
    /// </summary>
    public class Question
    {
        public Data.ActiveQuestion qa;

        private int doneAnswerId;
        private int doneTm;

        public List<KeyValuePair<int, string>> answers = new List<KeyValuePair<int, string>>();

        public bool _done;
        public int endTm;

        public Question(int queId)
        {
            qa = Data.ActiveQuestion.create(queId);
            done = false;
            answers = getRandomAnswers();
        }
        public bool done
        {
            get
            {
                return _done;
            }
            private set
            {
                _done = value;
            }
        }

        public int leftTm
        {
            get
            {
                int tm = endTm - TimeManager.Instance.NowIntServer;
                return tm <= 0 ? 0 : tm;
            }
        }

        public void StartAnswer()
        {
            endTm = qa.time + TimeManager.Instance.NowIntServer;
        }
        public void SelectAnswer(int answerId)
        {
            doneAnswerId = answerId;
        }
        public void EndAnswer()
        {
            done = true;
            // Elapsed time is the limit minus the time left, clamped to 1..qa.time; a 30-second
            // limit ended with 12 seconds left gives 18, and ending after the deadline gives 30.
            doneTm = qa.time - leftTm;
            doneTm = doneTm < 1 ? 1 : doneTm;
            doneTm = doneTm > qa.time ? qa.time : doneTm;
        }
        public string GetDoneResult()
        {
            string rs = string.Empty;
            if (done)
            {
                // Formats the result as id:answer:seconds, such as 7:2:18, and returns an empty
                // string until EndAnswer has run.
                rs = qa.id + ":" + doneAnswerId + ":" + doneTm;
            }
            return rs;
        }

        List<KeyValuePair<int, string>> getRandomAnswers()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            List<int> keys = qa.ans_text.Keys.ToList();
            // Shuffles the keys by swapping each position with a random one anywhere in the list
            // (Random.Range's int upper bound is exclusive); ids stay paired with their own text.
            for (int i = 0; i < keys.Count; i++)
            {
                int radIndex = UnityEngine.Random.Range(0, keys.Count);
                int cash = keys[i];
                keys[i] = keys[radIndex];
                keys[radIndex] = cash;
            }

            foreach (int key in keys)
            {
                list.Add(new KeyValuePair<int, string>(key, qa.ans_text[key]));
            }
            return list;
        }

    }
    public class QuestionMgr
    {
        public DayCycleMgr dayCycleMgr;

        public List<Question> curQuestions = new List<Question>();

        /// <summary>
        /// -1 means no question has started; StartAnswer increments before use, so the first call
        /// points at index 0.
        /// </summary>
        public int curQuestionIndex = -1;
        public QuestionMgr(string jsonInfo, int endTime)
        {
            dayCycleMgr = new DayCycleMgr(jsonInfo, endTime);


        }
        public Question curQuestion
        {
            get
            {
                // An index outside the list is logged, and a new Question built from id 1 is
                // returned in place of null.
                if (curQuestions.Count > 0 && curQuestionIndex > -1 && curQuestionIndex < curQuestions.Count)
                {
                    return curQuestions[curQuestionIndex];
                }
                else
                {
                    Debug.Log("QuestionAnswer: curQuestionIndex超过范围 " + curQuestionIndex + " " + curQuestions.Count);
                }
                return new Question(1);
            }
        }

        public void Init(List<int> qIds)
        {
            // Resets the index so the next StartAnswer begins at the first question.
            curQuestionIndex = -1;
            curQuestions = new List<Question>();
            foreach (int qId in qIds)
            {
                curQuestions.Add(new Question(qId));
            }
        }

        public void StartAnswer()
        {
            curQuestionIndex++;
            curQuestion.StartAnswer();
        }
        public void SelectAnswer(int answerId)
        {
            curQuestion.SelectAnswer(answerId);
        }
        public bool EndAnswer()
        {
            curQuestion.EndAnswer();
            // Becomes true once the current question is the last; with three questions, it is true
            // after EndAnswer at index 2.
            return curQuestionIndex >= curQuestions.Count - 1;
        }

        public string GetDoneResult()
        {
            string rs = string.Empty;
            foreach (Question q in curQuestions)
            {
                // Unfinished questions still add an empty field, so two questions with only the
                // first done give "7:2:18," after the leading comma is removed.
                rs += "," + q.GetDoneResult();
            }
            if (!string.IsNullOrEmpty(rs)) rs = rs.Remove(0, 1);
            Debug.Log("GetDoneResult: " + rs);
            return rs;
        }
        public bool done
        {
            get
            {
                // True when every question is done, and also for an empty list.
                foreach (Question q in curQuestions)
                {
                    if (!q.done)
                        return false;
                }
                return true;
            }
        }

    }

    #endregion

}
