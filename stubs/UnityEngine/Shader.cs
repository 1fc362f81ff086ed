// Stand-in for Unity's UnityEngine.Shader (engine stand-in; a named shader with no code, as nothing renders).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		/// <summary>The shader of that name (one instance per name); null for a null or empty name.</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			lock (s_Shaders)
			{
				Shader shader;
				if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					s_Shaders[name] = shader;
				}
				return shader;
			}
		}
	}
}
