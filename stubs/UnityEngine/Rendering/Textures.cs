// Stand-in for UnityEngine (Unity engine): Texture, Texture2D (real pixel storage), RenderTexture, Cubemap and their enums.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }

		// Pixels from the bottom row up, as Unity stores them; empty until the texture has a size.
		internal Color[] pixels = Array.Empty<Color>();

		internal void Allocate(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return Math.Clamp(i, 0, size - 1);
			i %= size;
			return i < 0 ? i + size : i;
		}

		// Coordinates outside the texture clamp or repeat as the wrap mode says.
		internal int Index(int x, int y) => Wrap(y, height) * width + Wrap(x, width);
		internal Color Pixel(int x, int y) => pixels.Length == 0 ? default : pixels[Index(x, y)];
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mip chain flag is ignored and no mip levels exist, unlike Unity, which builds them
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Allocate(width, height);
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public Color GetPixel(int x, int y) => Pixel(x, y);
		public void SetPixel(int x, int y, Color color)
		{
			if (pixels.Length > 0) pixels[Index(x, y)] = color;
		}
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Bilinear sample at normalized coordinates, pixel centres at (i + 0.5) / size as in Unity.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
			float tx = fx - x, ty = fy - y;
			Color bottom = Color.Lerp(Pixel(x, y), Pixel(x + 1, y), tx);
			Color top = Color.Lerp(Pixel(x, y + 1), Pixel(x + 1, y + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		/// <summary>
		/// These do nothing here, while Unity uploads the changed pixels to the GPU. Readers in
		/// this stub use the stored pixels directly, so no call is needed before reading.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Copies a block of RenderTexture.active (what the last Camera.Render left there) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// With no active RenderTexture this stub copies nothing. Unity reads from the screen
			// instead.
			RenderTexture rt = RenderTexture.active;
			if (rt == null) return;
			rt.Create();
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					int dx = destX + x, dy = destY + y;
					if (sx < rt.width && sy < rt.height && dx < width && dy < height) pixels[dy * width + dx] = rt.pixels[sy * rt.width + sx];
				}
		}

		// Reads the image size from a PNG or JPEG header and keeps the encoded bytes; the pixels themselves are not decoded.
		public bool LoadImage(byte[] data)
		{
			// After a successful call the pixel array is new and holds only default colours (0, 0,
			// 0, 0), so GetPixel gives those where Unity would give the image's colours.
			if (!ImageSize(data, out int w, out int h)) return false;
			Allocate(w, h);
			encoded = (byte[])data.Clone();
			return true;
		}
		internal byte[] encoded;

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = BigEndian(d, 16, 4);
				h = BigEndian(d, 20, 4);
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF) return false;
				byte marker = d[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = BigEndian(d, i + 5, 2);
					w = BigEndian(d, i + 7, 2);
					return true;
				}
				i += 2 + BigEndian(d, i + 2, 2);
			}
			return false;
		}
		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture() { }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public bool autoGenerateMips { get; set; } = true;

		public bool IsCreated() => pixels.Length > 0 && pixels.Length == width * height;
		public bool Create()
		{
			if (!IsCreated()) Allocate(width, height);
			return true;
		}
		public void Release() => pixels = Array.Empty<Color>();

		internal void Fill(Color c)
		{
			Create();
			Array.Fill(pixels, c);
		}
	}

	public class Cubemap : Texture
	{
		public Cubemap() { }
		public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
		{
			this.width = height = width;
			format = textureFormat;
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public void Apply() { }
	}
}
