using UnityEngine;

namespace CommandQueues
{
    /// <summary>
    /// Converts colour adjustments between the whole-number units of level data and spin controls
    /// (hue in degrees, saturation and lightness -100..100, alpha 0..100) and the renderer's HSBA
    /// vector (hue in turns, saturation and lightness -1..1, alpha 0..1). Each int -> float -> int
    /// round trip gives the number back.
    /// </summary>
    public static class HsbaConverter
    {
        public static float convertHue(int hue)
        {
            return hue / 360f;
        }

        public static int convertHue(float hue)
        {
            return Mathf.RoundToInt(hue * 360f);
        }

        public static float convertSaturation(int saturation)
        {
            return saturation / 100f;
        }

        public static int convertSaturation(float saturation)
        {
            return Mathf.RoundToInt(saturation * 100f);
        }

        public static float convertLightness(int lightness)
        {
            return lightness / 100f;
        }

        public static int convertLightness(float lightness)
        {
            return Mathf.RoundToInt(lightness * 100f);
        }

        public static float convertAlpha(int alpha)
        {
            return alpha / 100f;
        }

        public static int convertAlpha(float alpha)
        {
            return Mathf.RoundToInt(alpha * 100f);
        }
    }
}
