/*
 * Describes one texture referenced by a material. Parse fills its ID, file name, type and UV
 * values from JSON, and FetchWWWTexture downloads the image asynchronously through
 * AlbetiaHTTPManager. Image stays null until the response arrives, so callers poll IsFetchDone
 * before using it.
 */
using BestHTTP;

using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJTexture
	{
		public enum TextureType
		{
			AMBIENT,
			BUMP,
			DIFFUSE,
			EMISSIVE,
			NONE,
			NORMAL,
			REFLECTION,
			SHININESS,
			SPECULAR,
			TRANSPARENCY
		}

		private string textureID;

		private string fileName;

		private TextureType type;

		private Vector2 uvTranslation;

		private Vector2 uvScaling;

		private Texture2D img;

        private bool isFetching = false;

        public AlbetiaG3DJTexture()
		{
			type = TextureType.NONE;
		}

		public void Parse(AlbetiaJSONValue json)
		{
			textureID = json.GetNode ("id").GetString ("NULL");
			fileName = json.GetNode ("filename").GetString ("NULL");

			string type_string = json.GetNode ("type").GetString ("NULL");

			// Type strings must match an enum name exactly, in upper case; any other value leaves
			// the type at NONE from the constructor.
			if (type_string == TextureType.AMBIENT.ToString()) {
				type = TextureType.AMBIENT;
			}else if (type_string == TextureType.BUMP.ToString()) {
				type = TextureType.BUMP;
			} else if (type_string == TextureType.DIFFUSE.ToString()) {
				type = TextureType.DIFFUSE;
			} else if (type_string == TextureType.EMISSIVE.ToString()) {
				type = TextureType.EMISSIVE;
			} else if (type_string == TextureType.NONE.ToString()) {
				type = TextureType.NONE;
			} else if (type_string == TextureType.NORMAL.ToString()) {
				type = TextureType.NORMAL;
			} else if (type_string == TextureType.REFLECTION.ToString()) {
				type = TextureType.REFLECTION;
			} else if (type_string == TextureType.SHININESS.ToString()) {
				type = TextureType.SHININESS;
			} else if (type_string == TextureType.SPECULAR.ToString()) {
				type = TextureType.SPECULAR;
			} else if (type_string == TextureType.TRANSPARENCY.ToString()) {
				type = TextureType.TRANSPARENCY;
			}

			uvTranslation = json.GetNode ("uvTranslation").GetVector2 ();
			uvScaling = json.GetNode ("uvScaling").GetVector2 ();
		}

		public string ID {
			get {
				return textureID;
			}
		}

		public string FileName {
			get {
				return fileName;
			}
		}

		public TextureType Type {
			get {
				return type;
			}
		}

		public Vector2 UVTranslation {
			get {
				return uvTranslation;
			}
		}

		public Vector2 UVScaling {
			get {
				return uvScaling;
			}
		}

		public Texture2D Image {
			get {
				return img;
			}
		}

        public void FetchWWWTexture (string relPath)
		{
            isFetching = true;

            AlbetiaHTTPManager.Instance.Request (new AlbetiaURL (relPath + WWW.EscapeURL (fileName).Replace ("+", "%20")), (HTTPResponse res, AlbetiaHTTPManager.RequestState stat) => {
                img = res.DataAsTexture2D;
                isFetching = false;
                },
                (float prog) => {
                }, true);
        }

        /// <summary>
        /// Also true before any fetch has started, so this flag alone does not mean Image is set.
        /// </summary>
        public bool IsFetchDone
        {
            get
            {
                return !isFetching;
            }
        }
	}
}
