/*
 * Loads skill definitions from JSON into a static dictionary keyed by id. create fills it on first
 * use and then answers lookups from it. A file under persistentDataPath takes priority over the
 * bundled resource. The JSON root is an object whose "skill" array holds the entries. Each skill
 * lists target groups with filter names, a range and buff configs, plus display info that formats
 * a localized description with level-dependent values.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using System;
using System.Linq;

public class SkillData
{
    public class TargetGroup : ICloneable
    {
        [JsonIgnore]
        public Skill.Filter filter  
        { 
            get 
            {
                // Starts from Filters.None and adds each named filter with the + operator of
                // Skill.Filter. A null filters array gives None.
                Skill.Filter f = Skill.Filters.None;
                if (filters != null)
                {
                    Array.ForEach(filters, (filter) => {
                        f += Skill.Filters.get(filter);
                    });
                }
                return f;
            } 
        }
        public string[] filters;
        public Skill.Range range;
        public List<BuffConfig> effects { get; set; }

        #region ICloneable implementation

        public object Clone ()
        {
            // A shallow copy: the filters array and the effects list are shared with the original.
            return this.MemberwiseClone();
        }

        #endregion
    }

    public class BuffConfig
    {
        public string type;
        [JsonIgnore]
        public Effects effect { get { return type == null ? Effects.None : (Effects)Enum.Parse(typeof(Effects), type, true); } }
        public List<float> rate;
        public List<float> add;
        public List<float> duration;
        public Buff.SuperimposeType superimpose;
        public List<BuffConfig> follows;
        public List<float> chance;
        public bool showIcon;
    }

    public bool endAsTrigger;//技能cast结束不作为激活状态结束,只作为trigger
    public float castTime;//cast状态剩余时间
    public float forceCastTime;//不满足条件状态下取消按钮锁定时间
    public int effectId;//配置中的fileId，与sourceEffect不同，作为info传递到战斗中表现不同
    public bool silentCooldown;//技能是否进入cooldown状态，除了PVE BOSS开大永远置为安静状态

    public int repeat = 1;
    public bool instantReady = true;
    public float startProgress = 1.0f;
    public List<TargetGroup> target {get; set;}
    
    public class SkillDisplayInfo
    {
        public string desc;
        public List<List<float>> values;
        public string dialog;

        public string description(int level)
        {
            // The localized text can use placeholders {0} to {6}, one for each of the first seven
            // value lists.
            string des = string.Format(StrUtil.GetText(desc), displayValue(0, level), displayValue(1, level), displayValue(2, level), displayValue(3, level), displayValue(4, level), displayValue(5, level), displayValue(6, level));
            return des;
        }

        string displayValue(int index, int level)
        {
            float value = 0f;
            if (values != null && values.Count > index)
            {
                List<float> displayValues = values[index];
                int realIndex = level - 1;
                
                if (realIndex < 0) realIndex = 0;
                // level is 1-based and clamped at 0, and levels past the end reuse the last value.
                // For example, level 5 with [1,2,3] gives index 4, which is out of range, so the
                // result is 3. A missing list gives "0", and an empty list makes Last() throw.
                value = displayValues.Count <= realIndex ? displayValues.Last() : displayValues[realIndex];
                
            }
            return value.ToString();
        }
    }
    public int id;
    public List<int> enchants;
    public List<float> cd;
    public SkillDisplayInfo skill_desc;
    public int update;
    public string skill_name;
    public string icon;
    public string dialog;
    public static Dictionary<int, SkillData> skills;
    public static SkillData create(int id)
    {
        if (skills == null)
        {
            try
            {
                string content;
                string file = Application.persistentDataPath + "/new_data/skill_data.json.txt";
                if (File.Exists(file))
                {
                    content = File.ReadAllText(file);
                }
                else
                {
                    content = (ResLoader.Load("new_data/skill_data.json") as TextAsset).text;            
                }
                // If the content is empty, skills stays null, so the next create call tries the
                // load again.
                if (content != null && content.Length > 0)
                {
                    skills = new Dictionary<int, SkillData>();
                    Dictionary<string, List<SkillData>> skillDict = JsonConvert.DeserializeObject<Dictionary<string, List<SkillData>>>(content);
                    if (skillDict != null && skillDict.ContainsKey("skill"))
                    {
                        skillDict["skill"].ForEach((s) => {
                            // A duplicate id makes Add throw. The catch below then logs the error
                            // and leaves skills partly filled but non-null, so it is not reloaded.
                            skills.Add(s.id, s);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return skills != null && skills.ContainsKey(id) ? skills[id] : null;
    }
    
}
