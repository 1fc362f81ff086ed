// Stand-in for Unity's UnityEngine.RaycastHit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal float m_Distance;
		internal Collider m_Collider;

		public float distance
		{
			get { return m_Distance; }
		}

		public Transform transform
		{
			// This returns the collider's own transform, whereas Unity returns the transform of
			// the collider's attached Rigidbody when there is one.
			get { return m_Collider != null ? m_Collider.transform : null; }
		}
	}
}
