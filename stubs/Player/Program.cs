// Stand-in for the Unity editor's play mode: what pressing Play does, then the host's commands.
// Usage, from the repository root: dotnet run --project stubs/Player [-- SCRIPT]
// Commands (one a line, from SCRIPT or standard input): frames N, click NAME, rclick NAME,
// mouse X Y, hover NAME, key KEY, hold KEY, release KEY, type TEXT, focus true|false,
// menu ITEM, screen, quit. After the last command the screen is printed once.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;

			Host.BuildStartScene();

			int status = 0;
			string line;
			while ((line = commands.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
				{
					break;
				}
				if (!Host.Execute(line, Console.Out))
				{
					status = 1;
					break;
				}
			}

			Console.Out.Write(Host.Screen());
			Console.Out.Flush();
			return status;
		}
	}
}
