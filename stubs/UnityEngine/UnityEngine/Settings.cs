// Stand-in for the Unity engine: QualitySettings, Display and Cursor, plain values.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;

		private static int s_Level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
	}

	public class Display
	{
		/// <summary>The one monitor: 1920 x 1080.</summary>
		public static Display main { get; } = new Display();

		public int systemWidth => 1920;
		public int systemHeight => 1080;
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	/// <summary>The cursor image is remembered, not shown.</summary>
	public static class Cursor
	{
		internal static Texture2D s_Texture;
		internal static Vector2 s_Hotspot;

		/// <summary>A null texture goes back to the system cursor.</summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			s_Texture = texture;
			s_Hotspot = hotspot;
		}
	}
}
