using System.IO;
using System.Text;

namespace App.Cheats
{
	/// <summary>
	/// A text file on disk read or written whole, UTF-8 unless an encoding is given. Writing
	/// creates the missing folders and replaces the file.
	/// </summary>
	public class TextFile
	{
		private readonly string myPath;
		private readonly Encoding myEncoding;

		public TextFile(string path) : this(path, new UTF8Encoding(false))
		{
		}

		public TextFile(string path, Encoding encoding)
		{
			myPath = path;
			myEncoding = encoding;
		}

		public bool Exists()
		{
			return File.Exists(myPath);
		}

		public string readAllContent()
		{
			return File.ReadAllText(myPath, myEncoding);
		}

		public void writeAllContent(string content)
		{
			string folder = Path.GetDirectoryName(myPath);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllText(myPath, content, myEncoding);
		}
	}
}
