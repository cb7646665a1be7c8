/*
 * Represents a battle skill: its cooldown, its cast timing and the groups of targets it acts on. A
 * skill is built from SkillData at a level, and create then tunes it per skill id. Each Group
 * chains filter delegates to pick targets from the hero list and carries a Buff. cast clones that
 * buff onto every target, except that the first group's buff rides on a bullet when one is
 * configured. Cooldown is counted in frames in preparation, advanced by update and read through
 * ready and progress. castTime and forceCastTime live on senderBuff, and castWhen hooks the skill
 * onto that buff's events so it can fire on a condition.
 */
using System.Collections.Generic;
using UnityEngine;
using Data;
using System;
using System.Linq;
using DG.Tweening;

/// <summary>
/// One instance is owned per hero. Clone gives each copy its own groups and buffs, but the copy
/// shares senderBuff, bullet and the handler delegates with the instance it was cloned from.
/// </summary>
public class Skill : ICloneable
{
    /// <summary>
    /// 获取技能等级，从0开始
    /// </summary>
    public int level;
    /// <summary>
    /// 刚释放是否就可以释放
    /// </summary>
	public bool instantReady = true;

    /// <summary>
    /// One Group per data.target entry, in data order. Group 0 is what targetBuff, findTargets and
    /// the bullet in cast work from, so most per-id code in create expects at least one group.
    /// </summary>
    public List<Group> groups;
    /// <summary>
    /// 选择目标
    /// </summary>
	public Filter filter = Filters.Alive;
    /// <summary>
    /// 施法距离
    /// </summary>
	public Range range = new Range();
	/// <summary>
	/// 是否是指定条件下释放的技能（手动设置success_trigger）
	/// </summary>
	public bool conditionalCast = false;
	/// <summary>
	/// 技能发射剧烈
	/// </summary>
	public Bullet bullet;
	/// <summary>
	/// Cooldown frames gathered so far. ready compares it with cd, progress exposes it as a
	/// fraction, and Clone and reset set it back to 0.
	/// </summary>
	private float preparation;
	/// <summary>
	/// Backing value for effectId; the setter also rebuilds bullet and the display effects from
	/// config.
	/// </summary>
	private int _effectId;
	public bool silentCooldown;
    /// <summary>
    /// Multicast delegates fired by start and update. Code inside create sometimes assigns them
    /// with = (dropping earlier handlers) and sometimes adds with +=.
    /// </summary>
    private StartEvent startHandlers;
    private StartEvent updateHandlers;
    /// <summary>
    /// Defaults are set before the null check, so a null data still yields an active skill with cd
    /// 1 and repeat 1, but with no senderBuff and no groups.
    /// </summary>
    public Skill(SkillData data, int lv)
    {
		active = true;
		cd = 1;
		endAsTrigger = false;
        repeat = 1;
        if (data == null)
        {
            return;
        }
        enchantTargets = data.enchants;
        id = data.id;
        // senderBuff must exist before castTime and forceCastTime are assigned, because both
        // setters write into it. Its id is the negated skill id, which keeps it apart from target
        // buffs, since Group sets those to the positive id.
        senderBuff = Buff.create(Effects.None);
        senderBuff.id = -id;
        endAsTrigger = data.endAsTrigger;
        // Seconds become whole frames by truncation; for example castTime 1.5 at fps 30 gives 45
        // frames.
        castTime = (int)(data.castTime * BattleSceneController.fps);
        forceCastTime = (int)(data.forceCastTime * BattleSceneController.fps);
        repeat = data.repeat;
        silentCooldown = data.silentCooldown;
        instantReady = data.instantReady;
		// lv counts from 1 while the cd table counts from 0, so lv 0 or below is clamped to the
		// first entry.
		int _level = lv - 1;
		if (_level < 0)
		{
			_level = 0;
		}
		// A missing or empty cd list means no cooldown, and a level past the end of the list uses
		// the last entry. With cd [10, 8, 6]: lv 2 reads 8, and lv 5 (_level 4) falls back to 6.
		var _cd = (float)(data.cd == null || data.cd.Count <= 0 ? 0 : (data.cd.Count <= _level ? data.cd.Last() : data.cd[_level]));
		cd = (int)(_cd * BattleSceneController.fps);
        // This must come after cd is set, because the progress setter multiplies by cd. With cd 0,
        // preparation stays 0 while progress still reads 1.
        progress = data.startProgress;
        groups = new List<Group>();
        if (data.target != null)
        {
            data.target.ForEach(g =>
            {
                // Groups receive the unclamped lv, not _level.
                groups.Add(new Group(id, g, lv));
            });
        }
        // Set last because the effectId setter reads targetBuff, which needs groups to exist.
        effectId = data.effectId;
    }
    private Skill()
    {
    }
    /// <summary>
    /// Builds only a senderBuff with the given id and level; the skill has no groups, so targetBuff
    /// is null.
    /// </summary>
    private Skill(int id, int level)
    {
        this.id = id;
		active = true;
		cd = 1;
		endAsTrigger = false;
        repeat = 1;
        senderBuff = new Buff(-id, level);
    }

	public object Clone()
	{
		// MemberwiseClone copies references, so senderBuff, bullet, enchantTargets and the handler
		// delegates stay shared with the source skill.
		var s = MemberwiseClone() as Skill;
        s.groups = new List<Group>();
        // The copy always starts its cooldown from zero, whatever the source's preparation or
        // data.startProgress were.
        s.preparation = 0;
        groups.ForEach(g => s.groups.Add(g.Clone() as Group));
        return s;
    }

    /// <summary>
    /// Pairs groups by index. Where both skills have group i, s's buff is merged into this skill's
    /// buff; groups beyond this skill's count are appended as the same objects, not clones.
    /// Example: 2 groups here and 3 in s merges indices 0 and 1 and adds s.groups[2].
    /// </summary>
    public void merge(Skill s)
    {
        if (s != null && s.groups != null)
        {
            for (var i = 0; i < s.groups.Count; i++)
            {
                var g = s.groups[i];
                if (i < groups.Count)
                {
                    groups[i].buff.merge(g.buff);
                }
                else
                {
                    groups.Add(g);
                }
            }
        }
    }

    /// <summary>
    /// 是否在攻击范围
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public bool isInRange(HeroController sender, List<HeroController> heroes) {
		// True only when every group finds at least one target inside its own range. A non-null
		// but empty group list gives true, because Exists finds nothing to reject.
		return groups != null && !groups.Exists (g => !g.inRange (this, sender, heroes));
	}

    /// <summary>
    /// Concatenates each group's targets in group order and keeps duplicates. Returns null when
    /// groups is null or empty.
    /// </summary>
    public List<HeroController> findAllTargets(HeroController sender, List<HeroController> heroes)
    {
        if(groups != null)
        {
            List<HeroController> targets = null;
            groups.ForEach(g =>
            {
                var ts = g.findTargets(this, sender, heroes);
                // The first group's result list becomes the accumulator, so later groups' targets
                // are appended into that list object.
                if(targets == null)
                {
                    targets = ts;
                }
                else
                {
                    ts.ForEach(t =>
                    {
                        targets.Add(t);
                    });
                }
            });
            return targets;
        }
        return null;
    }
    /// <summary>
    /// 释放技能
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="unit"></param>
    public void cast(HeroController sender, List<HeroController> heroes) {
		// Applies every group in order, so effects of an earlier group are in place before a later
		// group's filters run within the same cast.
		if (groups != null) {
			var i = 0;
			groups.ForEach (g => {
				var targets = g.findTargets (this, sender, heroes);
				// Only the first group can use the bullet. Its targets then get no direct buff,
				// and the bullet carries a fresh clone of the group's buff instead.
				if (i == 0 && bullet != null) {
					bullet.buff = g.buff.Clone() as Buff;
					// lockTarget reads targets[0], so a locking bullet needs group 0 to find at
					// least one target.
					if (bullet.lockTarget)
					{
						bullet.lockedTarget = targets[0];
					}
					BattleSceneController.Instance.addBullet (sender, bullet);
				} else {
					targets.ForEach (target => {
                        // Each target gets its own clone, so stacking, timers and termination stay
                        // separate per target.
                        var buff = g.buff.Clone() as Buff;
                        if (target != null)
                        {
                            target.addBuff(sender, buff, false);
                        }
					});
				}
				i++;
			});
		}
	}

	/// <summary>
	/// 满足条件时释放技能
	/// </summary>
	/// <param name="unit">技能携带者</param>
	/// <param name="condition">检查条件：参数一：当前技能；参数二：技能携带者；可中途返回true或false时不用添加参数</param>
	/// <param name="acts">为空则每帧检查一次条件，否则只在指定活动时检查喧染</param>
    public void castWhen(SkillEnableCondition condition, params ActivityType[] acts)
    {
        // A condition plus activity types, firing on every match (once = false).
        castWhen(condition, false, acts);
    }

    /// <summary>
    /// Two modes. With an acts array, the handler is added to senderBuff.onEvent and is checked on
    /// those activity types. With acts null, it replaces senderBuff.onNewBuff and is checked for
    /// each incoming buff.
    /// </summary>
    public void castWhen(SkillEnableCondition condition, bool once, params ActivityType[] acts)
    {
        conditionalCast = true;
		// castTime reads senderBuff.duration, so after this line castTime reports cd.
		senderBuff.duration = cd;
        // A params call with no types still passes an empty, non-null array, which selects event
        // mode. Only an explicit null cast selects the onNewBuff mode.
        if (acts != null)
        {
            senderBuff.onEvent += (buff, type) =>
            {
                // In event mode a null condition counts as met. The caster is the buff's sender,
                // and the cast goes over the whole battle hero list.
                if (acts.Contains(type) && (condition == null || condition(this, buff.sender, null)))
                {
                    cast(buff.sender, BattleSceneController.Instance.heroes);
					// Frame and Second fire every tick, so the passive-activation effect is shown
					// only for the other activity types.
					if (type != ActivityType.Frame && type != ActivityType.Second)
					{
						buff.sender.playPassiveSkillActiveEffect();
					}
                    // once makes the skill one-shot: it is switched off and its sender buff is
                    // ended so no later event reaches the handler.
                    if (once)
                    {
						active = false;
						buff.terminate();
                    }
                }
                else
                {
					// Events that do not match still drive the active flag: BuffStarted turns the
					// skill off, and BuffEnded turns it back on unless it is one-shot.
					if (type == ActivityType.BuffStarted)
					{
						active = false;
					}
					else if (type == ActivityType.BuffEnded && !once)
					{
						active = true;
					}
                }
            };
        }
        else
        {
            // condition is called without a null check here, so every caller that reaches this
            // mode must supply one. The third argument is the incoming buff, and the cast is made
            // from the handler's target.
            senderBuff.onNewBuff = (buff, self, sender, target) =>
            {
                if (condition(this, self.sender, buff))
                {
                    cast(target, BattleSceneController.Instance.heroes);
                    if (once)
                    {
                        buff.terminate();
                    }
                }
            };
		}
    }

    public void castWhen(params ActivityType[] acts)
    {
        // The explicit cast to SkillEnableCondition picks the overload with the bool parameter.
        castWhen((SkillEnableCondition)null, false, acts);
    }

    public void castWhen(SkillEnableCondition condition)
    {
        // Passing an explicit null array selects the onNewBuff mode.
        castWhen(condition, false, (ActivityType[])null);
    }

