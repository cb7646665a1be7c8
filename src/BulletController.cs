/*
 * Moves a projectile along a one-dimensional battle line and applies its buff to the enemy heroes
 * it reaches. Battle logic calls updateData once per logical frame to resolve hits and advance
 * pos. Unity's Update eases the transform toward pos by currentSpeed on the rendered frames in
 * between. A hit lands on a locked target, on every passed enemy when penetratable, or else on the
 * single nearest passed enemy. init has to run first because it creates hittedTargets and sets
 * pos, and once finished is set updateData does nothing more until init runs again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class BulletController: MonoBehaviour
{
    public Buff buff;
    public HeroController sender;
    public HeroController lockedTarget;
    public float pos;
    private float currentSpeed;
    /// <summary>
    /// Frame number of the last processed updateData call; a second call for the same frame is
    /// ignored.
    /// </summary>
    private int currentFrame;

    private int totalHit = 0;
    private bool paused;
    public List<HeroController> hittedTargets;
    public bool penetratable = false;

    public bool finished {
        get;
        private set;
    }

    public BulletController(HeroController hero, int bulletType) : base()
    {
        sender = hero;
    }

    /// <summary>
    /// Targets are matched by instance, so two enemies sharing a type count as separate hit targets.
    /// </summary>
    private bool isTargetHitted(HeroController target)
    {
        return (hittedTargets.Find((t) => {
            return target == t;
        }) != null);
    }

    private void hitTarget(HeroController target)
    {
        if (!finished && target != null && !target.dead) {
            // Each hit target receives its own clone of the buff rather than the shared instance.
            Buff buf = buff.Clone() as Buff;

            target.addBuff(sender, buf);

            hittedTargets.Add(target);

            // A non-penetrating bullet finishes on its first hit; a penetrating one also finishes
            // once a positive totalHit is at most the hit count, and has no limit while totalHit is 0.
            if (!penetratable || (totalHit > 0 && totalHit <= hittedTargets.Count)) {
                finished = true;
            }
        }
    }

    public void updateData(List<HeroController> heroes, int frame)
    {
        if (currentFrame == frame) {
            return;
        }
        if (paused) {
            return;
        }
        if (finished) {
            return;
        }

        bool isSelf = sender.isSelf;
        // The sender's own side travels toward positive pos (+1) and the other side toward
        // negative (-1); the same sign turns around the reached checks below.
        int direction = isSelf ? 1 : -1;

        if (lockedTarget != null) {
            // The target counts as reached once the bullet is at or past it in its travel
            // direction: moving +1 at pos 3.2 against a target at 3.0 gives 0.2 >= 0, so it hits.
            if (direction * (pos - lockedTarget.pos) >= 0) {
                lockedTarget.addBuff(sender, buff);
                finished = true;
            }
        } else if (penetratable) {
            heroes.FindAll((h) => {
                return h.isSelf != sender.isSelf && !h.dead && !isTargetHitted(h) && (
                    isSelf ? pos >= h.pos : pos <= h.pos);
            }).ForEach((h) => {
                 hitTarget(h);
            });
        } else {
            // Because the best distance starts at 100, only an enemy that has already been passed
            // and is closer than 100 units can be picked.
            float dist = 100f;
            HeroController hero = null;
            heroes.ForEach((h) => {
                float h_pos = h.pos;
                if (h.isSelf != sender.isSelf && !h.dead && !isTargetHitted(h) ) {
                    if (isSelf ? pos >= h_pos : pos <= h_pos) {
                        float distance = Math.Abs(pos - h_pos);
                        if (distance < dist) {
                            dist = distance;
                            hero = h;
                        }
                    }
                }
            });
            if (hero != null) {
               hitTarget(hero);
            }
        }

        currentFrame = frame;
        // The step per logical frame is scaled so that travel per second stays constant: with fps
        // 30 the step is 0.315 * 2 = 0.63.
        float speed = 0.315f * (60.0f / BattleSceneController.fps) * direction;
        pos += speed;
        // This spreads the logical step over rendered frames; with a target frame rate of 60 and
        // fps 30, Update moves 0.63 / 2 = 0.315 per render.
        currentSpeed = speed /(Application.targetFrameRate/BattleSceneController.fps) ;
        if (Math.Abs(pos) > 20) {
            finished = true;
        }
    }

    void Update()
    {
        float p = transform.position.x;
        bool isSelf = sender.isSelf;
        // The transform advances only while it lags behind pos in the travel direction and stops
        // once it reaches or passes pos.
        if ((isSelf && p < pos) ||
            (sender.isSelf == false && p > pos)) {
            p += currentSpeed;
        }
        transform.localPosition = new Vector3(p, transform.localPosition.y, transform.localPosition.z);
    }

    public void pause()
    {
        paused = true;
        transform.DOPause();
    }

    public void resume()
    {
        paused = false;
        transform.DORestart();
    }

    public void init(HeroController sender, string bulletId = null)
    {
        this.sender = sender;
        this.penetratable = false;
        this.pos = sender.pos;
        this.paused = false;
        this.finished = false;
		// Each call with a bulletId appends another hit particle to the buff's display effect.
		if (bulletId != null) {
			this.buff.displayEffect.particleAnimations.Add(new Effect.Particle ("effect/battle/" + bulletId + "_hit", "hitpoint", false));
		}
		
        hittedTargets = new List<HeroController>();
    }
}
