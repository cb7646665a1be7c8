// Stands in for DOTween's Ease enum and EaseManager, with the curves the game uses.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Evaluates five of DOTween's many easing curves on time clamped to the duration, using 1 when
    /// the duration is zero and a custom ease first when given.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutCubic,
        InOutQuart,
        InQuint
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (customEase != null)
            {
                return customEase(time, duration, overshootOrAmplitude, period);
            }
            float t = duration > 0f ? Math.Min(time / duration, 1f) : 1f;
            switch (easeType)
            {
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.InOutQuart:
                    if (t < 0.5f)
                    {
                        return 8f * t * t * t * t;
                    }
                    t -= 1f;
                    return 1f - 8f * t * t * t * t;
                case Ease.InQuint:
                    return t * t * t * t * t;
                default:
                    return t;
            }
        }
    }
}
