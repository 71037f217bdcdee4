// Stand-in for the Unity engine: immediate-mode GUI; labels are recorded for the host, nothing is drawn.
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		/// <summary>0 means the default size.</summary>
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();

		internal int EffectiveFontSize => fontSize > 0 ? fontSize : 13;

		/// <summary>Characters times font size wide, lines times font size high.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content?.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * EffectiveFontSize, lines.Length * EffectiveFontSize);
		}
	}

	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption(float maxWidth)
		{
			MaxWidth = maxWidth;
		}

		internal float MaxWidth { get; }
	}

	public static class GUI
	{
		/// <summary>Records the label in EngineLoop.GuiLabels.</summary>
		public static void Label(Rect position, string text, GUIStyle style) => EngineLoop.AddGuiLabel(position, text);
	}

	/// <summary>Controls are laid out one under another; nothing is ever clicked (no pointer reaches IMGUI here).</summary>
	public static class GUILayout
	{
		public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(maxWidth);

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) =>
			EngineLoop.AddGuiLabel(LayoutRect(text, style, options), text);

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => value;

		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => value;

		private static Rect LayoutRect(string text, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 size = style.CalcSize(new GUIContent(text));
			foreach (GUILayoutOption o in options) size.x = Math.Min(size.x, o.MaxWidth);
			return new Rect(0f, 0f, size.x, size.y);
		}
	}
}
