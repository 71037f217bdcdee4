// Stand-in for the Unity engine: TextMesh Pro text (kept and measured, not drawn).
using System;
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Left = 513,
		Center = 514,
		Right = 516
	}

	/// <summary>
	/// Text measured as characters times font size: the widest line is that many characters of
	/// fontSize width, each line fontSize high. The text sits on the object's origin: left
	/// aligned text starts there, right aligned text ends there, centred text is centred on it,
	/// and lines are centred vertically.
	/// </summary>
	public abstract class TMP_Text : MonoBehaviour
	{
		private string m_Text = string.Empty;

		public string text
		{
			get => m_Text;
			set => m_Text = value ?? string.Empty;
		}

		public float fontSize { get; set; } = 36f;
		public Color color { get; set; } = Color.white;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public bool enableWordWrapping { get; set; } = true;

		private int LongestLine
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest;
			}
		}

		private int LineCount => m_Text.Length == 0 ? 0 : m_Text.Split('\n').Length;

		public float preferredWidth => LongestLine * fontSize;
		public float preferredHeight => LineCount * fontSize;

		/// <summary>The text's box in the object's local space.</summary>
		public Bounds bounds
		{
			get
			{
				float w = preferredWidth, h = preferredHeight;
				float centerX = alignment == TextAlignmentOptions.Left || alignment == TextAlignmentOptions.TopLeft ? w / 2f
					: alignment == TextAlignmentOptions.Right ? -w / 2f : 0f;
				return new Bounds(new Vector3(centerX, 0f, 0f), new Vector3(w, h, 0f));
			}
		}
	}

	/// <summary>3D text; like Unity's it brings the MeshRenderer it draws with.</summary>
	public class TextMeshPro : TMP_Text
	{
		internal override void OnAttached()
		{
			if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}
	}
}
