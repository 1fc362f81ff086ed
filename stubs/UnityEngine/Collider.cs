// Stand-in for Unity's UnityEngine.Collider (the base of the ray-cast shapes).
namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// A hit where the ray enters the shape (a ray starting inside does not hit it).
		internal virtual bool IntersectRay(Ray ray, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			return false;
		}
	}
}
