/*
 * Drives a hero card's skill screen. A card-change event rebuilds the card's skill list, fills up
 * to four skill buttons and loads one skill into the detail area. LoadSKill shows the skill's
 * name, description, icon and gold and book price, and wires both upgrade buttons through one
 * shared affordability check. On success, OnSkillLevelup updates the cached skill level, stores it
 * in skillTo and re-runs OnIndexChanged, so the same skill stays selected. currentData is set in
 * OnIndexChanged and must be in place before levelLimit or LoadSKill are used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Card skill panel.
/// </summary>
public class CardSkillPanel : MonoBehaviour
{
    public delegate void SkillUpcbk();

    /// <summary>
    /// The skill list.
    /// </summary>
    public List<GameObject> skillList; //技能列表

    /// <summary>
    /// Card received through the card-change event; levelLimit and the cost lookups read it.
    /// </summary>
    public HeroCard currentData;
    /// <summary>
    /// Optional effect object that is moved under the button of the skill being shown.
    /// </summary>
    public Transform SingleEffect;

    /// <summary>
    /// popup.
    /// </summary>
    public Transform popup
    {
        get { return transform.Find("popup_skill"); }
    }

    /// <summary>
    /// awake this instance.
    /// </summary>
    void Awake()
    {
        // Pairs with the removal in OnDestroy, so a destroyed panel is no longer called on card
        // changes.
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
    }

    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
    }

    /// <summary>
    /// Gets the level limit.
    /// </summary>
    /// <value>The level limit.</value>
    int levelLimit { get { return currentData.hero.rank_lv * 5; } }

    /// <summary>
    /// Skills the display value.
    /// </summary>
    /// <returns>The display value.</returns>
    /// <param name="skill">Skill.</param>
    /// <param name="key">Key.</param>
    /// <param name="level">Level.</param>
    string skillDisplayValue(Data.Skill skill, string key, int level)
    {
        Dictionary<string, List<float>> display_attr = skill.display_attr;
        // Values are read at level minus one, so level 3 reads entry 2 of the list stored under
        // key.
        int lvTo = level >= 1 ? (level - 1) : 1;
        return display_attr[key][lvTo].ToString();
    }

    /// <summary>
    /// Skills the desc.
    /// </summary>
    /// <returns>The desc.</returns>
    /// <param name="info">Info.</param>
    string skillDesc(CommandDataObjects.Skill info)
    {
        // skill_key must be a numeric string, since int.Parse throws on anything else; the
        // description is produced for the skill's current level.
        SkillData data = SkillData.create(int.Parse(info.skill_key));
        int lv = info.skilllv;
        string desc = string.Empty;
        desc = data.skill_desc.description(lv);
        return desc;
    }

    /// <summary>
    /// Loads the skill.
    /// </summary>
    /// <param name="skill">Skill.</param>
    void LoadSKill(CommandDataObjects.Skill skill, HeroCard card)
    {
        int skillKey = int.Parse(skill.skill_key);
        SkillData skData = SkillData.create(skillKey);
        if (skData == null)
            return;
        // The skill's position among the card's skills picks its button, so index 2 maps to btn_3.
        // A key not in the list gives -1 and looks up btn_0; when that is not found, the effect
        // stays where it is.
        int index = currentData.GetSkills().FindIndex(o => o + "" == skill.skill_key);
        Debug.Log("index=========" + index);
        var skillSingleParent = transform.Find("skillList/btns/btn_" + (index + 1));
        if (skillSingleParent != null && SingleEffect != null)
        {
            SingleEffect.SetParent(skillSingleParent);
            SingleEffect.localPosition = Vector3.zero;
        }
        // True when the skill data has update 2 or the skill is still at level 0. Either case
        // hides the level label, the upgrade button, the price and the all-levels button.
        bool levelMax = skData.update == 2 || skill.skilllv == 0;
        if (skData == null)
            return;
        // Keys not ending in 0 count as energy skills and show back_2 instead of the frame;
        // OnIndexChanged uses the same last digit to type missing skills.
        bool isEnergy = !skill.skill_key.EndsWith("0");

        Transform info = transform.Find("skillList");
        // Skill type 1 gets the red title frame and uses the active cost columns below; other
        // types use the violet frame and the passive costs.
        info.Find("name/Sprite").GetComponent<UISprite>().spriteName = (skill.skilltype == 1 ? "frame_titp_red" : "frame_titp_vi");
        info.Find("name").Text(skData.skill_name);
        info.Find("discription").Text(skData.skill_desc.description(skill.skilllv));

        info.Find("skillicon").DoTexture("skill/" + skData.icon, false, false);
        info.Find("skillicon/lv").gameObject.SetActive(!levelMax);
        info.Find("btn").gameObject.SetActive(!levelMax);
        info.Find("price").gameObject.SetActive(!levelMax);

        // Shows the current level over levelLimit, which is rank_lv times 5, so rank 4 gives a cap
        // of 20.
        info.Find("skillicon/lv").Text(StrUtil.GetText("str_10468", skill.skilllv) + "/" + levelLimit);
        info.Find("skillicon/name").Text(skill.skilltype != 1 ? skData.skill_name : string.Empty);
        // Skills at level 0 get a light grey name, 200/255 per channel.
        info.Find("skillicon/name").GetComponent<UILabel>().color = skill.skilllv != 0 ? Color.white : new Color(200f/ 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
        info.Find("skillicon/back_2").gameObject.SetActive(isEnergy);
        info.Find("skillicon/back_3").gameObject.SetActive(skill.skilllv == 0);
        info.Find("skillicon/frame").gameObject.SetActive(!isEnergy);

        // The cost row is chosen by the current level; when no row exists, both prices stay 0.
        Data.SkillCost cost = Data.SkillCost.create(skill.skilllv);

        int cost1 = 0;
        int cost2 = 0;
        if (cost != null)
        {
            // Gold cost is indexed by card color minus one, so color 1 reads entry 0. Both costs
            // are then scaled by the activity factors and rounded up: 101 gold at factor 0.5 gives
            // 50.5 and then 51.
            cost1 = skill.skilltype == 1 ? cost.active_skill_cost[currentData.color - 1] : cost.passive_skill_cost[currentData.color - 1];
            cost2 = skill.skilltype == 1 ? cost.active_skill_book : cost.passive_skill_book;
            cost1 = Mathf.CeilToInt(cost1 * GameActivityFactory.Instance.Avt_Gold_SkillLvUpCost(currentData.typeId));
            cost2 = Mathf.CeilToInt(cost2 * GameActivityFactory.Instance.Avt_Book_SkillLvUpCost(currentData.typeId));
            Debug.Log("cost book:" + cost2);
        }
        info.Find("price").Text(string.Empty + cost1);
        info.Find("price/skillbook").Text(string.Empty + cost2);

        // Runs on every click with the costs captured here. Gold is tested before skill books, so
        // only the first shortage shows a tip.
        System.Func<bool> condition = () => {
            if (PlayerData.Instance.gold < cost1)
            {
                Util.Tip(StrUtil.GetText("str_10013"));
                return false;
            }

            if (PlayerData.Instance.skillbookNums < cost2)
            {
                Util.Tip(StrUtil.GetText("您的技能书不足"));
                return false;
            }

            return true;
        };

        // The detail button upgrades by one level; the BottomRight button below sends the
        // all-levels command instead.
        info.Find("btn").OnClick((go) => {
            if (condition())
                OnSkillLevelup(skill, card);
        });

        Util.SetActiveSafe(transform.Find("BottomRight/Button_1"), !levelMax);
        Util.OnClick(transform.Find("BottomRight/Button_1"), (go) => {
            if (condition())
                OnSkillLevelup(skill, card, true);
        });
        // Clears the selection hint, so later card changes open on the first skill again.
        skillTo = null;
    }

    /// <summary>
    /// Skill to reopen after an upgrade. The response handler sets it, OnIndexChanged reads it and
    /// the end of LoadSKill clears it.
    /// </summary>
    CommandDataObjects.Skill skillTo;

    /// <summary>
    /// Raises the index changed event.
    /// </summary>
    /// <param name="param">Parameter.</param>
    void OnIndexChanged(params object[] param)
    {
        // Particles from an earlier upgrade are stopped before the panel is rebuilt.
        Util.StopParticle(transform);
        // param[0] is expected to be the HeroCard; OnSkillLevelup also calls this method directly
        // with a card.
        var data = param[0] as HeroCard;
        currentData = data;
        List<CommandDataObjects.Skill> skills = new List<CommandDataObjects.Skill>();
        var skType = data.GetSkills();
        // Builds one entry per key, in GetSkills order. Keys the hero has not learned get a
        // placeholder at level 0, with type 1 when the key ends in 0 and type 2 otherwise. When
        // hero or its skills list is null, no entries are added and no skill is loaded.
        skType.ForEach((one) =>
        {
            if (data.hero != null && data.hero.skills != null)
            {
                CommandDataObjects.Skill sk = data.hero.skills.Find(o => o.skill_key == one.ToString());
                if (sk == null)
                {
                    sk = new CommandDataObjects.Skill();
                    sk.skilllv = 0;
                    sk.skill_key = one.ToString();
                    sk.skilltype = one.ToString().EndsWith("0") ? 1 : 2;
                }
                skills.Add(sk);
            }
        });
        if (skills.Count > 0)
        {
            LoadSKill(skillTo != null ? skillTo : skills[0], data);
        }
        // Walks four fixed buttons, btn_1 to btn_4. Slots past the skill count keep their level
        // label hidden and show the str_10008 text.
        for (int i = 0; i < 4; i++)
        {
            var skillBtn = transform.Find("skillList/btns/btn_" + (i + 1));
            skillBtn.Find("lv").gameObject.SetActive(i < skills.Count);
            if (i < skills.Count)
            {
                SkillData sD = SkillData.create(int.Parse(skills[i].skill_key));
                if (sD != null)
                {
                    skillBtn.Find("icon").gameObject.SetActive(true);
                    skillBtn.Find("icon").DoTexture("skill/" + sD.icon, false, false);
                    skillBtn.Find("name").Text(skills[i].skilltype != 1 ? sD.skill_name : string.Empty);
                    skillBtn.Find("name").GetComponent<UILabel>().color = skills[i].skilllv != 0 ? Color.white : new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
                    skillBtn.Find("lv").gameObject.SetActive(sD.update != 2 && skills[i].skilllv != 0);
                    skillBtn.Find("locked").gameObject.SetActive(skills[i].skilllv == 0);
                    skillBtn.Find("back_3").gameObject.SetActive(skills[i].skilllv == 0);

                    // The lock text gets 16 + (i - 1) * 8, which gives 8, 16, 24 and 32 for slots
                    // 0 to 3.
                    skillBtn.Find("locked").Text(StrUtil.GetText("str_10001", 16 + (i - 1) * 8));
                    skillBtn.Find("lv").Text(StrUtil.GetText("str_10468", skills[i].skilllv));
                }
            }
            else
            {
                skillBtn.Find("name").Text(StrUtil.GetText("str_10008"));
            }
            skillBtn.OnClick(go => {
                // The slot comes from the button name, so btn_3 gives index 2. An empty slot shows
                // a tip built from RankName for rank index plus one, or the str_10008 text when no
                // rank row exists.
                int index = int.Parse(go.name.Split('_')[1]) - 1;
                var tSkill = index >= skills.Count ? null : skills[index];
                if (tSkill == null)
                {
                    int rank = index + 1;
                    var rd = Data.RankName.create(rank);
                    if (rd == null)
                        Util.Tip(StrUtil.GetText("str_10008"));
                    else
                        Util.Tip(StrUtil.GetText("str_10252", rank, StrUtil.GetText(rd.name)));
                }
                else
                {
                    LoadSKill(tSkill, data);
                }
            });
        }

        // The fourth button is hidden for cards whose color is 3.
        transform.Find("skillList/btns/btn_4").gameObject.SetActive(data.color != 3);
    }

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Raises the back event.
    /// </summary>
    public void OnBack()
    {
        // Hands control to the card detail controller, which must sit on the direct parent.
        transform.parent.GetComponent<CardDetialController>().OnInit();
    }

    bool isServer = false;

    /// <summary>
    /// Raises the skill levelup event.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="card">Card.</param>
    public void OnSkillLevelup(CommandDataObjects.Skill obj, HeroCard card, bool all = false)
    {
        // At the cap, the tip is shown and no request is sent.
        if (obj.skilllv >= levelLimit)
        {
            Util.Tip(StrUtil.GetText("str_10025"), () => { });
            return;
        }
        // While isServer is true, no request is sent; the response handler and OnEnable set it
        // back to false.
        if (isServer)
            return;

        //server
        ServerSender.Instance.StartCoroutine(
            ServerCommand
            .create(all ? CommandDataObjects.Command.SkillUpall : CommandDataObjects.Command.SkillUp)
            .addPostValue<string>("heroid", card.hero.heroid + "")
            .addPostValue<string>("skill_key", obj.skill_key)
            .send<CommandDataObjects.SkillUpResponce>((code, _obj) => {
                if (code == 0)
                {
                    //refresh card skill
                    var sk = card.hero.skills.Find(o => o.skill_key == _obj.skill_key);
                    // The response's skill_key picks the cached skill. Its new level is clamped to
                    // levelLimit, so 22 with a cap of 20 stores 20.
                    if (sk != null)
                    {
                        skillTo = sk;
                        sk.skilllv = _obj.skilllv < levelLimit ? _obj.skilllv : levelLimit;
                        // The panel may be gone when the response arrives, so the refresh and the
                        // particles run only while it still exists.
                        if (Util.GoExist(this))
                        {
                            OnIndexChanged(card);
                        }
                    }
                    //lootmsg
                    if (_obj.items != null)
                    {
                        // Items reported by the server are deducted locally, and the player info
                        // event lets other views refresh.
                        PlayerData.Instance.removeLoot(_obj.items);
                        EventMgr.Ins.DoEvent(EvtType.Player_Info);
                    }
                    Util.Tip(StrUtil.GetText("str_10020"));

                    if (Util.GoExist(this))
                        Util.PlayParticle(transform);
                }
                // Reset on every response, whether or not it succeeded.
                isServer = false;
            }));
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        // Cleared each time the panel is shown again.
        isServer = false;
    }
}
