using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Hands out new materials on the project's shaders, found by name (the shaders are engine
	/// assets).
	/// </summary>
	public static class AlbetiaMaterialHelper
	{
		/// <summary>
		/// Standard (or Unlit) material, opaque or transparent; double sided ones do not cull back
		/// faces, so a plane shows from either side.
		/// </summary>
		public static Material GetStandardShader(bool transparent, bool doubleSided, bool unlit)
		{
			Material mat;

			if (unlit)
			{
				mat = new Material(Shader.Find(transparent ? "Unlit/Transparent" : "Unlit/Texture"));
			}
			else
			{
				mat = new Material(Shader.Find("Standard"));
				// render mode 3 is Standard's transparent mode, 0 its opaque one
				mat.SetFloat("_Mode", transparent ? 3.0f : 0.0f);
			}

			mat.SetFloat("_Cull", doubleSided ? 0.0f : 2.0f);
			return mat;
		}

		/// <summary>
		/// The chroma-key video material: _MainTex keyed against _MaskCol with _slope and _thresh,
		/// drawn while _Enabled is positive.
		/// </summary>
		public static Material GetChromaKeyShader()
		{
			Material mat = new Material(Shader.Find("Albetia/ChromaKey"));
			mat.SetColor("_MaskCol", Color.green);
			mat.SetFloat("_slope", 0.2f);
			mat.SetFloat("_thresh", 0.8f);
			mat.SetFloat("_Enabled", 1.0f);
			return mat;
		}
	}
}
