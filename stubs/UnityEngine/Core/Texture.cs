// Stand-in for UnityEngine.Texture and Texture2D: a pixel array with PNG/JPEG header reading, PNG decode (8-bit) and PNG encode.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public partial class Texture : Object
	{
		internal int mWidth, mHeight;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed partial class Texture2D : Texture
	{
		Color32[] mPixels;
		internal byte[] mEncoded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The mipmap and linear arguments are ignored in this stub, so the texture never has mip
		/// levels, whereas Unity creates a mip chain when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.format = format;
			Allocate(width, height);
			Fill(new Color32(205, 205, 205, 205));
		}

		public TextureFormat format { get; private set; }

		void Allocate(int w, int h) { mWidth = Math.Max(0, w); mHeight = Math.Max(0, h); mPixels = new Color32[mWidth * mHeight]; }
		void Fill(Color32 c) { for (int i = 0; i < mPixels.Length; i++) mPixels[i] = c; }

		static Texture2D sWhite;
		public static Texture2D whiteTexture { get { if (sWhite == null) { sWhite = new Texture2D(4, 4); sWhite.Fill(new Color32(255, 255, 255, 255)); } return sWhite; } }

		int Index(int x, int y)
		{
			x = wrapMode == TextureWrapMode.Repeat ? ((x % mWidth) + mWidth) % mWidth : Mathf.Clamp(x, 0, mWidth - 1);
			y = wrapMode == TextureWrapMode.Repeat ? ((y % mHeight) + mHeight) % mHeight : Mathf.Clamp(y, 0, mHeight - 1);
			return y * mWidth + x;
		}

		public Color GetPixel(int x, int y) { return mPixels.Length == 0 ? new Color() : (Color)mPixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = color; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = mPixels[(y + j) * mWidth + x + i];
			return r;
		}
		public Color32[] GetPixels32() { return (Color32[])mPixels.Clone(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length < mPixels.Length) throw new UnityException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available in the source array.");
			Array.Copy(colors, mPixels, mPixels.Length);
		}

		/// <summary>
		/// Apply does nothing in this stub because the pixels exist only in the managed array,
		/// whereas Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		/// <summary>
		/// makeNoLongerReadable is ignored, so the pixels stay readable afterwards, unlike Unity,
		/// which drops the CPU copy when it is true.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }


		// Nothing is rendered in the stand-in, so the read region becomes transparent black.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, new Color(0, 0, 0, 0));
		}

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		/// <summary>
		/// markNonReadable is ignored here, so the pixels stay readable, unlike Unity, which frees
		/// the CPU copy after upload when it is true.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (data == null) return false;
			if (TryPngSize(data, out w, out h))
			{
				Allocate(w, h);
				mEncoded = data;
				if (!TryDecodePng(data)) Fill(new Color32(205, 205, 205, 255));
				return true;
			}
			if (TryJpegSize(data, out w, out h))
			{
				// JPEG data only sets the size in this stub and leaves the pixels gray, whereas
				// Unity decodes the JPEG image into the texture.
				Allocate(w, h);
				mEncoded = data;
				Fill(new Color32(205, 205, 205, 255));
				return true;
			}
			Allocate(8, 8);
			Fill(new Color32(255, 0, 255, 255));
			return false;
		}

		internal static bool TryPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
			w = BigEndian(d, 16); h = BigEndian(d, 20);
			return w > 0 && h > 0;
		}

		internal static bool TryJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				byte m = d[i + 1];
				if (m == 0xFF) { i++; continue; }
				if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
				int len = (d[i + 2] << 8) | d[i + 3];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}

		static int BigEndian(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

		bool TryDecodePng(byte[] d)
		{
			int depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, trns = null;
			MemoryStream idat = new MemoryStream();
			int o = 8;
			while (o + 8 <= d.Length)
			{
				int len = BigEndian(d, o);
				string type = System.Text.Encoding.ASCII.GetString(d, o + 4, 4);
				if (len < 0 || o + 12 + len > d.Length) return false;
				if (type == "IHDR") { depth = d[o + 16]; colorType = d[o + 17]; interlace = d[o + 20]; }
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(d, o + 8, palette, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(d, o + 8, trns, 0, len); }
				else if (type == "IDAT") idat.Write(d, o + 8, len);
				else if (type == "IEND") break;
				o += 12 + len;
			}
			if (depth != 8 || interlace != 0) return false;
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0) return false;
			int stride = mWidth * channels;
			byte[] raw = new byte[(stride + 1) * mHeight];
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				{
					int read = 0, n;
					while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
					if (read < raw.Length) return false;
				}
			}
			catch (InvalidDataException) { return false; }
			byte[] prev = new byte[stride], cur = new byte[stride];
			for (int row = 0; row < mHeight; row++)
			{
				int filter = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p;
					switch (filter)
					{
						case 1: p = a; break;
						case 2: p = b; break;
						case 3: p = (a + b) / 2; break;
						case 4: { int pp = a + b - c, pa = Math.Abs(pp - a), pb = Math.Abs(pp - b), pc = Math.Abs(pp - c); p = (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c); break; }
						default: p = 0; break;
					}
					cur[i] = (byte)(cur[i] + p);
				}
				int dstRow = mHeight - 1 - row;
				for (int x = 0; x < mWidth; x++)
				{
					int s = x * channels;
					Color32 px;
					switch (colorType)
					{
						case 0: px = new Color32(cur[s], cur[s], cur[s], 255); break;
						case 2: px = new Color32(cur[s], cur[s + 1], cur[s + 2], 255); break;
						case 3:
							{
								int k = cur[s];
								if (palette == null || k * 3 + 2 >= palette.Length) return false;
								px = new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], trns != null && k < trns.Length ? trns[k] : (byte)255);
								break;
							}
						case 4: px = new Color32(cur[s], cur[s], cur[s], cur[s + 1]); break;
						default: px = new Color32(cur[s], cur[s + 1], cur[s + 2], cur[s + 3]); break;
					}
					mPixels[dstRow * mWidth + x] = px;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutBigEndian(ihdr, 0, mWidth); PutBigEndian(ihdr, 4, mHeight);
			ihdr[8] = 8; ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			for (int row = mHeight - 1; row >= 0; row--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[row * mWidth + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream comp = new MemoryStream();
			using (ZLibStream z = new ZLibStream(comp, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			WriteChunk(png, "IDAT", comp.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutBigEndian(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] c = new byte[4];
			PutBigEndian(c, 0, (int)crc);
			s.Write(c, 0, 4);
		}

		static uint[] sCrcTable;
		static uint Crc(uint crc, byte[] d, int o, int n)
		{
			if (sCrcTable == null)
			{
				uint[] t = new uint[256];
				for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
				sCrcTable = t;
			}
			for (int i = 0; i < n; i++) crc = sCrcTable[(crc ^ d[o + i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
