// Stands in for DOTween's DOTween class and its hidden runner: tweens step in a MonoBehaviour's Update on the engine clock.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static DOTweenComponent instance;

        public static IDOTweenInit Init()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            return instance;
        }

        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float, float, NoOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
        }

        // Types the end text over the start text, one more character as time goes on.
        public static TweenerCore<string, string, StringOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        {
            return Add(new TweenerCore<string, string, StringOptions>(getter, setter, endValue, duration, (a, b, t) =>
            {
                a = a ?? string.Empty;
                b = b ?? string.Empty;
                int n = Math.Max(0, Math.Min(b.Length, (int)Math.Round(b.Length * t)));
                return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : string.Empty);
            }));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        // Kills every tween without calling its callbacks; destroy also removes the runner.
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
            if (destroy && instance != null)
            {
                UnityEngine.Object.Destroy(instance.gameObject);
                instance = null;
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Init();
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && Equals(t.target, target))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                // As in DOTween's safe mode, a tween that fails (its target or a callback) is killed
                // with a warning.
                try
                {
                    t.Step(dt);
                }
                catch (Exception e)
                {
                    t.active = false;
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour, IDOTweenInit
    {
        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            return this;
        }

        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        // The tweens go with the runner when it is destroyed other than by Clear.
        void OnDestroy()
        {
            if (ReferenceEquals(DOTween.instance, this))
            {
                DOTween.Clear();
            }
        }
    }
}
