// Stand-in for Unity's UnityEngine.Material (engine stand-in; shader properties kept in dictionaries, nothing renders).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Shader properties sit in one dictionary per value type, and nothing renders. An unset float
	/// reads 0, an unset texture reads null and an unset texture scale reads (1, 1).
	/// </summary>
	public class Material : Object
	{
		private const string MainTex = "_MainTex";
		private const string MainColor = "_Color";

		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

		// The renderer whose instance this material is (Renderer.material copies a material it doesn't own).
		internal object m_InstanceOwner;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.m_TextureScales) m_TextureScales[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor(MainColor); }
			set { SetColor(MainColor, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(MainTex); }
			set { SetTexture(MainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(MainTex); }
			set { SetTextureScale(MainTex, value); }
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }
		// Nothing reads a texture offset back, so none is kept.
		public void SetTextureOffset(string propertyName, Vector2 value) { }
		public void SetTextureScale(string propertyName, Vector2 value) { m_TextureScales[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float v;
			return m_Floats.TryGetValue(propertyName, out v) ? v : 0f;
		}

		// An unset _Color reads white, as the standard shaders default it; other colours read clear.
		public Color GetColor(string propertyName)
		{
			Color v;
			if (m_Colors.TryGetValue(propertyName, out v))
			{
				return v;
			}
			return propertyName == MainColor ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture v;
			return m_Textures.TryGetValue(propertyName, out v) ? v : null;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_TextureScales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}
	}
}
