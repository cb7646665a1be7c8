/*
 * Models a battle effect as a tree of Buff nodes, each holding an Effects flag value, add and rate
 * amounts, a counter current measured against duration, child buffs and follow-up buffs. The
 * static factories build concrete effects by attaching handlers to onEvent, onTakeEffect or
 * onNewBuff, and create turns skill configuration into such trees. willTakeEffect rolls chance and
 * runs onTakeEffect, start raises BuffStarted, update forwards each activity down the tree and
 * advances current, and terminate raises BuffInterrupted and BuffEnded and hands follow-ups to the
 * target. Handlers read sender and target, which willTakeEffect, start and addBuff copy down to
 * children. The indexers sum Up and Down amounts through the tree, while merge and willGetBuff
 * combine or stack matching buffs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;

using Newtonsoft.Json;

public class Buff : ICloneable {
    /// <summary>
    /// When false the node adds nothing to the value indexers, is skipped by this[Effects], ignores
    /// same-id stacking in willGetBuff, shows no icon and spawns no follow-ups on terminate.
    /// </summary>
    public bool enabled = true;
    /// <summary>
    /// Percentage from 0 to 100; only values below 100 are rolled in willTakeEffect, and merge adds
    /// chances together.
    /// </summary>
    public float chance = 100f;
    /// <summary>
    /// Stack count: Superimpose stacking increments it, directDamage multiplies its damage by it,
    /// and icons hides a node whose count is zero or less.
    /// </summary>
    public int repeats = 1;

    /// <summary>
    /// Backing delegate for onEvent, invoked with the buff and the activity; merge, enableWhen and
    /// addEventHandler also combine into it directly.
    /// </summary>
    private BuffEvent brr;

    public Effects type;
    public float rate;
    public float add;
    /// <summary>
    /// Child nodes that share this buff's lifetime; update drops children once they are finished.
    /// </summary>
    internal List<Buff> buffs = new List<Buff>();
    /// <summary>
    /// Templates handed to the target as clones when terminate runs after the buff has reached its
    /// duration.
    /// </summary>
    public List<Buff> follows;
    public int id;
    public int level;
    public bool showBuffIcon;
    /// <summary>
    /// Read by meetSameBuff when a buff with the same id and effects reaches the same holder.
    /// </summary>
    public Buff.SuperimposeType superimpose;

    /// <summary>
    /// Called by willGetBuff with the incoming buff, this node and the sender and target, letting a
    /// held buff act on a buff before it is applied.
    /// </summary>
    internal BuffIntegrationDelegate onNewBuff;

    public event BuffEvent onEvent {
        add { brr += value; }
        remove { brr -= value; }
    }

    /// <summary>
    /// Runs in willTakeEffect after the chance roll succeeds; factories use it to cancel older
    /// buffs of the same kind and to size children.
    /// </summary>
    internal BuffEventDelegate onTakeEffect;

    /// <summary>
    /// The flag value this node stands for; lookups compare it for equality and the value indexer
    /// strips the queried bits from it.
    /// </summary>
    internal Effects effects;
    /// <summary>
    /// Only an update call with this activity advances current, so the default measures duration in
    /// frames.
    /// </summary>
    internal ActivityType updateType = ActivityType.Frame;

    /// <summary>
    /// Parent node, assigned by addBuff, willTakeEffect and start; the single-hit branch of damage
    /// reads its duration.
    /// </summary>
    public Buff mainBuff {
        get;
        set;
    }

    /// <summary>
    /// The type argument is stored in effects; duration goes through the property setter into
    /// _duration.
    /// </summary>
    public Buff(int id, Effects type, float add, float rate, int duration, int lv) {
        this.level = lv;
        this.id = id;
        this.duration = duration;
        this.add = add;
        this.rate = rate;
        this.effects = type;
    }

    /// <summary>
    /// Every factory passes 10000 as the id, and willTakeEffect and start copy the root's id onto
    /// each child.
    /// </summary>
    public Buff(int id, int lv = 1, Buff main = null) {
        this.id = id;
        this.level = lv;
        this.mainBuff = main;
    }

    /// <summary>
    /// Drops only the onEvent handlers; onTakeEffect and onNewBuff stay attached.
    /// </summary>
    public void clearEvents() {
        this.brr = null;
    }

    /// <summary>
    /// Returns this so several follow-ups can be chained onto one buff.
    /// </summary>
    public Buff addFollow(Buff f) {
        if(this.follows == null) {
            this.follows = new List<Buff>();
        }

        this.follows.Add(f);
        return this;
    }

    public delegate bool BuffEnableCondition(Buff buff);

    /// <summary>
    /// The buff starts disabled; each listed activity then rewinds current to 0, re-evaluates the
    /// condition (null counts as true) and pushes BuffEnabled through update, so children see the
    /// change at once. The passive-skill effect plays only on a false-to-true change, not while the
    /// buff stays enabled.
    /// </summary>
    public void enableWhen(Buff.BuffEnableCondition condition, params ActivityType[] acts) {
        this.enabled = false;
        this.brr += delegate (Buff buff, ActivityType type) {
            if(Enumerable.Contains<ActivityType>(acts, type)) {
                buff.current = 0;
                bool a = buff.enabled;

                buff.enabled = (condition == null || condition.Invoke(buff));
                buff.update(ActivityType.BuffEnabled);

                if (buff.sender != null && buff.enabled && !a) {
                    buff.sender.playPassiveSkillActiveEffect();
                }
            }
        };
    }

    /// <summary>
    /// Enables the buff on any of the given activities with no extra condition.
    /// </summary>
    public void enableWhen(params ActivityType[] acts) {
        this.enableWhen(null, acts);
    }

    /// <summary>
    /// Depth-first search for the first live, enabled node whose flags equal eff exactly; a node
    /// carrying eff together with other bits, such as an added Crit, does not match.
    /// </summary>
    internal Buff this[Effects eff] {
        get {
            if(!this.finished && this.enabled && this.effects == eff) {
                return this;
            }

            for(int i = 0; i < this.buffs.Count; i++) {
                Buff b = this.buffs[i];
                Buff r = b[eff];

                if(r != null) {
                    return r;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Converts the attribute to its related effect and sums through the flag-based indexer.
    /// </summary>
    public float this[HeroAttribute attr, Buff.Method m] {
        get {
            Effects eff = attr.relatedEffect();
            return this[eff, m];
        }
    }

    /// <summary>
    /// Sums signed amounts over the whole tree: Method.Add reads add, and Rate and Replace both
    /// read rate. For example, a node with add 5 that counts as Down and a child with add 2 that
    /// counts as Up give -5 + 2 = -3 for Method.Add.
    /// </summary>
    public float this[Effects eff, Buff.Method m] {
        get {
            float r = 0f;

            // A node counts only when removing eff's bits from its flags leaves exactly Up or
            // exactly Down; any other leftover bit makes it contribute nothing.
            Effects e = this.effects & ~eff;

            //如果当前已经无效，则返回0
            if(this.current < this.duration && this.enabled) {
                if(e == Effects.Up) {
                    r = (m != Buff.Method.Add) ? this.rate : this.add;
                }

                if(e == Effects.Down) {
                    r = -((m != Buff.Method.Add) ? this.rate : this.add);
                }
            }

            // Children are summed even when this node has expired or is disabled, since each child
            // checks its own state.
            this.buffs.ForEach(delegate (Buff b) {
                r += b[eff, m];
            });

            return r;
        }
    }

    /// <summary>
    /// Folds buff and each of its direct children into this tree. A piece that finds a live node
    /// with equal flags adds its add, rate, duration and chance there; an unmatched top-level buff
    /// becomes a new child, while unmatched children of it are dropped.
    /// </summary>
    public void merge(Buff buff) {
        if(buff != null) {
            Action<Buff, bool> m = delegate (Buff bf, bool add) {
                Buff target = this[bf.effects];
                if(target != null) {
                    target.add += bf.add;
                    target.rate += bf.rate;
                    target.duration += bf.duration;
                    target.chance += bf.chance;

                    // For Damage and DamageOverTime the target keeps only its own event handlers;
                    // all other kinds take on the merged buff's handlers too.
                    if(target.effects != Effects.Damage && target.effects != Effects.DamageOverTime) {
                        // Removing before adding keeps repeated merges of the same handlers from
                        // stacking them on the target.
                        target.brr -= bf.brr;
                        target.brr += bf.brr;
                    }

                    // onTakeEffect handlers are combined the same way for every effect kind.
                    target.onTakeEffect -= bf.onTakeEffect;
                    target.onTakeEffect += bf.onTakeEffect;
                }
                else if(add) {
                    this.buffs.Add(bf);
                }

                // An unmatched buff keeps its own follow-ups: it is added with them, or left out
                // with them.
                if(target != null && bf.follows != null && bf.follows.Count > 0) {
                    if(target.follows == null) {
                        target.follows = new List<Buff>();
                    }

                    // Follow-ups are paired by equal flags: a match is merged recursively,
                    // anything else is appended to the target's follow-ups.
                    bf.follows.ForEach(delegate (Buff f) {
                        Buff fb = target.follows.Find(delegate (Buff ff) {
                            return ff.effects == f.effects;
                        });

                        if(fb != null) {
                            fb.merge(f);
                        }
                        else {
                            target.follows.Add(f);
                        }
                    });
                }
            };

            // Only the top-level buff may be added as a new child when nothing matches it.
            m(buff, true);

            buff.buffs.ForEach(delegate (Buff b) {
                m(b, false);
            });
        }
    }

    /// <summary>
    /// The first config becomes the root and every later config becomes a direct child at the same
    /// level; a null or empty list yields a plain buff with Effects.None.
    /// </summary>
    public static Buff create(List<SkillData.BuffConfig> configs, int lv) {
        if (configs != null && configs.Count > 0) {
            SkillData.BuffConfig conf = configs[0];
            Effects effect = conf.effect;

            Buff buff = create(conf, lv, false);

            for (int i = 1; i < configs.Count; i++) {
                buff.buffs.Add(create(configs[i], lv, false));
            }

            return buff;
        }
        else {
            return create(Effects.None);
        }
    }

    /// <summary>
    /// The level picks an index l = lv - 1, clamped to 0, into each per-level list, and
    /// create(Effects) supplies the kind's handlers before the config overrides the numbers.
    /// </summary>
    public static Buff create(SkillData.BuffConfig conf, int lv, bool forMerging = false) {
        Buff buff = null;

        if(conf != null) {
            int l = lv - 1;
            if (l < 0) {
                l = 0;
            }
            Effects effect = conf.effect;

            // When the config has no duration list, the factory's default duration is kept.
            buff = create(effect);
            buff.level = lv;
            buff.superimpose = conf.superimpose;
            buff.showBuffIcon = conf.showIcon;

            // Replaces whatever flags the factory set, so a config of Sp keeps Sp rather than the
            // SpUp that restoreSp assigns.
            buff.effects = effect;

            // Past the end of the list the last entry is used: with add [10, 20, 30], level 2
            // reads 20 and level 9 reads 30.
            buff.add = conf.add == null || conf.add.Count == 0 ? 0f
                : conf.add.Count <= l ? conf.add.Last()
                : conf.add[l];

            buff.rate = conf.rate == null || conf.rate.Count == 0 ? 0f
                : conf.rate.Count <= l ? conf.rate.Last()
                : conf.rate[l];

            // Unlike add and rate, duration and chance fall back to the first entry past the end.
            // Durations are given in seconds and turned into frames: [2, 3] at level 5 reads 2,
            // which is 60 frames at 30 fps.
            if(conf.duration != null && conf.duration.Count > 0) {
                buff.duration = (int)(BattleSceneController.fps * (conf.duration.Count <= l ? conf.duration.First() : conf.duration[l]));
            }

            if(conf.chance != null && conf.chance.Count > 0) {
                buff.chance = conf.chance.Count <= l ? conf.chance.First() : conf.chance[l];
            }

            // Follow-ups are built recursively at the same level.
            if(conf.follows != null) {
                conf.follows.ForEach(delegate (SkillData.BuffConfig f) {
                    buff.addFollow(create(f, lv));
                });
            }
        }
        else {
            buff = create(Effects.None);
        }

        return buff;
    }

    /// <summary>
    /// Kinds with a factory get its handlers and id 10000; every other kind becomes a plain buff
    /// with id 0 carrying just the flag.
    /// </summary>
    public static Buff create(Effects eff) {
        switch(eff) {
            case Effects.Charge:
                return Buff.charge();
            case Effects.Back:
                return Buff.back();
            case Effects.ForceBack:
                return Buff.back(true);
            case Effects.Heal:
                return Buff.heal();
            case Effects.HealOverTime:
                return Buff.healOverTime();
            case Effects.Damage:
                return Buff.directDamage();
            case Effects.DamageOverTime:
                return Buff.damageOverTime();
            case Effects.Splash:
                // Splash reached this way always uses range 2.
                return Buff.splash(2.0f);
            case Effects.Shield:
                return Buff.shield();
            case Effects.Blast:
                return Buff.blast();
            case Effects.Burn:
                return Buff.burn();
            case Effects.Posion:
                return Buff.posion();
            case Effects.Paralysis:
                // This three-frame duration stands until a config duration or onTakeEffect
                // replaces it.
                return Buff.paralysis(3);
            case Effects.Sp:
            case Effects.SpUp:
                return Buff.restoreSp();
            case Effects.SpDown:
                return Buff.loseSp();
            case Effects.Immune:
                return Buff.immune();
            default:
                return new Buff(0, 1, null) { effects = eff };
        }
    }

    /// <summary>
    /// MemberwiseClone shares the delegates, and with them the factories' closure state such as the
    /// per-target dictionaries and damage's captured value, between the original and every clone.
    /// Children, follow-ups and displayEffect are cloned anew, current restarts at 0, and sender,
    /// target and mainBuff keep the original references until willTakeEffect or start reassigns
    /// them.
    /// </summary>
    public object Clone() {
        Buff buf = this.MemberwiseClone() as Buff;
        buf.buffs = new List<Buff>();
        buf.current = 0;
        buf.enabled = this.enabled;
        buf.add = this.add;
        buf.rate = this.rate;
        buf.repeats = this.repeats;

        this.buffs.ForEach(delegate (Buff b) {
            buf.buffs.Add(b.Clone() as Buff);
        });

        // The clone always gets a follow-up list, empty when the source had none.
        buf.follows = new List<Buff>();
        if(this.follows != null) {
            this.follows.ForEach(delegate (Buff b) {
                buf.follows.Add(b.Clone() as Buff);
            });
        }

        if(this.displayEffect != null) {
            buf.displayEffect = this.displayEffect.Clone() as Effect;
        }

        return buf;
    }

    /// <summary>
    /// Called on a held buff when buff is about to be applied from s to t. Every enabled node with
    /// onNewBuff sees the incoming buff first; then, when ids match and both are enabled, the root
    /// and each child apply their superimpose rule against the incoming node with the same flags.
    /// </summary>
    public void willGetBuff(Buff buff, HeroController s, HeroController t) {
        if(this.enabled && this.onNewBuff != null) {
            this.onNewBuff(buff, this, s, t);
        }

        this.buffs.ForEach(delegate (Buff b) {
            b.willGetBuff(buff, s, t);
        });

        // Every factory buff carries id 10000, so among them the flag comparison in meetSameBuff
        // is what separates kinds.
        if(this.id == buff.id && this.enabled && buff.enabled) {
            this.meetSameBuff(buff);

            if(this.buffs != null && this.buffs.Count > 0) {
                this.buffs.ForEach(delegate (Buff b) {
                    // The incoming lookup returns null when it has no live node with the child's
                    // flags, and meetSameBuff then does nothing.
                    b.meetSameBuff(buff[b.effects]);
                });
            }
        }
    }

    /// <summary>
    /// Replace ends the held buff, Superimpose rewinds it and raises repeats by one, and Auto and
    /// KeepOld leave it untouched.
    /// </summary>
    private void meetSameBuff(Buff buff) {
        if(buff != null && buff.effects == this.effects) {
            switch(this.superimpose) {
                case SuperimposeType.Replace:
                    this.terminate();
                    break;
                case SuperimposeType.Superimpose:
                    this.reset();
                    this.repeats++;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Records the pair, copies id, parent, sender and target onto each child, then rolls chance.
    /// On success onTakeEffect runs and each child rolls its own chance; on failure the buff is
    /// disabled and terminated, so no follow-ups are spawned.
    /// </summary>
    public void willTakeEffect(HeroController s, HeroController t) {
        this.sender = s;
        this.target = t;

        // Iterates a copy, so handlers that change the child list cannot disturb the loop.
        Array.ForEach(this.buffs.ToArray(), delegate (Buff b) {
            b.id = this.id;
            b.mainBuff = this;
            b.target = this.target;
            b.sender = this.sender;
        });

        // Next(1000) yields 0 to 999; with chance 30 the roll fails above 300, so 301 to 999 fail
        // and 30.1 percent of rolls succeed.
        if(this.chance < 100 && BattleSceneController.Instance.random.Next(1000) > this.chance * 10) {
            this.enabled = false;
            this.terminate();
        }
        else {
            if(this.onTakeEffect != null) {
                this.onTakeEffect(this, s, t);
            }
            this.buffs.ForEach(delegate (Buff b) {
                b.willTakeEffect(s, t);
            });
        }
    }

    /// <summary>
    /// When set, the duration property never reports less than three quarters of a second of
    /// frames.
    /// </summary>
    public Effect displayEffect {
        get;
        internal set;
    }

    /// <summary>
    /// Excluded from Json.NET serialization along with target; both are assigned only inside this
    /// class.
    /// </summary>
    [JsonIgnore]
    public HeroController sender {
        get;
        private set;
    }

    [JsonIgnore]
    public HeroController target {
        get;
        private set;
    }

    /// <summary>
    /// Raw duration; update and finished read it directly, bypassing the minimum the duration
    /// property applies.
    /// </summary>
    private int _duration;

    /// <summary>
    /// Finished once current reaches the longest of this node's raw duration and its children's
    /// durations and no child is unfinished. With _duration 10, a child of 30 and current 15, the
    /// buff is still running.
    /// </summary>
    public bool finished {
        get {
            int d = this._duration;

            this.buffs.ForEach(delegate (Buff b) {
                if(d < b.duration) {
                    d = b.duration;
                }
            });

            return this.current >= d && this.buffs.Find(delegate (Buff b) {
                return !b.finished;
            }) == null;
        }
    }

    /// <summary>
    /// Sets the duration and adds the handler in one call.
    /// </summary>
    internal void addEventHandler(BuffEvent e, int d) {
        this.duration = d;
        this.brr += e;
    }

    /// <summary>
    /// Combines this node's flags with those of every unfinished child, whether or not those are
    /// enabled.
    /// </summary>
    internal Effects allEffects {
        get {
            Effects e = this.effects;
            this.buffs.FindAll(delegate (Buff b) {
                return !b.finished;
            }).ForEach(delegate (Buff b) {
                e |= b.effects;
            });

            return e;
        }
    }

    /// <summary>
    /// True when some live, enabled node in the tree has flags exactly equal to eff.
    /// </summary>
    public bool isKindOfEffect(Effects eff) {
        return this[eff] != null;
    }

    /// <summary>
    /// The immune factory cancels the same set of effects, listed separately there.
    /// </summary>
    public bool isNegtiveEffect {
        get {
            return
                this.isKindOfEffect(Effects.Posion)
                || this.isKindOfEffect(Effects.Burn)
                || this.isKindOfEffect(Effects.Faint)
                || this.isKindOfEffect(Effects.Paralysis)
                || this.isKindOfEffect(Effects.AttackDown)
                || this.isKindOfEffect(Effects.AttackSpeedDown)
                || this.isKindOfEffect(Effects.CritDown)
                || this.isKindOfEffect(Effects.AntiCritDown)
                || this.isKindOfEffect(Effects.EvadeDown)
                || this.isKindOfEffect(Effects.AntiEvadeDown)
                || this.isKindOfEffect(Effects.BackPowerDown)
                || this.isKindOfEffect(Effects.BackDefenceDown)
                || this.isKindOfEffect(Effects.SpeedDown)
                || this.isKindOfEffect(Effects.Freeze)
                || this.isKindOfEffect(Effects.Defence1Down)
                || this.isKindOfEffect(Effects.Defence2Down)
                || this.isKindOfEffect(Effects.CritDamageDown)
            ;
        }
    }

    /// <summary>
    /// Subset of the negative kinds that hinder movement or action.
    /// </summary>
    public bool isControlEffect {
        get {
            return
                this.isKindOfEffect(Effects.Faint)
                || this.isKindOfEffect(Effects.SpeedDown)
                || this.isKindOfEffect(Effects.Freeze)
                || this.isKindOfEffect(Effects.Paralysis)
            ;
        }
    }

    /// <summary>
    /// Kinds that can stop a skill in progress.
    /// </summary>
    public bool canInterruptSkill {
        get {
            return
                this.isKindOfEffect(Effects.Freeze)
                || this.isKindOfEffect(Effects.ForceBack)
                || this.isKindOfEffect(Effects.Faint)
            ;
        }
    }

    /// <summary>
    /// Delivers one activity to this node and its tree, then advances the counter when the activity
    /// matches updateType.
    /// </summary>
    public void update(ActivityType act) {
        // Compared with raw _duration, so handlers stop seeing activities once current reaches it;
        // with duration 2 and Frame updates they see current 0 and 1 only.
        bool finish = this.current >= this._duration;

        if (!finish && this.brr != null) {
            this.brr(this, act);
        }

        // Iterates a copy because handlers and terminate can add or remove children during the
        // pass.
        foreach (Buff bf in this.buffs.ToArray()) {
            if(!bf.finished) {
                bf.update(act);

                // Only Frame updates end children, so a child running out on another activity is
                // removed below without BuffEnded or follow-ups.
                if(act == ActivityType.Frame && bf.finished) {
                    bf.terminate();
                }
            }
        }

        // Drops every finished child, including ones finished by terminate or by a handler in this
        // pass.
        this.buffs.RemoveAll(delegate (Buff b) {
            return b.finished;
        });

        if(this.updateType == act) {
            this.current++;
        }
    }

    /// <summary>
    /// Records the pair, raises BuffStarted on this node, then copies id, parent, sender and target
    /// onto each child and starts the enabled, unfinished ones.
    /// </summary>
    public void start(HeroController s, HeroController t) {
        this.sender = s;
        this.target = t;

        // Factories that act at once, such as heal, directDamage, purify and splash, do their work
        // here, so sender and target must be set above first.
        if(this.brr != null) {
            this.brr(this, ActivityType.BuffStarted);
        }

        Array.ForEach<Buff>(this.buffs.ToArray(), delegate (Buff b) {
            b.id = this.id;
            b.mainBuff = this;
            b.target = this.target;
            b.sender = this.sender;

            if (b.enabled && !b.finished) {
                b.start(s, t);
            }
        });
    }

    /// <summary>
    /// A negative duration makes reset a no-op for this node and its children; otherwise current
    /// and each child's current restart at 0.
    /// </summary>
    public void reset() {
        if(this.duration < 0) {
            return;
        }

        this.current = 0;
        this.buffs.ForEach(delegate (Buff b) {
            b.reset();
        });
    }

    /// <summary>
    /// Ends the buff whether or not time has run out. Steps run in order: BuffInterrupted for an
    /// early end, follow-ups for a natural end, current forced to duration, BuffEnded, then
    /// unfinished children are terminated.
    /// </summary>
    public void terminate() {
        // Must be checked before current is forced to duration below; with duration 10 and current
        // 4 this fires and no follow-ups are spawned.
        if(current < this.duration && this.brr != null) {
            this.brr(this, ActivityType.BuffInterrupted);
        }

        // Follow-ups go only to an enabled buff that already reached its duration, each as a fresh
        // clone added to the target with the same sender.
        if(this.enabled && current >= duration && this.follows != null) {
            this.follows.ForEach(delegate (Buff b) {
                if(this.target != null && b != null) {
                    this.target.addBuff(this.sender, b.Clone() as Buff, false);
                }
            });
        }

        // Makes the node count as finished, so repeated terminate calls skip the interruption
        // event.
        this.current = this.duration;

        if(this.brr != null) {
            this.brr(this, ActivityType.BuffEnded);
        }

        // Children already finished are not ended a second time.
        this.buffs.ForEach(delegate (Buff b) {
            if(!b.finished) {
                b.terminate();
            }
        });
    }

    /// <summary>
    /// With a displayEffect set the result is at least fps * 3 / 4: at 60 fps a _duration of 20
    /// reads as 45, while 90 reads as 90.
    /// </summary>
    public int duration {
        get {
            int a = BattleSceneController.fps * 3 / 4;
            return this.displayEffect != null ? (this._duration >= a ? this._duration : a) : this._duration;
        }
        set {
            this._duration = value;
        }
    }

    /// <summary>
    /// Counts occurrences of updateType since the last start, rewind or clone.
    /// </summary>
    public int current {
        get;
        set;
    }

    /// <summary>
    /// Attaches b as a child and hands it this buff's current sender and target.
    /// </summary>
    public void addBuff(Buff b) {
        b.mainBuff = this;
        b.sender = this.sender;
        b.target = this.target;
        this.buffs.Add(b);
    }

    /// <summary>
    /// Collects icons from the whole live tree.
    /// </summary>
    public List<string> icons {
        get {
            List<string> icons = new List<string>();
            string ic = BuffInterruption.icon(this.effects);

            // Each child applies these same checks to itself, so a child without showBuffIcon adds
            // only its descendants' icons.
            if (this.enabled && this.showBuffIcon && this.current < this.duration && ic.Length > 0 && this.repeats > 0) {
                icons.Add(ic);
            }

            this.buffs.ForEach(delegate (Buff b) {
                if (b.current < b.duration && b.repeats > 0) {
                    b.icons.ForEach(delegate (string i) {
                        icons.Add(i);
                    });
                }
            });

            return icons;
        }
    }

    /// <summary>
    /// Used by damage: Crit forces a critical hit, Auto rolls evasion and crit, and NotCrit skips
    /// both.
    /// </summary>
    public enum CritType {
        NotCrit,
        Crit,
        Auto,
    }

    /// <summary>
    /// The value indexer reads add for Add and rate for both Rate and Replace.
    /// </summary>
    public enum Method {
        Add,
        Rate,
        Replace,
    }

    /// <summary>
    /// Read by meetSameBuff; Auto and KeepOld keep the held buff unchanged.
    /// </summary>
    public enum SuperimposeType {
        Auto,
        Superimpose,
        Replace,
        KeepOld,
    }

    /// <summary>
    /// Marks the target as casting for duration frames, with the forced flag when force is true.
    /// </summary>
    public static Buff cast(int duration, bool force = false) {
        Buff b = new Buff(10000, 1, null);
        b.duration = duration;
        b.effects |= force ? Effects.ForceCastSkill : Effects.CastSkill;
        return b;
    }

    /// <summary>
    /// Adds add / 100 to the target's sp once, so add 20 gives 0.2, and disables itself so it
    /// cannot pay out again; an interruption disables it without paying.
    /// </summary>
    public static Buff restoreSp() {
        Buff b = new Buff(10000, 1, null);
        b.duration = 2;
        b.effects = Effects.SpUp;
        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffInterrupted) {
                buff.enabled = false;
            }
            else if(buff.enabled && type == ActivityType.Frame && buff.current >= buff.duration) {
                buff.target.sp += buff.add / 100f;
                buff.enabled = false;
            }
            else if (type == ActivityType.BuffEnded && buff.enabled && buff.target != null) {
                buff.target.sp += buff.add / 100f;
                buff.enabled = false;
            }
        };

        return b;
    }

    /// <summary>
    /// While enabled, any incoming buff has its first node for each listed negative effect
    /// terminated before it is applied; the node gets sender and target first, and since it has not
    /// run its duration it spawns no follow-ups.
    /// </summary>
    public static Buff immune() {
        Buff buff = new Buff(10000, 1, null);

        buff.onNewBuff = delegate (Buff b, Buff self, HeroController sender, HeroController target) {
            Effects[] effs = new Effects[] { Effects.Posion, Effects.Burn, Effects.Faint, Effects.Paralysis,
                Effects.AttackDown, Effects.AttackSpeedDown, Effects.SpeedDown, Effects.Freeze,
                Effects.Defence1Down, Effects.Defence2Down, Effects.BackPowerDown, Effects.BackDefenceDown,
                Effects.CritDown, Effects.EvadeDown, Effects.CritDamageDown, Effects.AntiCritDown, Effects.AntiEvadeDown
            };

            Array.ForEach(effs, delegate (Effects e) {
                Buff bf = b[e];
                if (bf != null) {
                    bf.target = target;
                    bf.sender = sender;
                    bf.terminate();
                }
            });
        };

        return buff;
    }

    /// <summary>
    /// Mirror of restoreSp that removes add / 100 sp once.
    /// </summary>
    public static Buff loseSp() {
        Buff b = new Buff(10000, 1, null);
        b.duration = 2;
        b.effects = Effects.SpDown;
        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffInterrupted) {
                buff.enabled = false;
            }
            else if(buff.enabled && type == ActivityType.Frame && buff.current >= buff.duration) {
                buff.target.sp -= buff.add / 100f;
                buff.enabled = false;
            }
            else if(type == ActivityType.BuffEnded && buff.target != null && buff.enabled) {
                buff.target.sp -= buff.add / 100f;
                buff.enabled = false;
            }
        };
        return b;
    }

    /// <summary>
    /// Replaces any Paralysis already on the target and slows speed, attack and push power through
    /// three children.
    /// </summary>
    public static Buff paralysis(int duration) {
        Buff b = new Buff(10000, 1, null);
        b.superimpose = SuperimposeType.Replace;

        b.effects = Effects.Paralysis;
        b.duration = duration;
        b.showBuffIcon = true;

        Buff b1 = Buff.create(Effects.SpeedDown);
        b1.rate = 0.85f;
        b1.duration = duration;
        b.buffs.Add(b1);

        Buff b2 = Buff.create(Effects.AttackDown);
        b2.rate = 0.75f;
        b2.duration = duration;
        b.buffs.Add(b2);

        Buff b3 = Buff.create(Effects.BackPowerDown);
        b3.rate = 0.75f;
        b3.duration = duration;
        b.buffs.Add(b3);

        // Ends every Paralysis the target holds and copies the root duration onto the children,
        // since create sets a configured duration on the root alone.
        b.onTakeEffect += delegate (Buff buff, HeroController s, HeroController t) {
            t.buffs.FindAll(delegate (Buff bf) {
                return bf.isKindOfEffect(Effects.Paralysis);
            }).ForEach(delegate (Buff bf) {
                bf.terminate();
            });

            buff.buffs.ForEach(delegate (Buff bf) {
                bf.duration = buff.duration;
            });
        };

        return b;
    }

    /// <summary>
    /// Plain timed buff carrying only the given flags.
    /// </summary>
    public static Buff effect(int duration, Effects eff) {
        Buff b = new Buff(10000, 1, null);
        b.duration = duration;
        b.effects |= eff;

        return b;
    }

    /// <summary>
    /// Over half a second the sender dashes toward the enemy side until an enemy is in reach.
    /// </summary>
    public static Buff charge() {
        Buff b = new Buff(10000, 1, null);
        b.effects |= Effects.Charge;
        b.duration = BattleSceneController.fps / 2;

        b.onEvent += delegate (Buff buff, ActivityType t) {
            if(t == ActivityType.BuffStarted) {
                // Scaling by 60 / fps keeps the distance per second independent of frame rate: at
                // 30 fps the step is speed * 10 per frame.
                float speed = buff.sender.card[HeroAttribute.Speed, true] * 5f * (60f / (float)BattleSceneController.fps);
                BuffEvent update = null;
                // The local is declared first so the handler can unsubscribe itself once it stops.
                update = delegate (Buff b1, ActivityType t1) {
                    if(t1 == ActivityType.Frame) {
                        HeroController sender = b1.sender;
                        var heroes = BattleSceneController.Instance.heroes.FindAll(delegate (HeroController h) {
                            return !h.dead && h.isSelf != sender.isSelf;
                        });

                        // Stops once any living enemy is within 1.5 units; otherwise moves
                        // forward, which is positive for the sender's own side and negative for
                        // the other.
                        HeroController h2 = heroes.Find(h => Math.Abs(sender.pos - h.pos) <= 1.5f);
                        if(h2 != null) {
                            b1.onEvent -= update;
                        }
                        else {
                            // The tween lasts one frame so the motion keeps pace with pos.
                            sender.pos += speed * (sender.isSelf ? 1 : -1);
                            sender.transform.DOMoveX(sender.pos, 1f / (float)BattleSceneController.fps);
                        }
                    }
                };

                buff.onEvent += update;
            }
        };
        return b;
    }

    public static Buff last(int duration) {
        Buff b = new Buff(10000, 1, null);
        b.duration = duration;
        return b;
    }

    /// <summary>
    /// Pushes the target away from the sender once, on the frame where current is 2, over a buff
    /// lasting three quarters of a second; force selects ForceBack and enters the guard.
    /// </summary>
    public static Buff back(bool force = false) {
        Buff b = new Buff(10000, 1, null);
        b.effects = force ? Effects.ForceBack : Effects.Back;
        b.duration = BattleSceneController.fps * 3 / 4;
        float baseDistance = 0.6f;

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.Frame && buff.current == 2) {
                if (buff != null && buff.enabled && force || !buff.finished && !buff.target.hasEffect(Effects.BackLimitation)
                    && !buff.target.hasEffect(Effects.ForceCastSkill) && !buff.target.hasEffect(Effects.ForceResist)
                    && !buff.target.hasEffect(Effects.BackLimitation)) {
                    // Worked example: backPower 5 gives 3, over backDefence 1.5 gives 2, and with
                    // rate 0.5 and add 0 the push is 3 units.
                    float distance = buff.sender.backPower * baseDistance;

                    if(distance != 0) {
                        float d = distance / buff.target.backDefence;
                        d = d * (1 + buff.rate) + buff.add;

                        // A single push never exceeds 4 units.
                        if(d > 4f) {
                            d = 4f;
                        }

                        float to = buff.target.pos + d * (buff.target.isSelf ? -1 : 1);
                        // A push past the field edge places the target half a unit beyond the edge
                        // on that side.
                        if(Mathf.Abs(to) > BattleSceneController.Instance.size) {
                            to = to / Mathf.Abs(to) * (BattleSceneController.Instance.size + 0.5f);
                        }

                        var go = buff.target.gameObject;
                        buff.target.playEmotion(Effect.Particle.Type.SmokeShort);
                        // After the half-second move a dead target plays its death animation, told
                        // whether it ended at or past the edge.
                        go.transform.DOMoveX(to, 0.5f).OnComplete(() => {
                            if(buff.target.dead) {
                                buff.target.aniDie(Mathf.Abs(to) >= BattleSceneController.Instance.size);
                            }
                        });
                        // pos is updated at once, while the tween is still running.
                        buff.target.pos = to;
                    }
                }
            }
        };

        return b;
    }

    /// <summary>
    /// Limits movement for duration, and also pushes when limitBack is true.
    /// </summary>
    public static Buff stay(int duration, bool limitBack = false) {
        Buff b = new Buff(10000, 1, null);
        b.effects |= Effects.MoveLimitation;
        b.duration = duration;

        if(limitBack) {
            b.effects |= Effects.BackLimitation;
        }

        return b;
    }

    /// <summary>
    /// On start terminates the target's buffs that hold a negative or limiting effect.
    /// </summary>
    public static Buff purify() {
        Buff b = new Buff(10000, 1, null);
        b.duration = 1;

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffStarted) {
                buff.target.buffs.ForEach(delegate (Buff bf) {
                    // isKindOfEffect compares whole flag values, so the Down test matches only a
                    // node whose flags equal Down.
                    if(bf.isKindOfEffect(Effects.Down) || bf.isKindOfEffect(Effects.Posion) || bf.isKindOfEffect(Effects.Paralysis)
                        || bf.isKindOfEffect(Effects.Burn) || bf.isKindOfEffect(Effects.SkillLimitation) || bf.isKindOfEffect(Effects.BackLimitation)) {
                        bf.terminate();
                    }
                });
            }
        };

        return b;
    }

    /// <summary>
    /// Heals the target once on start.
    /// </summary>
    public static Buff heal(float factor = 1f, int time = 1, int interval = 0) {
        Buff b = new Buff(10000, 1, null);
        b.effects |= Effects.Heal;
        b.duration = 1;

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffStarted) {
                HeroController h = buff.sender;
                float healPower = h.attack * 0.85f;

                // Starts from 85 percent of the sender's attack; if getBuffedValue left 85
                // unchanged, rate 0.2 and add 10 give 85 * 1.2 + 10 = 112.
                healPower = buff.sender.getBuffedValue(HeroAttribute.Heal, healPower) * (1f + buff.rate) + buff.add;
                buff.target.updateHp(healPower, buff.sender, false, false, DamageType.None);
            }
        };

        return b;
    }

    /// <summary>
    /// When the buff ends, damages every living enemy of the sender within 3 units of the target.
    /// </summary>
    public static Buff blast() {
        Buff b = new Buff(10000, 1, null);
        b.duration = 2;
        b.effects = Effects.Blast;
        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffEnded && buff.sender != null && buff.target != null) {
                HeroController h1 = buff.sender;

                var heroes = BattleSceneController.Instance.heroes.FindAll(delegate (HeroController h) {
                    return !h.dead && h.isSelf != h1.isSelf && Math.Abs(h.pos - buff.target.pos) <= 3f;
                });

                // The base is worked out once and each hit rolls crit separately.
                float factor = h1.attack * h1.damage * (1 + buff.rate) + buff.add * h1.attack;

                heroes.ForEach(delegate (HeroController h) {
                    bool crit = false;
                    if (h1.willCrit(h)) {
                        crit = true;
                        // The Crit flag stays on the buff after a critical hit, so later lookups
                        // by exact flags no longer match it.
                        buff.effects |= Effects.Crit;
                    }

                    // A crit takes 1.5 times the base plus the crit extra-damage attribute times
                    // attack; otherwise the plain extra-damage attribute is used.
                    float damage = h1.getBuffedValue((crit ? HeroAttribute.CirtExtraDamage : HeroAttribute.ExtraDamage), 0f) * h1.attack + (crit ? factor * 1.5f : factor);
                    h.updateHp(-damage, h1, crit, false, DamageType.None);
                });
            }
        };
        return b;
    }

    /// <summary>
    /// Single hit on start, scaled by the stack count.
    /// </summary>
    public static Buff directDamage() {
        Buff b = new Buff(10000, 1, null);
        b.duration = 2;
        b.effects |= Effects.Damage;

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.BuffStarted) {
                HeroController h = buff.sender;

                float damage = h.attack * h.damage * (1 + buff.rate) + buff.add * h.attack;
                bool crit = false;

                // An evaded hit plays the evade, informs the target's buffs and gives the target
                // 0.02 sp, and the base damage becomes 0.
                if(buff.target.willEvade(h)) {
                    buff.target.playEvade();
                    buff.target.updateBuffs(ActivityType.Evade);
                    buff.target.sp += 0.02f;
                    damage = 0f;
                }
                else if(h.willCrit(buff.target)) {
                    crit = true;
                    damage *= 1.5f;
                    buff.effects |= Effects.Crit;
                }

                // Attack 100, damage 1.2, rate 0.5 and add 0.1 give 190, or 285 on a crit; with no
                // extra damage and repeats 2 the hit is 570.
                damage = (h.getBuffedValue((crit ? HeroAttribute.CirtExtraDamage : HeroAttribute.ExtraDamage), 0f) * h.attack + damage) * buff.repeats;

                // A negative result is raised to 1; zero is left as it is.
                if(damage < 0f) {
                    damage = 1f;
                }

                buff.target.updateHp(-damage, h, crit, false, DamageType.None);
            }
        };

        return b;
    }

    /// <summary>
    /// Damages the target every second by an amount fixed when the buff takes effect.
    /// </summary>
    public static Buff damageOverTime() {
        Buff b = new Buff(10000, 1, null);
        b.effects = Effects.DamageOverTime;
        // Keyed by target id because clones share this dictionary.
        Dictionary<int, float> hps = new Dictionary<int, float>();

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.Second) {
                // Each tick rolls crit afresh and multiplies the stored amount by 1.5 on success.
                float damage = hps[buff.target.id];
                bool crit = buff.sender.willCrit(buff.target);
                if(crit) {
                    damage *= 1.5f;
                }

                if(damage < 0f) {
                    damage = 1f;
                }

                buff.target.updateHp(-damage, buff.sender, crit, false, DamageType.None);
            }
        };

        // Snapshots the sender's stats at application time; later changes to them do not alter the
        // ticks.
        b.onTakeEffect += delegate (Buff buff, HeroController s, HeroController t) {
            float damage = s.attack * s.damage;
            damage = s.getBuffedValue(HeroAttribute.ExtraDamage, 0f) * s.attack + damage;
            // Attack 100, damage 1 and no extra damage with rate 0.5 and add 0.2 give 100 * 1.5 +
            // 20 = 170 per second.
            damage = damage * (buff.rate + 1) + buff.add * s.attack;

            if(damage <= 0f) {
                damage = 1f;
            }

            hps[t.id] = damage;
        };

        return b;
    }

    /// <summary>
    /// Heals the target every second, recomputing the amount from the sender's current stats each
    /// time.
    /// </summary>
    public static Buff healOverTime() {
        Buff b = new Buff(10000, 1, null);
        b.effects = Effects.HealOverTime;
        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.Second) {
                HeroController h = buff.sender;
                float healPower = h.attack * 0.85f;

                healPower =(buff.sender.getBuffedValue(HeroAttribute.Heal, healPower) * (1f + buff.rate) + buff.add);
                buff.target.updateHp(healPower, buff.sender, false, false, DamageType.None);
            }
        };
        return b;
    }

    /// <summary>
    /// Damage whose first hit resolves on start, or with time above 1 and a non-zero interval a
    /// total split across periodic frame ticks; factor scales every hit.
    /// </summary>
    public static Buff damage(float factor = 1, CritType critType = CritType.Auto, int time = 1, int interval = 1) {
        // Captured by the handler and therefore shared by every clone of this buff.
        float f = 0;
        Buff b = new Buff(10000, 1, null);
        // One hit lasts 10 frames; three hits every 10 frames last 3 * 10 + 1 = 31.
        b.duration = time == 1 ? 10 : (time * interval + 1);
        b.effects |= Effects.Damage;

        b.onEvent += delegate (Buff buff, ActivityType type) {
            HeroController h = buff.sender; 

            // Only the multi-hit form folds the extra-damage attribute in here; the single hit
            // adds it below with its crit variant.
            if (type == ActivityType.BuffStarted) {
                f = h.attack * h.damage;

                if (time > 1) {
                    f = h.getBuffedValue(HeroAttribute.ExtraDamage, 0f) * h.attack + f;
                }
            }

            if (type == ActivityType.BuffStarted) {
                // Applies to a single hit or a zero interval; the early return keeps it from also
                // ticking.
                if (time <= 1 || interval == 0) {
                    bool crit = false;

                    if (critType == CritType.Crit) {
                        crit = true;
                    }
                    else if (critType == CritType.Auto) {
                        if (buff.target.willEvade(h)) {
                            buff.target.playEvade();
                            buff.target.updateBuffs(ActivityType.Evade);
                            f = 0;
                        }
                        else if (h.willCrit(buff.target)) {
                            crit = true;
                            f *= 1.5f;
                        }
                    }

                    f = (h.getBuffedValue((crit ? HeroAttribute.CirtExtraDamage : HeroAttribute.ExtraDamage), 0f) * h.attack + f);
                    // Takes the parent's duration, so this path needs the buff to sit under a
                    // mainBuff.
                    buff.duration = buff.mainBuff.duration;

                    if (crit) {
                        buff.effects |= Effects.Crit;
                    }

                    buff.target.updateHp(-f * factor, h, crit, false, DamageType.None);
                    return;
                }
            }

            // Ticks fall on global frames divisible by interval, each dealing the total divided by
            // time without crit: 200 over 4 hits gives 50 per tick.
            if (time > 1 && interval != 0 && type == ActivityType.Frame && (BattleSceneController.Instance.frame % interval == 0)) {
                buff.target.updateHp(-f / (float)time * factor, h, false, false, DamageType.None);
            }
        };

        return b;
    }

    /// <summary>
    /// Five-second Posion that replaces any earlier one and lowers both defences by 5 percent
    /// through children.
    /// </summary>
    public static Buff posion() {
        int fps = BattleSceneController.fps;

        Buff b = new Buff(10000, 1, null);
        b.duration = 5 * fps;
        b.superimpose = SuperimposeType.Replace;
        b.effects |= Effects.Posion;
        b.showBuffIcon = true;

        //每秒掉血1%总血量,持续5秒
        Buff b1 = Buff.create(Effects.Defence1Down);
        b1.rate = 0.05f;
        b1.duration = b.duration;
        b.buffs.Add(b1);

        Buff b2 = Buff.create(Effects.Defence2Down);
        b2.rate = 0.05f;
        b2.duration = b.duration;
        b.buffs.Add(b2);

        b.onEvent += delegate (Buff buff, ActivityType type) {
            // Each second deals the smaller of 1 percent of the target's max HP and 2 percent of
            // the sender's: sender 1000 and target 3000 give 20 against 30, so 20 is dealt and
            // credited to the sender. When the two are equal neither branch deals damage.
            if(type == ActivityType.Frame && BattleSceneController.Instance.frame % fps == 0 && buff.sender.totalHp / 50f > buff.target.totalHp / 100f) {
                buff.target.updateHp(-buff.target.totalHp / 100f, buff.target, false, true, DamageType.None);
            }

            if(type == ActivityType.Frame && BattleSceneController.Instance.frame % fps == 0 && buff.sender.totalHp / 50f < buff.target.totalHp / 100f) {
                buff.target.updateHp(-buff.sender.totalHp / 50f, buff.sender, false, true, DamageType.None);
            }
        };

        // Resets the duration to five seconds, ends every Posion already on the target and syncs
        // the children's durations.
        b.onTakeEffect = new BuffEventDelegate(delegate (Buff buff, HeroController s, HeroController t) {
            buff.duration = 5 * BattleSceneController.fps;
            t.buffs.FindAll(delegate (Buff b0) {
                return b0.isKindOfEffect(Effects.Posion);
            }).ForEach(delegate (Buff b0) {
                b0.terminate();
            });

            buff.buffs.ForEach(delegate (Buff bf) {
                bf.duration = buff.duration;
            });
        });

        return b;
    }

    /// <summary>
    /// Five-second burn that replaces any earlier one and lowers attack by 5 percent through a
    /// child.
    /// </summary>
    public static Buff burn() {
        int fps = BattleSceneController.fps;
        Buff b = new Buff(10000, 1, null);
        b.superimpose = SuperimposeType.Replace;
        b.duration = 5 * fps;
        b.effects = Effects.Burn;
        b.showBuffIcon = true;

        Buff b1 = Buff.create(Effects.AttackDown);
        b1.duration = b.duration;
        b1.rate = 0.05f;
        // addBuff also sets the child's parent and current sender and target.
        b.addBuff(b1);

        b.onEvent += delegate (Buff buff, ActivityType type) {
            if(type == ActivityType.Second) {
                // Each second the target loses 30 percent of its own damage stat.
                buff.target.updateHp(-buff.target.damage * 0.3f, buff.target, false, true, DamageType.None);
            }
        };

        // Same pattern as Posion: a five-second reset, earlier burns ended, child durations
        // synced.
        b.onTakeEffect = new BuffEventDelegate(delegate (Buff buff, HeroController s, HeroController t) {
            buff.duration = 5 * BattleSceneController.fps;
            t.buffs.FindAll(delegate (Buff b0) {
                return b0 != null && b0.isKindOfEffect(Effects.Burn);
            }).ForEach(delegate (Buff b0) {
                b0.terminate();
            });

            buff.buffs.ForEach(delegate (Buff bf) {
                bf.duration = buff.duration;
            });
        });

        return b;
    }

    /// <summary>
    /// Absorbs up to add HP of loss, replacing any shield the target already has.
    /// </summary>
    public static Buff shield() {
        Buff b = new Buff(10000, 1, null);
        b.superimpose = SuperimposeType.Replace;
        b.effects = Effects.Shield;

        // The child carries the remaining absorb amount in its add and lasts long enough to
        // outlive the shield.
        var b1 = Buff.create(Effects.DamageReduceUp);
        b1.duration = 1000000;
        b.buffs.Add(b1);

        // Keyed by target id because clones share these dictionaries: the HP last seen, the absorb
        // left after the latest loss, and the running total.
        Dictionary<int, float> hps = new Dictionary<int, float>();
        Dictionary<int, float> left = new Dictionary<int, float>();
        Dictionary<int, float> total = new Dictionary<int, float>();

        // Handlers read the target's state, so a target must be set before these events arrive.
        b.onEvent += delegate (Buff buff, ActivityType type) {
            switch (type) {
                case ActivityType.BuffStarted:
                    hps[buff.target.id] = buff.target.currentHp;
                    break;
                // Only loss counts; a rise in HP is capped at the last seen value. With 100
                // absorb, last HP 500 and current 470, 70 is left.
                case ActivityType.HpWillChange:
                    float hp0 = hps[buff.target.id];
                    float hp = buff.target.currentHp;
                    // Stops a heal from adding to the absorb pool.
                    if (hp > hp0) {
                        hp = hp0;
                    }

                    left[buff.target.id] = total[buff.target.id] - (hp0 - hp);
                    total[buff.target.id] = left[buff.target.id];
                    break;
                // Publishes the remaining amount to the child and records the new HP as the next
                // baseline.
                case ActivityType.HpChange:
                    buff.buffs[0].add = total[buff.target.id];
                    hps[buff.target.id] = buff.target.currentHp;

                    if(left[buff.target.id] <= 0) {
                        // Setting current first makes terminate treat this as a natural end, so no
                        // BuffInterrupted fires and follow-ups apply.
                        buff.current = buff.duration;
                        buff.terminate();
                    }
                    else {
                        buff.buffs[0].add = total[buff.target.id];
                    }
                    break;
            }
        };

        b.onTakeEffect = new BuffEventDelegate(delegate (Buff buff, HeroController s, HeroController t) {
            //同类只能有一盾
            t.buffs.FindAll(bf => bf.isKindOfEffect(Effects.Shield)).ForEach(bf => bf.terminate());

            // Seeds all three entries with the full amount and the target's current HP.
            left[t.id] = buff.add;
            total[t.id] = buff.add;
            hps[t.id] = t.currentHp;
            buff.buffs[0].add = buff.add;
            buff.target = t;
        });

        return b;
    }

    /// <summary>
    /// On start damages living members of the target's team within range of the target, with no
    /// crit or evasion.
    /// </summary>
    public static Buff splash(float range, float factor = 1f) {
        Buff b = new Buff(10000, 1, null);
        b.duration = 1;

        b.onEvent += delegate (Buff buff, ActivityType t) {
            if(t == ActivityType.BuffStarted) {
                HeroController sender = buff.sender;
                HeroController target = buff.target;

                target.team.FindAll(delegate (HeroController h) {
                    // The primary target is left out only when the buff has a parent.
                    return !h.dead && (buff.mainBuff == null || h.id != target.id) && Math.Abs(h.pos - target.pos) <= range;
                }).ForEach(delegate (HeroController h) {
                    // Attack 100, damage 1, rate 0.5 and add 0.2 give 170, then scaled by factor.
                    float mul = sender.attack * sender.damage * (1f + buff.rate) + buff.add * sender.attack;
                    h.updateHp(-mul * factor, buff.sender, false, false, DamageType.None);
                });
            }
        };

        return b;
    }

    /// <summary>
    /// Sets the chance on the given buff and returns that same instance, not a copy.
    /// </summary>
    public static Buff chanceEffect(float chance, Buff buf) {
        buf.chance = chance;
        return buf;
    }

    internal bool reflectable = true;
}
