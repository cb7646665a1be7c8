// Stands in for DOTween's settings, control and shortcut extension methods that the game calls.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        /// <summary>
        /// A null tween throws here, unlike DOTween, which returns a null or killed tween
        /// unchanged.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// As with SetEase, a null tween throws here, where DOTween returns it unchanged.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(s.duration + interval, null, null);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // As in DOTween, a null tween is let through.
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.isPlaying = false;
            }
            return t;
        }

        // Stops the tween for good without calling its callbacks; a null tween is let through.
        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.active = false;
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and in the other move shortcuts below, unlike DOTween, where
        /// true rounds each value to a whole number.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.z, z => { Vector3 p = target.position; p.z = z; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        // LocalAxisAdd turns by endValue on top of the current local rotation; the other modes
        // turn the world euler angles to endValue.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Vector3 added = Vector3.zero;
                return Vector(target, () => added, v =>
                {
                    target.localRotation = target.localRotation * Quaternion.Euler(v - added);
                    added = v;
                }, endValue, duration);
            }
            // Each euler angle is lerped on its own from the value read at start, so turning from
            // 350 to 10 goes 340 degrees backwards, where DOTween's Fast mode takes the 20-degree
            // short way.
            return Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.ForTarget(target, t => t.isPlaying = false);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.ForTarget(target, t => t.isPlaying = true);
        }

        /// <summary>
        /// includeDelay is ignored, so Restart always plays the delay again, unlike DOTween, which
        /// skips the delay when it is false.
        /// </summary>
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return DOTween.ForTarget(target, t => t.Restart());
        }

        static Tweener Axis(Component target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            Tweener t = DOTween.To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }

        internal static Tweener Vector(Component target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t) { target = target });
        }
    }

    public static class DOTweenModuleUI
    {
        // Moves the anchored position to endValue with numJumps arcs of height jumpPower.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Tweener move = DOTween.Add(new TweenerCore<Vector2, Vector2, NoOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) =>
                a + (b - a) * t + Vector2.up * (jumpPower * Mathf.Abs(Mathf.Sin(Mathf.PI * numJumps * t)))) { target = target, ease = Ease.Linear });
            Sequence s = DOTween.Sequence();
            s.target = target;
            return s.Append(move);
        }
    }
}
