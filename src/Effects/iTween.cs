/*
 * Provides stateless easing formulas that share the signature (time, duration, start, change). For
 * a positive duration each returns start at time 0 and start+change at time equal to duration, and
 * the class decides the shape in between: exponential, linear, quadratic, fourth power, fifth
 * power or sine. InOut variants run time in half durations, giving each half half the change.
 * OutIn variants ease out to the midpoint value start+change/2 and ease in from it.
 * EaseCurves3.Calculate is the linear curve that FloatTween falls back on.
 */
namespace Effects
{
    using UnityEngine;

    /// <summary>
    /// Exponential curves built on 2 raised to ±10 times the normalized time. The raw formulas stop
    /// 2^-10 (about 0.1%) short of an end, which the special cases cover.
    /// </summary>
    public static class EaseCurves
    {
        /// <summary>
        /// Without the zero test the start value would be off by change/1024. At half the duration
        /// the value is start plus 2^-5, about 3%, of the change.
        /// </summary>
        public static float EaseIn(float time, float duration, float start, float change)
        {
            float result;
            if (time == 0f)
            {
                result = start;
            }
            else
            {
                result = change * Mathf.Pow(2f, 10f * (time / duration - 1f)) + start;
            }
            return result;
        }

        public static float EaseOut(float time, float duration, float start, float change)
        {
            float result;
            // Without this test the value at the end would be start + change·(1 − 2^-10), about
            // 0.1% short.
            if (time == duration)
            {
                result = start + change;
            }
            else
            {
                result = change * (-Mathf.Pow(2f, -10f * time / duration) + 1f) + start;
            }
            return result;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            if (time == duration)
            {
                return start + change;
            }
            // Time rescaled to 0..2. Each half uses half the change; in the second half time−1
            // runs 0..1, so the bracket climbs from 1 toward 2 and the value reaches start+change.
            if ((time = time / (duration / 2f)) < 1f)
            {
                return change / 2f * Mathf.Pow(2f, 10f * (time - 1f)) + start;
            }
            return change / 2f * (-Mathf.Pow(2f, -10f * (time = time - 1f)) + 2f) + start;
        }

