/*
 * Computes elastic easing values that swing past the target and oscillate around it, inside an
 * exponential envelope that grows or decays. The instance methods read, and may overwrite, the
 * amplitude and period fields, so an instance keeps any default it fills in on its first call. The
 * static Curve factories wrap a new instance's method in an EaseFunction, so each curve gets its
 * own state. The static Compute methods hold no state: they use change as the amplitude and a
 * fixed share of the duration as the period. The OutIn variants ease out over the first half and
 * ease in over the second, each with half the change.
 */
namespace App.Cheats
{
    using UnityEngine;

    using Effects;

    public class ElasticEasing
    {
        /// <summary>
        /// Height of the oscillation. Zero, or any value below the absolute change, is replaced by
        /// change on the next call, and the replacement stays for later calls.
        /// </summary>
        private float amplitude;
        /// <summary>
        /// Length of one oscillation, in the same unit as duration. Zero is replaced on the first
        /// call by 0.3 of that call's duration (0.45 for in-out), and that value is kept even if
        /// later calls pass another duration.
        /// </summary>
        private float period;

        public ElasticEasing(float amplitude, float period)
        {
            this.amplitude = amplitude;
            this.period = period;
        }

        /// <summary>
        /// Returns start at time zero and start+change when time equals duration exactly. In
        /// between, a sine wave scaled by 2^(10(t−1)) grows toward the end, so early values barely
        /// move and can dip below start.
        /// </summary>
        public float ComputeEaseIn(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            // Normalizes time to 0..1 in place. The formula below multiplies it back by duration,
            // so the phase is measured in the same unit as period.
            if ((time = time / duration) == 1f)
            {
                return start + change;
            }
            if (this.period == 0f)
            {
                this.period = duration * 0.3f;
            }
            float shift;
            // An unset or too small amplitude becomes change, with a quarter-period shift;
            // otherwise asin picks the shift. Either way the sine term equals −change/amplitude at
            // t=1, so the curve reaches start+change.
            if (this.amplitude == 0f || this.amplitude < Mathf.Abs(change))
            {
                this.amplitude = change;
                shift = this.period / 4f;
            }
            else
            {
                shift = this.period / 6.2831855f * Mathf.Asin(change / this.amplitude);
            }
            // Shifts t to −1..0, so the envelope 2^(10t) runs from 2^-10 up to 1. Example with
            // start 0, change 1, duration 1 and defaults, at t=0.5: envelope 0.03125, phase angle
            // 30° so sin is 0.5, result −0.015625, just below start.
            time -= 1f;
            return -(this.amplitude * Mathf.Pow(2f, 10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period)) + start;
        }

        /// <summary>
        /// Mirror of ComputeEaseIn: the envelope 2^(−10t) decays, so motion is largest early and
        /// the value overshoots, then settles around start+change.
        /// </summary>
        public float ComputeEaseOut(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            if ((time = time / duration) == 1f)
            {
                return start + change;
            }
            if (this.period == 0f)
            {
                this.period = duration * 0.3f;
            }
            float shift;
            if (this.amplitude == 0f || this.amplitude < Mathf.Abs(change))
            {
                this.amplitude = change;
                shift = this.period / 4f;
            }
            else
            {
                shift = this.period / 6.2831855f * Mathf.Asin(change / this.amplitude);
            }
            // Example with start 0, change 1, duration 1 and defaults, at t=0.5: period 0.3, shift
            // 0.075, envelope 0.03125, sin of 150° is 0.5, giving 1.015625, past the end value.
            return this.amplitude * Mathf.Pow(2f, -10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period) + change + start;
        }

        /// <summary>
        /// Time is measured in half durations, so it runs 0..2. Below 1 it follows the growing
        /// in-curve at half scale; from 1 it follows the decaying out-curve at half scale, lifted
        /// by change.
        /// </summary>
        public float ComputeEaseInOut(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            // The end test compares with 2 because time is counted in half durations.
            if ((time = time / (duration / 2f)) == 2f)
            {
                return start + change;
            }
            if (this.period == 0f)
            {
                this.period = duration * 0.45000002f;
            }
            float shift;
            if (this.amplitude == 0f || this.amplitude < Mathf.Abs(change))
            {
                this.amplitude = change;
                shift = this.period / 4f;
            }
            else
            {
                shift = this.period / 6.2831855f * Mathf.Asin(change / this.amplitude);
            }
            if (time < 1f)
            {
                time -= 1f;
                return -0.5f * (this.amplitude * Mathf.Pow(2f, 10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period)) + start;
            }
            time -= 1f;
            return this.amplitude * Mathf.Pow(2f, -10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period) * 0.5f + change + start;
        }

