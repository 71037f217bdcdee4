/*
 * Converts an integer to display text, filling a cache of the text for 1 to 100 on the first call;
 * other numbers, including 0 and negatives, fall back to ToString. With useAlternate set, only the
 * alternate table is consulted, and since it starts empty the result is again ToString, so
 * GetNumberString(7, true) gives "7".
 */
using System.Collections.Generic;

namespace Alignments
{
    public static class NumberStrings
    {
        private static Dictionary<int, string> numberStrings;
        private static Dictionary<int, string> alternateStrings = new Dictionary<int, string>();

        public static string GetNumberString(int number, bool useAlternate = false)
        {
            if (numberStrings == null)
            {
                numberStrings = new Dictionary<int, string>();
                for (int i = 1; i <= 100; i++)
                {
                    numberStrings.Add(i, i.ToString());
                }
            }
            if (alternateStrings == null)
            {
                alternateStrings = new Dictionary<int, string>();
            }
            string result = number.ToString();
            if (useAlternate && alternateStrings.ContainsKey(number))
            {
                alternateStrings.TryGetValue(number, out result);
            }
            else
            {
                if (useAlternate == false && numberStrings.ContainsKey(number))
                {
                    numberStrings.TryGetValue(number, out result);
                }
            }
            return result;
        }
    }
}
