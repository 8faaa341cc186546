// Stand-in for the engine's textures, sprites, fonts and text assets: sizes and pixels are kept; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Clamp;
		public TextureWrapMode wrapModeU { get => wrapMode; set => wrapMode = value; }
		public TextureWrapMode wrapModeV { get => wrapMode; set => wrapMode = value; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize => new Vector2(w > 0 ? 1f / w : 0, h > 0 ? 1f / h : 0);
		/// <summary>
		/// Gives zero, unlike Unity, which gives the texture's handle in the graphics API.
		/// </summary>
		public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
	}

	public sealed class Texture2D : Texture
	{
		Color32[] pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; } = 1;
		public bool isReadable => true;

		// Resources.Load の空の画像
		internal Texture2D() : this(64, 64) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; format = textureFormat; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

		static Texture2D white, black;
		public static Texture2D whiteTexture => white ?? (white = Filled(Color.white, "white"));
		public static Texture2D blackTexture => black ?? (black = Filled(Color.black, "black"));
		static Texture2D Filled(Color c, string n) { var t = new Texture2D(4, 4) { name = n }; var p = new Color[16]; for (int i = 0; i < 16; i++) p[i] = c; t.SetPixels(p); return t; }

		Color32[] Pixels()
		{
			int n = Math.Max(0, w * h);
			if (pixels == null || pixels.Length != n) { pixels = new Color32[n]; for (int i = 0; i < n; i++) pixels[i] = new Color32(255, 255, 255, 255); }
			return pixels;
		}
		/// <summary>
		/// Coordinates are always clamped to the edge, whatever wrapMode is. Unity clamps or
		/// repeats according to the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { var p = Pixels(); if (p.Length == 0) return Color.clear; x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); return p[y * w + x]; }
		/// <summary>
		/// Takes the single pixel under the truncated coordinate with no blending. For example, u =
		/// 0.6 on a 4-wide texture reads x = 2. Unity blends the four nearest pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * w), (int)(v * h));
		public void SetPixel(int x, int y, Color c) { var p = Pixels(); if (x >= 0 && y >= 0 && x < w && y < h) p[y * w + x] = c; }
		public Color[] GetPixels() { var p = Pixels(); var r = new Color[p.Length]; for (int i = 0; i < p.Length; i++) r[i] = p[i]; return r; }
		public Color[] GetPixels(int x, int y, int bw, int bh) { var r = new Color[bw * bh]; for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j); return r; }
		public Color32[] GetPixels32() => (Color32[])Pixels().Clone();
		public void SetPixels(Color[] colors) { var p = Pixels(); if (colors.Length < p.Length) throw new ArgumentException("Array size must be at least width*height"); for (int i = 0; i < p.Length; i++) p[i] = colors[i]; }
		public void SetPixels(int x, int y, int bw, int bh, Color[] colors) { for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]); }
		public void SetPixels32(Color32[] colors) { var p = Pixels(); if (colors.Length < p.Length) throw new ArgumentException("Array size must be at least width*height"); Array.Copy(colors, p, p.Length); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
		public bool Resize(int width, int height, TextureFormat f, bool hasMipMap) { format = f; return Resize(width, height); }
		public void Compress(bool highQuality) { }
		/// <summary>
		/// Copies nothing, unlike Unity, which reads pixels from the active render target into the
		/// texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>
		/// Always four bytes per pixel in r, g, b, a order, whatever format says. Unity gives the
		/// bytes in the texture's own format.
		/// </summary>
		public byte[] GetRawTextureData() { var p = Pixels(); var b = new byte[p.Length * 4]; for (int i = 0; i < p.Length; i++) { b[i * 4] = p[i].r; b[i * 4 + 1] = p[i].g; b[i * 4 + 2] = p[i].b; b[i * 4 + 3] = p[i].a; } return b; }
		public void LoadRawTextureData(byte[] data) { var p = Pixels(); for (int i = 0; i < p.Length && i * 4 + 3 < data.Length; i++) p[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]); }

		// PNG/JPEG のヘッダから大きさを読む (画素は復号しない)
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		/// <summary>
		/// After a successful load every pixel reads as white, because the old pixels are dropped
		/// and the image is not decoded. Unity fills the texture with the decoded image.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (TryReadSize(data, out int iw, out int ih)) { w = iw; h = ih; pixels = null; format = TextureFormat.RGBA32; return true; }
			w = 8; h = 8; pixels = null;
			return false;
		}

		internal static bool TryReadSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return width > 0 && height > 0;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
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
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		public byte[] EncodeToPNG()
		{
			var p = Pixels();
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { var c = p[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var ihdr = new byte[13];
			Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		/// <summary>
		/// Gives PNG bytes and ignores quality, unlike Unity, which encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG() => EncodeToPNG();
		public byte[] EncodeToJPG(int quality) => EncodeToPNG();

		static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static uint[] crcTable;
		static void Chunk(Stream s, string type, byte[] data)
		{
			var hdr = new byte[8]; Be(hdr, 0, data.Length);
			for (int i = 0; i < 4; i++) hdr[4 + i] = (byte)type[i];
			s.Write(hdr, 0, 8); s.Write(data, 0, data.Length);
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ hdr[i]) & 0xFF] ^ (crc >> 8);
			foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			var cb = new byte[4]; Be(cb, 0, (int)(crc ^ 0xFFFFFFFFu)); s.Write(cb, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
		public int depth { get; set; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// No render target is made. Create and IsCreated always give true.
		/// </summary>
		public bool Create() => true;
		public void Release() { }
		public bool IsCreated() => true;
		/// <summary>
		/// Each call makes a new texture and ReleaseTemporary does nothing. Unity reuses textures
		/// from a pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
		public static RenderTexture GetTemporary(int width, int height, int depth) => new RenderTexture(width, height, depth);
		public static void ReleaseTemporary(RenderTexture t) { }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { texture = new Texture2D(); rect = new Rect(0, 0, texture.width, texture.height); pivot = rect.size / 2; pixelsPerUnit = 100; }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// Always centred at zero, whatever the pivot. In Unity the centre moves with the pivot, so
		/// a bottom-left pivot puts it at half the size.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public Vector4 border { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{ var s = Create(texture, rect, pivot, pixelsPerUnit); s.border = border; return s; }
	}
	public enum SpriteMeshType { FullRect, Tight }

	public class TextAsset : Object
	{
		byte[] data;
		internal TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public byte[] bytes => data;
		public override string ToString() => text;
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool dynamic => true;
		public int fontSize { get; set; } = 16;
		public int lineHeight => fontSize;
		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
		/// <summary>
		/// Gives an empty list, unlike Unity, which lists the fonts installed on the system.
		/// </summary>
		public static string[] GetOSInstalledFontNames() => new string[0];
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		/// <summary>
		/// True for every character, unlike Unity, which checks the font's glyphs.
		/// </summary>
		public bool HasCharacter(char c) => true;
	}
}
