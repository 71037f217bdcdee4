// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture and Sprite (pixels as data, nothing is drawn).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB32 = 5,
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>
	/// Pixels are kept bottom row first; coordinates wrap around. A texture loaded from Resources holds the placeholder
	/// image's pixels when it is a PNG; other files are not readable (GetPixel throws, as Unity
	/// does for textures without Read/Write).
	/// </summary>
	public sealed class Texture2D : Texture
	{
		private Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			if (width <= 0 || height <= 0) throw new UnityException("Failed to create texture because of invalid parameters.");
			this.width = width;
			this.height = height;
			format = textureFormat;
			m_Pixels = new Color[width * height];
		}

		/// <summary>A loaded image: readable pixels, or null when they cannot be read.</summary>
		internal Texture2D(string name, int width, int height, Color[] pixels)
		{
			this.name = name;
			this.width = width;
			this.height = height;
			format = TextureFormat.RGBA32;
			m_Pixels = pixels;
		}

		public TextureFormat format { get; }

		private int Index(int x, int y)
		{
			if (m_Pixels == null)
				throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
			// Coordinates wrap around (Unity's default wrap mode, Repeat).
			x = ((x % width) + width) % width;
			y = ((y % height) + height) % height;
			return y * width + x;
		}

		public Color GetPixel(int x, int y) => m_Pixels[Index(x, y)];

		public Color[] GetPixels()
		{
			Index(0, 0);
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			Index(0, 0);
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			Index(0, 0);
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					m_Pixels[Index(x + col, y + row)] = colors[row * blockWidth + col];
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			Index(0, 0);
			return ImageCodec.EncodePng(width, height, m_Pixels, format != TextureFormat.RGB24);
		}

		public byte[] EncodeToJPG(int quality)
		{
			Index(0, 0);
			return ImageCodec.EncodeJpg(width, height, m_Pixels, quality);
		}

		/// <summary>Takes the size and pixels of PNG data; false (texture unchanged) for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			if (!ImageCodec.TryDecodePng(data, out int w, out int h, out Color[] pixels)) return false;
			width = w;
			height = h;
			m_Pixels = pixels;
			return true;
		}

		/// <summary>Copies the active RenderTexture's pixels (it holds what was drawn: nothing, so clear).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int tx = destX + x, ty = destY + y;
					if (tx < width && ty < height) m_Pixels[Index(tx, ty)] = Color.clear;
				}
		}

		internal override void InitClone(Object original)
		{
			base.InitClone(original);
			if (m_Pixels != null) m_Pixels = (Color[])m_Pixels.Clone();
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>The render target ReadPixels reads from.</summary>
		public static RenderTexture active { get; set; }

		public void Release()
		{
		}
	}

	public sealed class Sprite : Object
	{
		internal Sprite(string name, Texture2D texture)
		{
			this.name = name;
			this.texture = texture;
		}

		public Texture2D texture { get; }
	}
}
