using System.Diagnostics;
using System.IO;

namespace App.Cheats
{
	/// <summary>
	/// Path helpers that keep forward slashes, and opening a file in the system's default program.
	/// </summary>
	public static class PathUtil
	{
		public static string GetDirectoryName(string path)
		{
			return Path.GetDirectoryName(path).Replace('\\', '/');
		}

		public static string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}

		public static void OpenFile(string path)
		{
			Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
		}
	}
}
