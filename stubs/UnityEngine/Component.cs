// Stand-in for Unity's UnityEngine.Component (engine stand-in: a part of a GameObject).

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return (object)m_GameObject != null ? m_GameObject.transform : null; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>(false);
		}

		// Called once when AddComponent has attached a new component (not for clones).
		internal virtual void OnAddedByEngine()
		{
		}
	}
}