        /// <summary>
        /// Halves change first, so the first half eases out from start to start+change/2 and the
        /// second eases in from there to start+change. Both halves share the period and amplitude
        /// fields, so whichever half runs first sets them.
        /// </summary>
        public float ComputeEaseOutIn(float time, float duration, float start, float change)
        {
            change /= 2f;
            float shift;
            if (time < duration / 2f)
            {
                // Doubling time maps the first half of the duration onto a full ease-out over
                // duration.
                if ((time = time * 2f) == 0f)
                {
                    return start;
                }
                if ((time = time / duration) == 1f)
                {
                    return start + change;
                }
                if (this.period == 0f)
                {
                    this.period = duration * 0.3f;
                }
                if (this.amplitude == 0f || this.amplitude < Mathf.Abs(change))
                {
                    this.amplitude = change;
                    shift = this.period / 4f;
                }
                else
                {
                    shift = this.period / 6.2831855f * Mathf.Asin(change / this.amplitude);
                }
                return this.amplitude * Mathf.Pow(2f, -10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period) + change + start;
            }
            // Second half: subtracting duration after doubling restarts time at zero for the
            // ease-in, whose base is start+change, with change already halved.
            if ((time = time * 2f - duration) == 0f)
            {
                return start + change;
            }
            if ((time = time / duration) == 1f)
            {
                // change is already halved here, so start+change+change is the full end value.
                return start + change + change;
            }
            if (this.period == 0f)
            {
                this.period = duration * 0.3f;
            }
            if (this.amplitude == 0f || this.amplitude < Mathf.Abs(change))
            {
                this.amplitude = change;
                shift = this.period / 4f;
            }
            else
            {
                shift = this.period / 6.2831855f * Mathf.Asin(change / this.amplitude);
            }
            time -= 1f;
            return -(this.amplitude * Mathf.Pow(2f, 10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / this.period)) + (start + change);
        }

        /// <summary>
        /// Each factory call builds a new instance, so curves from separate calls keep separate
        /// amplitude and period state. Repeated calls through one returned delegate share that
        /// state.
        /// </summary>
        public static EaseFunction EaseInCurve(float amplitude, float period)
        {
            return new EaseFunction(new ElasticEasing(amplitude, period).ComputeEaseIn);
        }

        public static EaseFunction EaseOutCurve(float amplitude, float period)
        {
            return new EaseFunction(new ElasticEasing(amplitude, period).ComputeEaseOut);
        }

        public static EaseFunction EaseInOutCurve(float amplitude, float period)
        {
            return new EaseFunction(new ElasticEasing(amplitude, period).ComputeEaseInOut);
        }

        public static EaseFunction EaseOutInCurve(float amplitude, float period)
        {
            return new EaseFunction(new ElasticEasing(amplitude, period).ComputeEaseOutIn);
        }

        /// <summary>
        /// Stateless form with amplitude equal to change and period 0.3 of duration. The
        /// quarter-period shift makes the curve reach start+change at the end.
        /// </summary>
        public static float ComputeElasticIn(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            if ((time = time / duration) == 1f)
            {
                return start + change;
            }
            float wavePeriod = duration * 0.3f;
            float shift = wavePeriod / 4f;
            time -= 1f;
            return -(change * Mathf.Pow(2f, 10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / wavePeriod)) + start;
        }

        public static float ComputeElasticOut(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            if ((time = time / duration) == 1f)
            {
                return start + change;
            }
            float wavePeriod = duration * 0.3f;
            float shift = wavePeriod / 4f;
            return change * Mathf.Pow(2f, -10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / wavePeriod) + change + start;
        }

        /// <summary>
        /// Unlike the instance version, amplitude is always change here, and the period is 0.45 of
        /// duration.
        /// </summary>
        public static float ComputeElasticInOut(float time, float duration, float start, float change)
        {
            if (time == 0f)
            {
                return start;
            }
            if ((time = time / (duration / 2f)) == 2f)
            {
                return start + change;
            }
            float wavePeriod = duration * 0.45000002f;
            float waveAmplitude = change;
            float shift = wavePeriod / 4f;
            if (time < 1f)
            {
                time -= 1f;
                return -0.5f * (waveAmplitude * Mathf.Pow(2f, 10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / wavePeriod)) + start;
            }
            time -= 1f;
            return waveAmplitude * Mathf.Pow(2f, -10f * time) * Mathf.Sin((time * duration - shift) * 6.2831855f / wavePeriod) * 0.5f + change + start;
        }

        /// <summary>
        /// Splits into an ease-out over the first half and an ease-in over the second, each given
        /// doubled time and half the change. The second starts at start+change/2, where the first
        /// ends, so the halves meet.
        /// </summary>
        public static float ComputeElasticOutIn(float time, float duration, float start, float change)
        {
            if (time < duration / 2f)
            {
                return ComputeElasticOut(time * 2f, duration, start, change / 2f);
            }
            return ComputeElasticIn(time * 2f - duration, duration, start + change / 2f, change / 2f);
        }
    }
}