	public Buff targetBuff
    {
		get { 
			// targetBuff is simply group 0's buff, or null when there are no groups. Assigning to
			// it has no effect.
			if (groups != null && groups.Count > 0) {
				return groups [0].buff;	
			}
			return null;
		}
        set { }
	}
    /// <summary>
    /// 技能ID
    /// </summary>
    /// <value>The identifier.</value>
    public int id { get; internal set; }
    /// <summary>
    /// 附魔生效摸个敌人
    /// </summary>
    public List<int> enchantTargets { get; internal set; }
    /// <summary>
    /// buff该技能施展者
    /// </summary>
    /// <value>The sender buff.</value>
    public Buff senderBuff { get; private set; }
	/// <summary>
	/// 施法时长
	/// </summary>
	/// <value>The duration.</value>
	public int castTime
    {
        get {
            // Cast time is stored as the duration of senderBuff, and castWhen overwrites that
            // duration with cd.
            return senderBuff.duration;
        }
        set {
            // A positive value marks senderBuff as CastSkill; 0 or less clears its effects. For
            // example castTime = fps gives one second of CastSkill.
            senderBuff.effects = value > 0 ? Effects.CastSkill : 0;
            senderBuff.duration = value;
        }
    }
    /// <summary>
    /// 强制施法时长（施法过程中不可打断）
    /// </summary>
    /// <value>The duration.</value>
    public int forceCastTime {
		get {
			// Reads the duration of the nested ForceCastSkill buff, or 0 when there is none.
			var _cast = senderBuff [Effects.ForceCastSkill];
			return _cast != null ? _cast.duration : 0;
		}
		set {
			var _cast = senderBuff [Effects.ForceCastSkill];
			// A nested buff is created only when none exists and value > 0. Once one exists, later
			// assignments are ignored, so a nonzero data.forceCastTime from the constructor wins
			// over any value create sets afterwards. A value of 0 or less never removes it.
			if (_cast == null && value > 0) {
				_cast = Buff.create (Effects.ForceCastSkill);
				senderBuff.buffs.Add (_cast);
				_cast.duration = value;
			}
		}
	}
	/// <summary>
	/// cd
	/// </summary>
	/// <value>The rank.</value>
	public int cd { get; set; }
	/// <summary>
	/// 是否可以施法
	/// </summary>
	/// <value>The get ready.</value>
	public bool ready { get { return preparation >= this.cd; } }
	/// <summary>
	/// 是否激活
	/// </summary>
	public bool active { get; set; }
    /// <summary>
    /// cd进度
    /// </summary>
	/// <value>The progress.</value>
	public float progress
    { 
		// A zero cd reads as fully charged. Example: cd 300 and preparation 120 gives 0.4.
		get { return cd != 0 ? preparation / cd : 1; }
        // The value is clamped to 0..1 and converted to frames. With cd 300, progress 0.4 sets
        // preparation to 120, and 180 more update calls at inc 1 make the skill ready.
        set {
			var _v = value;
            if (_v > 1)
            {
                _v = 1;
            } else if (_v < 0)
            {
                _v = 0;
            }
            preparation = cd * _v;
		}
	}
	/// <summary>
	/// 技能特效
	/// </summary>
	public int effectId { 
		get { return _effectId; }
		set {
			// Every assignment first clears bullet and both display effects, then rebuilds them
			// from the effect config for the new id.
			_effectId = value;
			bullet = null;
			this.senderBuff.displayEffect = null;
			if (targetBuff != null)
			{
				targetBuff.displayEffect = null;
			}
			var config = DataLoader.Instance.getSkillEffectConfig (_effectId);
            // If there are no groups, no config, or a config without a buff part, the method
            // returns here with everything still cleared, even if the config has a sender effect.
            if (targetBuff == null || config == null || config.buff == null)
            {
                return;
            }
			if (config != null) {
				senderBuff.displayEffect = config.effect;
				if (config.buff != null)
				{
					targetBuff.displayEffect = config.buff.effect;
				}
				bullet = config.bullet;
			}
			else
			{
				senderBuff.displayEffect = null;
				targetBuff.displayEffect = null;
				bullet = null;
			}
		}
	}
    /// <summary>
    /// 技能作为触发器使用，不会显示技能栏
    /// </summary>
    /// <value><c>true</c> if end as trigger; otherwise, <c>false</c>.</value>
    public bool endAsTrigger { get; internal set; }
    /// <summary>
    /// 技能发动次数
    /// </summary>
    public int repeat { get; internal set; }

    /// <summary>
    /// Update the specified skill.
    /// </summary>
    /// <param name="inc">Increase value for preparation.</param>
    public void update(HeroController sender, List<HeroController> heroes, float inc = 1) {
		// preparation only grows while the skill is active and below cd. The last step can
		// overshoot: cd 10, preparation 9.5 and inc 1 leaves 10.5.
		if (active && preparation < cd) {
			preparation += inc;
        }
        // Update handlers run on every call, whether or not the skill is active or ready.
        if(updateHandlers != null)
        {
            updateHandlers(this, sender, heroes);
        }
    }

    public void reset() {
		// Restarts the cooldown from zero. targetBuff.reset needs at least one group, because
		// targetBuff is null otherwise.
		preparation = 0;
        senderBuff.reset();
        targetBuff.reset();
    }

    public System.Collections.Generic.List<HeroController> findTargets(HeroController sender, List<HeroController> heroes)
    {
        // Uses group 0 only and needs at least one group.
        return groups[0].findTargets(this, sender, heroes);
    }

    /// <summary>
    /// 是否在攻击范围
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public bool inRange(HeroController sender, List<HeroController> heroes)
    {
        // Distance is target position minus sender position, negated for the non-self side, so
        // positive always means ahead of the sender. Self sender at 2 and target at 5 gives 3; an
        // enemy sender at 5 and target at 2 also gives 3.
        var t = findTargets(sender, heroes).Find(h => {
            return range.inRange((sender.isSelf ? 1 : -1) * (h.pos - sender.pos));
            });
        return t != null;
    }

    /// <summary>
    /// 技能开始使用是调用,只调用一次
    /// </summary>
    public event StartEvent onStart
    {
        add
        {
            // onStart just forwards to startHandlers, which start invokes.
            startHandlers += value;
        }
        remove
        {
            startHandlers -= value;
        }
    }

	/// <summary>
	/// 技能每帧继续时调用，只调用一次
	/// </summary>
	private event StartEvent onUpdate
	{
		add
		{
			// onUpdate is private, so updateHandlers can only be set from inside Skill, as create
			// does for id 3.
			updateHandlers += value;
		}
		remove
		{
			updateHandlers -= value;
		}
	}
    public void start(HeroController sender, List<HeroController> heroes){
        if(startHandlers != null)
        {
            // Each call runs every start handler once, in the order they were added.
            startHandlers(this, sender, heroes);
        }
    }

