using System.Collections.Generic;
using System.Globalization;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace Alignments
{
    /// <summary>
    /// The font styles of Config/fontStyles: "styles" [{name, fontSize, color}], where fontSize is
    /// in pixels and color is "RRGGBB" or "RRGGBBAA" hex. Text objects look their style up by name.
    /// </summary>
    public class FontStyleConfig : ISerializable
    {
        public const float DEFAULT_FONT_SIZE = 24f;

        public class Style
        {
            public Str name;
            public float fontSize = DEFAULT_FONT_SIZE;
            public Color color = Color.white;
        }

        private readonly Dictionary<Str, Style> myStyles = new Dictionary<Str, Style>();

        /// <summary>
        /// Returns null for a style the config does not list.
        /// </summary>
        public Style getStyle(Str name)
        {
            Style style;
            myStyles.TryGetValue(name, out style);
            return style;
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myStyles.Clear();
            JsonSerializer.Array styles = serializer.getArray("styles");
            if (styles == null)
            {
                return;
            }
            for (int i = 0; i < styles.size(); i++)
            {
                JsonSerializer item = styles.getItem(i);
                Style style = new Style();
                style.name = item.getStr("name");
                style.fontSize = item.getFloat("fontSize", DEFAULT_FONT_SIZE);
                style.color = parseColor(item.getString("color", "FFFFFFFF"));
                myStyles[style.name] = style;
            }
        }

        private static Color parseColor(string hex)
        {
            float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
            return new Color(r, g, b, a);
        }
    }
}
