using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Scene-placed project settings: the texture a model material without textures gets.
	/// </summary>
	public class AlbetiaPreset : MonoBehaviour
	{
		public Texture2D defaultModelTexture;

		public static AlbetiaPreset Instance
		{
			get
			{
				return InstancePool.Get<AlbetiaPreset>();
			}
		}
	}
}
