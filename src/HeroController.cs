/*
 * Runs one battle unit: it holds the unit's card, main skill, passive skills and buffs, and
 * derives every combat stat from the card's base values adjusted by the unfinished buffs. Each
 * logic frame the battle calls updatePassiveSkills, then updateData. The first casts ready
 * passives and chooses between walking and stopping. The second moves the logical position and
 * ticks buffs and the main skill. Both skip a frame already recorded in currentFrame, so
 * updateData must run after updatePassiveSkills or the passives are skipped. Update then eases the
 * transform toward that position and redraws the HP bar. Damage and healing go through updateHp,
 * which can lead to die and a death animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;
using System.Linq;
using CommandDataObjects;
using Spine;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;
using System.Globalization;

public class HeroController : MonoBehaviour
{
    /// <summary>
    /// Set in updateBuffs, only for the player's side, when any current buff icon name contains the
    /// Freeze effect name.
    /// </summary>
    public bool ice;
    /// <summary>
    /// Set alongside ice, when any current buff icon name contains the Faint effect name.
    /// </summary>
    public bool stun;
    /// <summary>
    /// Chooses the side: it sets walking direction, mirrors the scale and particle rotation, picks
    /// the HP bar colour and decides whether the starting skill charge is randomised.
    /// </summary>
    public bool isSelf;
    /// <summary>
    /// addFloatTip holds back a new damage tip while any entry here has wait set.
    /// </summary>
    public List<UIDamageTip> tips = new List<UIDamageTip>();

    /// <summary>
    /// Last frame processed by updateData. updateData and updatePassiveSkills both return early
    /// when asked for this same frame again.
    /// </summary>
    private int currentFrame = -1;
    /// <summary>
    /// Created in Awake and rebuilt by the card setter. Start also adds the main skill here for
    /// enemy units.
    /// </summary>
    public List<Skill> passiveSkills
    {
        get;
        private set;
    }
    /// <summary>
    /// Buffs finished during an update are purged at several points, so entries with finished set
    /// can only linger briefly.
    /// </summary>
    public List<Buff> buffs
    {
        get;
        private set;
    }
    /// <summary>
    /// Subtracted in the pos getter but not in the setter.
    /// </summary>
    public float lineOffset = 0;
    /// <summary>
    /// Writing this field directly bypasses the card setter, so skills, buffs and the skeleton are
    /// not rebuilt.
    /// </summary>
    public HeroCard _card;
    private GameObject virtualRole;
    public GameObject hpBar;
    private Tweener hitBackTweener;
    public SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Main active skill. Its id is typeId * 10, and updateData ticks its progress.
    /// </summary>
    public Skill skill;
    public HeroCard card
    {
        get
        {
            return _card;
        }
        set
        {
            _card = value;

            // Both lists are created in Awake, so the setter depends on Awake having already run.
            passiveSkills.Clear();
            buffs.Clear();

            int cardId = card.typeId;
            // For example, a typeId of 10203 gives main skill id 102030 at level 1. A null result
            // leaves the unit with no main skill.
            skill = Skill.create(cardId * 10, card, 1);
            if (skill != null)
            {
                float baseValue = 0;
                // Enemies start with a slightly lower charge. For Next(100) = 45: 45 % 7 = 3, 3 /
                // 18 = 0.1667, times 0.5 = 0.0833, so progress is 0.4167. The range is 0.5 down to
                // about 0.333, while own units always start at 0.5.
                if (isSelf == false)
                {
                    baseValue = (((BattleSceneController.Instance.random.Next(100)) % 7) / 18.0f) * 0.5f;
                }
                skill.progress = 0.5f - baseValue;
            }

            List<Skill> ss = new List<Skill>();
            // Ids that Skill.create cannot resolve return null and are dropped.
            _card.baseCard.passive_skill_id.ForEach((s) =>
            {
                Skill skill = Skill.create(s, _card, 1);
                if (skill != null)
                {
                    ss.Add(skill);
                }
            });
            //Gem
            if (this._card != null && this._card.hero != null && this._card.hero.gems != null)
            {
                // List.Find takes only the first gem whose set_type is 3. Any other gems of that
                // type add nothing.
                var gemOne = this._card.hero.gems.Find(o => { return o.set_type == 3; });
                if (gemOne != null)
                {
                    var gem = Data.Gem.create(gemOne.gemid);
                    if (gem != null)
                    {
                        var ids = gem.gem_skill_id;
                        int id;
                        // With exactly two gem skill ids, class 6 takes the second and every other
                        // class the first. Any other count gives id 0, which adds no gem skill.
                        if (ids.Count == 2)
                        {
                            id = _card.classId == 6 ? ids[1] : ids[0];
                        }
                        else
                        {
                            id = 0;
                        }
                        if (id != 0)
                        {
                            // The gem skill is built at the gem's level rather than level 1.
                            Skill skill = Skill.create(id, _card, gem.gem_lv);
                            if (skill != null)
                            {
                                ss.Add(skill);
                            }
                        }
                    }
                }
            }

            ss.ForEach(p =>
            {
                // For typeIds above 10000, the passives typeId*10+1, +2 and +3 unlock at hero
                // level 16, 24 and 32. For typeId 10203, skill 102032 is active only from level
                // 24. Every other skill keeps the active flag it was created with.
                if (cardId > 10000 && p.id == cardId * 10 + 1)
                {
                    p.active = this._card.hero.lv >= 16;
                }
                if (cardId > 10000 && p.id == cardId * 10 + 2)
                {
                    p.active = this._card.hero.lv >= 24;
                }
                if (cardId > 10000 && p.id == cardId * 10 + 3)
                {
                    p.active = this._card.hero.lv >= 32;
                }

                if (p.active)
                {
                    // A passive with enchant targets is never added to passiveSkills. It is merged
                    // into the main skill when the id matches, or otherwise into the first skill
                    // in ss with that id. Non-positive target ids are ignored, and an unmatched id
                    // does nothing.
                    if (p.enchantTargets != null && p.enchantTargets.Count > 0)
                    {
                        p.enchantTargets.ForEach((e) =>
                        {
                            if (e > 0)
                            {
                                Skill dest = null;
                                if (skill != null && e == skill.id)
                                {
                                    dest = skill;
                                }
                                else
                                {
                                    dest = ss.Find((pp) => { return pp.id == e; });
                                }
                                if (dest != null)
                                {
                                    dest.merge(p);
                                }
                            }
                        });
                    }
                    else
                    {
                        // instantReady skills begin fully charged, so they can fire on the first
                        // passive update.
                        if (p.instantReady)
                        {
                            p.progress = 1.0f;
                        }
                        passiveSkills.Add(p);
                    }
                }
            });

            // Skeleton data is reloaded for the new card before a fresh SpineEmulator is built
            // from the same pic id.
            ResetBoneResources();
			skeleton = SpineEmulator.create(card.baseCard.pic);
		}
    }


    private float _pos = 0;
    /// <summary>
    /// The getter returns the stored value minus lineOffset. Update moves the transform toward this
    /// value, not toward the raw field.
    /// </summary>
    public float pos
    {
        get
        {
            return _pos - lineOffset;
        }
        set
        {
            _pos = value;
        }
    }
    /// <summary>
    /// Set by walk and cleared by stop. updateData only advances pos while this is true.
    /// </summary>
    private bool walking = false;
    public bool running = false;
    /// <summary>
    /// Set by pause, victory and Start, and cleared by resume and reset. While it is true,
    /// updateData, updatePassiveSkills, Update movement and delayed particle spawns all hold.
    /// </summary>
    private bool _paused = false;
    public bool paused
    {
        get
        {
            return _paused;
        }
        private set
        {
            _paused = value;
        }
    }

    public int lineIndex = 0;
    public SpineEmulator skeleton;
    /// <summary>
    /// Logical distance moved in the last logic frame, or 0 when blocked. Update multiplies it by
    /// fps to get a per-second speed for smoothing.
    /// </summary>
    private float currentSpeed;

    /// <summary>
    /// Flags for the HP-threshold voice lines of special cards. updateHp only checks thresholds
    /// while at least one of them is still false.
    /// </summary>
    bool yellowed = false;
    bool reded = false;

    /// <summary>
    /// Blocks walking, most passive casts and smoothed movement while a ForceCastSkill buff is
    /// active, or while any buff with a skeleton animation has not yet reached its duration.
    /// </summary>
    private bool locked
    {
        get
        {

            if (hasEffect(Effects.ForceCastSkill))
            {
                return true;
            }
            foreach (Buff buff in buffs)
            {
                var de = buff.displayEffect;
                if (buff.current < buff.duration && de != null && de.hasSkeletonAnimation)
                {
                    return true;
                }
            }
            return false;
        }

    }

    public int id
    {
        get
        {
            return card.ID;
        }
    }



    /// <summary>
    /// Every stat below goes through the indexer with base 0, so base attributes come from the card
    /// and are then scaled and offset by buffs.
    /// </summary>
    public float speed
    {
        get
        {
            return getBuffedValue(HeroAttribute.Speed);
        }
    }

    public float attack
    {
        get
        {
            return getBuffedValue(HeroAttribute.Attack);
        }
    }
    public float damage
    {
        get
        {
            return getBuffedValue(HeroAttribute.Damage);
        }
    }
    public float totalHp
    {
        get
        {
            return getBuffedValue(HeroAttribute.TotalHp);
        }
    }

    public float physicalDefence
    {
        get
        {
            return getBuffedValue(HeroAttribute.PhysicalDefence);
        }
    }

    public float spellDefence
    {
        get
        {
            return getBuffedValue(HeroAttribute.SpellDefence);
        }
    }

    public float crit
    {
        get
        {
            return getBuffedValue(HeroAttribute.Crit);
        }
    }

    public float antiCrit
    {
        get
        {
            return getBuffedValue(HeroAttribute.AntiCrit);
        }
    }

    public float evade
    {
        get
        {
            return getBuffedValue(HeroAttribute.Evade);
        }
    }

    public float antiEvade
    {
        get
        {
            return getBuffedValue(HeroAttribute.AntiEvade);
        }
    }

    public float backPower
    {
        get
        {
            return getBuffedValue(HeroAttribute.BackPower);
        }
    }
    public float backDefence
    {
        get
        {
            return getBuffedValue(HeroAttribute.BackDefence);
        }
    }

    public bool isSpecialCard
    {
        get
        {
            return KoreaCardVoicePlayer.isSpecialCard(card.typeId);
        }
    }
    public void playSpecialVoice(string type = "")
    {
        KoreaCardVoicePlayer.play(card.typeId, type);
    }
    private enum BloodColor
    {
        Black,
        Red,
        Yellow,
        Green,
        Blue
    }
    /// <summary>
    /// Indexed by BloodColor. Black maps to an empty sprite name, and any value past the end also
    /// falls back to empty.
    /// </summary>
    string[] hpcolors = new string[] { string.Empty, "bar_boss_blood_red", "bar_boss_blood_yellow", "bar_boss_blood_green", "bar_boss_blood_blue" };
    void hpColor(Transform trans, BloodColor color)
    {
        if (trans == null)
        {
            return;
        }
        var path = ((int)color) >= hpcolors.Length ? string.Empty : hpcolors[(int)color];
        Util.SpriteName(trans, path);
    }

    public HeroCard bondedHero
    {
        get
        {
            // RemoveAll edits the card's own bond list in place, so null entries are gone for
            // later callers too.
            var bonds = card.bondedCards;

            bonds.RemoveAll(c => { return c == null; });

            if (bonds.Count == 0)
            {
                return null;
            }

            // Candidates are ordered by bond rate, then combat value, then color, all descending.
            // The first one not already on this side (by typeId) that passes its roll is returned.
            var sortedByBondRate = bonds.OrderByDescending(c => c.bondRate).ThenByDescending(c => c.hero.ce).ThenByDescending(c => c.color);
            foreach (var one in sortedByBondRate)
            {
                HeroCard sortedOne = one;
                // The shared battle random is drawn only for candidates not already on the team. A
                // bondRate of 0.3 passes when Next(100) is at most 30, which is 31 of the 100
                // outcomes.
                if (!team.Exists(m => m.card.typeId == sortedOne.typeId) == true
                    && BattleSceneController.Instance.random.Next(100) <= sortedOne.bondRate * 100)
                {

                    return sortedOne;

                }
            }

            return null;

        }
    }


    /// <summary>
    /// Does nothing if no owned card has this hero id. Assigning card reruns the setter, rebuilding
    /// skills.
    /// </summary>
    public void switchToBondedHero(int id, float hp, float sp = 0)
    {
        HeroOneResponce h = card.playerCards.Find(m => { return m.heroid == id; });
        if (h != null)
        {
            this.card = new HeroCard(h, card.playerCards);
            // A negative hp means a fresh entry at full HP with an empty skill charge. Any other
            // value keeps that hp and a full charge.
            this.currentHp = hp < 0 ? totalHp : hp;
            skill.progress = hp < 0 ? 0 : 1;
        }
    }

    public void switchToBondedHero(HeroOneResponce h, HeroSnapshoot snap)
    {
        // reloadData runs after the setter, so totalHp below reads the reloaded card.
        this.card = new HeroCard(h, card.playerCards);
        this.card.reloadData();
        // Without a snapshot the unit enters at full HP with no charge. Otherwise HP and charge
        // come from the snapshot.
        this.currentHp = snap == null ? totalHp : snap.hp;
        skill.progress = snap == null ? 0 : snap.sp;
        // Buffs are cleared before playBondEffect, so its movement-lock buff is the only one left
        // afterwards.
        buffs.Clear();
        stop();
        playBondEffect();
    }

    public void playBondEffect()
    {
        // The buff blocks movement for fps / 2 frames, which is half a second of logic time. For
        // example, fps 30 gives 15 frames.
        Buff bonbon = new Buff(1001, 1, null);
        bonbon.effects |= Effects.MoveLimitation;
        bonbon.duration = (BattleSceneController.fps / 2);
        addBuff(this, bonbon, false);


        stop();

        // Alpha snaps to 0 and tweens back to 1 over 0.5 s, so the new unit fades in.
        this.skeletonAnimation.skeleton.A = 0;
        DOTween.To(() =>
        {
            return this.skeletonAnimation.skeleton.A;
        }, x =>
         {
             this.skeletonAnimation.skeleton.A = x;
         }, 1, 0.5f);

        playParticleEffect(Effect.Particle.particleOf(Effect.Particle.Type.Bond));
    }




    public void pullback()
    {
        // Skill 1001 is cast at level 1 through the normal castSkill path against every hero in
        // the battle.
        this.castSkill(Skill.create(1001, this.card, 1), BattleSceneController.Instance.heroes);
    }



    protected float _currentHp;
    public float currentHp
    {
        get
        {
            return _currentHp;
        }
        private set
        {
            _currentHp = value;
        }
    }

    public float skillPreparation
    {
        get
        {
            if (skill == null)
            {
                return 0;
            }
            return skill.progress;
        }
    }
    /// <summary>
    /// An active BlockDeath buff keeps the unit alive even at 0 HP. When that buff ends,
    /// updateBuffs sees the change and calls die.
    /// </summary>
    public bool dead
    {
        get
        {
            if (hasEffect(Effects.BlockDeath))
            {
                return false;
            }
            return currentHp <= 0;
        }


    }

    /// <summary>
    /// Sums the Add and Rate parts of every unfinished buff, each multiplied by its repeats. Rate
    /// starts at 1 and is clamped at 0, and the result is base * rate + add. For example, base
    /// attack 1000, a Rate 0.2 buff with 2 repeats and an Add 50 buff give 1000 * 1.4 + 50 = 1450.
    /// </summary>
    public float this[HeroAttribute attr, float baseValue = 0]
    {
        get
        {
            float addedBonus = 0.0f;
            float rateBonus = 1.0f;
            if (buffs != null)
            {
                buffs.FindAll((b) => { return b.finished == false; }).ForEach((b) =>
                {

                    addedBonus += b[attr, Buff.Method.Add] * b.repeats;
                    rateBonus += b[attr, Buff.Method.Rate] * b.repeats;
                });
                if (rateBonus < 0)
                {
                    rateBonus = 0;
                }
            }
            float value = baseValue;
            // A caller's base of 0 counts as no base, so the card value is used instead. A
            // non-base attribute with base 0 yields only the additive part.
            if (value == 0 && card != null && attr.isBaseAttribute())
            {
                value = card[attr, true];
            }
            return value * rateBonus + addedBonus;
        }
    }
    public float getBuffedValue(HeroAttribute attribute, float baseValue = 0)
    {
        return this[attribute, baseValue];
    }

    IEnumerator EndDeathAnimationDelay(float delay, HandlerForDeath onEnd)
    {
        yield return new WaitForSeconds(delay);

        if (onEnd != null)
        {
            onEnd();
        }
    }



    public delegate void HandlerForDeath();
    /// <summary>
    /// onStart runs right away while the action is being built, not when the returned action is
    /// invoked. An unhandled DeathAction returns an empty action.
    /// </summary>
    System.Action getDeathAction(DeathAction act, HandlerForDeath onStart, HandlerForDeath onEnd)
    {
        if (onStart != null)
        {
            onStart();
        }

        switch (act)
        {
            case DeathAction.Fall:
                return () =>
                {
                    // Fall: the unit drops off screen through fallOff, and onEnd fires after 2
                    // seconds.
                    hitBackTweener.Pause();
                    StartCoroutine(fallOff());
                    skeletonAnimation.state.SetAnimation(0, "idle", false);

                    playParticleEffect(Effect.Particle.particleOf(Effect.Particle.Type.Frightened));



                    StartCoroutine(EndDeathAnimationDelay(2.0f, onEnd));

                    if (hpBar != null)
                    {
                        Destroy(hpBar);
                    }
                };
            case DeathAction.Normal:
                return () =>
                {
                    skeletonAnimation.state.ClearTrack(0);
                    skeletonAnimation.skeleton.SetToSetupPose();
                    // Pose is reset first. death only starts if the skeleton has it and is not
                    // already playing it.
                    if (ContainsAnimation("death") == true
                        && skeletonAnimation.AnimationName != "death")
                    {
                        skeletonAnimation.state.SetAnimation(0, "death", false);
                    }

                    StartCoroutine(fadeOut());
                    Destroy(virtualRole, 2.0f);
                    if (hpBar != null)
                    {
                        Destroy(hpBar);
                    }
                };
            case DeathAction.Rotate:
                return () =>
                 {
                     if (hpBar != null)
                     {
                         Destroy(hpBar);
                     }
                     skeletonAnimation.state.ClearTrack(0);
                     skeletonAnimation.skeleton.SetToSetupPose();
                     float aniTime = 1.6f;
                     // Spins 2000 degrees, mirrored by side, while rising to y 1.8, drifting 0.5
                     // units and shrinking to zero. onEnd fires after the same 1.6 s.
                     transform.transform.DORotate(new Vector3(0, 0, isSelf ? -2000 : 2000), aniTime, RotateMode.LocalAxisAdd);
                     gameObject.transform.DOLocalMove(new Vector3(transform.localPosition.x - (isSelf ? -0.5f : 0.5f), 1.8f, 0), aniTime);
                     transform.transform.DOScale(Vector3.zero, aniTime).OnComplete(() =>
                     {
                     });
                     StartCoroutine(EndDeathAnimationDelay(aniTime, onEnd));
                 };

        }
        return () => { };
    }
    public void die(bool ringout)
    {
        // HP is forced to 0 even when BlockDeath is active, and queued skeleton emulator work is
        // dropped.
        this.currentHp = 0;
        this.skeleton.cancel();
        //tryToBondHero
        if (!ringout)
        {
            // A ring-out skips the bond replacement attempt.
            BattleSceneController.Instance.tryToAddBondedHero(this);
        }

        // Fx-tagged objects are searched scene-wide, but only those parented directly to this unit
        // are destroyed.
        Array.ForEach(GameObject.FindGameObjectsWithTag("Fx"), obj =>
        {
            if (obj.transform.parent == this.gameObject.transform)
            {
                Destroy(obj);
            }
        });

        // Every hero, including this one, gets HeroDie while this unit's buffs still exist, so its
        // own buffs can react before removeAllEffects clears them.
        BattleSceneController.Instance.heroes.ForEach(h => { h.updateBuffs(ActivityType.HeroDie); });
        this.removeAllEffects();

        ghostingEnabled = false;
        if (!ringout)
        {
            EventMgr.Ins.DoEvent(EvtType.Battle_DeathForTrap, this, ringout);
        }
        this.buffs.Clear();

        if (this.isSpecialCard)
        {
            playSpecialVoice("fightfail");
        }
    }
    /// <summary>
    /// Coroutines are stopped only for a non-ring-out death. The trap-death event is raised either
    /// way and carries the flag.
    /// </summary>
    public void aniDie(bool ringout)
    {
        if (!ringout)
        {
            StopAllCoroutines();
        }
        EventMgr.Ins.DoEvent(EvtType.Battle_DeathForTrap, this, ringout);
    }
    /// <summary>
    /// Same motion as the Rotate death action, but it starts one frame later, makes the callback
    /// optional and also clears buffs. resumeFall starts it.
    /// </summary>
    IEnumerator dieRotation(HandlerForDeath cbk)
    {
        yield return 0;
        if (hpBar != null)
        {
            Destroy(hpBar);
        }
        skeletonAnimation.state.ClearTrack(0);
        skeletonAnimation.skeleton.SetToSetupPose();
        float aniTime = 1.6f;
        transform.transform.DORotate(new Vector3(0, 0, isSelf ? -2000 : 2000), aniTime, RotateMode.LocalAxisAdd);
        gameObject.transform.DOLocalMove(new Vector3(transform.localPosition.x - (isSelf ? -0.5f : 0.5f), 1.8f, 0), aniTime);
        transform.transform.DOScale(Vector3.zero, aniTime);
        if (cbk != null)
            StartCoroutine(EndDeathAnimationDelay(aniTime, cbk));
        buffs.Clear();


    }
    IEnumerator fallOff()
    {


        yield return new WaitForSeconds(0.3f);
        if (ContainsAnimation("land") == true)
        {
            skeletonAnimation.state.SetAnimation(0, "land", false);
        }
        gameObject.transform.DOMoveY(-10.0f, 0.5f).SetEase(Ease.InQuint);
        if (virtualRole != null)
        {
            Destroy(virtualRole, 2.0f);
            virtualRole = null;
        }

        if (hpBar != null)
        {
            Destroy(hpBar);
            hpBar = null;
        }
    }

    /// <summary>
    /// Removes all buff effects and this unit's child Fx objects, plays the death particle, then
    /// fades alpha to 0 over 2 s.
    /// </summary>
    IEnumerator fadeOut()
    {
        yield return new WaitForSeconds(1.0f);
        removeAllEffects();
        Array.ForEach(GameObject.FindGameObjectsWithTag("Fx"), obj =>
        {
            if (obj.transform.parent == this.gameObject.transform)
            {
                Destroy(obj);
            }
        });
        playParticleEffect(Effect.Particle.particleOf(Effect.Particle.Type.Death));
        DOTween.To(() =>
        {
            return this.skeletonAnimation.skeleton.A;
        }, x =>
        {
            this.skeletonAnimation.skeleton.A = x;
        }, 0.0f, 2.0f);
    }

    /// <summary>
    /// StopAllCoroutines also cancels pending particle spawns and queued damage tips for this unit.
    /// </summary>
    public void hide()
    {
        StopAllCoroutines();
        DOTween.To(() =>
        {
            return this.skeletonAnimation.skeleton.A;
        }, x =>
         {
             this.skeletonAnimation.skeleton.A = x;
         }, 0.0f, 0.8f);
    }

    public float getDefence(DamageType type)
    {
        float d = getBuffedValue(type == DamageType.Physical ? HeroAttribute.PhysicalDefence : HeroAttribute.SpellDefence);
        // The floor of 10 keeps damage division bounded. A defence of 4 is raised to 10, so -500
        // raw damage becomes -50.
        if (d <= 10)
        {
            d = 10;
        }
        return d;
    }

    bool willHappen(float rate, float antiRate)
    {
        // r is clamped to 0..60 and compared with a draw of 0..99. Crit 2500 against anti-crit 500
        // gives r = 20, which succeeds on 21 of 100 draws. Even r = 0 succeeds on a draw of 0, and
        // the most it can reach is 61%.
        float r = (rate - antiRate) / 100.0f;
        if (r < 0)
        {
            r = 0;
        }
        else if (r > 60)
        {
            r = 60f;
        }
        return BattleSceneController.Instance.random.Next(100) <= r;
    }

    public bool willCrit(HeroController target)
    {
        if (target == null)
        {
            return false;
        }
        return willHappen(crit, target.antiCrit);
    }

    /// <summary>
    /// Evade compares this unit's evade with the attacker's anti-evade.
    /// </summary>
    public bool willEvade(HeroController sender)
    {
        if (sender == null)
        {
            return false;
        }
        return willHappen(evade, sender.antiEvade);
    }

    public void playEvade()
    {
        if (virtualRole == null)
        {
            return;
        }
        GameObject tip = NGUITools.AddChild(this.virtualRole, BattleResource.Load<GameObject>("Battle_miss"));
        if (tip != null)
        {
            tip.transform.localPosition = new Vector3(0, 210, 0);
        }
    }

    public void playPassiveSkillActiveEffect()
    {
        playParticleEffect(Effect.Particle.particleOf(Effect.Particle.Type.SkillActive));
    }

    public float sp
    {
        get
        {
            return skill != null ? skill.progress : 0;
        }
        set
        {
            // Values are clamped to 0..1 before storing. Without a main skill the write is ignored
            // and the read returns 0.
            float v = value;
            if (v < 0)
            {
                v = 0;
            }
            else if (v > 1)
            {
                v = 1;
            }
            if (skill != null)
            {
                skill.progress = v;
            }
        }
    }
    /// <summary>
    /// Returns a damage multiplier (attacker gem attack + relation bonus + 1000) / (target gem
    /// defence + 1000). The relation is keyed "attType_defType", and its bonus is value_const +
    /// value_adjust * the attacker's gem attack level. For example, attack 200, const 100, adjust
    /// 10 and level 3 give t = 130; with defence 300 the result is 1330 / 1300 ≈ 1.023.
    /// </summary>
    float gem_bonus(HeroController sender)
    {
        float t = 0;
        int att = (sender.card != null ? sender.card.gem_att_type : 0);
        int def = (this.card != null ? this.card.gem_def_type : 0);
        float att_value = (sender.card != null ? sender.card.gem_attack : 0);
        float def_value = (this.card != null ? this.card.gem_defence : 0);
        Data.GemRelation gr = Data.GemRelation.create(att + "_" + def);
        if (gr != null)
        {
            t = gr.value_const + gr.value_adjust * (sender.card != null ? sender.card.gem_attack_lv : 0);
        }

        return (att_value + t + 1000.0f) / (def_value + 1000.0f);
    }
    public void updateHp(float hp, HeroController sender, bool crit, bool ignoreDef = false, DamageType dmgType = DamageType.None)
    {
        // The attacker's HitTarget buffs fire even when the target is already dead.
        sender.updateBuffs(ActivityType.HitTarget);
        // A dead target ignores further changes unless the sender is the unit itself.
        if (dead == true && sender.id != id)
        {
            return;
        }
        float value = hp;
        if (hp < 0 && !ignoreDef)
        {
            // Raw damage is divided by this unit's defence of the attacker's damage type, then
            // scaled by the gem ratio. For example, -3000 against defence 20 with ratio 1.1 gives
            // -165.
            value = hp / getDefence(sender.card.damageType);
            value *= gem_bonus(sender);
        }
        float beforeHp = currentHp;
        float prevHp = currentHp;
        float max_hp = totalHp;

        // HP is changed provisionally so HpWillChange buffs can read it. The later write from
        // prevHp replaces whatever HP those buffs set in between.
        currentHp += value;

        this.updateBuffs(ActivityType.HpWillChange);

        if (hp < 0)
        {
            // DamageTake buffs treat the damage as their base, giving damage * rate + add.
            value = getBuffedValue(HeroAttribute.DamageTake, value);
        }

        // If modifiers turn damage non-negative it becomes 0, so an attack never heals.
        if (hp < 0 && value >= 0)
        {
            value = 0;
        }
        if (value != 0)
        {
            float showValue = value;
            // Overkill is shown as minus max HP minus 0 to 9% of it. For example, max 1000 and a
            // deviation of 7 show -1070. The score manager records this displayed figure, while
            // real HP still stops at 0.
            if (-value > max_hp)
            {
                int deviation = BattleSceneController.Instance.random.Next(10);
                showValue = -max_hp - max_hp * deviation / 100;
            }
            // Without an explicit type, healing shows as Cure and damage uses the attacker's
            // damage type.
            if (dmgType == DamageType.None)
            {
                StartCoroutine(addFloatTip(showValue > 0 ? DamageType.Cure : sender.card.damageType, (int)(showValue), crit));
            }
            else
            {
                StartCoroutine(addFloatTip(dmgType, (int)(showValue), crit));
            }
            if (showValue > 0)
            {
                HelixSingleton<ScoreMgr>.Instance.AddCure(sender, showValue);

            }
            else
            {
                HelixSingleton<ScoreMgr>.Instance.AddDmg(sender, Mathf.Abs(showValue));
            }
        }


        // HP is recomputed from the value before this call and then clamped to 0..totalHp.
        currentHp = prevHp + value;

        if (currentHp < 0)
        {
            currentHp = 0;
        }
        if (currentHp > totalHp)
        {
            currentHp = totalHp;
        }
        this.updateBuffs(ActivityType.HpChange);

        if (crit)
        {
            this.updateBuffs(ActivityType.CritedAttacked);
            sender.updateBuffs(ActivityType.Crited);
        }
        if (dead == true)
        {
            // die runs before the attacker's Killed buffs fire.
            die(false);
            sender.updateBuffs(ActivityType.Killed);
        }


        // The anxious emotion plays only when HP crosses from above half to at or below half.
        if (beforeHp / totalHp > 0.5f
            && this.currentHp / this.totalHp <= 0.5f
            && this.dead == false)
        {
            this.playEmotion(Effect.Particle.Type.Anxious);
        }

        if (!dead && this.isSpecialCard)
        {
            if (!yellowed || !reded)
            {

                var rate = currentHp / totalHp;
                // Yellow voice plays between 25% and 50% HP. Red plays at or below 25%.
                if (rate > 0.25f && rate <= 0.5f)
                {
                    yellowed = true;
                    playSpecialVoice("hpy");
                }
                else if (rate <= 0.25f && !dead)
                {
                    reded = true;
                    playSpecialVoice("hpr");
                }

            }
        }
    }

    private IEnumerator addFloatTip(DamageType type, int value, bool crit)
    {
        // A zero wait yields until the next frame. Every tip flagged wait delays this one, which
        // retries in a fresh coroutine after 1 / targetFrameRate seconds.
        yield return new WaitForSeconds(0);
        bool next = true;
        if (tips != null)
        {
            tips.ForEach(o =>
            {
                if (o.wait)
                {
                    if (next)
                    {
                        next = false;
                    }
                }
            });
        }


        if (next)
        {
            if (virtualRole == null)
            {
                this.resetVirtualRole();
            }
            GameObject tip = NGUITools.AddChild(virtualRole, BattleResource.Load("UI/DamageTip") as GameObject);
            // Positive values get a plus sign: 120 shows "+120", -45 shows "-45" and 0 shows "0".
            tip.GetComponentInChildren<UILabel>().text = value <= 0 ? "" + value : "+" + value;
            tip.transform.localPosition = new Vector3(tip.transform.localPosition.x, tip.transform.localPosition.y + 200, 0);
            tip.GetComponent<UIDamageTip>().SetString(this, value, type, isSelf, crit);
        }
        else
        {
            yield return new WaitForSeconds(1f / Application.targetFrameRate);
            StartCoroutine(addFloatTip(type, value, crit));
        }
    }
    /// <summary>
    /// Ignored when dead. Setting paused stops logic updates. Victory plays once, then idle loops,
    /// and any exception from the animation calls is swallowed.
    /// </summary>
    public void victory()
    {
        if (dead == true)
        {
            return;
        }
        paused = true;
        stop();

        removeAllEffects();
        try
        {

            skeletonAnimation.loop = true;
            skeletonAnimation.state.SetAnimation(0, "victory", false);
            skeletonAnimation.state.AddAnimation(0, "idle", true, 0);
        }
        catch (Exception e)
        {

        }
    }

    public void wait()
    {
        stop();
    }

    public delegate void SkillCastDelegate(Skill s);
    /// <summary>
    /// Returns false when dead, without a main skill or under SkillLimitation. Otherwise it casts
    /// only a ready skill, stopping movement first, and returns whether it did.
    /// </summary>
    public bool castActiveSkill(List<HeroController> heroes, SkillCastDelegate onFinishCast = null)
    {
        if (dead == true || skill == null || hasEffect(Effects.SkillLimitation))
        {
            return false;
        }
        bool isActiveSkillAvailable = false;
        if (skill != null && skill.ready == true)
        {
            this.stop();
            this.castSkill(skill, heroes, onFinishCast);
            isActiveSkillAvailable = true;
        }
        return isActiveSkillAvailable;
    }


    /// <summary>
    /// Ignored when dead or paused. The walk loop plays only if the skeleton defines it, and
    /// pending emulator work is cancelled.
    /// </summary>
    public void walk()
    {
        if (dead == true || paused == true)
        {
            return;
        }
        walking = true;
        ghostingEnabled = false;
        if (ContainsAnimation("walk") == true)
        {
            skeletonAnimation.state.SetAnimation(0, "walk", true);
        }
        skeleton.cancel();
    }

    public void stop()
    {
        walking = false;
        ghostingEnabled = false;
        skeletonAnimation.loop = true;
        // Pose is reset every time, but idle is only restarted if another animation is current, so
        // an idle loop is not restarted.
        skeletonAnimation.skeleton.SetToSetupPose();
        if (skeletonAnimation.AnimationName != "idle")
        {
            skeletonAnimation.state.SetAnimation(0, "idle", true);
        }
    }
    /// <summary>
    /// Freezes this skeleton. The particle pause reaches every Fx-tagged object in the scene, not
    /// just this unit's.
    /// </summary>
    public void pause()
    {
        paused = true;
        skeletonAnimation.timeScale = 0;
        GameObject[] fxAnimations = GameObject.FindGameObjectsWithTag("Fx");
        Array.ForEach(fxAnimations, obj =>
       {
           var particles = obj.GetComponentsInChildren<ParticleSystem>();
           if (particles != null)
           {
               foreach (var p in particles)
               {
                   p.Pause();
               }
           }
       });
    }

    public void pauseFall()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// A callback that is not a HandlerForDeath becomes null, so dieRotation then runs without one.
    /// </summary>
    public void resumeFall(object cbk)
    {
        StartCoroutine(dieRotation(cbk as HandlerForDeath));
    }
    public void resume()
    {
        paused = false;
        skeletonAnimation.timeScale = 1;
        GameObject[] fxAnimations = GameObject.FindGameObjectsWithTag("Fx");
        Array.ForEach(fxAnimations, obj =>
        {
            var particles = obj.GetComponentsInChildren<ParticleSystem>();
            if (particles != null)
            {
                foreach (var p in particles)
                {
                    p.Play();
                }
            }
        });
    }

    /// <summary>
    /// Flow: record max HP, let the new buff react and existing buffs respond, decide whether to
    /// add it, start it, play its display effect with any skill interruption, then carry max HP
    /// changes into current HP.
    /// </summary>
    public void addBuff(HeroController sender, Buff buff, bool ignoreParticles = false)
    {
        if (buff == null)
        {
            return;
        }
        float oldTotalHp = totalHp;

        buff.willTakeEffect(sender, this);

        bool addToList = true;
        if (!buff.finished)
        {
            // The loop runs over a copy because willGetBuff and terminate can change the list.
            Array.ForEach(this.buffs.ToArray(), (b) =>
            {
                if (b.finished == false)
                {
                    b.willGetBuff(buff, sender, this);
                    // Faint is checked before Freeze, so a buff carrying both is judged by its
                    // Faint effect.
                    var freeze = buff[Effects.Faint] != null ? buff[Effects.Faint] : buff[Effects.Freeze];
                    if (freeze != null && freeze.enabled && freeze.current < freeze.duration)
                    {
                        // An active stun or freeze ends channelled and back-limited buffs unless
                        // they have ForceResist, cancelling the emulator and returning to idle.
                        if (b.isKindOfEffect(Effects.ForceResist) == false)
                        {
                            //不可抵抗
                            if (b.isKindOfEffect(Effects.CastSkill) || b.isKindOfEffect(Effects.BackLimitation))
                            {
                                //被眩晕和冻结就让缐性技能失效
                                b.terminate();

                                this.skeleton.cancel();

                                skeletonAnimation.state.SetAnimation(0, "idle", false);
                            }
                        }
                    }
                }
                // The same-id check also runs for finished old buffs. Superimpose and KeepOld keep
                // only the existing instance, and any other type adds the new one alongside.
                if (b.id == buff.id)
                {
                    switch (buff.superimpose)
                    {
                        case Buff.SuperimposeType.Superimpose:
                        case Buff.SuperimposeType.KeepOld:
                            addToList = false;
                            break;
                    }
                }
            });
        }

        this.buffs.RemoveAll(b => { return b.finished; });
        if (addToList && !buff.finished)
        {
            this.buffs.Add(buff);
        }
        if (addToList && !buff.finished)
        {
            buff.start(sender, this);
        }


        if (buff.displayEffect != null && this.dead == false && buff.finished == false && buff.enabled == true)
        {
            List<Effect.Skeleton> animationNames2Play = buff.displayEffect.skeletionAnimations;


            //被创建的buff有一个技能跳过的情况时stop
            bool willInterruptSkill = buffs.Exists(b => { return b.canInterruptSkill; });


            //Interrupt the sender's skill
            if (buff.displayEffect.hasSkeletonAnimation == true)
            {

                // Both checks exclude the new buff by reference and look only at other buffs.
                bool hasForceCastSkillEffect = buffs.Exists(b => { return (!object.ReferenceEquals(b, buff)) && b[Effects.ForceCastSkill] != null; });

                bool haveForceResistEffect = buffs.Exists(b => { return (!object.ReferenceEquals(b, buff)) && b[Effects.ForceResist] != null; });

                // Put simply, this interrupts when no other buff forces a cast, or when one does
                // but nothing resists and some buff can interrupt.
                if (hasForceCastSkillEffect == false || (hasForceCastSkillEffect == true && haveForceResistEffect == false && willInterruptSkill != false))
                {
                    this.stop();

                    Array.ForEach(buffs.ToArray(), b =>
                    {
                        // Cast buffs carry the negated skill id. Those already started and shorter
                        // than 20 seconds of frames (600 at fps 30) are ended, their particles
                        // removed and, for the main skill, ActiveSkillInterrupted fired.
                        if (b.id < 0 && b.current > 0 && b.duration < 20 * BattleSceneController.fps)
                        {
                            b.terminate();
                            removeAnimation2(b.displayEffect);
                            if (b.displayEffect != null)
                            {
                                this.skeleton.cancel();
                            }

                            if (skill != null && skill.id == -b.id)
                            {
                                this.updateBuffs(ActivityType.ActiveSkillInterrupted);
                            }
                        }
                    });

                    playSkeletonAnimation(animationNames2Play);
                }

            }

            if (ignoreParticles == false)
            {
                buff.displayEffect.particleAnimations.ForEach(e =>
                {
                    playParticleEffect(e);
                });
                buff.displayEffect.screenShakes.ForEach(shake => { playScreenShakeEffect(shake); });
            }

        }
        // Any max HP rise is added to current HP. For example, 1000 to 1200 moves 800 to 1000.
        if (totalHp > oldTotalHp)
        {
            currentHp += totalHp - oldTotalHp;
        }


        if (buff.finished && buffs.Contains(buff))
        {
            buffs.Remove(buff);
        }
        else
        {
            // For HpUp and HpDown a max hp drop is applied to current hp here. A rise was
            // already added above. Current hp never
            // drops below 1 here, so a max hp reduction cannot kill.
            if (buff.isKindOfEffect(Effects.HpUp) || buff.isKindOfEffect(Effects.HpDown))
            {
                // For example, max HP falling from 1000 to 800 takes 900 current to 700, while 150
                // would go to -50 and is then raised to 1.
                float delta = totalHp - oldTotalHp;
                if (delta < 0)
                {
                    currentHp += delta;
                }
                if (currentHp <= 0)
                {
                    currentHp = 1;
                }
                if (currentHp > totalHp)
                {
                    currentHp = totalHp;
                }
            }
        }
    }

    /// <summary>
    /// True if any unfinished buff carries the effect. Finished buffs not yet purged do not count.
    /// </summary>
    public bool hasEffect(Effects eff)
    {
        bool has = false;
        if (buffs != null)
        {
            buffs.ForEach(b =>
            {
                if (b.finished == false && b[eff] != null)
                {
                    has = true;
                }
            });
        }
        return has;
    }

    public bool hasBuff(int id)
    {
        bool has = false;
        if (buffs != null)
        {
            buffs.ForEach(b =>
            {
                if (b.finished == false && b.id == id)
                {
                    has = true;
                }
            });
        }
        return has;
    }

    public void castSkill(Skill s, List<HeroController> heroes, SkillCastDelegate onFinishCast = null)
    {
        if (dead == true || s == null)
        {
            return;
        }
        // start runs before reset, and the cast buff is a clone so each cast has its own timer
        // state.
        s.start(this, heroes);
        s.reset();
        Buff buff = s.senderBuff.Clone() as Buff;
        // Particles are skipped here. cast plays the skill's particle and shake effects at the
        // moment of impact.
        addBuff(this, buff, true);

        // Conditional skills only add their buff here and are never cast from this method.
        if (s.conditionalCast == false)
        {
            Effect e = buff.displayEffect;
            if (e != null && e.hasSkeletonAnimation == true)
            {
                e.particleBeforeCasting.ForEach(pe => { playParticleEffect(pe); });
                if (s.endAsTrigger == true)
                {
                    // Each animation name is repeated loop times. For example, "atk" with loop 2
                    // becomes "atk","atk".
                    List<string> names = new List<string>();
                    e.skeletionAnimations.ForEach(a =>
                   {
                       for (int i = 0; i < a.loop; i++)
                       {
                           names.Add(a.animation);
                       }
                   });
                    // With endAsTrigger the cast runs from the last callback slot of play. The
                    // other branch uses the second slot.
                    skeleton.play(names, null, null, (name) =>
                    {
                        cast(s, onFinishCast);
                        if (s.repeat <= 1)
                        {
                            skeleton.cancelEvents();

                        }
                    });
                }
                else
                {
                    List<string> names = new List<string>();
                    e.skeletionAnimations.ForEach(a =>
                    {
                        for (int i = 0; i < a.loop; i++)
                        {
                            names.Add(a.animation);
                        }
                    });
                    skeleton.play(names, (name) =>
                    {
                        // A repeat of 1 casts on the first callback. Above 1, only callbacks named
                        // with "shoot" or "skill" cast, and only while the -id cast buff survives.
                        // A repeat of 0 or below casts nothing here.
                        if (s.repeat == 1
                        || (s.repeat > 1 && (name.Contains("shoot") || name.Contains("skill"))))
                        {
                            if (s.repeat == 1
                                || (this.buffs.Find(b => b.id == -s.id) != null))
                            {
                                cast(s, onFinishCast);
                                if (s.repeat <= 1)
                                {
                                    // With a single repeat, events are cancelled after the first
                                    // cast so the skill lands once.
                                    skeleton.cancelEvents();
                                }
                            }

                        }
                    });
                }

            }
            else
            {
                cast(s, onFinishCast);
            }

        }

        // A cooldown of 1 or less turns the skill off after this cast, so updatePassiveSkills
        // skips it from then on.
        if (s.cd <= 1)
        {
            s.active = false;
        }
    }

    /// <summary>
    /// Does nothing when dead, and the finish callback is then not called. The skill hits against
    /// every hero in the battle, not the list given to castSkill.
    /// </summary>
    private void cast(Skill s, SkillCastDelegate onFinishCast = null)
    {
        if (!dead)
        {
            Effect eff = s.senderBuff.displayEffect;
            if (eff != null)
            {
                eff.particleAnimations.ForEach(e =>
                {
                    playParticleEffect(e);
                });
                eff.screenShakes.ForEach(shake => { playScreenShakeEffect(shake); });
            }


            this.updateBuffs(ActivityType.SkillCasted);
            // ActiveSkillCasted fires only for the main skill id, typeId * 10.
            if (card != null && s.id == card.typeId * 10)
            {
                this.updateBuffs(ActivityType.ActiveSkillCasted);
            }
            s.cast(this, BattleSceneController.Instance.heroes);


            if (onFinishCast != null)
            {
                onFinishCast(s);

            }
        }
    }


    public void playSkeletonAnimation(List<Effect.Skeleton> animations)
    {
        if (dead)
        {
            return;
        }

        // If any requested animation is missing from the skeleton, none is played.
        if (animations.Find(s => { return ContainsAnimation(s.animation) == false; }) != null)
        {
            return;
        }

        bool reseted = false;
        animations.ForEach(s =>
        {
            if (!reseted)
            {
                reseted = true;
                skeletonAnimation.skeleton.SetToSetupPose();

                // The first entry loops only when loop < 0, and it plays loop times in total.
                // Later entries with loop <= 0 are queued looping. For example, [atk x2, hit x1]
                // queues atk, atk, hit, then idle.
                skeletonAnimation.state.SetAnimation(0, s.animation, s.loop < 0);
                for (int i = 1; i < s.loop; i++)
                {
                    skeletonAnimation.state.AddAnimation(0, s.animation, false, 0);
                }
            }
            else
            {
                if (s.loop <= 0)
                {
                    skeletonAnimation.state.AddAnimation(0, s.animation, true, 0);
                }
                else
                {
                    for (int i = 0; i < s.loop; i++)
                    {
                        skeletonAnimation.state.AddAnimation(0, s.animation, false, 0);
                    }
                }
            }
        });
        skeletonAnimation.state.AddAnimation(0, "idle", true, 0);
    }

    public void playParticleEffect(Effect.Particle effect)
    {
        if (effect != null)
        {
            StartCoroutine(playParticleEffectWithDelay(effect));
        }
    }

    /// <summary>
    /// Write-only. Without a SkeletonGhost component the value is ignored.
    /// </summary>
    public bool ghostingEnabled
    {
        set
        {
            Spine.Unity.Modules.SkeletonGhost g = skeletonAnimation.gameObject.GetComponent(typeof(Spine.Unity.Modules.SkeletonGhost)) as Spine.Unity.Modules.SkeletonGhost;
            if (g != null)
            {
                g.ghostingEnabled = value;
            }
        }
    }

    float gameSeVolume(float value)
    {
        // Effect volume while both main and sound-effect audio are on, otherwise 0.
        return (OptionSetting.Instance.MainAudio != false && OptionSetting.Instance.SeAudio != false) ? AudioManager.Instance.EffectVolume : 0.0f;
    }

    IEnumerator playParticleEffectWithDelay(Effect.Particle effect)
    {
        yield return new WaitForSeconds(effect.delay);

        // Spawning is held while the unit is paused, checking each fixed update.
        while (paused == true)
        {
            yield return new WaitForFixedUpdate();
        }
        if (effect != null && effect.path != null)
        {
            // Turns an asset path into a Resources load path: "Assets/Resources/Fx/hit.prefab"
            // becomes "Fx/hit".
            string path = effect.path.Replace("Assets/Resources/", "").Replace(".prefab", "");
            UnityEngine.Object pref = BattleResource.Load(path);
            if (pref != null)
            {
                GameObject particle = Instantiate(pref, transform.localPosition, Quaternion.identity) as GameObject;
                if (particle != null)
                {
                    // The instance is named with the full original path, which removeAnimation
                    // compares with each particle's path.
                    particle.name = effect.path;
                    // The "center" node parents to the shared HeroLayer instead of this unit.
                    particle.transform.SetParent(effect.followNode == "center" ? GameObject.Find("HeroLayer").transform : this.gameObject.transform);

                    AudioSource audio = particle.GetComponent(typeof(AudioSource)) as AudioSource;
                    if (audio != null)
                    {
                        audio.volume = OptionSetting.Instance.MainAudio != false && OptionSetting.Instance.SeAudio != false ? AudioManager.Instance.EffectVolume : 0.0f;
                    }
                    // A bone matching followNode either fixes the particle at the bone's world
                    // point or adds a BoneFollower. Without a bone it sits at the parent's origin.
                    Bone bone = skeletonAnimation.skeleton.FindBone(effect.followNode);
                    if (bone != null)
                    {
                        if (effect.follow == false)
                        {
                            particle.transform.localPosition = new Vector3(bone.worldX, bone.worldY, 0.0f);
                        }
                        else
                        {
                            Spine.Unity.BoneFollower follow = particle.AddComponent<Spine.Unity.BoneFollower>();
                            follow.skeletonRenderer = skeletonAnimation;
                            follow.boneName = effect.followNode;
                            follow.followZPosition = true;
                            follow.followBoneRotation = false;
                        }
                    }
                    else
                    {
                        particle.transform.localPosition = Vector3.zero;
                    }
                    // Enemy effects are turned 180 degrees around y to face the other way.
                    particle.transform.eulerAngles = new Vector3(0, isSelf ? 0 : 180, 0);
                    // A duration of 0 falls back to a 2 second lifetime.
                    Destroy(particle, effect.duration == 0 ? 2.0f : effect.duration);

                    ParticleSystem[] ps = particle.GetComponentsInChildren<ParticleSystem>();
                    // Every system is stopped with 0.01 s more start delay and replayed one frame
                    // later, if the object still exists.
                    foreach (ParticleSystem p in ps)
                    {
                        p.startDelay += 0.01f;
                        p.Stop();
                    }

                    yield return new WaitForSeconds(0);

                    if (particle != null && particle.gameObject != null)
                    {
                        ps = particle.GetComponentsInChildren<ParticleSystem>();
                        foreach (ParticleSystem p in ps)
                        {
                            p.Play();


                        }
                    }
                }
            }

        }

    }


    public void playScreenShakeEffect(Effect.ScreenShake shake)
    {
        BattleSceneController.Instance.shake(shake);
    }

    public void updateSkeleton(int frame)
    {
        skeleton.update(frame);
    }
    public void updateData(List<HeroController> heroes, int frame)
    {

        // Skips dead or paused units and a frame already processed.
        if (dead == true || paused == true || currentFrame == frame)
        {
            return;
        }

        if (walking == true && locked == false
            && hasEffect(Effects.MoveLimitation) == false
            && hasEffect(Effects.Freeze) == false
            && hasEffect(Effects.Faint) == false)
        {
            // Per-frame step is speed * 1.5 * (60 / fps), negative for enemies. For example, speed
            // 2 at fps 30 gives 6 units per frame, or -6 for an enemy.
            float deltaX = speed * 1.5f
            * (60.0f / BattleSceneController.fps)
            * (isSelf == false ? -1 : 1);
            pos += deltaX;
            currentSpeed = deltaX;
        }
        else
        {
            currentSpeed = 0;
        }

        updateBuffs(ActivityType.Frame);




        if (skill != null)
        {
            // The main skill charges at rate 1 here. updatePassiveSkills skips it to avoid a
            // second tick.
            skill.update(this, heroes, 1.0f);
        }
        currentFrame = frame;

        // Second-based buffs tick once every fps frames, starting at frame 0.
        if (frame % BattleSceneController.fps == 0)
        {
            updateBuffs(ActivityType.Second);
        }
    }

    public bool canCastSkill()
    {
        return (hasEffect(Effects.Freeze) == false && hasEffect(Effects.Faint) == false);
    }
    public void updatePassiveSkills(List<HeroController> heroes, int frame)
    {
        if (dead == true || paused == true || currentFrame == frame)
        {
            return;
        }
        bool willPrepareSkill = false;

        if (passiveSkills != null)
        {

            // The loop runs over a copy because casting can change the passive list.
            Array.ForEach(passiveSkills.ToArray(), s =>
            {
                if (s != null && s.active == true)
                {

                    bool isReady = s.ready;
                    bool skillCasted = false;
                    bool inRange = s.isInRange(this, heroes);

                    bool hasAnimationEffct = s.senderBuff.displayEffect != null && s.senderBuff.displayEffect.hasSkeletonAnimation;
                    // A ready skill may fire when not locked, or when it forces a cast or has no
                    // skeleton animation, provided it is conditional or in range. Any active
                    // CastSkill, SkillLimitation, Freeze, ForceCastSkill or Faint effect still
                    // blocks it.
                    if (isReady == true && (locked == false || s.senderBuff.isKindOfEffect(Effects.ForceCastSkill) || hasAnimationEffct == false)
                            && (s.conditionalCast || inRange == true))
                    {
                        if (hasEffect(Effects.CastSkill) == false
                                && hasEffect(Effects.SkillLimitation) == false
                                && hasEffect(Effects.Freeze) == false && hasEffect(Effects.ForceCastSkill) == false && hasEffect(Effects.Faint) == false)

                        {
                            this.castSkill(s, heroes);
                            skillCasted = true;
                        }
                    }
                    // A silent-cooldown skill in range that did not fire makes the unit stop and
                    // wait instead of walking.
                    if (skillCasted == false && s.silentCooldown == true)
                    {

                        if (inRange == true)
                        {
                            willPrepareSkill = true;
                        }
                    }

                    if (skill == null || skill.id != s.id)
                    {
                        // Skills 1 to 4 charge at the buffed AttackSpeed, base 1. A +0.3 rate buff
                        // makes them charge at 1.3, while all others charge at 1.
                        float atkSpeed = (s.id == 1 || s.id == 2 || s.id == 3 || s.id == 4) ? getBuffedValue(HeroAttribute.AttackSpeed, 1) : 1;
                        s.update(this, heroes, atkSpeed);
                    }

                }
            });
        }
        // When free to move, the unit walks unless a skill is being prepared, and stops when one
        // is.
        if (locked == false
            && hasEffect(Effects.MoveLimitation) == false && hasEffect(Effects.Faint) == false && hasEffect(Effects.Freeze) == false)
        {
            if (willPrepareSkill == false && walking == false)
            {
                this.walk();
            }
            else if (willPrepareSkill == true)
            {
                this.stop();
            }
        }
    }



    public void updateBuffs(ActivityType activity)
    {
        // The local captures dead before any buff changes, so a death caused by this update can be
        // spotted below.
        bool dead = this.dead;
        buffs.RemoveAll(b => { return b.finished; });

        bool loseEffect = false;
        List<string> icons = new List<string>();

        Array.ForEach(buffs.ToArray(), buff =>
        {
            if (activity == ActivityType.Frame)
            {
                // Icons are gathered only on Frame updates, without duplicates.
                buff.icons.ForEach(icon =>
                {
                    if (!icons.Exists(ic => { return ic == icon; }))
                    {
                        icons.Add(icon);
                    }
                });
            }
            if (!buff.finished)
            {
                buff.update(activity);
            }
            if (buff.finished == true)
            {
                this.removeAnimation(buff.displayEffect);
            }
            else
            {
                if (buff.displayEffect != null)
                {
                    Color c = buff.displayEffect.heroColor;
                    // An all-zero colour means no tint. With several tinting buffs, the last one
                    // in the list wins.
                    if (c.r != 0 || c.g != 0 || c.b != 0 || c.a != 0)
                    {
                        skeletonAnimation.skeleton.R = c.r;
                        skeletonAnimation.skeleton.G = c.g;
                        skeletonAnimation.skeleton.B = c.b;
                        skeletonAnimation.skeleton.A = c.a;
                    }
                }
            }
            if (buff.finished == true)
            {
                buff.terminate();
                loseEffect = true;
            }
        });
        if (hpBar != null)
        {
            var sb = hpBar.transform.GetComponent<StateBarController>();
            if (sb != null && sb.isActiveAndEnabled == true)
            {
                // OrderBy is stable and puts false before true, so names ending in "Up" go last.
                // For example, [AttackUp, Freeze, DefUp] becomes [Freeze, AttackUp, DefUp].
                icons = icons.OrderBy(one => { return one.EndsWith("Up") == true; }).ToList<string>();
                if (activity == ActivityType.Frame)
                {
                    sb.icons = icons;
                    if (isSelf)
                    {

                        this.ice = (icons.Find(o => { return o.Contains(Effects.Freeze.ToString()); }) != null);
                        this.stun = (icons.Find(o => { return o.Contains(Effects.Faint.ToString()); }) != null);
                    }

                }

            }

        }
        buffs.RemoveAll(b => { return b.finished == true; });
        // With no buffs left, RGB tint returns to white. Alpha is left alone.
        if (buffs.Count == 0)
        {
            skeletonAnimation.skeleton.R = 1.0f;
            skeletonAnimation.skeleton.G = 1.0f;
            skeletonAnimation.skeleton.B = 1.0f;
        }
        if (activity == ActivityType.Frame)
        {
            if (loseEffect == true)
            {
                Array.ForEach(buffs.ToArray(), buff =>
                {
                    if (buff.finished == false)
                    {
                        buff.update(ActivityType.DidLoseEffect);
                    }
                });

                // Losing an effect such as BlockDeath at 0 HP turns the unit dead here, and die is
                // then called.
                if (dead == false && this.dead == true)
                {
                    die(false);
                }
            }
        }
    }

    void Awake()
    {
        // The card setter clears these lists, so they must exist before any card is assigned.
        passiveSkills = new List<Skill>();
        buffs = new List<Buff>();
    }
    UIGrid bossgrid
    {
        get
        {
            // The boss grid is looked up by name on every access.
            return GameObject.Find("bossGrid").GetComponent<UIGrid>();
        }
    }
    void Start()
    {
        // tempId cycles from 2 to 24 and then wraps back to 2. resetVirtualRole uses it for HP bar
        // depths: tempId 5 gives bar 10 and fill 11.
        if (tempId >= 24)
        {
            tempId = 1;
        }
        tempId++;
        this.resetVirtualRole();


        paused = false;
        // A default mix of 0 switches animations without crossfade.
        skeletonAnimation.state.Data.DefaultMix = 0;
        // Enemies get their main skill in the passive list, so updatePassiveSkills casts it
        // automatically when ready.
        if (isSelf == false && skill != null
            && passiveSkills.Find(p => { return p.id == skill.id; }) == null)
        {
            passiveSkills.Add(skill);
        }
        float sx = transform.localScale.x;
        // Enemies are mirrored on x. y and z take the current x scale.
        transform.localScale = new Vector3(isSelf == false ? -sx : sx, sx, sx);

        skeletonAnimation.state.Start += delegate (Spine.AnimationState state, int trackIndex)
        {
            skeletonAnimation.skeleton.SetSlotsToSetupPose();
        };

        currentHp = totalHp;
        // An enemy with demon data starts at the server's remaining blood, parsed with invariant
        // culture, instead of full HP.
        if (!isSelf && BattleSceneController.demon != null)
        {
            double vv = double.Parse(BattleSceneController.demon.left_blood, CultureInfo.InvariantCulture);
            Debug.Log("------------------------");
            Debug.Log(BattleSceneController.demon.left_blood + ":" + vv + ":" + ((long)(float)vv));

            currentHp = Convert.ToSingle(vv);
        }
    }

    public static int tempId = 1;

    void Update()
    {


        // HP ratio and skill charge are broadcast every rendered frame.
        EventMgr.Ins.DoEvent(EvtType.Battle_HpUpdate, this, currentHp / totalHp);
        EventMgr.Ins.DoEvent(EvtType.Battle_SpUpdate, this, this.skillPreparation);
        if (virtualRole != null)
        {
            var camera = Camera.main.GetComponent<Camera>();
            Vector3 match = camera.WorldToScreenPoint(transform.position);
            var gameCamera = GameObject.Find("Camera").GetComponent<Camera>();
            Vector3 pos = gameCamera.ScreenToWorldPoint(match);
            virtualRole.transform.position = new Vector3(pos.x, pos.y, 0);
            virtualRole.GetComponent<UILabel>().text = "";
        }

        if (hpBar != null)
        {
            float amount = currentHp / totalHp;
            // Normal units fill a simple bar. Own units turn red at or below 25% and are green
            // above, and enemies are always yellow.
            if (card.baseCard.card_type != 4)
            {
                ((UISprite)hpBar.transform.Find("hp").GetComponent(typeof(UISprite))).fillAmount = amount;
                if (isSelf)
                {
                    ((UISprite)hpBar.transform.Find("hp").GetComponent(typeof(UISprite))).spriteName = (amount <= 0.25f ? "npc_blood_red" : "npc_blood_green");
                }
                else
                {
                    ((UISprite)hpBar.transform.Find("hp").GetComponent(typeof(UISprite))).spriteName = "npc_blood_yellow";
                }
            }
            else
            {
                var demon = BattleSceneController.demon;
                if (demon != null)
                {
                    int curTime = TimeManager.Instance.NowIntServer;
                    int st = demon.start_time;
                    int dur = demon.invincible_time;
                    // During the invincible window the slider shows the remaining share of it. For
                    // example, start 1000, duration 60 and now 1030 give (60 - 1030 + 1000) / 60 =
                    // 0.5.
                    bool preparing = (st + dur - curTime) > 0;
                    long hp = 0;
                    long totalHp = 0;
                    long.TryParse(demon.left_blood, out hp);
                    long.TryParse(demon.blood, out totalHp);

                    if (preparing)
                    {
                        hpBar.transform.Find("HPBar").GetComponent<UISlider>().value = 1.0f * (dur - curTime + st) / dur;
                        hpColor(hpBar.transform.Find("HPBar/fg"), BloodColor.Blue);
                        hpColor(hpBar.transform.Find("HPBar/bg"), BloodColor.Green);
                    }
                    else if (currentHp >= 0.5 * this.totalHp)
                    {
                        hpColor(hpBar.transform.Find("HPBar/fg"), BloodColor.Green);
                        hpColor(hpBar.transform.Find("HPBar/bg"), BloodColor.Yellow);
                        hpBar.transform.Find("HPBar").GetComponent<UISlider>().value = currentHp / (this.totalHp * 0.5f) - 1.0f;
                    }
                    else if (currentHp >= 0.2f * this.totalHp)
                    {
                        hpColor(hpBar.transform.Find("HPBar/fg"), BloodColor.Yellow);
                        hpColor(hpBar.transform.Find("HPBar/bg"), BloodColor.Red);
                        hpBar.transform.Find("HPBar").GetComponent<UISlider>().value = (currentHp - this.totalHp * 0.2f) / (this.totalHp * 0.3f);
                    }
                    else
                    {
                        hpColor(hpBar.transform.Find("HPBar/fg"), BloodColor.Red);
                        hpColor(hpBar.transform.Find("HPBar/bg"), BloodColor.Black);
                        hpBar.transform.Find("HPBar").GetComponent<UISlider>().value = currentHp / (this.totalHp * 0.2f);

                    }
                    // The HP label is hidden as "???/???" during the invincible window.
                    Util.Text(hpBar.transform.Find("HPLabel"), preparing ? "???/???" : "" + (long)currentHp + "/" + (long)this.totalHp);
                }
                else
                {
                    hpBar.transform.Find("HPBar").GetComponent<UISlider>().value = amount;
                    hpColor(hpBar.transform.Find("HPBar/fg"), BloodColor.Red);
                    hpColor(hpBar.transform.Find("HPBar/bg"), BloodColor.Black);
                    Util.Text(hpBar.transform.Find("HPLabel"), "" + (int)currentHp + "/" + (int)this.totalHp);
                }


            }
        }

        if (dead == true)
        {
            return;
        }

        if (paused == true || this.locked == true)
        {
            return;
        }

        // While pushed back without a charge effect, the transform is not moved here.
        if (hasEffect(Effects.Back) == true && hasEffect(Effects.Charge) == false)
        {
            return;
        }

        float x = transform.position.x;
        // currentSpeed is per logic frame, so multiplying by fps and deltaTime gives this render
        // frame's step. For example, 6 * 30 * 0.016 = 2.88.
        float delta = (currentSpeed * BattleSceneController.fps) * Time.deltaTime;

        // The transform steps only while it has not yet reached pos in its facing direction, so it
        // can pass pos by at most one step.
        if ((isSelf && x < pos) || (!isSelf && x > pos))
        {
            x += delta;
        }

        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);

    }

    public void AddGuider()
    {

        var obj = this.virtualRole.transform.Find("center").gameObject;
        obj.AddComponent<Guider>();
        var boxCollider = obj.AddComponent<BoxCollider>();
        boxCollider.size = Vector3.one * 250;

    }
    void resetVirtualRole()
    {
        virtualRole = NGUITools.AddChild(GameObject.Find("UI Root"), ResLoader.Load("UI/VirtualRole") as GameObject);
        virtualRole.name = card.typeId + "";


        if (card.baseCard.card_type != 4)
        {
            hpBar = NGUITools.AddChild(virtualRole, (ResLoader.Load("UI/HPBar")) as GameObject);
            hpBar.transform.Find("hp").GetComponent<UIWidget>().depth = HeroController.tempId * 2 + 1;
            hpBar.transform.Find("bar").GetComponent<UIWidget>().depth = HeroController.tempId * 2;
            hpBar.name = "hp_bar";
            hpBar.transform.localPosition = new Vector3(0, 200, 0);
        }
        else
        {

            hpBar = NGUITools.AddChild(this.bossgrid.gameObject, ResLoader.Load("UI/HPBarBoss") as GameObject);
            Util.Text(hpBar.transform.Find("name"), StrUtil.GetText(this.card.cardName));
            hpBar.transform.localScale = Vector3.one * 0.5f;
            bossgrid.Reposition();
        }
    }
    public void ResetBoneResources()
    {
        Action<int> di = delegate (int id)
        {
            // Loads the skeleton data for the pic id and the hero's skin, with skin 0 when there
            // is no hero. It then rebuilds the animation state with no mixing and resets slots on
            // each animation start.
            string path = Util.GetSkinPathWithId(id, card.hero != null ? card.hero.skin_id : 0, SkinType.Skeleton);

            SkeletonDataAsset dataAsset = ResLoader.Load<SkeletonDataAsset>(path);

            skeletonAnimation.skeletonDataAsset = dataAsset;
            transform.localScale = new Vector3(card.baseCard.size, 1.0f, 1.0f);
            skeletonAnimation.state = new Spine.AnimationState(dataAsset.GetAnimationStateData());
            skeletonAnimation.Initialize(true);
            skeletonAnimation.state.Data.DefaultMix = 0;
            skeletonAnimation.state.Start += delegate (Spine.AnimationState state, int trackIndex)
            {
                skeletonAnimation.skeleton.SetSlotsToSetupPose();
            };
        };
        // Any failure retries once with pic 30501. An exception from that retry is not caught.
        try
        {
            di(card.baseCard.pic);
        }
        catch (Exception e)
        {
            di(30501);
        }
    }

    public void reset()
    {
        paused = false;
        // Clears pending emulator events and resets every passive skill.
        skeleton.cancelEvents();
        passiveSkills.ForEach(s => { s.reset(); });
        buffs.ForEach(b =>
        {
            removeAnimation(b.displayEffect, true);
            // Every buff's particles are removed. Buffs shorter than 10 seconds of frames are
            // disabled and ended, while longer ones stay.
            if (b.duration < 10 * BattleSceneController.fps)
            {
                b.enabled = false;
                b.terminate();
            }
        });
        buffs.RemoveAll(b => { return b.finished; });
        if (dead == true)
        {
            die(false);
        }
        // Coroutines are stopped last, cancelling pending tips and particle spawns, including any
        // started above.
        StopAllCoroutines();
    }

    public void playEmotion(Effect.Particle.Type eff)
    {
        this.playParticleEffect(Effect.Particle.particleOf(eff));
    }

    /// <summary>
    /// Clears every buff without calling terminate on any of them.
    /// </summary>
    void removeAllEffects()
    {
        buffs.ForEach(buff =>
        {
            removeAnimation(buff.displayEffect);
        });
        buffs.Clear();
    }


    /// <summary>
    /// Resets tint and alpha to 1. It then destroys every Fx-tagged object in the scene, of any
    /// owner, whose name matches one of the effect's particle paths. Names ending in ".dontdestory"
    /// are kept.
    /// </summary>
    public void removeAnimation2(Effect animation)
    {
        skeletonAnimation.skeleton.R = 1.0f;
        skeletonAnimation.skeleton.G = 1.0f;
        skeletonAnimation.skeleton.B = 1.0f;
        skeletonAnimation.skeleton.A = 1.0f;
        Array.ForEach(GameObject.FindGameObjectsWithTag("Fx"), obj =>
        {
            if (!obj.name.EndsWith(".dontdestory"))
            {
                if (animation != null && animation.particleAnimations != null)
                {
                    animation.particleAnimations.ForEach(p =>
                    {
                        if (p.path == obj.name)
                        {
                            Destroy(obj);
                        }
                    });
                }
                if (animation != null && animation.particleBeforeCasting != null)
                {
                    animation.particleBeforeCasting.ForEach(p =>
                    {
                        if (p.path == obj.name)
                        {
                            Destroy(obj);
                        }
                    });
                }
            }
        });
    }
    /// <summary>
    /// Like removeAnimation2, but only particles with duration over 100 are matched. With all set,
    /// every unprotected Fx object in the scene is destroyed whenever the effect has any particle
    /// entry.
    /// </summary>
    public void removeAnimation(Effect animation, bool all = false)
    {

        skeletonAnimation.skeleton.R = 1.0f;
        skeletonAnimation.skeleton.G = 1.0f;
        skeletonAnimation.skeleton.B = 1.0f;
        skeletonAnimation.skeleton.A = 1.0f;
        Array.ForEach(GameObject.FindGameObjectsWithTag("Fx"), obj =>
        {
            if (!obj.name.EndsWith(".dontdestory"))
            {
                if (animation != null && animation.particleAnimations != null)
                {
                    animation.particleAnimations.ForEach(p =>
                   {
                       if (all || (p.path == obj.name && p.duration > 100))
                       {
                           Destroy(obj);
                       }
                   });
                }
                if (animation != null && animation.particleBeforeCasting != null)
                {
                    animation.particleBeforeCasting.ForEach(p =>
                    {
                        if (all || (p.path == obj.name && p.duration > 100))
                        {
                            Destroy(obj);
                        }
                    });
                }
            }
        });

    }

    public void SetHpBarVisable(bool visable)
    {
    }

    public float playSkillAuido(string index = "")
    {
        // For example, typeId 10203 with index "2" loads "<LanguagePath>/skill/10203_2".
        var path = OptionSetting.LanguagePath + "/skill/" + card.typeId;
        if (index.Length > 0)
        {
            path += ("_" + index);
        }
        // Returns the clip length in seconds, or 1 when there is no audio source or the clip is
        // missing.
        float ret = 1;
        AudioSource audio = base.GetComponentInChildren<AudioSource>();
        if (audio != null)
        {
            audio.enabled = true;
            audio.clip = BattleResource.Load<AudioClip>(path);
            audio.Play();
            audio.loop = false;
            audio.volume = (OptionSetting.Instance.MainAudio != false && OptionSetting.Instance.VoaAudio != false) ? AudioManager.Instance.CharacterVolume : 0.0f;
            if (audio.clip != null)
            {
                ret = audio.clip.length;
            }
        }
        return ret;
    }

    /// <summary>
    /// Linear search by exact name over the skeleton's animations.
    /// </summary>
    bool ContainsAnimation(string name)
    {
        bool res = false;
        foreach (Spine.Animation a in skeletonAnimation.skeleton.Data.Animations)
        {
            if (name == a.Name)
            {
                res = true;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Includes this unit, and a new list is built from the battle's heroes on each read.
    /// </summary>
    public List<HeroController> team
    {
        get
        {
            return BattleSceneController.Instance.heroes.FindAll(h => { return h.isSelf == isSelf; });
        }
    }

    public int heroId
    {
        set
        {
            // Assigning through the card setter rebuilds skills and the skeleton.
            card = PlayerData.Instance.GetCardByTypeID(value);
        }
    }

    /// <summary>
    /// Raises a normal unit's bar from 200 to 230 while focused and lowers it back after. Boss bars
    /// are left alone.
    /// </summary>
    public void MoveHpBarWhenFocus(bool bstart)
    {
        if (hpBar == null)
            return;
        if (card.baseCard.card_type == 4)
            return;
        hpBar.transform.DOLocalMoveY(bstart ? 230 : 200, 0.8f).SetEase(Ease.InOutQuart);
    }

    /// <summary>
    /// The event goes out at once. The coroutine waits one frame before building the action, so
    /// onStart and the animation start a frame later.
    /// </summary>
    public void DeathAnimation(DeathAction type, HandlerForDeath onStart = null, HandlerForDeath onEnd = null)
    {
        StartCoroutine(_DoDeathAnimation(type, onStart, onEnd));
        EventMgr.Ins.DoEvent(EvtType.Battle_Death, card.typeId, this, type == DeathAction.Rotate, onEnd);
    }

    IEnumerator _DoDeathAnimation(DeathAction type, HandlerForDeath onStart, HandlerForDeath onEnd)
    {
        yield return new WaitForSeconds(0);

        getDeathAction(type, onStart, onEnd).Invoke();
    }
}
