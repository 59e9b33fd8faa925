// Stand-in for UnityEngine.Texture2D: an RGBA pixel buffer (row 0 at the bottom, as in Unity); PNG/JPEG via StbImageSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>
	/// Pixels live only in a managed Color array read and written on the CPU, where Unity keeps a
	/// GPU copy that Apply uploads.
	/// </summary>
	public sealed class Texture2D : Texture
	{
		int m_width, m_height;
		Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		public override int width => m_width;
		public override int height => m_height;

		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			m_width = img.Width;
			m_height = img.Height;
			m_pixels = new Color[m_width * m_height];
			for (int y = 0; y < m_height; y++)
				for (int x = 0; x < m_width; x++)
				{
					int i = ((m_height - 1 - y) * m_width + x) * 4;
					m_pixels[y * m_width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			return true;
		}

		public byte[] EncodeToJPG(int quality)
		{
			byte[] data = new byte[m_width * m_height * 4];
			for (int y = 0; y < m_height; y++)
				for (int x = 0; x < m_width; x++)
				{
					Color c = m_pixels[y * m_width + x];
					int i = ((m_height - 1 - y) * m_width + x) * 4;
					data[i] = byte8(c.r);
					data[i + 1] = byte8(c.g);
					data[i + 2] = byte8(c.b);
					data[i + 3] = byte8(c.a);
				}
			MemoryStream s = new MemoryStream();
			new ImageWriter().WriteJpg(data, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality);
			return s.ToArray();
		}

		static byte byte8(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);

		public Color GetPixel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Mathf.Clamp(x, 0, m_width - 1);
				y = Mathf.Clamp(y, 0, m_height - 1);
			}
			else
			{
				x = (x % m_width + m_width) % m_width;
				y = (y % m_height + m_height) % m_height;
			}
			return m_pixels[y * m_width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
			int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
			float tx = fx - x, ty = fy - y;
			Color a = lerp(GetPixel(x, y), GetPixel(x + 1, y), tx);
			Color b = lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx);
			return lerp(a, b, ty);
		}

		static Color lerp(Color a, Color b, float t) =>
			new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(m_pixels, (y + j) * m_width + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}

		/// <summary>
		/// Both Apply overloads are empty: nothing is uploaded, and updateMipmaps is ignored
		/// because no mipmaps exist.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}
}
