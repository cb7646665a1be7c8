/*
 * Keeps the client's lists of challenges and achievements, each wrapping a server record with
 * lazily loaded config data and computed state. Init runs doInit, which requests all challenges
 * and then all achievements in sequence. The first load fills the lists, and later loads only copy
 * counts and progress onto entries already present, matched by id or type. After both requests it
 * raises AchieUpdate. The award property scans both lists to report whether anything can be
 * claimed, and Refresh receives Achie events registered in Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using CommandDataObjects;

public class AchieListener : MonoBehaviour
{
    public List<AchieOne> achies = new List<AchieOne>();
    public List<ChallenOne> challes = new List<ChallenOne>();

    public class AchieTransform
    {
    }

    /// <summary>
    /// Pairs a server challenge record with its 1-based position in the list response.
    /// </summary>
    public class ChallenOne
    {
        public ChallengeOne data;
        private Data.Challenge _detail;
        public int index;

        /// <summary>
        /// Config row loaded once by challenge id on first access; stays null while data is null.
        /// </summary>
        public Data.Challenge detail
        {
            get
            {
                if (_detail == null && data != null)
                {
                    _detail = Data.Challenge.create(data.id);
                }
                return _detail;
            }
        }

        public static ChallenOne create(ChallengeOne c,int idx)
        {
            ChallenOne one = new ChallenOne();
            one.data = c;
            one.index = idx;
            return one;
        }

        /// <summary>
        /// True once the count reaches the requirement and award is above zero.
        /// </summary>
        public bool ended
        {
            get
            {
                if (data == null)return false;
                return data.count >= detail.require && data.award > 0;
            }
        }

        /// <summary>
        /// Builds reward triples: gold as {201, 1, gold}, jewel as {201, 2, jewel}, then each item
        /// entry as {a[0], key, a[1]}. E.g. gold 500, jewel 0 and item {3001: [5, 2]} give
        /// [[201,1,500],[5,3001,2]]. A new list is built on every read.
        /// </summary>
        public List<List<int>> awards
        {
            get
            {
                if (data == null) return new List<List<int>>();
                List<List<int>> ret = new List<List<int>>();
                if (detail.gold > 0)
                {
                   ret.Add(new List<int>() { 201, 1, detail.gold });
                }
                if (detail.jewel > 0)
                {
                    ret.Add(new List<int>() { 201, 2, detail.jewel });
                }
                if (detail.item!=null)
                {
                    foreach (int key in detail.item.Keys)
                    {
                        var a = detail.item[key];
                        ret.Add(new List<int>() { a[0], key, a[1] });
                    }
                }
                return ret;
            }
        }
    }

    public class AchieOne
    {
        public AchievementOne data;
        Dictionary<int, DataAchievementEx.StageDetail> _stageDetails;
        /// <summary>
        /// Stage table derived from the achievement config, keyed by stage number; built once on
        /// first access.
        /// </summary>
        public Dictionary<int, DataAchievementEx.StageDetail> stageDetails
        {
            get
            {
                if (_stageDetails == null && data != null)
                {
                    _stageDetails = DataAchievementEx.StageTransform(detail);
                }
                return _stageDetails;
            }
        }
        private Data.Achievement _detail;
        public Data.Achievement detail
        {
            get
            {
                if (_detail == null && data != null)
                {
                    _detail = Data.Achievement.create(data.type);
                }
                return _detail;
            }
        }

        public static AchieOne create(AchievementOne a)
        {
            AchieOne one = new AchieOne();
            one.data = a;
            return one;
        }

        public bool ended
        {
            get
            {
                if (data == null)return false;
                // Ended when progress equals the stage number of the final stage.
                return data.progress == lastProgress;
            }
        }

        /// <summary>
        /// Requirement of the next stage, progress + 1; e.g. progress 2 reads stage 3. If that
        /// stage is absent or its requirement is 0, the final stage's requirement is used.
        /// </summary>
        public int require
        {
            get
            {
                if (data == null) return lastStage.require;
                int progress = data.progress + 1;
                DataAchievementEx.StageDetail d = !stageDetails.ContainsKey(progress) ? null : stageDetails[progress];
                if (d == null)return lastStage.require;
                return d.require != 0 ? d.require : lastStage.require;
            }
        }

        /// <summary>
        /// Sort key: 3 when every stage is done, 1 when the next stage is met, 2 otherwise. Types
        /// 43 and 44 compare differently: with stage1_require 7, count 3 and require 5, 7 + 1 - 3 =
        /// 5 is at most 5, giving 1. Other types need count &gt;= require.
        /// </summary>
        public int sortid
        {
            get
            {
                if (lastProgress == data.progress) return 3;
                bool conti = data.type == 43 || data.type == 44;
                return (conti && detail.stage1_require + 1 - data.count <= require) ||
                    (!conti && data.count >= require) ? 1 : 2;
            }
        }

        private int _lastProgress = 0;
        public int lastProgress
        {
            get
            {
                // 0 doubles as not computed, so the scan repeats on each read until a match is
                // found.
                if (_lastProgress == 0)
                {
                    // Counts positions from 1 in the dictionary's enumeration order. The last
                    // stage whose requirement equals stage6_require (types 43 and 44) or
                    // require_max (all others) sets the result.
                    int count = 1;
                    stageDetails.ToList().ForEach(one =>
                        {
                            if (data != null && (data.type == 44 ||
                                data.type == 43
                                ))
                            {
                                if (one.Value.require == detail.stage6_require)
                                {
                                    _lastProgress = count;
                                }
                            }
                            else
                            {
                                if (one.Value.require == detail.require_max)
                                {
                                    _lastProgress = count;
                                }
                            }
                            count++;
                        });
                }
                return _lastProgress;
            }
        }

        DataAchievementEx.StageDetail _lastStage = null;
        /// <summary>
        /// Cached after a scan in which the last stage whose requirement equals require_max wins;
        /// it stays null, and the scan reruns, if none matches.
        /// </summary>
        public DataAchievementEx.StageDetail lastStage
        {
            get {
                if (_lastStage == null)
                {
                    stageDetails.ToList().ForEach(one =>
                    {
                        if (one.Value.require == detail.require_max)
                        {
                            _lastStage = one.Value;
                        }
                    });
                }
                return _lastStage;
            }
        }

        /// <summary>
        /// Same triple format as ChallenOne.awards, taken from the next stage, or from the final
        /// stage when the next one is absent or has a zero requirement.
        /// </summary>
        public List<List<int>> awards
        {
            get
            {
                if (data == null)return new List<List<int>>();
                int progress = data.progress + 1;
                DataAchievementEx.StageDetail d = !stageDetails.ContainsKey(progress) ? null : stageDetails[progress];
                if (d == null)d = lastStage;
                if (d.require == 0) d = lastStage;
                if (d == null) return new List<List<int>>();
                List<List<int>> ret = new List<List<int>>();
                if (d.gold > 0)
                {
                    ret.Add(new List<int>() { 201, 1, d.gold });
                }
                if (d.jewel > 0)
                {
                    ret.Add(new List<int>() { 201, 2, d.jewel });
                }
                if (d.item!=null)
                {
                    foreach (int key in d.item.Keys)
                    {
                        var a = d.item[key];
                        ret.Add(new List<int>() { a[0], key, a[1] });
                    }
                }
                return ret;
            }
        }
    }

    /// <summary>
    /// Checks challenges first: one is claimable when its count reaches the requirement and award
    /// is still 0. Only if none is found are achievements checked, needing not ended and count at
    /// least the next stage's requirement. Once ret is true the lambdas keep it true.
    /// </summary>
    public bool award
    {
        get
        {
            if (achies == null) return false;
            bool ret = false;
            challes.ForEach(one =>
                {
                    ret = !ret ? one.data.count >= one.detail.require && one.data.award == 0 : true;
                });

            if (!ret)
            {
                achies.ForEach(one =>
                    {
                        ret = !ret ? !one.ended && one.data.count >= one.require : true;
                    });
            }
            return ret;
        }
    }

    private static AchieListener instance = null;
    /// <summary>
    /// Lazily creates a host GameObject; Start then keeps it across scenes and registers Refresh.
    /// </summary>
    public static AchieListener Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject o = new GameObject("achie_listener");
                instance = o.AddComponent<AchieListener>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Copied from the challenge response on each successful load.
    /// </summary>
    public int free;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        EventMgr.Ins.RegistEvent(EvtType.Achie, Refresh);
    }

    public void Init()
    {
        StartCoroutine(doInit());
    }

    /// <summary>
    /// Emptying the lists makes the next doInit rebuild them from the responses instead of updating
    /// in place.
    /// </summary>
    public void Clear()
    {
        if(achies!=null)achies.Clear();
        if(challes!=null)challes.Clear();
    }

    /// <summary>
    /// Each request is yielded so achievements load after challenges. A non-zero code skips that
    /// response's update. Records in a later response with no existing entry are not added, since
    /// the lists are only filled while empty.
    /// </summary>
    IEnumerator doInit()
    {
		yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.ChallengeGetall,ServerCommand.URLType.Game, ServerCommand.SendType.Get)
			.send<CommandDataObjects.ChallengeGetallResponce>(delegate(int code,CommandDataObjects.ChallengeGetallResponce obj) {
			if(code!=0){return;}
			
			free = obj.free;
			if(challes.Count==0)
			{
				int index = 1;
				obj.info.ForEach(delegate(CommandDataObjects.ChallengeOne one) {
					challes.Add(ChallenOne.create(one,index));
					index++;
				});
			}
			else
			{
				challes.ForEach(delegate(ChallenOne one) {
					CommandDataObjects.ChallengeOne c = obj.info.Find(delegate(ChallengeOne o) {
						return o.id==one.data.id;
					});
					if(c!=null){
						one.data.count = c.count;
					}
				});
			}

		},null));
            
            

		yield return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.AchievementGetall,ServerCommand.URLType.Game, ServerCommand.SendType.Get)
            .send<CommandDataObjects.AchievementGetallResponce>(delegate(int code, CommandDataObjects.AchievementGetallResponce obj) {
			if(code!=0){return;}
			if (achies.Count == 0)
			{
				obj.list.ForEach(delegate(CommandDataObjects.AchievementOne one) {
					achies.Add(AchieOne.create(one));
				});
			}
			else
			{
				achies.ForEach(delegate(AchieOne one) {
					CommandDataObjects.AchievementOne a = obj.list.Find(delegate(CommandDataObjects.AchievementOne o) {
							return o.type == one.data.type;
					});

					if (a != null)
					{
						one.data.progress = a.progress;
						one.data.count = a.count;
					}
                });
			}
		},null));
        // Raised after both requests finish, whether or not they succeeded.
        EventMgr.Ins.DoEvent(EvtType.AchieUpdate);
        yield return 0;
    }
    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Achie, Refresh);
    }

    /// <summary>
    /// p[0] carries the event as an int and an optional second element an int argument, 0 when
    /// absent.
    /// </summary>
    void Refresh(params object[] p)
    {
        if (p.Length < 1) return;
        AchieEvent evt = (AchieEvent)((int)p[0]);
        int arg = p.Length == 2 ? (int)p[1] : 0;
        if (!this.GoExist()) return;
        switch (evt)
        {
            case AchieEvent.Level:
            case AchieEvent.Ce:
            case AchieEvent.EnterGuild:
            case AchieEvent.ItemGain1:
            case AchieEvent.ItemGain2:
            case AchieEvent.ItemGain3:
            case AchieEvent.ItemGain4:
            case AchieEvent.ItemGain5:
            case AchieEvent.Draw1:
            case AchieEvent.Draw2:
            case AchieEvent.GoldTotal:
            case AchieEvent.WinMain:
            case AchieEvent.WinAdv:
            case AchieEvent.WinSula:
            case AchieEvent.WinRaidBoss:
            case AchieEvent.MapMain:
            case AchieEvent.PVPLevel:
            case AchieEvent.Zanzhu:
            case AchieEvent.WinTowerAtk:
            case AchieEvent.WinTowerDef:
            case AchieEvent.TowerLevel:
            case AchieEvent.Class1Num:
            case AchieEvent.Class1Star:
            case AchieEvent.PVPBattleCount1:
            case AchieEvent.EqpResolvea:
            case AchieEvent.RaidBossPVP:
            case AchieEvent.BookGain:
            case AchieEvent.Bond1:
            case AchieEvent.Bond2:
            case AchieEvent.Bond3:
            case AchieEvent.PVPRank:
            case AchieEvent.GuildRank:
            case AchieEvent.StarNumMain:
            case AchieEvent.StarNumEqp:
            case AchieEvent.StarNumRank:
            case AchieEvent.LosePVP:
            case AchieEvent.WinPVP:
                break;
        }


    }

    void Update()
    {

    }
}
