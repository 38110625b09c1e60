// Stand-in for DOTween (DG.Tweening): only what this project calls.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero, INTERNAL_Custom
    }

    /// <summary>Penner easing equations on normalized time (0..1), with DOTween's defaults
    /// (overshoot/amplitude 1.70158, elastic period 0.3, or 0.45 for InOut).</summary>
    internal static class EaseCurves
    {
        /// <summary>
        /// These are fixed in this stub, whereas real DOTween lets each tween pass its own
        /// overshoot, amplitude and period through SetEase.
        /// </summary>
        private const float Overshoot = 1.70158f;
        private const float TwoPi = (float)(Math.PI * 2);
        private const float HalfPi = (float)(Math.PI / 2);

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f + Pow(t - 1f, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * Pow(t - 1f, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(t - 1f, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f + Pow(t - 1f, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f + 16f * Pow(t - 1f, 5);
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * MathF.Pow(2f, 20f * t - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - MathF.Sqrt(1f - 4f * t * t)) : 0.5f * (MathF.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return -Wave(t - 1f, 10f, 0.3f);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return Wave(t, -10f, 0.3f) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? -0.5f * Wave(2f * t - 1f, 10f, 0.45f) : 0.5f * Wave(2f * t - 1f, -10f, 0.45f) + 1f;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    float u = 2f * t;
                    if (u < 1f) return 0.5f * u * u * ((s + 1f) * u - s);
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                case Ease.INTERNAL_Zero: return 1f;
                case Ease.Linear:
                // The Flash eases and INTERNAL_Custom run linear in this stub. Real DOTween
                // flashes for the Flash eases and, for INTERNAL_Custom, follows the tween's custom
                // curve or function.
                case Ease.Flash:
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash:
                case Ease.INTERNAL_Custom:
                    return t;
                default: // OutQuad, also for Unset
                    return t * (2f - t);
            }
        }

        private static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= x;
            return r;
        }

        // Elastic term with amplitude 1.70158: a * 2^(k*u) * sin((u - s) * 2pi / period).
        private static float Wave(float u, float k, float period)
        {
            float s = period / TwoPi * MathF.Asin(1f / Overshoot);
            return Overshoot * MathF.Pow(2f, k * u) * MathF.Sin((u - s) * TwoPi / period);
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            if (t < 1f / 2.75f) return n * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return n * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return n * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return n * t * t + 0.984375f;
        }
    }
}
