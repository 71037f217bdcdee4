/*
 * Converts between the nine text alignment names and the TextAlignment enum. ParseTextAlignment
 * maps an exact name to its value, and RegisterTextAlignments adds the same names under
 * TextAlignmentEnumName, so the enum and both string lists must be kept in step.
 */
using App.Cheats;
using App.Jobs;

namespace Alignments
{
    public static class AlignmentHelper
    {
        /// <summary>
        /// Each member's name is the exact string that ParseTextAlignment accepts and that
        /// RegisterTextAlignments adds.
        /// </summary>
        public enum TextAlignment { Left, Justified, Bottom, Top, TopLeft, Right, Center, MiddleJustified, MiddleLeft };

        public const string TextAlignmentEnumName = "TextAlignmentEnum";

        /// <summary>
        /// Matching is exact and case-sensitive, so "left" or " Left" falls through to the throw. A
        /// null argument also matches nothing, and the message then ends after the colon.
        /// </summary>
        public static TextAlignment ParseTextAlignment(string aa)
        {
            if (aa == "Left")
            {
                return TextAlignment.Left;
            }
            if (aa == "Justified")
            {
                return TextAlignment.Justified;
            }
            if (aa == "Bottom")
            {
                return TextAlignment.Bottom;
            }
            if (aa == "Top")
            {
                return TextAlignment.Top;
            }
            if (aa == "TopLeft")
            {
                return TextAlignment.TopLeft;
            }
            if (aa == "Right")
            {
                return TextAlignment.Right;
            }
            if (aa == "Center")
            {
                return TextAlignment.Center;
            }
            if (aa == "MiddleJustified")
            {
                return TextAlignment.MiddleJustified;
            }
            if (aa == "MiddleLeft")
            {
                return TextAlignment.MiddleLeft;
            }

            throw new NullArgumentException("wrong enum value: " + aa);
        }

        /// <summary>
        /// Adds one value per enum member, in declaration order, all under the single key
        /// TextAlignmentEnumName.
        /// </summary>
        public static void RegisterTextAlignments()
        {
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Left");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Justified");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Bottom");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Top");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "TopLeft");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Right");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "Center");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "MiddleJustified");
            GameContext.AddKeyedValue(TextAlignmentEnumName, "MiddleLeft");
        }
    }
}
