// Stand-in for the Unity engine: Resources, assets read from Assets/Resources under the working directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes => (byte[])m_Bytes.Clone();

		/// <summary>The bytes as UTF-8 (a byte order mark is dropped).</summary>
		public string text => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF');

		public override string ToString() => text;
	}

	/// <summary>
	/// Resources.Load("a/b") reads Assets/Resources/a/b.&lt;ext&gt; (names matched ignoring case, as
	/// Unity does). Text files (.txt .json .xml .bytes ...) load as TextAsset. The repository holds
	/// blank placeholders for art and sound: an image loads as Texture2D or Sprite with the
	/// placeholder's pixels, a .prefab as a GameObject whose root holds the engine components the
	/// file names one a line (e.g. ParticleSystem), .mat as Material, a sound as AudioClip. A path
	/// with no file of the asked type gives null. Loaded assets are cached until UnloadAsset.
	/// </summary>
	public static class Resources
	{
		private static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff" };
		private static readonly string[] s_SoundExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		private static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
		private static readonly Dictionary<string, Texture2D> s_Images = new Dictionary<string, Texture2D>();

		private static string Root => Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path.Replace('\\', '/').Trim('/');
			if (s_Cache.TryGetValue((key.ToLowerInvariant(), systemTypeInstance), out Object cached) && cached != null) return cached;
			foreach (string file in FilesFor(key))
			{
				Object asset = Create(file, systemTypeInstance);
				if (asset == null) continue;
				s_Cache[(key.ToLowerInvariant(), systemTypeInstance)] = asset;
				return asset;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

		/// <summary>The asset at path, or every asset of the type in the folder at path and below.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string key = path.Replace('\\', '/').Trim('/');
			var result = new List<Object>();
			string dir = Resolve(key);
			if (dir != null && Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
					string assetPath = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					Object asset = Load(assetPath, systemTypeInstance);
					if (asset != null && !result.Contains(asset)) result.Add(asset);
				}
			}
			else
			{
				Object asset = Load(key, systemTypeInstance);
				if (asset != null) result.Add(asset);
			}
			return result.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var entry in s_Cache.Where(e => ReferenceEquals(e.Value, assetToUnload)).ToList()) s_Cache.Remove(entry.Key);
		}

		/// <summary>Nothing loaded is tracked as unused: the cache stays; the operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>The files named path plus any extension, matched ignoring case.</summary>
		private static IEnumerable<string> FilesFor(string path)
		{
			int slash = path.LastIndexOf('/');
			string dir = Resolve(slash < 0 ? string.Empty : path.Substring(0, slash));
			if (dir == null || !Directory.Exists(dir)) yield break;
			string fileName = path.Substring(slash + 1);
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
				if (string.Equals(Path.GetFileNameWithoutExtension(file), fileName, StringComparison.OrdinalIgnoreCase)) yield return file;
		}

		/// <summary>The folder or file under Assets/Resources for a path, each part matched ignoring case.</summary>
		private static string Resolve(string path)
		{
			string current = Root;
			if (!Directory.Exists(current)) return null;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				string exact = Path.Combine(current, part);
				if (Directory.Exists(exact) || File.Exists(exact))
				{
					current = exact;
					continue;
				}
				if (!Directory.Exists(current)) return null;
				string match = Directory.GetFileSystemEntries(current)
					.FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
				if (match == null) return null;
				current = match;
			}
			return current;
		}

		/// <summary>The asset of the asked type the file makes, or null when the file is not of that type.</summary>
		private static Object Create(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (s_TextExtensions.Contains(ext))
				return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(name, File.ReadAllBytes(file)) : null;
			if (s_ImageExtensions.Contains(ext))
			{
				if (!type.IsAssignableFrom(typeof(Texture2D)) && type != typeof(Sprite)) return null;
				if (!s_Images.TryGetValue(file, out Texture2D texture) || texture == null) s_Images[file] = texture = ImageCodec.Load(file, name);
				return type == typeof(Sprite) ? new Sprite(name, texture) : texture;
			}
			if (s_SoundExtensions.Contains(ext))
				return type.IsAssignableFrom(typeof(AudioClip)) ? AudioClip.Load(file, name) : null;
			if (ext == ".mat")
				return type.IsAssignableFrom(typeof(Material)) ? new Material(Shader.Find("Standard")) { name = name } : null;
			if (ext == ".prefab")
				return type.IsAssignableFrom(typeof(GameObject)) ? LoadPrefab(file, name) : null;
			return null;
		}

		/// <summary>A prefab asset: a GameObject in no scene with the engine components its file names.</summary>
		private static GameObject LoadPrefab(string file, string name)
		{
			var go = new GameObject(name, true);
			foreach (string line in File.ReadAllLines(file))
			{
				string typeName = line.Trim().TrimEnd(':');
				if (typeName.Length == 0) continue;
				Type t = typeof(Component).Assembly.GetType("UnityEngine." + typeName);
				if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && go.GetComponent(t) == null) go.AddComponent(t);
			}
			return go;
		}
	}
}
