/*
 * Cubic easing curves that move a value from start to start + change as time runs from 0 to
 * duration.
 */
namespace App.Cheats
{
    /// <summary>
    /// Cubic curves with the (time, duration, start, change) signature of the curve classes in
    /// Effects/iTween.cs.
    /// </summary>
    public static class EaseFunctions
    {
        public static float EaseIn(float time, float duration, float start, float change)
        {
            // time becomes the fraction done, so halfway gives start + change/8.
            time /= duration;
            return change * time * time * time + start;
        }

        public static float EaseOut(float time, float duration, float start, float change)
        {
            // time now runs from -1 to 0, so the curve ends at start + change with zero slope.
            time = time / duration - 1f;
            return change * (time * time * time + 1f) + start;
        }

        public static float EaseInOut(float time, float duration, float start, float change)
        {
            // time is counted in half-durations: below 1 is the first half, reaching start +
            // change/2.
            if ((time = time / (duration / 2f)) < 1f)
            {
                return change / 2f * time * time * time + start;
            }
            // The second half runs time from -1 to 0, mirroring EaseOut.
            time -= 2f;
            return change / 2f * (time * time * time + 2f) + start;
        }
    }
}
