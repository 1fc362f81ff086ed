// Stand-in for Unity's UnityEngine.Texture2D (engine stand-in; pixels kept in memory, PNG/JPEG decoded with StbImageSharp).
using System;
using StbImageSharp;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private static Texture2D s_White;
		private static Texture2D s_Black;

		private int m_Width;
		private int m_Height;
		// Row 0 is the bottom row, as in Unity.
		private Color32[] m_Pixels;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height);
		}

		public override int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width can't be set."); } }
		public override int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height can't be set."); } }

		/// <summary>A 4x4 opaque white texture, shared.</summary>
		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null)
				{
					s_White = Filled(new Color32(255, 255, 255, 255), "UnityWhite");
				}
				return s_White;
			}
		}

		/// <summary>A 4x4 black texture, shared.</summary>
		public static Texture2D blackTexture
		{
			get
			{
				if (s_Black == null)
				{
					s_Black = Filled(new Color32(0, 0, 0, 0), "UnityBlack");
				}
				return s_Black;
			}
		}

		private static Texture2D Filled(Color32 c, string name)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			for (int i = 0; i < t.m_Pixels.Length; i++)
			{
				t.m_Pixels[i] = c;
			}
			t.name = name;
			return t;
		}

		private void Allocate(int w, int h)
		{
			m_Width = Math.Max(0, w);
			m_Height = Math.Max(0, h);
			m_Pixels = new Color32[m_Width * m_Height];
		}

		/// <summary>Replaces the contents with a decoded PNG or JPEG and takes its size; false if the data is no image.</summary>
		public bool LoadImage(byte[] data)
		{
			return LoadImage(data, false);
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null || image.Data == null || image.Width <= 0 || image.Height <= 0)
			{
				return false;
			}
			Allocate(image.Width, image.Height);
			byte[] src = image.Data;
			for (int y = 0; y < m_Height; y++)
			{
				// The decoder gives the top row first; Unity's row 0 is the bottom.
				int srcRow = (m_Height - 1 - y) * m_Width * 4;
				for (int x = 0; x < m_Width; x++)
				{
					int s = srcRow + x * 4;
					m_Pixels[y * m_Width + x] = new Color32(src[s], src[s + 1], src[s + 2], src[s + 3]);
				}
			}
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		}

		private int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return i < 0 ? 0 : (i >= size ? size - 1 : i);
			}
			int m = i % size;
			return m < 0 ? m + size : m;
		}
	}
}