    public static Skill create(int sid, HeroCard card, int lv = 1) {
        // When the hero has its own skill entry for this id, that entry's level replaces lv.
        var level = lv;
        if (card.hero != null && card.hero.skills != null)
        {
            // skill_key is text, so the id is turned into a string for the comparison.
            var hsd = card.hero.skills.Find(s => s.skill_key == string.Empty + sid);
            if (hsd != null) {
                level = hsd.skilllv;
            }
        }
        // An id with no skill data makes create return null.
        SkillData data = SkillData.create (sid);
        if (data == null)
        {
            return null;
        }
        var skill = new Skill(data, level);
		// A missing or non-positive data effect id falls back to the skill id itself.
		if (skill.effectId <= 0)
		{
			skill.effectId = sid;
		}
        // Timings below are in frames, so fps * 2 means two seconds.
        var fps = BattleSceneController.fps;
		switch (sid)
        {
            // As with every forceCastTime line in this switch, this takes effect only if the
            // constructor did not already create a force-cast buff from data.
            case 402040:
                skill.forceCastTime = fps * 2;
                break;
            case 402042:
			    {
                    // Needs at least one follow buff. It strips both event handlers and the
                    // take-effect callback from it.
                    var buff = skill.targetBuff.follows[0];
                    buff.clearEvents();
                    buff.onTakeEffect = null;
                }
                break;
			case 402043:
				skill.targetBuff.onEvent += new BuffEvent((buff, type) =>
				{
					// When the buff ends, a target whose hp is below the buff's add value is
					// killed outright.
					if (type == ActivityType.BuffEnded && buff.target != null && buff.target.currentHp < buff.add)
					{
						buff.target.die(false);
					}
				});
				break;
            case 402050:
                skill.forceCastTime = fps;
                break;
            case 402051:
			{
				// Needs two groups. The second group's buff stacks instead of replacing, and each
				// copy ends when its holder lands a crit.
				skill.groups[1].buff.superimpose = Buff.SuperimposeType.Superimpose;
				skill.groups[1].buff.onEvent += new BuffEvent((buff, type) =>
				{
					if (type == ActivityType.Crited)
					{
						buff.terminate();
					}
				});
			}
                break;
            case 402052:
			{
			    // Fires on Killed events with no extra condition. Applying the target buff then
			    // sets progress to 1, so the skill's cooldown is full again at once.
			    skill.castWhen(ActivityType.Killed);
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					skill.progress = 1;
				};
			}
				break;
			case 402053:
				skill.filter = Skill.Filters.Self;
				// Each start of this skill subscribes one more handler to the sender's main skill.
				// Every later main-skill start then gives the sender a buff with this skill's id,
				// lasting as long as the main skill's sender buff.
				skill.startHandlers += (s, sender, heroes) =>
				{
					sender.skill.startHandlers += (s2, sender2, heroes2) =>
					{
						var buff = new Buff(s.id, level);
                        buff.duration = s2.senderBuff.duration;
						sender2.addBuff(sender2, buff, false);
					};
				};
                break;
            case 406030:
                skill.endAsTrigger = true;
                // Used as a trigger, with one second of cast time and two seconds of forced cast.
                skill.castTime = fps;
                skill.forceCastTime = fps * 2;
                break;
            case 406031:
                skill.filter = Skill.Filters.Self;
                skill.startHandlers += (s, sender, heroes) =>
                {
                    // The filter sorts heroes by hp fraction and always takes the lowest. It adds
                    // the second lowest when a roll of 0..99 is at most targetBuff.chance, so a
                    // chance of 30 passes on 31 of 100 values.
                    Skill.Filter filter = new Skill.Filter((heroes2, sender2, skill2) => {
                        var hps = heroes2.OrderBy(h => h.currentHp / h.totalHp).ToList();
                        var targets = new List<HeroController>();
                        if (hps.Count >= 1)
                        {
                            targets.Add(hps[0]);
                            if (hps.Count >= 2 && BattleSceneController.Instance.random.Next(100) <= s.targetBuff.chance) {
                                targets.Add(hps[1]); }
                        }
                        return targets;
                    });
                    // Replaces the main skill's group 0 filter. Group.findTargets runs the
                    // combined delegates in order: Alive, then TeamMate, then the custom pick.
                    sender.skill.groups[0].filter = Skill.Filters.Alive + Skill.Filters.TeamMate + filter;
                };
                break;
            case 406032:
                // The target buff is enabled only while its holder is at full hp, checked when the
                // buff starts.
                skill.targetBuff.enableWhen((buff) => {
                    return buff.target.currentHp >= buff.target.totalHp;
                }, ActivityType.BuffStarted);
                skill.targetBuff.enabled = true;
            break;
            case 406033:
                skill.targetBuff.clearEvents();
            break;
            case 406041:
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    switch (type)
                    {
                        case ActivityType.BuffStarted:
                            // On start the buff ends every negative buff on its holder and removes
                            // those buffs' animations.
                            buff.target.buffs.ForEach(b => {
                                if (b.isNegtiveEffect) {
                                    b.terminate();
                                    if (b.target != null && buff.displayEffect != null) {
                                        b.target.removeAnimation2(b.displayEffect);
                                    }
                                }
                            });
                            break;
                    }
                };
            break;
            case 406042:
                // Re-cast whenever a teammate joins or a wave starts.
                skill.castWhen(ActivityType.TeamMateAdded, ActivityType.NewWave);
                // KeepOld means a re-cast leaves an existing copy in place, and the Second check
                // ends copies whose caster has died.
                skill.groups.ForEach(g => g.buff.superimpose = Buff.SuperimposeType.KeepOld);
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.Second) {
                        if (buff.sender.dead) {
                            buff.terminate();
                        }
                    }
                };
            break;
            case 406040:
            // Eight repeats per cast, with one second of forced cast.
            skill.repeat = 8;
            skill.forceCastTime = fps;
            break;
            case 1:
            {
                skill.endAsTrigger = true;
                skill.silentCooldown = true;
                skill.cd = fps;
		        // Assigned with =, so this replaces any start handler. Each cast picks its own hit
		        // effect from the first target's evade and crit result.
		        skill.startHandlers = (s, sender, heroes) => {
					var targets = s.findTargets(sender, heroes);
					if (targets != null && targets.Count > 0)
					{
						var e = targets[0].willEvade(sender);
						if (!e)
						{
							var crit = sender.willCrit(targets[0]) ? Buff.CritType.Crit : Buff.CritType.NotCrit;
							// Effect id is pic * 100 plus 3 on a crit, otherwise plus 1 or 2 by
							// frame parity. With pic 12: a crit gives 1203, a non-crit on frame 7
							// gives 1202, and on frame 8 it gives 1201.
							s.effectId = sender.card.baseCard.pic * 100 + (crit == Buff.CritType.Crit ? 3 : (BattleSceneController.Instance.frame % 2) + 1);
						}
						else
						{
							s.effectId = sender.card.baseCard.pic * 100 + (BattleSceneController.Instance.frame % 2) + 1;
						}
					}
				};
                // Integer division happens before multiplying: fps 30 gives 6 * 7 = 42, and fps 24
                // gives 4 * 7 = 28.
                skill.castTime = fps / 5 * 7;
                skill.forceCastTime = 1;
                break;
            }
            case 2://普通攻击
                {
					// The cooldown comes from the class's shoot_time in seconds. Group 0 reaches
					// from distance 2 to missle_area, and the effect is the card's base pic id.
					skill.cd = (int)(card.heroClass.shoot_time * fps);
                    skill.groups[0].range = new Range(2, card.heroClass.missle_area);
                    skill.silentCooldown = true;
                    skill.effectId = card.baseCard.pic * 100;
					skill.castTime = fps;
                }
                break;
			//自爆
			case 3:
				// cd is 1.7 seconds truncated to frames, so fps 30 gives 51.
				skill.cd = (int)(fps * 1.7f);
				skill.silentCooldown = true;
				skill.endAsTrigger = true;
				// Every update the skill is active only while more than one team member is alive.
				// Passive skill 5 gets the opposite state, so the sender must own a passive with
				// id 5.
				skill.updateHandlers = (s, sender, heroes) =>
				{
					s.active = sender.team.FindAll(h => !h.dead).Count > 1;
                    sender.passiveSkills.Find(p => p != null && p.id == 5).active = !s.active;
				};
				skill.effectId = 4060400;
                skill.castTime = fps;
                skill.forceCastTime = 1;
                break;
            //分裂
            case 4:
                // Same timing pattern as case 5: one-second cooldown, trigger use, silent
                // cooldown, one-frame forced cast.
                skill.cd = fps;
                skill.silentCooldown = true;
                skill.effectId = 4060401;
                skill.endAsTrigger = true;
				skill.castTime = fps;
				skill.forceCastTime = 1;
                break;
			//保护
			case 5:
                skill.cd = fps;
                skill.silentCooldown = true;
				skill.effectId = 4060401;
                skill.endAsTrigger = true;
                skill.castTime = fps;
                skill.forceCastTime = 1;
                break;
            //火箭筒
            case 6:
                {
					// Same setup as case 2. The frame count is computed as a float first and
					// truncated when stored into cd.
					var shootTime = fps * card.heroClass.shoot_time;
                    skill.cd = (int)shootTime;
                    skill.groups[0].range = new Range(2, card.heroClass.missle_area);
                    skill.silentCooldown = true;
					skill.effectId = card.baseCard.pic * 100;
                    skill.castTime = fps;
                }
                break;
            case 7:
			{
				skill.endAsTrigger = true;
                skill.silentCooldown = true;
                skill.cd = fps;
                skill.startHandlers = (s, sender, heroes) => {
					var targets = s.findTargets(sender, heroes);
					if (targets != null && targets.Count > 0) {
						var e = targets[0].willEvade(sender);
						if (!e)
						{
							var crit = sender.willCrit(targets[0]) ? Buff.CritType.Crit : Buff.CritType.NotCrit;
							s.effectId = sender.card.baseCard.pic * 100 + (crit == Buff.CritType.Crit ? 3 : (BattleSceneController.Instance.frame % 2) + 1);
						}
						else
						{
							s.effectId = sender.card.baseCard.pic * 100 + (BattleSceneController.Instance.frame % 2) + 1;
						}
					}
				};
				// Integer division first: fps 30 gives 20 frames, and fps 25 gives 8 * 2 = 16.
				skill.castTime = fps / 3 * 2;
                skill.forceCastTime = 1;
                break;
			}
            /*****Monster***/
            case 1000:
                // One-frame forced cast.
                skill.forceCastTime = 1;
                break;
            case 1001:
                skill.filter = Skill.Filters.Self;
                // Moves the sender 5 units backwards, away from the side it faces.
                skill.startHandlers = (s, sender, heroes) =>
                {
                    var size = BattleSceneController.Instance.size;
                    // The move is skipped only when the sender already stands within 0.5 of +size.
                    if (Math.Abs(sender.pos - size) > 0.5f) {
                        var width = 5.0f;
                        var to = sender.pos + (sender.isSelf ? -1 : 1) * width;
                        // A target spot past either edge is pulled back to 0.5 inside it. With
                        // size 10, a self hero at -8 would reach -13 and is placed at -9.5
                        // instead.
                        if (Math.Abs(to) > size)
                        {
                            to = to / Math.Abs(to) * (size - 0.5f);
                        }
                        // The tween moves the visual over half a second, while pos changes at once
                        // so logic sees the new spot immediately.
                        sender.gameObject.transform.DOMoveX(to, 0.5f);
                        sender.pos = to;
                    }
                };
                break;
            case 1005:
                // onNewBuff mode: casts when an incoming buff is a Back effect and the sender
                // carries no BackLimitation.
                skill.castWhen((s, sender, newBuff) => {
                    return !sender.hasEffect(Effects.BackLimitation) && newBuff != null && newBuff.isKindOfEffect(Effects.Back);
                }); break;
            case 50031:
                // With instantReady false, the cooldown starts at 40% of cd. The other monster
                // cases below use the same pattern with different fractions.
                skill.instantReady = false;
                skill.progress = 0.4f;
                skill.effectId = 500301;
                skill.forceCastTime = fps;
            break;
            case 50032:
                skill.targetBuff.onNewBuff = (buff, self, sender, target) =>
                {
                    // Each reflectable Damage hit on the holder uses up one point of the buff's
                    // add, and the buff ends at 0. Add 3 lasts three such hits.
                    var dmg = buff[Effects.Damage];
                    if (dmg != null && dmg.reflectable)
                    {
                        self.add--;
                        if (self.add <= 0)
                        {
                            self.terminate();
                        }
                    }
                };
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 50031;
                skill.forceCastTime = fps * 2;
            break;
            case 50033:
                skill.instantReady = false;
                skill.progress = 0.55f;
                skill.forceCastTime = fps;
            break;
            case 50034:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 50030;
                skill.forceCastTime = fps * 2;
                break;
			case 600192:
				// Handlers from data are removed before the custom take-effect is added.
				skill.targetBuff.clearEvents ();
				skill.targetBuff.onTakeEffect = (buff, sender, target) => {
					// Above 30% hp the applied copy loses the template's add and its follow buffs,
					// so the bonus applies only to targets at 30% or below.
					if (target.currentHp > 0.3f * target.totalHp) {
						buff.add -= skill.targetBuff.add;
						buff.follows.Clear ();
					}
				};
			break;
            case 401030:
                skill.forceCastTime = fps;
            break;
            case 401032:
                // Casts on an hp change once the sender is under 30%. Applying the buff then
                // refills the cooldown.
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, ActivityType.HpChange);
                skill.targetBuff.onTakeEffect = (buff, sender, target) => {
                    skill.progress = 1;
                };
            break;
            case 401033:
                // Fires on the hp-will-change event when the sender is already marked dead.
                skill.castWhen((s, sender, newBuff) => {
                    return sender.dead;
                }, ActivityType.HpWillChange);
                break;
            case 401040:
                skill.forceCastTime = fps;
                break;
            case 401042:
                skill.castWhen(ActivityType.Crited);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 401043:
                // Without braces this if guards only the assignment, so the take-effect is added
                // only when a second group exists.
                if(skill.groups.Count > 1)
                skill.groups[1].buff.onTakeEffect = (buff, sender, target) =>
                {
                    // Each application adds 30% to the main skill's charge, capped at 1 by the
                    // progress setter.
                    sender.skill.progress += 0.3f;
                };
            break;
            case 401060:
                skill.forceCastTime = fps * 2;
                skill.repeat = 5;
                // Five repeats, and the caster gets a charge sub-buff.
                skill.senderBuff.addBuff(Buff.charge());
            break;
            case 401063:
                skill.castWhen((s, sender, newBuff) => { return sender.dead; }, ActivityType.HpWillChange);
            break;
            case 402010:
                skill.forceCastTime = fps;
            break;
            case 402011:
            case 402012:
            case 402013:
				// Needs two groups; both group buffs stack.
				skill.groups[0].buff.superimpose = Buff.SuperimposeType.Superimpose;
				skill.groups[1].buff.superimpose = Buff.SuperimposeType.Superimpose;
                break;
            case 402020:
                // fps 30 gives 33 frames.
                skill.forceCastTime = fps + fps / 10;
            break;
            case 402023:
				skill.castWhen(ActivityType.Killed);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 404010:
                skill.forceCastTime = fps;
            break;
            case 404013:
                skill.castWhen(ActivityType.TeamMateAdded, ActivityType.NewWave);
				skill.groups.ForEach(g => g.buff.superimpose = Buff.SuperimposeType.KeepOld);
				skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.Second) {
                        if (buff.sender.dead) {
                            buff.terminate();
                        }
                    }
                };
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    if (!target.passiveSkills.Exists(s => s.id == 2))
                    {
                        buff.terminate();
                    }
                };
            break;
            case 404030://召唤
				// Adds a heal sub-buff built by Buff.heal(1, 5, fps * 2).
				skill.targetBuff.buffs.Add(Buff.heal(1, 5, fps * 2));
            skill.forceCastTime = fps;
            break;
            case 404032:
                // Adds to the skill-level filter, keeping only heroes with sp above 0.5 that do
                // not yet carry buff 404032.
                skill.filter += new Skill.Filter((heroes, sender, s) => {
                    return heroes.FindAll(h => h.sp > 0.5f && !h.buffs.Exists(b => b.id == 404032));
                });
                skill.castWhen(ActivityType.Second);
                // The buff stays disabled until its holder casts an active skill.
                skill.targetBuff.enableWhen(ActivityType.ActiveSkillCasted);
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.ActiveSkillCasted)
                    {
                        // On that cast, current jumps to duration.
                        buff.current = buff.duration;
                    }
                };
            break;
			case 404033:
				skill.filter = Skill.Filters.Self;
				skill.startHandlers += (s, sender, heroes) =>
				{
					// Needs a HealOverTime sub-buff in the main skill's target buff.
					var flameRage = sender.skill.targetBuff.buffs.Find(b => b.isKindOfEffect(Effects.HealOverTime));
					// Sets, rather than adds to, that duration: the main buff's duration plus 4
					// seconds. Repeated starts therefore give the same value.
					flameRage.duration = sender.skill.targetBuff.duration + 4 * fps;
				};
			break;
            case 405010:
                skill.forceCastTime = fps;
            break;
            case 405012:
				skill.castWhen(ActivityType.TeamMateAdded, ActivityType.NewWave);
				// Like 406042, but only the target buff is set to KeepOld.
				skill.targetBuff.superimpose = Buff.SuperimposeType.KeepOld;
				skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.Second)
                    {
                        if (buff.sender.dead)
                        {
                            buff.terminate();
                        }
                    }
                };
            break;
            case 405013:
                skill.castWhen((s, sender, newBuff) =>
                {
                    return !sender.hasEffect(Effects.BackLimitation) 
                && newBuff != null && newBuff.isKindOfEffect(Effects.Back);
                });
            break;
            case 405030://狂暴
                skill.forceCastTime = fps;
            break;
            case 405031:
                skill.castWhen((s, sender, newBuff) => {
                    // Second argument true: one-shot on an hp change below 30%.
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.HpChange);
            break;
            case 405033:
				skill.castWhen(ActivityType.HeroDie);
            break;
            case 405060:
                skill.castTime = fps;
                skill.forceCastTime = fps;
            break;
            case 405063:
                skill.targetBuff.clearEvents();
                // Data handlers are dropped and replaced by a custom ticker.
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    // Follow buffs start disabled.
                    if (type == ActivityType.BuffStarted && buff.follows != null && buff.follows.Count > 0)
                    {
                        buff.follows.ForEach(b => b.enabled = false);
                    }
                    else if (type == ActivityType.Second && buff.follows != null && buff.follows.Count > 0)
                    {
                        // Every Second event attaches a fresh enabled clone of the first follow as
                        // a sub-buff and starts it.
                        var follow = buff.follows[0].Clone() as Buff;
                        follow.enabled = true;
                        buff.addBuff(follow);
                        follow.mainBuff = buff;
                        follow.start(buff.sender, buff.target);
                    }
                    else if (type == ActivityType.Frame && buff.current >= buff.duration)
                    {
                        buff.terminate();
                    }
                };
            break;
            case 406020:
                skill.castTime = fps;
                skill.forceCastTime = fps;
            break;
            case 406023:
                // Needs a second group. Its buff splits each incoming direct damage hit with the
                // rest of the holder's team.
                if (skill.groups != null && skill.groups.Count > 1)
                {
                    var groupBuff = skill.groups[1].buff;
                    if (groupBuff != null)
                    {
                        groupBuff.onNewBuff = (buff, self, sender, target) =>
                        {
                            var dmg = buff[Effects.Damage];
                            // Splash buffs carry id -1000, which keeps them from splitting again
                            // when they land on a teammate holding the same buff.
                            if (buff.id != -1000 && dmg != null && dmg.enabled && !dmg.finished && sender != null)
                            {
                                // Rate -1 zeroes the sender.damage part of this formula, so only
                                // add counts for the rewritten hits.
                                var total = (sender.damage * (1 + dmg.rate) + dmg.add) * 0.86f;
                                var shared = total * self.rate;
                                // The shared part is divided evenly over the living members of
                                // target.team.
                                var each = shared / target.team.Count(h => !h.dead);
                                dmg.rate -= 0.14f;
                                dmg.add *= 0.86f;
                                var splash = Buff.create(Effects.Damage);
                                // Example: damage 100, rate 0, add 0, self.rate 0.5 and 4 living
                                // members gives total 86, shared 43 and each 10.75.
                                splash.id = -1000;
                                splash.add = each;
                                splash.rate = -1;
                                // Continuing the example, the holder keeps 86 - 43 + 10.75 =
                                // 53.75, and each other living member gets a 10.75 splash.
                                dmg.add = total - shared + each;
                                dmg.rate = -1;
                                target.team.ForEach(h =>
                                {
                                    if (!h.dead && h.id != target.id)
                                    {
                                        h.addBuff(sender, splash.Clone() as Buff, false);
                                        h.playPassiveSkillActiveEffect();
                                    }
                                });
                            }
                        };
                    }
                }
            break;
            case 501020:
                skill.forceCastTime = fps * 2;
            break;
            case 501021:
                // The target buff is active at 70% hp or more, re-checked on hp changes and new
                // waves.
                skill.targetBuff.enableWhen((buff) => {
                    return buff.target.currentHp / buff.target.totalHp >= 0.7f;
                }, ActivityType.HpChange, ActivityType.NewWave);
            break;
            case 501023:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.HpChange, ActivityType.NewWave);
            break;
            case 600060:
                // The first follow costs its sender 35% of max hp each time it takes effect.
                if (skill.targetBuff.follows != null && skill.targetBuff.follows.Count > 0)
                {
                    skill.targetBuff.follows[0].onTakeEffect = (buff, sender, target) =>
                    {
                        // If that would exceed current hp the cost drops to 1. Max 1000 and
                        // current 200: 350 > 200, so 1 hp is taken.
                        var cost = sender.totalHp * 0.35f;
                        if (cost > sender.currentHp)
                        {
                            cost = 1;
                        }
                        sender.updateHp(-cost, sender, false, true, DamageType.None);
                    };
                }
                // When the sender has no -600066 marker, this application drops its follows and
                // starts a 120-frame marker. Applications while the marker lasts keep the follow
                // and pay the hp cost.
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    var cooldown = sender.buffs.Find(b => b.id == -600066);
                    if (cooldown == null)
                    {
                        buff.follows.Clear();
                        var mark = new Buff(-600066, 1);
                        mark.duration = 120;
                        sender.addBuff(sender, mark, false);
                    }
                };
            break;
            case 600061:
            case 600062:
                skill.targetBuff.enableWhen((buff) => {
                    return buff.target.currentHp / buff.target.totalHp <= 0.3f;
                }, ActivityType.HpChange, ActivityType.NewWave);
            break;
            case 502010:
                skill.repeat = 8;
                // fps 30 gives 60 + 10 = 70 frames of cast time.
                skill.castTime = fps * 2 + fps / 3;
                skill.forceCastTime = fps;
            break;
            case 502012:
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    // Against targets without poison, the applied copy loses the template's add
                    // and rate, leaving only its base value.
                    if (!target.hasEffect(Effects.Posion))
                    {
						buff.add -= skill.targetBuff.add;
						buff.rate -= skill.targetBuff.rate;
                    }
                };
				break;
            case 502013:
                skill.castWhen(ActivityType.Crited);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 502020:
                skill.forceCastTime = fps;
                break;
            case 502022:
                skill.targetBuff.clearEvents();
                break;
			case 502023:
				skill.castWhen(ActivityType.TeamMateDie);
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					skill.progress = 1;
				};
				break;
            case 505010:
                // Casting and forced casting both last eight seconds.
                skill.castTime = fps * 8;
                skill.forceCastTime = fps * 8;
                break;
            case 505013:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.Second);
                break;
            case 506010:
                // Each new copy replaces the old one.
                skill.targetBuff.superimpose = Buff.SuperimposeType.Replace;
                skill.repeat = 8;
                skill.castTime = fps * 8;
                skill.forceCastTime = fps;
                break;
            case 506013:
                skill.castWhen(ActivityType.NewWave);
                break;
            case 506020:
                skill.repeat = 5;
                skill.forceCastTime = fps * 2;
                break;
            case 506022:
				skill.targetBuff.clearEvents();
				skill.targetBuff.onTakeEffect = null;
			break;
            case 506021:
                // Any incoming negative buff is ended immediately and its animation removed.
                skill.targetBuff.onNewBuff = (bf, self, sender, target) =>
                {
                    if (bf.isNegtiveEffect)
                    {
                        bf.terminate();
                        if (target != null && bf.displayEffect != null)
                        {
                            target.removeAnimation2(bf.displayEffect);
                        }
                    }
                };
                break;
            case 506023:
                // A full cleanse of negative buffs when the buff starts.
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffStarted)
                    {
                        buff.target.buffs.ForEach(b => {
                            if (b.isNegtiveEffect) {
                                b.terminate();
                                if (b.target != null && b.displayEffect != null) {
                                    b.target.removeAnimation2(b.displayEffect);
                                }
                            }
                        });
                    }
                };
                break;
            case 600063:
                {
                    // The main buff and each of its sub-buffs turn on below 30% hp, checked on hp
                    // changes and new waves.
                    var tb = skill.targetBuff;
                    tb.enableWhen(b => b.target.currentHp / b.target.totalHp < 0.3f, ActivityType.HpChange, ActivityType.NewWave);
                    if (tb.buffs != null && tb.buffs.Count > 0)
                    {
                        tb.buffs.ForEach(b =>
                        {
                            b.enableWhen(bb => bb.target.currentHp / bb.target.totalHp < 0.3f, ActivityType.HpChange, ActivityType.NewWave);
                        });
                    }
                }
                break;
            case 600110:
                if (skill.targetBuff != null && skill.targetBuff.follows != null && skill.targetBuff.follows.Count > 0)
                {
                    skill.targetBuff.follows[0].onNewBuff = (bf, self, sender, target) =>
                    {
                        var dmg = bf[Effects.Damage];
                        // Reacts only to damage buffs whose sender is this buff's own sender.
                        if (dmg != null && self.sender.id == sender.id)
                        {
                            // Each teammate of that sender gets a flat heal of this buff's add,
                            // lasting 2 frames; rate -1 drops the scaled part.
                            var heal = Buff.heal(1, 1, 0);
                            heal.rate = -1;
                            heal.duration = 2;
                            heal.add = self.add;
                            self.sender.team.ForEach(h =>
                            {
                                h.addBuff(self.sender, heal.Clone() as Buff, false);
                            });
                        }
                    };
                }
                break;
            case 600113:
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    // repeats is recounted when the buff starts and whenever a hero dies, a bond
                    // joins or a wave begins.
                    if (type == ActivityType.BuffStarted || type == ActivityType.HeroDie || type == ActivityType.BondJoined || type == ActivityType.NewWave)
                    {
                        // Counts living heroes on both sides whose base card has class_type 5.
                        var allies = BattleSceneController.Instance.heroes.FindAll(t => !t.dead && t.card.baseCard.class_type == 5);
                        buff.repeats = allies.Count;
                    }
                };
                break;
            case 600190:
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    target.buffs.ForEach(bf =>
                    {
                        if (bf.isNegtiveEffect)
                        {
                            bf.terminate();
                            if (target != null && bf.displayEffect != null)
                            {
                                target.removeAnimation2(bf.displayEffect);
                            }
                        }
                    });
                };
                break;
            case 600193:
                skill.castWhen(ActivityType.NewWave, ActivityType.TeamMateAdded);
                skill.targetBuff.onEvent += (bf, type) =>
                {
                    // Catches a lethal hit while the buff is enabled.
                    if (type == ActivityType.HpWillChange && bf.target.dead && bf.enabled)
                    {
                        // The passive is removed after use, so a second lethal hit finds nothing
                        // and nothing is blocked.
                        var passive = bf.sender.passiveSkills.Find(s => s.id == 600193);
                        if (passive != null)
                        {
                            // Instead, the holder gets a 2-second BlockDeath carrying clones of
                            // this buff's follows.
                            var block = Buff.create(Effects.BlockDeath);
                            block.duration = 2 * BattleSceneController.fps;
                            block.follows = new List<Buff>();
                            bf.follows.ForEach(b => block.follows.Add(b.Clone() as Buff));
                            bf.target.addBuff(bf.sender, block, false);
                            bf.enabled = false;
                            passive.active = false;
                            bf.sender.passiveSkills.Remove(passive);
                        }
                    }
                };
                break;
            case 50011:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.forceCastTime = fps * 3;
                skill.effectId = 50010;
                break;
            case 50012:
                skill.instantReady = false;
                // Starts at 98% of cd, so the first cast comes almost at once.
                skill.progress = 0.98f;
                skill.forceCastTime = fps;
                skill.effectId = 50011;
                break;
            case 50013:
                skill.forceCastTime = fps * 2;
                skill.effectId = 500100;
                break;
            case 301040:
                skill.forceCastTime = fps;
                break;
            case 301041:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.HpChange);
                break;
            case 301042:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.dead;
                }, ActivityType.HpWillChange);
                break;
            case 301050:
                // fps 30 gives 60 + 15 = 75 frames.
                skill.forceCastTime = 2 * fps + fps / 2;
                skill.repeat = 5;
                break;
            case 301052:
                skill.castWhen(ActivityType.HpChange);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 302010:
                // fps 30 gives 45 frames.
                skill.forceCastTime = (int)(1.5f * fps);
                // Adds randomThree to the skill-level filter, with three repeats.
                skill.filter += new Skill.Filter((heroes, sender, s) => randomThree(heroes));
                skill.repeat = 3;
                break;
            case 302012:
                // Each start resets the caster's main skill filter to Alive followed by
                // randomThree.
                skill.startHandlers += (s, caster, hs) =>
                {
                    caster.skill.filter = Skill.Filters.Alive;
                    caster.skill.filter += new Skill.Filter((heroes, sender, group) => randomThree(heroes));
                };
                break;
            case 302030:
                skill.targetBuff.superimpose = Buff.SuperimposeType.Replace;
                skill.repeat = 8;
                skill.castTime = fps * 8;
                skill.forceCastTime = fps;
                break;
			case 302031:
				skill.castWhen ((s, sender, newBuff) => {
					// True on frames that are multiples of 5 * fps; at fps 30 those are frames 0,
					// 150, 300 and so on.
					return BattleSceneController.Instance.frame % (5 * fps) == 0;
				}, ActivityType.Frame);
                // The buff lasts a single frame.
                skill.targetBuff.duration = 1;
			break;
            case 302032:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.dead;
                }, ActivityType.HpWillChange);
                break;
            case 302040:
                skill.forceCastTime = 2;
                // The forced cast here is 2 frames, not seconds.
                skill.targetBuff.onTakeEffect = (buff, s, t) =>
                {
                    var ratio = s.currentHp / s.totalHp;
                    if (ratio < 0.4f)
                    {
                        ratio = 0.4f;
                    }
                    // Damage scales with the caster's hp fraction, floored at 0.4. Add 200 at 50%
                    // hp gives 100, and at 20% hp gives 80.
                    buff.add *= ratio;
                };
                break;
            case 302042:
                // The effect id is set to -1 and the buff only switches the normal attack to a
                // burst; see startBurstShot.
                skill.effectId = -1;
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffStarted)
                    {
                        startBurstShot(buff, fps, 302042);
                    }
                };
                break;
            case 304010:
                skill.repeat = 5;
                skill.castTime = fps * 3;
                skill.forceCastTime = fps;
                break;
			case 304012:
				skill.targetBuff.onEvent += (buff, type) =>
				{
					switch (type)
					{
                        case ActivityType.BuffStarted:
                            // Freezes the holder's skeleton animation on start and restores normal
                            // speed when the buff ends.
                            buff.target.skeletonAnimation.timeScale = 0;
                            break;
						case ActivityType.BuffEnded:
							if (buff.target != null && buff.target.skeletonAnimation != null)
							{
								buff.target.skeletonAnimation.timeScale = 1;
							}
							break;
					}
				};
			break;
            case 304020:
                skill.castTime = fps;
                skill.forceCastTime = fps;
                break;
            case 304021:
                skill.targetBuff.onTakeEffect = (b, sender, target) =>
                {
                    if (!target.hasEffect(Effects.Burn))
                    {
                        b.terminate();
                    }
                };
                break;
			case 304022:
                {
                    // Picks burning heroes that do not already hold buff 304022.
                    var burning = new Skill.Filter((heroes, sender, s) => {
                        return heroes.FindAll(h => h.hasEffect(Effects.Burn) && !h.hasBuff(304022));
                    });
                    // Replaces group 0's chain so that it runs Alive, then Enemy, then burning.
                    skill.groups[0].filter = Skill.Filters.Alive + Skill.Filters.Enemy + burning;
                    skill.targetBuff.onEvent += (buff, type) =>
                    {
                        if (type == ActivityType.BuffStarted)
                        {
                            buff.target.buffs.ForEach(b =>
                            {
                                if (b.isKindOfEffect(Effects.Burn))
                                {
                                    // Each burn-carrying buff on the target overwrites the
                                    // duration in turn, so the last one in the list sets it.
                                    // clearEvents then stops later starts from repeating this.
                                    buff.duration = b[Effects.Burn].duration;
                                    buff.clearEvents();
                                }
                            });
                        }
                    };
                }
			break;
            case 304030:
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    switch (type)
                    {
                        case ActivityType.BuffStarted:
                            // A buff that has already finished does not freeze the animation.
                            if (!buff.finished)
                            {
                                buff.target.skeletonAnimation.timeScale = 0;
                            }
                            break;
                        case ActivityType.BuffEnded:
                            if (buff.target != null)
                            {
                                buff.target.skeletonAnimation.timeScale = 1;
                            }
                            break;
                    }
                };
                skill.forceCastTime = fps;
                break;
            case 304032:
                skill.effectId = -1;
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffStarted)
                    {
                        // Burst with two seconds of cast time.
                        startBurstShot(buff, fps * 2, 304032);
                    }
                };
                break;
            case 304040:
                skill.castTime = fps;
                skill.forceCastTime = fps;
                break;
            case 304041:
            case 304042:
                skill.castWhen((s, sender, newBuff) => {
                    // One-shot when a teammate dies: casts if any dead, non-remote hero of the
                    // sender's side exists.
                    return BattleSceneController.Instance.heroes.Exists(h => h.dead && h.isSelf == sender.isSelf && !h.card.isRemoteHero);
                }, true, ActivityType.TeamMateDie);
                break;
            case 305010:
                skill.forceCastTime = fps * 8;
                break;
            case 305012:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.dead;
                }, true, ActivityType.HpWillChange);
                break;
            case 305030:
                skill.repeat = 3;
                skill.forceCastTime = fps * 3;
                skill.castTime = fps * 3;
                break;
            case 305031:
                // Works as a shield: the first incoming negative buff is cancelled together with
                // this buff, and the skill is switched back on.
                skill.targetBuff.onNewBuff = (buff, self, sender, target) =>
                {
                    if (buff.isNegtiveEffect)
                    {
                        buff.terminate();
                        self.terminate();
                        skill.active = true;
                        sender.playPassiveSkillActiveEffect();
                        if (target != null && buff.displayEffect != null)
                        {
                            target.removeAnimation2(buff.displayEffect);
                        }
                    }
                };
                // While the shield is up the skill is inactive, so update does not advance its
                // cooldown.
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffStarted)
                    {
                        skill.active = false;
                    }
                };
                break;
            case 305032:
                // Incoming damage is recomputed here and applied directly, and the original is
                // then zeroed.
                skill.groups[0].buff.onNewBuff = (buff, self, sender, target) =>
                {
                    if (buff.isKindOfEffect(Effects.Damage))
                    {
                        // Example: attack 1, damage 100, rate 0.2, add 10 gives 120 + 10 = 130.
                        // With 0 extra and defence 2 that is 65, and with self.rate 0.5 and
                        // self.add 5 the hit is 65 * 1.5 + 5 = 102.5.
                        var dmg = sender.attack * sender.damage * (1 + buff.rate) + buff.add * sender.attack;
                        dmg = sender.getBuffedValue(HeroAttribute.ExtraDamage, 0) * sender.attack + dmg;
                        dmg /= target.getDefence(sender.card.damageType);
                        dmg = dmg * (1 + self.rate) + self.add;
                        target.updateHp(dmg, sender, false, true, DamageType.None);
                        // Rate -1 with add 0 leaves the original buff with nothing further to deal
                        // under this formula.
                        buff.rate = -1;
                        buff.add = 0;
                    }
                };
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp <= 0.15f;
                }, true, ActivityType.HpChange);
                break;
            case 305050:
                skill.forceCastTime = fps * 2;
                break;
            case 305052:
                skill.castWhen(ActivityType.Evade);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 401020:
                skill.repeat = 8;
                skill.forceCastTime = fps * 4;
                skill.castTime = fps * 4;
                break;
            case 401021:
                skill.castWhen(ActivityType.EnemyDie);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
			case 401022:
				skill.castWhen(ActivityType.Killed);
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					skill.progress = 1;
				};
			break;
            case 404020:
                skill.forceCastTime = fps * 2;
                break;
			case 404022:
				// Lowers the target buff's chance by 100.
				skill.targetBuff.chance -= 100;
			break;
            case 404050:
                skill.repeat = 3;
                skill.castTime = 4 * fps;
                skill.forceCastTime = fps;
                break;
            case 404052:
                skill.castWhen(ActivityType.Killed);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    skill.progress = 1;
                };
                break;
            case 406010:
                skill.castTime = fps;
                skill.forceCastTime = fps;
                break;
            case 406012:
                skill.castWhen(ActivityType.TeamMateAdded, ActivityType.NewWave);
                // KeepOld copies end on the first frame after their caster dies.
                skill.targetBuff.superimpose = Buff.SuperimposeType.KeepOld;
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.Frame && buff.sender.dead)
                    {
                        buff.terminate();
                    }
                };
                break;
            case 505020:
                skill.forceCastTime = fps;
                break;
			case 505021:
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
                    var hasStun = target.buffs.Exists(b => b.isControlEffect);
                    if (!hasStun)
                    {
                        buff.add -= skill.targetBuff.add;
						buff.rate -= skill.targetBuff.rate;
                    }
				};
			break;
            case 505022:
                {
                    // enable is one captured flag shared by the three handlers below.
                    var enable = false;
                    // The sender buff sets the flag when a negative buff arrives. castWhen with
                    // acts only touches onEvent, so this onNewBuff is not replaced.
                    skill.senderBuff.onNewBuff = (bf, self, sender, target) =>
                    {
                        if (bf.isNegtiveEffect)
                        {
                            enable = true;
                        }
                    };
                    skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                    {
                        enable = false;
                        skill.progress = 1;
                    };
                    // Casts once the sender has lost its effects and holds no negative buffs, and
                    // only if one had arrived since the last cast.
                    skill.castWhen((s, sender, newBuff) => {
                        return enable && !sender.buffs.Exists(b => b.isNegtiveEffect);
                    }, ActivityType.DidLoseEffect);
                }
                break;
			case 600090:
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					// Adds min(8% of sender max hp, 5% of target max hp) scaled by target physical
					// defence over sender attack. Max hp 1000 and 2000 give 80; with defence 2 and
					// attack 40 that adds 4.
					buff.add += Math.Min(sender.totalHp * 0.08f, target.totalHp * 0.05f) * target.physicalDefence / sender.attack;
				};
			break;
			case 600091:
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					// rate is the chance above 100. At 100 or more the bonus always stays.
					var rate = buff.chance - 100;
					// Otherwise the rate bonus is kept on a roll of 0..rate*10 out of 0..999.
					// Chance 130 gives rate 30, so 301 rolls in 1000 keep it.
					if (rate < 100 && BattleSceneController.Instance.random.Next(1000) > (rate * 10)) {
						buff.rate = 0;
					}
				};
				break;
			case 600092:
				skill.startHandlers = (s, sender, heroes) =>
				{
					// Next(4) yields 0..3, so only the first four sub-buffs can be picked. The
					// switch happens only when there are at least five.
					var index = BattleSceneController.Instance.random.Next(4);
					var tb = s.targetBuff;
					if (tb.buffs.Count >= 5)
					{
						tb.buffs.ForEach(b => b.enabled = false);
						tb.buffs[index].enabled = true;
					}
				};
				break;
            case 10160:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10160;
                skill.forceCastTime = fps;
                break;
            case 10121:
                skill.instantReady = false;
                skill.forceCastTime = fps;
                skill.effectId = 101200;
                break;
            case 10122:
                skill.instantReady = false;
                skill.progress = 0.5f;
                // Fourteen repeats over four seconds of cast.
                skill.repeat = 14;
                skill.forceCastTime = fps * 4;
                skill.castTime = fps * 4;
                skill.effectId = 10120;
                break;
            case 10481:
                skill.instantReady = false;
                skill.progress = 0.65f;
                skill.effectId = 10480;
                skill.forceCastTime = fps;
                break;
            case 10482:
                skill.instantReady = false;
                skill.effectId = 10482;
                skill.forceCastTime = fps;
                break;
            case 10531:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10530;
                skill.forceCastTime = fps * 2 + fps / 2;
                break;
            case 10532:
                skill.instantReady = false;
                skill.progress = 0.6f;
                skill.effectId = 10531;
                skill.forceCastTime = fps;
                break;
            case 10161:
                skill.instantReady = false;
                skill.progress = 0.85f;
                skill.effectId = 10160;
                skill.forceCastTime = fps;
                break;
            case 10560:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10560;
                skill.castTime = fps * 5;
                skill.forceCastTime = fps;
                skill.repeat = 7;
                break;
            case 10561:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10561;
                skill.forceCastTime = fps;
                break;
            case 302020:
                skill.forceCastTime = fps;
                break;
            case 302021:
                skill.targetBuff.enableWhen(ActivityType.Crited);
                break;
            case 305040:
                skill.endAsTrigger = true;
                skill.forceCastTime = fps;
            break;
            case 305041:
                skill.castWhen((s, sender, newBuff) =>
                {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.HpChange);
            break;
			case 600032:
				skill.targetBuff.clearEvents ();
				skill.targetBuff.onTakeEffect = (buff, sender, target) => {
					if (target.currentHp != target.totalHp) {
						buff.add -= skill.targetBuff.add;
						buff.follows.Clear ();
					}
				};
			break;
			case 600033:
				skill.castWhen(ActivityType.TeamMateDie);
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					skill.progress = 1;
				};
				break;
			case 404040:
				skill.forceCastTime = fps;
			break;
		    case 404041:
				skill.filter = Skill.Filters.Self;
				skill.startHandlers += (s, sender, heroes) =>
				{
					var shoot = sender.passiveSkills.Find(ps => ps.id == 2);
					var config = Data.Skill.create(404041);
                        float chance = 0;
                        if (config.percent.ContainsKey("probability"))
                        {
                            var dts = config.percent["probability"];
                            chance = dts.Count <= level ? dts.Last() : dts[level - 1];
                        }
                        shoot.targetBuff.onEvent += (buff, type) =>
					{
						if (type == ActivityType.BuffStarted)
						{
							var burning = Buff.burn();
							burning.chance = chance;
							buff.target.addBuff (buff.sender, burning, false);
						}
					};
				};
			break;
			case 600022:
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					if (!target.hasEffect (Effects.Burn)) {
						buff.add -= skill.targetBuff.add;
						buff.rate -= skill.targetBuff.rate;
					}
				};
			break;
            case 504020:
                // Duration is seven attack intervals plus a second. shoot_time 0.5 at fps 30 gives
                // 105 + 30 = 135 frames.
                skill.targetBuff.duration = (int)(card.heroClass.shoot_time * fps * 7) + fps;
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffEnded)
                    {
                        // When the buff ends the normal attack returns, and every passive with id
                        // 100 is removed.
                        var normal = buff.sender.passiveSkills.Find(s => s.id == 2);
                        normal.active = true;
                        buff.sender.passiveSkills.RemoveAll(s => s.id == 100);
                    }
                };
                // On effect, the normal attack is swapped for a cannon skill built from it.
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    var buffs = buff.buffs;
                    // The buff's sub-buffs move to the cannon, so the applied buff itself no
                    // longer carries them.
                    buff.buffs = new List<Buff>();
                    var normal = sender.passiveSkills.Find(s => s.id == 2);
                    // The cannon takes id 100, reach 0..20, a one-second cd and the buff's add and
                    // rate, and its hits splash.
                    var cannon = Skill.create(2, sender.card);
                    cannon.id = 100;
                    cannon.range = new Range(0, 20);
                    cannon.effectId = 5040204;
                    cannon.cd = fps;
                    cannon.targetBuff.add = buff.add;
                    cannon.targetBuff.rate = buff.rate;
                    cannon.targetBuff.buffs = buffs;
                    cannon.targetBuff.addBuff(Buff.splash(3, 0.5f));
                    // The normal attack is paused with its charge reset, and the cannon also
                    // starts empty.
                    normal.progress = 0;
                    normal.active = false;
                    cannon.progress = 0;
                    sender.passiveSkills.Add(cannon);
                    // Any active splash shot with id 101 is reset and switched off.
                    var splashShot = sender.passiveSkills.Find(ps => ps.id == 101);
                    if (splashShot != null)
                    {
                        splashShot.reset();
                        splashShot.active = false;
                    }
                };
                skill.forceCastTime = fps;
                break;
            case 504021:
                skill.effectId = -1;
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    // Only when the holder is not in cannon mode from 504020.
                    if (type == ActivityType.BuffStarted && !buff.target.buffs.Exists(b => b.id == 504020))
                    {
                        var owner = buff.sender;
                        var shoot = owner.passiveSkills.Find(ps => ps.id == 101);
                        var normal = owner.passiveSkills.Find(ps => ps.id == 2);
                        // A splash shot with id 101 is created on first use and reused afterwards.
                        // Its BuffEnded handler is therefore attached only once.
                        if (shoot == null)
                        {
                            shoot = Skill.create(2, buff.sender.card);
                            shoot.id = 101;
                            shoot.senderBuff.id = -101;
                            // Progress 1 makes the new shot ready at once. Its damage copies the
                            // owner's main skill target buff.
                            shoot.progress = 1;
                            shoot.targetBuff.addBuff(Buff.splash(3, 0.5f));
                            shoot.targetBuff.add = owner.skill.targetBuff.add;
                            shoot.targetBuff.rate = owner.skill.targetBuff.rate;
                            owner.passiveSkills.Add(shoot);
                            // When a splash shot buff ends, the shot is switched off and its
                            // effect and cooldown are reset. The normal attack comes back unless
                            // cannon mode is running.
                            shoot.targetBuff.onEvent += (b, t) =>
                            {
                                if (t == ActivityType.BuffEnded)
                                {
                                    var current = buff.sender.passiveSkills.Find(ps => ps.id == 101);
                                    if (current != null)
                                    {
                                        shoot.active = false;
                                    }
                                    if (!buff.sender.buffs.Exists(bb => bb.id == 504020))
                                    {
                                        var normal2 = buff.sender.passiveSkills.Find(ps => ps.id == 2);
                                        normal2.active = true;
                                    }
                                    current.effectId = card.baseCard.pic * 100;
                                    current.reset();
                                }
                            };
                        }
                        shoot.effectId = 5040204;
                        shoot.active = true;
                        normal.active = false;
                    }
                };
                break;
            case 600023:
                {
                    var rand = BattleSceneController.Instance.random;
                    skill.castWhen((s, sender, newBuff) => {
                        // Buff id -1 is the sender buff of skill 1, because senderBuff.id is the
                        // negated skill id. A roll of 0..30 out of 0..99 passes, so 31 in 100.
                        return sender.buffs.Exists(b => b.id == -1 && !b.finished) && rand.Next(0, 100) <= 30;
                    }, ActivityType.SkillCasted);
                }
                break;
            case 600042:
                skill.targetBuff.clearEvents();
                skill.targetBuff.buffs.ForEach(b => b.clearEvents());
                break;
            case 600043:
                // Targets only the last hero in the list, and only if it is on the other side.
                skill.groups[0].filter += new Skill.Filter((heroes, sender, s) => {
                    var targets = new List<HeroController>();
                    var last = heroes.Last();
                    if (last.isSelf != sender.isSelf)
                    {
                        targets.Add(last);
                    }
                    return targets;
                });
                // Fires when a bond joins while the last hero is an enemy.
                skill.castWhen((s, sender, newBuff) => {
                    return BattleSceneController.Instance.heroes.Last().isSelf != sender.isSelf;
                }, ActivityType.BondJoined);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    // sp drops by add / 100, so add 50 costs 0.5 sp.
                    target.sp -= buff.add / 100;
                    var passive = sender.passiveSkills.Find(sk => sk.id == 600043);
                    if (passive != null)
                    {
                        // The passive's cooldown is refilled after each use.
                        passive.progress = 1;
                    }
                };
                break;
			case 600181:
                // Each time the buff ends it is rewound and re-enabled, so it runs again.
                skill.targetBuff.onEvent += (bf, env) =>
                {
                    if (env == ActivityType.BuffEnded)
                    {
                        bf.current = 0;
                        bf.enabled = true;
                    }
                };
                skill.targetBuff.onNewBuff = (bf, self, sender, target) =>
                {
                    negativeEffects().ForEach(e =>
                    {
                        var b = bf[e];
                        if (b != null)
                        {
                            // Each negative effect found in an incoming buff is reflected on a
                            // roll of 0..chance*10 out of 0..999; chance 25 gives 251 in 1000.
                            var reflect = BattleSceneController.Instance.random.Next(1000) <= self.chance * 10;
                            if (reflect)
                            {
                                var copy = b.Clone() as Buff;
                                // The original is disabled and ended, and a clone goes back onto
                                // the sender with this holder as its source.
                                b.enabled = false;
                                b.terminate();
                                sender.addBuff(target, copy, false);
                            }
                        }
                    });
                };
			break;
            case 600182:
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    if (buff.enabled)
                    {
                        // An enabled buff also gives its sender an sp restore with the same add,
                        // rate and duration.
                        var restore = Buff.restoreSp();
                        restore.add = buff.add;
                        restore.rate = buff.rate;
                        restore.duration = buff.duration;
                        sender.addBuff(sender, restore, false);
                    }
                };
                break;
            case 10170:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.repeat = 8;
                skill.effectId = 10170;
                skill.castTime = fps * 2 + fps / 2;
                skill.forceCastTime = fps;
                break;
            case 10200:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10200;
                skill.forceCastTime = fps;
                break;
            case 1025:
                skill.forceCastTime = 1;
                break;
            case 1035:
                skill.instantReady = false;
                skill.progress = 0.9f;
                skill.effectId = 10350;
                skill.forceCastTime = fps;
                break;
            case 10370:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10370;
                skill.targetBuff.superimpose = Buff.SuperimposeType.Replace;
                skill.repeat = 8;
                skill.castTime = fps * 8;
                skill.forceCastTime = fps;
                break;
            case 1048:
                skill.instantReady = false;
                skill.progress = 0.6f;
                skill.effectId = 10481;
                skill.repeat = 4;
                skill.forceCastTime = fps;
                break;
            case 3402:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 34020;
                skill.forceCastTime = fps;
                break;
            case 10181:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.dead;
                }, ActivityType.HpWillChange);
                break;
            case 101820:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 101810;
                skill.forceCastTime = fps;
                break;
            case 10360:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10360;
                skill.forceCastTime = fps;
                break;
            case 10420:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10420;
                skill.forceCastTime = fps;
                break;
            case 10430:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10430;
                skill.forceCastTime = fps;
                break;
            case 10450:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10450;
                skill.forceCastTime = fps;
                break;
            case 10490:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10490;
                skill.forceCastTime = fps;
                skill.castTime = fps * 6;
                skill.repeat = 6;
                break;
            case 10520:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10520;
                skill.forceCastTime = fps;
                break;
            case 10551:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 105500;
                skill.silentCooldown = true;
                skill.forceCastTime = fps;
                break;
            case 10570:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.forceCastTime = fps * 4;
                skill.repeat = 11;
                break;
            case 10581:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 10380;
                skill.forceCastTime = fps * 6;
                break;
            case 10591:
                skill.instantReady = false;
                skill.effectId = 10410;
                skill.forceCastTime = fps;
                break;
            case 10601:
                skill.instantReady = false;
                // Starts at 99.8% of cd.
                skill.progress = 0.998f;
                skill.effectId = 10340;
                skill.forceCastTime = fps;
                break;
			case 10673:
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					if (!target.hasEffect (Effects.Burn)) {
						buff.add -= skill.targetBuff.add;
						buff.rate -= skill.targetBuff.rate;
					}
				};
			break;
            case 32011:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 320110;
                skill.forceCastTime = fps * 2;
                break;
            case 301010:
                skill.forceCastTime = fps;
                break;
            case 301020:
                skill.castTime = fps;
                skill.forceCastTime = fps;
                skill.targetBuff.onTakeEffect = (b, sender, target) =>
                {
                    // Costs 30% of max hp per use, dropping to 1 hp when that would exceed current
                    // hp.
                    var cost = sender.totalHp * 0.3f;
                    if (cost > sender.currentHp)
                    {
                        cost = 1;
                    }
                    sender.updateHp(-cost, sender, false, true, DamageType.None);
                };
                break;
            case 301030:
                skill.forceCastTime = fps;
                break;
            case 302050:
                skill.endAsTrigger = true;
                skill.forceCastTime = fps;
            break;
            case 305020:
                skill.forceCastTime = fps;
                // Needs at least one sub-buff. That sub-buff is an execute threshold.
                skill.targetBuff.buffs[0].onTakeEffect = (b, sender, target) =>
                {
                    // A target at or above add hp shrugs it off; below add it dies outright.
                    if (target.currentHp >= b.add)
                    {
                        b.terminate();
                    }
                    else
                    {
                        target.die(false);
                    }
                };
                break;
            case 306010:
                skill.endAsTrigger = true;
                skill.forceCastTime = fps;
                break;
            case 306020:
                skill.forceCastTime = fps;
                break;
            case 306040:
                skill.endAsTrigger = true;
                skill.forceCastTime = fps * 2;
                break;
            case 306050:
                skill.endAsTrigger = true;
                skill.forceCastTime = fps;
                break;
            case 350110:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 350110;
                skill.forceCastTime = fps;
                break;
            case 350210:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 350210;
                skill.forceCastTime = fps;
                break;
            case 401010:
                skill.forceCastTime = fps;
                break;
			case 600103:
				skill.castWhen(ActivityType.Killed);
				skill.targetBuff.onTakeEffect = (buff, sender, target) =>
				{
					skill.progress = 1;
				};
			break;
            case 405020:
                skill.forceCastTime = fps;
                // Reflects a share of incoming damage back onto its sender.
                skill.targetBuff.onNewBuff = (buff, self, sender, target) =>
                {
                    var dmg = buff[Effects.Damage];
                    Buff reflect = null;
                    if (dmg == null)
                    {
                        dmg = buff[Effects.DamageOverTime];
                        if (dmg != null)
                        {
                            // Over-time damage is reflected as over-time damage with the same
                            // duration; direct damage is reflected as direct damage.
                            reflect = Buff.damageOverTime();
                            reflect.duration = dmg.duration;
                        }
                    }
                    else
                    {
                        reflect = Buff.directDamage();
                    }
                    // Buffs with neither damage kind leave reflect null and are ignored.
                    if (reflect != null && dmg.reflectable)
                    {
                        // Example: self.rate 0.2, damage 100, rate 0.5, add 30 gives 0.2 * (150 +
                        // 30) = 36.
                        reflect.add = self.rate * (sender.damage * (1 + dmg.rate) + dmg.add);
                        reflect.rate = -1;
                        // The reflected hit is marked non-reflectable, so it cannot bounce back.
                        reflect.reflectable = false;
                        sender.addBuff(sender, reflect, false);
                    }
                };
                break;
            case 405050:
                skill.forceCastTime = fps + fps / 2;
                break;
            case 406050:
                skill.castTime = fps;
                skill.forceCastTime = fps;
                break;
            case 501010:
                skill.forceCastTime = fps;
                break;
            case 600053:
                skill.castWhen((s, sender, newBuff) => {
                    return sender.currentHp / sender.totalHp < 0.3f;
                }, true, ActivityType.HpChange, ActivityType.NewWave);
                break;
            case 600071:
                skill.targetBuff.enableWhen((buff) => {
                    // Active only while the holder is at full hp.
                    return buff.target.currentHp / buff.target.totalHp >= 1;
                }, ActivityType.HpChange, ActivityType.NewWave);
                break;
            case 504010:
                skill.repeat = 5;
                skill.forceCastTime = fps;
                skill.castTime = fps * 3;
                break;
            case 600013:
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffStarted || type == ActivityType.HeroDie || type == ActivityType.BondJoined || type == ActivityType.NewWave)
                    {
                        var owner = buff.sender;
                        // repeats equals the number of living enemies of the caster that own a
                        // passive with id 1.
                        var enemies = BattleSceneController.Instance.heroes.FindAll(t => t.isSelf != owner.isSelf && !t.dead && t.passiveSkills.Exists(b => b.id == 1));
                        buff.repeats = enemies.Count;
                    }
                };
                break;
            case 600083:
                skill.castWhen(ActivityType.CritedAttacked);
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    var passive = sender.passiveSkills.Find(sk => sk.id == 600083);
                    if (passive != null)
                    {
                        passive.progress = 1;
                    }
                };
                break;
			case 600133:
				skill.targetBuff.onEvent += (buff, type) =>
				{
					if (type == ActivityType.BuffEnded && buff.target != null && buff.target.currentHp < buff.add)
					{
						buff.target.die(false);
					}
				};
				break;
            case 600141:
                skill.targetBuff.onNewBuff = (buff, self, sender, target) =>
                {
                    // Incoming heals of either kind are disabled and ended.
                    var heal = buff[Effects.Heal];
                    if (heal != null)
                    {
                        heal.enabled = false;
                        heal.terminate();
                    }
                    var healOverTime = buff[Effects.HealOverTime];
                    if (healOverTime != null)
                    {
                        healOverTime.enabled = false;
                        healOverTime.terminate();
                    }
                };
                if (skill.targetBuff.buffs.Count > 0)
                {
                    // The first sub-buff's data handlers are removed.
                    skill.targetBuff.buffs[0].clearEvents();
                }
                // On effect, the sender's own heal-over-time buffs are ended.
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    if (sender != null)
                    {
                        sender.buffs.FindAll(b => b.isKindOfEffect(Effects.HealOverTime)).ForEach(b => b.terminate());
                    }
                };
                break;
            case 600172:
                if (skill.groups.Count > 1 && skill.groups[1].buff.buffs.Count > 0)
                {
                    // Needs a second group with a sub-buff. That sub-buff ends any of the listed
                    // negative effects in incoming buffs.
                    skill.groups[1].buff.buffs[0].onNewBuff = (bf, self, sender, target) =>
                    {
                        negativeEffects().ForEach(e =>
                        {
                            var b = bf[e];
                            if (b != null)
                            {
                                b.terminate();
                            }
                        });
                    };
                }
                break;
            case 600201:
                // Adds to the skill-level filter, leaving out heroes that already hold buff
                // 600201.
                skill.filter += new Skill.Filter((heroes, sender, s) => {
                    return heroes.FindAll(h => !h.buffs.Exists(b => b.id == 600201));
                });
                skill.castWhen(ActivityType.Second);
                skill.targetBuff.enableWhen(ActivityType.ActiveSkillCasted);
                // The buff waits disabled until its holder casts an active skill.
                skill.targetBuff.onEvent += (buff, type) =>
                {
                    if (type == ActivityType.BuffEnabled)
                    {
                        // On enabling it hands over all its follows to its holder, then ends
                        // itself, so it delivers them only once.
                        buff.follows.ForEach(b => buff.target.addBuff(buff.sender, b, false));
                        buff.follows.Clear();
                        buff.terminate();
                    }
                };
                break;
            case 600213:
                if (skill.groups.Count > 1)
                {
                    // Needs two groups. Groups are cast in order within one cast, so group 0's
                    // marker is placed before group 1 checks for it.
                    skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                    {
                        if (target.hasEffect(Effects.Freeze))
                        {
                            // Landing on a frozen target gives the sender a 15-frame marker with
                            // id 6002130.
                            var mark = Buff.create(Effects.None);
                            mark.duration = 15;
                            mark.id = 6002130;
                            sender.addBuff(sender, mark, false);
                        }
                    };
                    // Group 1's buff is dropped unless its target carries that marker.
                    skill.groups[1].buff.onTakeEffect = (buff, sender, target) =>
                    {
                        if (!target.buffs.Exists(b => b.id == 6002130))
                        {
                            buff.enabled = false;
                            buff.terminate();
                        }
                    };
                }
                break;
            case 600223:
                // Follows are delivered only to frozen targets, and are cleared in both branches.
                skill.targetBuff.onTakeEffect = (buff, sender, target) =>
                {
                    if (!target.hasEffect(Effects.Freeze))
                    {
                        buff.follows.Clear();
                    }
                    else
                    {
                        buff.follows.ForEach(b => target.addBuff(sender, b, false));
                        buff.follows.Clear();
                    }
                };
                break;
            case 935010:
                skill.instantReady = false;
                skill.progress = 0.5f;
                skill.effectId = 935010;
                skill.forceCastTime = fps * 6;
                break;
            case 936011:
                skill.targetBuff.onNewBuff = (buff, self, sender, target) =>
                {
                    var dmg = buff[Effects.Damage];
                    // Like 50032, but only reflectable damage from spell-type senders uses up a
                    // point.
                    if (dmg != null && sender.card.damageType == DamageType.Spell && dmg.reflectable)
                    {
                        self.add--;
                        if (self.add <= 0)
                        {
                            self.terminate();
                        }
                    }
                };
                break;
        }
        return skill;
    }

    /// <summary>
    /// 随机挑选三个目标（不足时重复挑选）
    /// </summary>
    private static List<HeroController> randomThree(List<HeroController> heroes)
    {
        // Works on a copy, so the caller's list is unchanged.
        var rand = BattleSceneController.Instance.random;
        var list = new List<HeroController>();
        heroes.ForEach(h => list.Add(h));
        var count = list.Count;
        // Above three, random entries are removed until three remain; 5 heroes lose 2.
        if (list.Count > 3)
        {
            for (var i = 0; i < count - 3; i++)
            {
                list.RemoveAt(rand.Next(0, list.Count));
            }
        }
        else if (count > 0)
        {
            // With one or two heroes the list is padded to three by random picks, so repeats are
            // possible. An empty input is returned empty.
            for (var i = 0; i < 3 - count; i++)
            {
                list.Add(heroes[rand.Next(0, heroes.Count)]);
            }
        }
        return list;
    }

    /// <summary>
    /// 普通攻击切换为连射
    /// </summary>
    private static void startBurstShot(Buff buff, int castTime, int effectId)
    {
        // Swaps the normal attack (id 2) for a burst skill with id 21 that repeats three times.
        // The owner must have a normal attack.
        var owner = buff.sender;
        var shoot = owner.passiveSkills.Find(ps => ps.id == 21);
        var normal = owner.passiveSkills.Find(ps => ps.id == 2);
        if (shoot == null)
        {
            shoot = Skill.create(2, buff.sender.card);
            shoot.id = 21;
            shoot.castTime = castTime;
            shoot.senderBuff.id = -21;
            shoot.repeat = 3;
            shoot.effectId = effectId;
            // When the burst's sender buff ends, the burst is switched off and the normal attack
            // comes back.
            shoot.senderBuff.onEvent += (b, t) =>
            {
                if (t == ActivityType.BuffEnded)
                {
                    var burst = buff.sender.passiveSkills.Find(ps => ps.id == 21);
                    var normal2 = buff.sender.passiveSkills.Find(ps => ps.id == 2);
                    if (burst != null)
                    {
                        shoot.active = false;
                    }
                    normal2.active = true;
                }
            };
            owner.passiveSkills.Add(shoot);
        }
        // The burst inherits the normal attack's charge fraction. Both come from Skill.create(2),
        // so they share the same cd: normal at 0.7 starts the burst at 0.7.
        shoot.progress = normal.progress;
        normal.progress = 0;
        normal.active = false;
        shoot.active = true;
        buff.sender.playPassiveSkillActiveEffect();
    }

    /// <summary>
    /// Builds a new list of the seventeen negative effect kinds on each call. 600181 and 600172
    /// probe incoming buffs with each entry.
    /// </summary>
    private static List<Effects> negativeEffects()
    {
        var effects = new List<Effects>();
        effects.Add(Effects.Posion);
        effects.Add(Effects.Burn);
        effects.Add(Effects.Faint);
        effects.Add(Effects.Paralysis);
        effects.Add(Effects.AttackDown);
        effects.Add(Effects.AttackSpeedDown);
        effects.Add(Effects.SpeedDown);
        effects.Add(Effects.Freeze);
        effects.Add(Effects.Defence1Down);
        effects.Add(Effects.Defence2Down);
        effects.Add(Effects.BackPowerDown);
        effects.Add(Effects.BackDefenceDown);
        effects.Add(Effects.CritDown);
        effects.Add(Effects.EvadeDown);
        effects.Add(Effects.CritDamageDown);
        effects.Add(Effects.AntiCritDown);
        effects.Add(Effects.AntiEvadeDown);
        return effects;
    }

    /// <summary>
    /// Pairs a target filter chain with a buff; the range bounds targets by signed distance from
    /// the caster.
    /// </summary>
    public class Group : ICloneable
    {
        /// <summary>
        /// 过滤
        /// </summary>
        public Filter filter = Skill.Filters.Alive;
        /// <summary>
        /// 处理的Buff
        /// </summary>
        public Buff buff;
        /// <summary>
        /// Both bounds at -1 means no distance limit, but the constructor replaces this with the
        /// data's range.
        /// </summary>
        public Range range = new Range(-1, -1);

        public Group(int id, SkillData.TargetGroup g, int level)
        {
            // The data filter runs after Alive. A null data filter leaves the chain unchanged.
            filter += g.filter;
            buff = Buff.create(g.effects, level)
            ;
            // The target buff and all its sub-buffs take the skill's positive id, so other code
            // can find them by that id.
            buff.id = id;
            buff.buffs.ForEach(b => {
                b.id = id;
            });
            range = g.range;
        }

        public object Clone()
        {
            // Delegates are immutable, so a later += on a clone's filter builds a new delegate and
            // leaves the original's chain alone.
            var g = MemberwiseClone() as Group;
            // Each clone owns its own buff.
            g.buff = buff.Clone() as Buff;
            return g;
        }

        public bool inRange(Skill skill, HeroController sender, List<HeroController> heroes)
        {
            // Same signed distance test as Skill.inRange, but using this group's range and
            // filters.
            var t = findTargets(skill, sender, heroes).Find(h => {
                return range.inRange((sender.isSelf ? 1 : -1) * (h.pos - sender.pos));
            });
            return t != null;
        }

        public List<HeroController> findTargets(Skill skill, HeroController sender, List<HeroController> heroes)
        {
            // The chain is run step by step rather than invoked once, because invoking a combined
            // delegate would return only the last filter's result.
            var funs = filter.GetInvocationList();
            var targets = heroes;
            if (funs != null)
            {
                // Each filter receives the previous filter's output. Once the list becomes null or
                // empty, the remaining filters are skipped and that list is returned.
                Array.ForEach(funs, f => {
                    if (targets != null && targets.Count > 0)
                    {
                        // Example: Alive, Enemy, Nearest turns a 6-hero list into 5 living heroes,
                        // then 3 enemies, then the single closest one.
                        targets = (f as Filter)(targets, sender, this);
                    }
                });
            }
            return targets;
        }
    }

    public struct Range
    {
        public float min;
        public float max;

        /// <summary>
        /// Both parameters default to -1, which means no limit.
        /// </summary>
        public Range(float min = -1, float max = -1)
        {
            this.min = min;
            this.max = max;
        }

        public bool inRange(float d)
        {
            // Both bounds zero or below accept any distance. Range(0, 20) has max 20, so it is
            // bounded.
            if (min <= 0 && max <= 0)
            {
                return true;
            }
            // Otherwise both ends are inclusive: Range(2, 6) accepts 2 and 6 and rejects 1.
            return d >= min && d <= max;
        }
    }

    /// <summary>
    /// Argument order: the skill, its holder, and the incoming buff, which is null in event mode.
    /// </summary>
    public delegate bool SkillEnableCondition(Skill skill, HeroController sender, Buff newBuff);
    /// <summary>
    /// Shared signature for start and update handlers.
    /// </summary>
    public delegate void StartEvent(Skill skill, HeroController sender, List<HeroController> heroes);
    /// <summary>
    /// 过滤查询
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="hero"></param>
    /// <param name="heroes"></param>
    /// <returns></returns>
    public delegate List<HeroController> Filter(List<HeroController> heroes, HeroController sender, Group skill);
    /// <summary>
    /// Filters.
    /// </summary>
    public class Filters
    {
        /// <summary>
        /// Maps a data filter name to a fresh delegate. Unknown names return null, which adds
        /// nothing to a group's chain.
        /// </summary>
        public static Filter @get(string name)
        {
            switch (name)
            {
                case "Self":
                // This spelling also maps to Self.
                case "Slef":
                    return Self;
                case "Alive":
                    return Alive;
                case "TeamMate":
                    return TeamMate;
                case "Enemy":
                    return Enemy;
                case "InRange":
                    return InRange;
                case "Nearest":
                    return Nearest;
                case "Farthest":
                    return Farthest;
                case "LowestHp":
                    return LowestHp;
                case "NotSelf":
                    return NotSelf;
                case "Front":
                    return Front;
                case "Posioned":
                    return Posioned;
                case "Attacker":
                    return Attacker;
                case "Random":
                    return Random;
                case "SameClass":
                    return SameClass;
                case "SamePart":
                    return SamePart;
            }
            return null;
        }

        /// <summary>
        /// None is null, so += None leaves a chain as it was.
        /// </summary>
        public static Filter None {
			get { return null; }
		}

        public static Filter Self {
            get {
                // Ignores the incoming list and yields only the sender, even if an earlier filter
                // had dropped it.
                return (heroes, sender, skill) =>
                {
                    var ns = new List<HeroController>();
                    ns.Add(sender);
                    return ns;
                };
            }
        }

        public static Filter NotSelf
        {
            get
            {
                return (heroes, sender, skill) =>
                        {
                            // Heroes are matched by id, not by reference.
                            return heroes.FindAll(h => h.id != sender.id);
                        };
            }
        }
        public static Filter Alive {
			// Each getter returns a new delegate, so combining one never changes another chain.
			get { return (heroes, sender, skill) => heroes.FindAll(h => !h.dead); }
		}
		public static Filter TeamMate {
			get { return (heroes, sender, skill) => heroes.FindAll(h => h.isSelf == sender.isSelf); }
		}
		public static Filter Enemy {
			get { return (heroes, sender, skill) =>  heroes.FindAll(h => h.isSelf != sender.isSelf); }
		}
		public static Filter InRange {
			get 
			{
                return (heroes, sender, skill) =>
                {
                    // Uses the group's range with the sign flipped for the non-self side, so
                    // positive means ahead.
                    return heroes.FindAll(h => skill.range.inRange((sender.isSelf ? 1 : -1) * (h.pos - sender.pos)));
                };
			}
		}
        /// <summary>
        /// 距离最近的目标
        /// </summary>
		public static Filter Nearest
		{
			get
			{
				return (heroes, sender, skill) =>
                {
                    var targets = new List<HeroController>();
                    // OrderBy is stable, so ties keep list order. findTargets skips filters on
                    // empty lists, so First is not reached with an empty list from there.
                    targets.Add(heroes.OrderBy(
                        h => Math.Abs(sender.pos - h.pos)
                        ).First());
                    return targets;
                };
            }
        }
        /// <summary>
        /// 距离最远的目标
        /// </summary>
        public static Filter Farthest
        {
            get
            {
                return (heroes, sender, skill) =>
                {
                    var targets = new List<HeroController>();
                    // Same ordering as Nearest, taking the far end. On ties the last in list order
                    // wins.
                    targets.Add(heroes.OrderBy(
                        h => Math.Abs(sender.pos - h.pos)
                        ).Last());
                    return targets;
                };
            }
        }
        /// <summary>
        /// 血量最小的目标
        /// </summary>
		public static Filter LowestHp
		{
			get
			{
				return (heroes, sender, skill) =>
				{
                    var targets = new List<HeroController>();
                    // Lowest hp fraction first. Ties go to the hero nearest the sender's own rear,
                    // since position is signed by side.
                    targets.Add(heroes.OrderBy(
                        h => h.currentHp / h.totalHp
                        ).ThenBy(
                        h => (sender.isSelf ? 1 : -1) * h.pos
                        ).First());
					return targets;
				};
			}
		}

        public static Filter Posioned
        {
            get
            {
                return (heroes, sender, skill) => heroes.FindAll(h => h.hasEffect(Effects.Posion));
            }
        }

        public static Filter SameClass
        {
            get
            {
                return (heroes, sender, skill) => heroes.FindAll(h => h.card.baseCard.class_type == sender.card.baseCard.class_type);
            }
        }
		public static Filter SamePart
		{
			get
			{
				return (heroes, sender, skill) => heroes.FindAll(h => h.card.baseCard.part == sender.card.baseCard.part);
			}
		}

        public static Filter Attacker
        {
            get
            {
                return (heroes, sender, skill) =>
                {
                    var results = new List<HeroController>();
                    // Ignores the incoming list and scans the sender's own buffs.
                    sender.buffs.ForEach(b =>
                    {
                        if (b.sender.isSelf != b.target.isSelf)
                        {
                            // Only damage buffs from the other side count.
                            if (b.isKindOfEffect(Effects.Damage) || b.isKindOfEffect(Effects.Crit | Effects.Damage))
                            {
                                // Clearing before each add means the last matching buff in the
                                // list decides the single attacker.
                                results.Clear();
                                results.Add(b.sender);
                            }
                        }
                    });
                    return results;
                };
            }
        }

        public static Filter Random
        {
            get
            {
                return (heroes, sender, skill) =>
                {
					// Zero or one hero is returned as given.
					if (heroes.Count <= 1)
					{
						return heroes;
					}
                    var results = new List<HeroController>();
                    // Next(100) % Count: with 3 heroes, index 0 gets 34 of 100 rolls and indices 1
                    // and 2 get 33 each.
                    results.Add(heroes[BattleSceneController.Instance.random.Next(100) % heroes.Count]);
                    return results;
                };
			}
		}
        public static Filter Front
        {
            get
            {
                return (heroes, sender, skill)=>
                {
                    // Finds the hero closest to the sender, then keeps everyone within 2 units of
                    // that hero, on either side of it.
                    var nearest = heroes.OrderBy(
                        h => Math.Abs(sender.pos - h.pos)
                        ).First();
                     return heroes.FindAll(h =>{
                        var dis = Math.Abs(h.pos - nearest.pos);
                        return dis <= 2;
                    });
                };
            }
		}
    }
}
