using UnityEngine;

namespace ni.utils.color
{
	/// <summary>
	/// HSV (all parts 0..1) to and from RGB colours.
	/// </summary>
	public static class ColorUtil
	{
		public static Color hsv2rgb(float h, float s, float v)
		{
			h = (h - Mathf.Floor(h)) * 6f;
			int sector = (int)h;
			float f = h - sector;
			float p = v * (1f - s);
			float q = v * (1f - s * f);
			float t = v * (1f - s * (1f - f));
			switch (sector)
			{
				case 0: return new Color(v, t, p, 1f);
				case 1: return new Color(q, v, p, 1f);
				case 2: return new Color(p, v, t, 1f);
				case 3: return new Color(p, q, v, 1f);
				case 4: return new Color(t, p, v, 1f);
				default: return new Color(v, p, q, 1f);
			}
		}

		/// <summary>
		/// x is the hue, y the saturation and z the value; grey gives hue 0.
		/// </summary>
		public static Vector3 rgb2hsv(Color color)
		{
			float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
			float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
			float delta = max - min;
			float h = 0f;
			if (delta > 0f)
			{
				if (max == color.r)
				{
					h = (color.g - color.b) / delta;
				}
				else if (max == color.g)
				{
					h = 2f + (color.b - color.r) / delta;
				}
				else
				{
					h = 4f + (color.r - color.g) / delta;
				}
				h /= 6f;
				if (h < 0f)
				{
					h += 1f;
				}
			}
			float s = max > 0f ? delta / max : 0f;
			return new Vector3(h, s, max);
		}
	}
}
