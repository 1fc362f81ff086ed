using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJMaterial
	{
		private string materialID;

		private Color diffuse;
		private Color ambient;
		private Color emissive;
		private Color specular;
		private Color reflection;

		private float shininess;
		private float opacity;

		private List<AlbetiaG3DJTexture> textures;

		public AlbetiaG3DJMaterial()
		{
			textures = new List<AlbetiaG3DJTexture> ();
		}

		public void Parse(AlbetiaJSONValue json)
		{
			materialID = json.GetNode ("id").GetString ("NULL");

			diffuse = json.GetNode ("diffuse").GetColorRGB ();
			ambient = json.GetNode ("ambient").GetColorRGB ();
			emissive = json.GetNode ("emissive").GetColorRGB ();
			specular = json.GetNode ("specular").GetColorRGB ();
			reflection = json.GetNode ("reflection").GetColorRGB ();

			shininess = json.GetNode ("shininess").GetFloat (0.0f);
			// A missing opacity counts as fully opaque.
			opacity = json.GetNode ("opacity").GetFloat (1.0f);

			// transparency only supported when opacity is not full or empty
			// this is a workaround for a rendering bug with certain materials
			// if we know it is fully transparent/opaque, then we will change
			// the shader accordingly so that we can fix that rendering bug
			if (opacity >= 0.99f || opacity <= 0.01f) {
				opacity = 1.0f;
			}

			// Get Textures
			int count = json.GetNode ("textures").Count ();
			for (int i = 0; i < count; ++i) {
				AlbetiaG3DJTexture texture = new AlbetiaG3DJTexture ();
				texture.Parse (json.GetNode ("textures").GetNode (i));

				textures.Add (texture);
			}
		}

		public string ID {
			get {
				return materialID;
			}
		}

		public Color Diffuse {
			get {
				return diffuse;
			}
		}

		public Color Ambient {
			get {
				return ambient;
			}
		}

		public Color Emissive {
			get {
				return emissive;
			}
		}

		public Color Specular {
			get {
				return specular;
			}
		}

		public Color Reflection {
			get {
				return reflection;
			}
		}

		public float Shininess {
			get {
				return shininess;
			}
		}

		public float Opacity {
			get {
				return opacity;
			}
		}

		public int TextureCount {
			get {
				return textures.Count;
			}
		}

		public List<AlbetiaG3DJTexture> Textures {
			get {
				return textures;
			}
		}

        /// <summary>
        /// Builds a new Material on every call. Only DIFFUSE and BUMP textures are applied, and a
        /// later texture of the same type replaces an earlier one.
        /// </summary>
        public Material GenerateMaterial ()
		{
			Material mat;

			// just a helpful backend script that determines what type of shader to be
			// used (Standard / Unlit, Opaque/ Transparent)
			if (opacity >= 0.99f || opacity <= 0.01f) {
                mat = AlbetiaMaterialHelper.GetStandardShader(false, false, CMSApplication.Instance.forceUnlit);
			} else {
                mat = AlbetiaMaterialHelper.GetStandardShader (true, false, CMSApplication.Instance.forceUnlit);
			}

			if (textures.Count > 0) {
				foreach (var texture in textures) {
					if (texture.Type == AlbetiaG3DJTexture.TextureType.DIFFUSE) {
						mat.mainTexture = texture.Image;
					}

					if (texture.Type == AlbetiaG3DJTexture.TextureType.BUMP) {
						mat.SetTexture ("_BumpMap", texture.Image);
					}
				}
			}
			// The diffuse colour is applied after the textures and uses opacity as its alpha,
			// which tints the main texture.
			mat.color = new Color (diffuse.r, diffuse.g, diffuse.b, opacity);

            // The default texture only goes on materials that list no textures at all.
            if (AlbetiaPreset.Instance.defaultModelTexture != null && textures.Count == 0) {
                mat.mainTexture = AlbetiaPreset.Instance.defaultModelTexture;
				mat.mainTextureScale = new Vector2 (1.0f, 1.0f);
			}

			return mat;
		}
	}
}
