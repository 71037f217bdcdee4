// Stand-in for the Unity engine: image files: PNG decoding and encoding, JPEG encoding and size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	internal static class ImageCodec
	{
		/// <summary>A texture of the file: PNG pixels when they can be decoded, else unreadable.</summary>
		internal static Texture2D Load(string path, string name)
		{
			byte[] data = File.ReadAllBytes(path);
			if (TryDecodePng(data, out int w, out int h, out Color[] pixels)) return new Texture2D(name, w, h, pixels);
			// A PNG that TryDecodePng rejects, such as an interlaced one, gets only the size from
			// its header and no pixel data. Unity's image loading decodes interlaced PNGs.
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P') return new Texture2D(name, BigEndian(data, 16), BigEndian(data, 20), null);
			// A JPEG gets only the size from its frame header, with no pixel data passed on,
			// unlike Unity's image loading, which decodes JPEG pixels.
			if (TryJpegSize(data, out w, out h)) return new Texture2D(name, w, h, null);
			return new Texture2D(name, 1, 1, null);
		}

		private static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

		/// <summary>Non-interlaced PNG of any colour type, bit depths 1 to 8 (16 read by the high byte).</summary>
		internal static bool TryDecodePng(byte[] d, out int width, out int height, out Color[] pixels)
		{
			width = height = 0;
			pixels = null;
			if (d.Length < 33 || d[0] != 0x89 || d[1] != (byte)'P' || d[2] != (byte)'N' || d[3] != (byte)'G') return false;
			int bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, alphas = null;
			var idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= d.Length;)
			{
				int length = BigEndian(d, pos);
				string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
				int start = pos + 8;
				if (start + length > d.Length) return false;
				switch (type)
				{
					case "IHDR":
						width = BigEndian(d, start);
						height = BigEndian(d, start + 4);
						bitDepth = d[start + 8];
						colorType = d[start + 9];
						interlace = d[start + 12];
						break;
					case "PLTE":
						palette = new byte[length];
						Array.Copy(d, start, palette, 0, length);
						break;
					case "tRNS":
						alphas = new byte[length];
						Array.Copy(d, start, alphas, 0, length);
						break;
					case "IDAT":
						idat.Write(d, start, length);
						break;
				}
				pos = start + length + 4;
			}
			if (width <= 0 || height <= 0 || interlace != 0) return false;
			int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (channels == 0) return false;
			int bitsPerPixel = channels * bitDepth;
			int stride = (width * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw;
			idat.Position = 0;
			using (var z = new ZLibStream(idat, CompressionMode.Decompress))
			using (var o = new MemoryStream())
			{
				z.CopyTo(o);
				raw = o.ToArray();
			}
			if (raw.Length < height * (stride + 1)) return false;
			var prev = new byte[stride];
			var line = new byte[stride];
			pixels = new Color[width * height];
			int maxSample = (1 << Math.Min(bitDepth, 8)) - 1;
			for (int row = 0; row < height; row++)
			{
				int filter = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int add = filter switch
					{
						1 => a,
						2 => b,
						3 => (a + b) / 2,
						4 => Paeth(a, b, c),
						_ => 0
					};
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < width; x++)
				{
					float[] s = new float[channels];
					for (int ch = 0; ch < channels; ch++) s[ch] = Sample(line, (x * channels + ch), bitDepth);
					Color color;
					switch (colorType)
					{
						case 0:
							color = new Color(s[0] / maxSample, s[0] / maxSample, s[0] / maxSample, 1f);
							break;
						case 2:
							color = new Color(s[0] / maxSample, s[1] / maxSample, s[2] / maxSample, 1f);
							break;
						case 3:
							int index = (int)s[0];
							if (palette == null || index * 3 + 2 >= palette.Length) return false;
							color = new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f,
								alphas != null && index < alphas.Length ? alphas[index] / 255f : 1f);
							break;
						case 4:
							color = new Color(s[0] / maxSample, s[0] / maxSample, s[0] / maxSample, s[1] / maxSample);
							break;
						default:
							color = new Color(s[0] / maxSample, s[1] / maxSample, s[2] / maxSample, s[3] / maxSample);
							break;
					}
					pixels[(height - 1 - row) * width + x] = color;
				}
				(prev, line) = (line, prev);
			}
			return true;
		}

		/// <summary>The n-th sample of a line; a 16-bit sample is read by its high byte.</summary>
		private static float Sample(byte[] line, int n, int bitDepth)
		{
			if (bitDepth == 8) return line[n];
			if (bitDepth == 16) return line[n * 2];
			int bit = n * bitDepth;
			return (line[bit / 8] >> (8 - bitDepth - bit % 8)) & ((1 << bitDepth) - 1);
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		private static uint[] s_CrcTable;

		private static uint Crc(byte[] data, int start, int length)
		{
			if (s_CrcTable == null)
			{
				s_CrcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					s_CrcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + length; i++) crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 4];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
			Array.Copy(data, 0, chunk, 4, data.Length);
			WriteBigEndian(s, data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteBigEndian(s, (int)Crc(chunk, 0, chunk.Length));
		}

		private static void WriteBigEndian(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		private static byte ToByte(float v) => (byte)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f);

		/// <summary>An 8-bit RGBA (or RGB without alpha) PNG of pixels given bottom row first.</summary>
		internal static byte[] EncodePng(int width, int height, Color[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			var raw = new byte[height * (width * channels + 1)];
			int p = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[p++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[row * width + x];
					raw[p++] = ToByte(c.r);
					raw[p++] = ToByte(c.g);
					raw[p++] = ToByte(c.b);
					if (alpha) raw[p++] = ToByte(c.a);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			WriteBigEndian(header, width);
			WriteBigEndian(header, height);
			header.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			var compressed = new MemoryStream();
			using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static readonly int[] s_ZigZag =
		{
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63
		};

		private static readonly int[] s_LumaQuant =
		{
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99
		};

		private static readonly int[] s_ChromaQuant =
		{
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99
		};

		// The standard Huffman tables of the JPEG specification (Annex K): code counts per length, then symbols.
		private static readonly byte[] s_DcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		private static readonly byte[] s_DcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		private static readonly byte[] s_DcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		private static readonly byte[] s_AcLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		private static readonly byte[] s_AcLumaValues =
		{
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa
		};
		private static readonly byte[] s_AcChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		private static readonly byte[] s_AcChromaValues =
		{
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa
		};

		/// <summary>Code and length per symbol for a table given as counts per length and symbols.</summary>
		private static (int code, int length)[] BuildCodes(byte[] bits, byte[] values)
		{
			var table = new (int, int)[256];
			int code = 0, k = 0;
			for (int length = 1; length <= 16; length++)
			{
				for (int i = 0; i < bits[length - 1]; i++) table[values[k++]] = (code++, length);
				code <<= 1;
			}
			return table;
		}

		private sealed class BitWriter
		{
			private readonly Stream m_Out;
			private int m_Buffer;
			private int m_Count;

			internal BitWriter(Stream output)
			{
				m_Out = output;
			}

			internal void Write(int code, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					m_Buffer = (m_Buffer << 1) | ((code >> i) & 1);
					if (++m_Count == 8)
					{
						m_Out.WriteByte((byte)m_Buffer);
						if (m_Buffer == 0xFF) m_Out.WriteByte(0);
						m_Buffer = 0;
						m_Count = 0;
					}
				}
			}

			internal void Flush()
			{
				while (m_Count != 0) Write(1, 1);
			}
		}

		/// <summary>A baseline JPEG (4:4:4, the standard tables scaled for quality 1..100) of pixels given bottom row first.</summary>
		internal static byte[] EncodeJpg(int width, int height, Color[] pixels, int quality)
		{
			quality = Math.Max(1, Math.Min(100, quality));
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			var quant = new int[2][];
			for (int t = 0; t < 2; t++)
			{
				int[] sources = t == 0 ? s_LumaQuant : s_ChromaQuant;
				quant[t] = new int[64];
				for (int i = 0; i < 64; i++) quant[t][i] = Math.Max(1, Math.Min(255, (sources[i] * scale + 50) / 100));
			}
			var o = new MemoryStream();
			void Marker(int m, byte[] body)
			{
				o.WriteByte(0xFF);
				o.WriteByte((byte)m);
				o.WriteByte((byte)((body.Length + 2) >> 8));
				o.WriteByte((byte)(body.Length + 2));
				o.Write(body, 0, body.Length);
			}
			o.WriteByte(0xFF);
			o.WriteByte(0xD8);
			Marker(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			for (int t = 0; t < 2; t++)
			{
				var body = new byte[65];
				body[0] = (byte)t;
				for (int i = 0; i < 64; i++) body[1 + i] = (byte)quant[t][s_ZigZag[i]];
				Marker(0xDB, body);
			}
			Marker(0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			void Table(int cls, byte[] bits, byte[] values)
			{
				var body = new byte[1 + 16 + values.Length];
				body[0] = (byte)cls;
				Array.Copy(bits, 0, body, 1, 16);
				Array.Copy(values, 0, body, 17, values.Length);
				Marker(0xC4, body);
			}
			Table(0x00, s_DcLumaBits, s_DcValues);
			Table(0x10, s_AcLumaBits, s_AcLumaValues);
			Table(0x01, s_DcChromaBits, s_DcValues);
			Table(0x11, s_AcChromaBits, s_AcChromaValues);
			Marker(0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

			var dc = new[] { BuildCodes(s_DcLumaBits, s_DcValues), BuildCodes(s_DcChromaBits, s_DcValues) };
			var ac = new[] { BuildCodes(s_AcLumaBits, s_AcLumaValues), BuildCodes(s_AcChromaBits, s_AcChromaValues) };
			var bitsOut = new BitWriter(o);
			var previous = new int[3];
			var block = new float[64];
			var cosines = new double[64];
			for (int x = 0; x < 8; x++)
				for (int u = 0; u < 8; u++) cosines[x * 8 + u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
			for (int by = 0; by < height; by += 8)
				for (int bx = 0; bx < width; bx += 8)
					for (int comp = 0; comp < 3; comp++)
					{
						for (int y = 0; y < 8; y++)
							for (int x = 0; x < 8; x++)
							{
								int px = Math.Min(bx + x, width - 1), py = Math.Min(by + y, height - 1);
								Color c = pixels[(height - 1 - py) * width + px];
								float r = ToByte(c.r), g = ToByte(c.g), b = ToByte(c.b);
								float v = comp == 0 ? 0.299f * r + 0.587f * g + 0.114f * b
									: comp == 1 ? -0.168736f * r - 0.331264f * g + 0.5f * b + 128f
									: 0.5f * r - 0.418688f * g - 0.081312f * b + 128f;
								block[y * 8 + x] = v - 128f;
							}
						int t = comp == 0 ? 0 : 1;
						// Separable 2-D DCT-II: rows, then columns.
						var rows = new double[64];
						for (int y = 0; y < 8; y++)
							for (int u = 0; u < 8; u++)
							{
								double sum = 0;
								for (int x = 0; x < 8; x++) sum += block[y * 8 + x] * cosines[x * 8 + u];
								rows[y * 8 + u] = sum;
							}
						var coefficients = new int[64];
						for (int v = 0; v < 8; v++)
							for (int u = 0; u < 8; u++)
							{
								double sum = 0;
								for (int y = 0; y < 8; y++) sum += rows[y * 8 + u] * cosines[y * 8 + v];
								double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
								coefficients[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / quant[t][v * 8 + u]);
							}
						int diff = coefficients[0] - previous[comp];
						previous[comp] = coefficients[0];
						WriteValue(bitsOut, dc[t], 0, diff);
						int run = 0;
						for (int i = 1; i < 64; i++)
						{
							int value = coefficients[s_ZigZag[i]];
							if (value == 0)
							{
								run++;
								continue;
							}
							while (run > 15)
							{
								bitsOut.Write(ac[t][0xF0].code, ac[t][0xF0].length);
								run -= 16;
							}
							WriteValue(bitsOut, ac[t], run << 4, value);
							run = 0;
						}
						if (run > 0) bitsOut.Write(ac[t][0x00].code, ac[t][0x00].length);
					}
			bitsOut.Flush();
			o.WriteByte(0xFF);
			o.WriteByte(0xD9);
			return o.ToArray();
		}

		/// <summary>Writes the Huffman code of (prefix | size of value) and then value's bits.</summary>
		private static void WriteValue(BitWriter output, (int code, int length)[] table, int prefix, int value)
		{
			int magnitude = Math.Abs(value), size = 0;
			while (magnitude > 0)
			{
				size++;
				magnitude >>= 1;
			}
			(int code, int length) = table[prefix | size];
			output.Write(code, length);
			if (size > 0) output.Write(value > 0 ? value : value + (1 << size) - 1, size);
		}

		private static bool TryJpegSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int pos = 2; pos + 9 < d.Length;)
			{
				if (d[pos] != 0xFF) return false;
				int marker = d[pos + 1];
				int length = (d[pos + 2] << 8) | d[pos + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (d[pos + 5] << 8) | d[pos + 6];
					width = (d[pos + 7] << 8) | d[pos + 8];
					return width > 0 && height > 0;
				}
				pos += 2 + length;
			}
			return false;
		}
	}
}
