// Stands in for DOTween's Tween, Tweener and Sequence: plain tweens stepped on the engine clock.
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal float position;
        internal Ease ease = Ease.OutQuad;
        internal object target;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool started;
        float delayElapsed;

        internal void Step(float dt)
        {
            if (!active || !isPlaying)
            {
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
            }
            Goto(position + dt);
        }

        // Moves to a time after the delay, starting the tween on its first move and completing it
        // (calling OnComplete once) when the time reaches the duration.
        internal void Goto(float time)
        {
            if (!active)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            position = time < duration ? time : duration;
            Render(position);
            if (position >= duration)
            {
                active = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        internal void Restart()
        {
            position = 0;
            delayElapsed = 0;
            isPlaying = true;
            if (started)
            {
                Render(0);
            }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Render(float time);
    }

    public abstract class Tweener : Tween
    {
        internal override void Render(float time)
        {
            Apply(EaseManager.Evaluate(ease, null, time, duration, 1.70158f, 0f));
        }

        internal abstract void Apply(float t);
    }

    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        /// <summary>
        /// Nothing clears this set, and Restart only rewinds the sequence's own clock. After a
        /// restart mid-play, callbacks that already ran stay silent and finished inner tweens, now
        /// inactive, stay put, where a restarted DOTween sequence plays both again.
        /// </summary>
        readonly HashSet<int> called = new HashSet<int>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                DOTween.Remove(tween);
                float end = at + tween.duration;
                if (end > duration)
                {
                    duration = end;
                }
            }
            else if (at > duration)
            {
                duration = at;
            }
            items.Add(new Item { at = at, tween = tween, callback = callback });
        }

        internal override void Render(float time)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (item.at > time)
                {
                    continue;
                }
                if (item.tween != null)
                {
                    item.tween.Goto(time - item.at);
                }
                else if (item.callback != null && called.Add(i))
                {
                    item.callback();
                }
            }
        }
    }
}
