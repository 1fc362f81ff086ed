using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Image bytes from a download and the texture built from them; an empty image is valid and has
	/// no texture.
	/// </summary>
	public class AlbetiaImage
	{
		private byte[] bytes;
		private Texture2D tex;

		public byte[] Bytes
		{
			set
			{
				bytes = value;
			}
		}

		/// <summary>
		/// Decodes the bytes (PNG or JPEG) into a texture.
		/// </summary>
		public void ConstructTexture()
		{
			if (bytes == null || bytes.Length == 0)
			{
				return;
			}

			tex = new Texture2D(1, 1);
			tex.LoadImage(bytes);
		}

		public Texture2D Tex
		{
			get
			{
				return tex;
			}
		}
	}
}
