// Stand-in for Unity's UnityEngine.Texture and its enums FilterMode, TextureWrapMode, TextureFormat (engine stand-in; no GPU).
using System;
using System.Threading;

namespace UnityEngine
{
	public enum FilterMode
	{
		Bilinear = 1,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		RGB565 = 7,
	}

	public class Texture : Object
	{
		private static int s_NextNativeHandle = 0x1000;

		// The stand-in has no GPU: each texture gets its own made-up handle, as a native texture would.
		private readonly IntPtr m_NativeHandle = new IntPtr(Interlocked.Increment(ref s_NextNativeHandle));

		protected Texture()
		{
			filterMode = FilterMode.Bilinear;
			wrapMode = TextureWrapMode.Repeat;
		}

		public virtual int width { get { return 0; } set { throw new NotSupportedException("Texture.width can't be set."); } }
		public virtual int height { get { return 0; } set { throw new NotSupportedException("Texture.height can't be set."); } }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }

		public IntPtr GetNativeTexturePtr()
		{
			return m_NativeHandle;
		}
	}
}
