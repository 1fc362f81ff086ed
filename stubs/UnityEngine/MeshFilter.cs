// Stand-in for Unity's UnityEngine.MeshFilter (engine stand-in; holds the mesh a renderer draws).
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		/// <summary>This filter's own mesh: a shared mesh is copied on first read (as Unity does); none yet gives a new empty mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Mesh.m_InstanceOwner = this;
				}
				else if (!ReferenceEquals(m_Mesh.m_InstanceOwner, this))
				{
					Mesh copy = m_Mesh.Clone();
					copy.name = m_Mesh.name + " Instance";
					copy.m_InstanceOwner = this;
					m_Mesh = copy;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
			}
		}
	}
}