        /// <summary>
        /// The first half eases out to start+change/2 using time*2/duration; the second half eases
        /// in from there using the time since the midpoint.
        /// </summary>
        public static float EaseOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                float firstHalf;
                if (time * 2f == duration)
                {
                    firstHalf = start + change / 2f;
                }
                else
                {
                    firstHalf = change / 2f * (1f - Mathf.Pow(2f, -10f * time * 2f / duration)) + start;
                }
                return firstHalf;
            }
            float secondHalf;
            // At the exact midpoint the second half returns start+change/2 directly; the raw
            // formula would land 2^-10 of the half change above it.
            if (time * 2f - duration == 0f)
            {
                secondHalf = start + change / 2f;
            }
            else
            {
                secondHalf = change / 2f * Mathf.Pow(2f, 10f * ((time * 2f - duration) / duration - 1f)) + start + change / 2f;
            }
            return secondHalf;
        }
    }

    /// <summary>
    /// Linear: the value moves in proportion to elapsed time. Example: time 1 of 4, from 10 by 8,
    /// gives 12.
    /// </summary>
    public static class EaseCurves3
    {
        public static float Calculate(float time, float duration, float start, float change)
        {
            return change * time / duration + start;
        }
    }

    /// <summary>
    /// Quadratic curves in normalized time t = time/duration.
    /// </summary>
    public static class EaseCurves2
    {
        public static float EaseIn(float time, float duration, float start, float change)
        {
            time /= duration;
            return change * time * time + start;
        }

        public static float EaseOut(float time, float duration, float start, float change)
        {
            time /= duration;
            // Equals change·t·(2−t), so at half time 75% of the change is covered.
            return -change * time * (time - 2f) + start;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            if ((time = time / (duration / 2f)) < 1f)
            {
                return change / 2f * time * time + start;
            }
            time -= 1f;
            // After the midpoint t−1 runs 0..1, and −(t(t−2)−1) goes from 1 to 2, so the value
            // ends at start+change.
            return -change / 2f * (time * (time - 2f) - 1f) + start;
        }

        public static float EaseOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                time = time * 2f / duration;
                return -(change / 2f) * time * (time - 2f) + start;
            }
            time = (time * 2f - duration) / duration;
            return change / 2f * time * time + (start + change / 2f);
        }
    }

    /// <summary>
    /// Curves on the fourth power of normalized time.
    /// </summary>
    public static class CubicEasing
    {
        public static float EaseIn(float time, float duration, float start, float change)
        {
            time /= duration;
            return change * time * time * time * time + start;
        }

        public static float EaseOut(float time, float duration, float start, float change)
        {
            // t runs −1..0, so −(t⁴−1) climbs from 0 to 1. At half time (−0.5)⁴ = 0.0625, so
            // 93.75% of the change is covered.
            time = time / duration - 1f;
            return -change * (time * time * time * time - 1f) + start;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            if ((time = time / (duration / 2f)) < 1f)
            {
                return change / 2f * time * time * time * time + start;
            }
            // Subtracting 2 makes t run −1..0, so the bracket goes from −1 to −2 and the value
            // ends at start+change.
            time -= 2f;
            return -change / 2f * (time * time * time * time - 2f) + start;
        }

        public static float EaseOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                time = time * 2f / duration - 1f;
                return -(change / 2f) * (time * time * time * time - 1f) + start;
            }
            time = (time * 2f - duration) / duration;
            return change / 2f * time * time * time * time + (start + change / 2f);
        }
    }

    /// <summary>
    /// Curves on the fifth power of normalized time. The odd power keeps the sign of t, so the
    /// ease-out adds 1 where the fourth-power version subtracts.
    /// </summary>
    public static class QuartEasing
    {
        public static float EaseIn(float time, float duration, float start, float change)
        {
            time /= duration;
            return change * time * time * time * time * time + start;
        }

        public static float EaseOut(float time, float duration, float start, float change)
        {
            time = time / duration - 1f;
            // At half time (−0.5)⁵ = −0.03125, so 96.875% of the change is covered.
            return change * (time * time * time * time * time + 1f) + start;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            if ((time = time / (duration / 2f)) < 1f)
            {
                return change / 2f * time * time * time * time * time + start;
            }
            time -= 2f;
            return change / 2f * (time * time * time * time * time + 2f) + start;
        }

        public static float EaseOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                time = time * 2f / duration - 1f;
                return change / 2f * (time * time * time * time * time + 1f) + start;
            }
            time = (time * 2f - duration) / duration;
            return change / 2f * time * time * time * time * time + (start + change / 2f);
        }
    }

    public static class SineEasing
    {
        public static float EaseOut(float time, float duration, float start, float change)
        {
            // 1.5707964 is π/2 as a float, so time/duration maps onto a quarter wave. At halfway
            // sin(π/4) ≈ 0.707, so about 71% of the change is covered.
            return change * Mathf.Sin(time / duration * 1.5707964f) + start;
        }

        public static float EaseIn(float time, float duration, float start, float change)
        {
            // At halfway the value is start plus about 29% of the change.
            return -change * Mathf.Cos(time / duration * 1.5707964f) + change + start;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            // Half a cosine wave over the whole duration: at the midpoint cos(π/2) = 0, which
            // gives exactly half the change.
            return -change / 2f * (Mathf.Cos(3.1415927f * time / duration) - 1f) + start;
        }

        public static float EaseOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                return change / 2f * Mathf.Sin(time * 2f / duration * 1.5707964f) + start;
            }
            // At the midpoint the cosine is 1 and the value is start+change/2, matching where the
            // first half ends. At time=duration the cosine is 0 and the value is start+change.
            return -(change / 2f) * Mathf.Cos((time * 2f - duration) / duration * 1.5707964f) + change / 2f + (start + change / 2f);
        }
    }
}
