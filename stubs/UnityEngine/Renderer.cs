// Stand-in for Unity's UnityEngine.Renderer and MeshRenderer (engine stand-in; holds materials and gives world bounds, draws nothing).
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { Replace(0, value); }
		}

		/// <summary>This renderer's own copy of its first material, made on first read (as Unity does).</summary>
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}

		private Material Instance(int index)
		{
			if (index >= m_Materials.Length || m_Materials[index] == null)
			{
				return null;
			}
			Material m = m_Materials[index];
			if (!ReferenceEquals(m.m_InstanceOwner, this))
			{
				Material copy = new Material(m);
				copy.name = m.name + " (Instance)";
				copy.m_InstanceOwner = this;
				Replace(index, copy);
				m = copy;
			}
			return m;
		}

		// A new array each time: a cloned renderer starts out sharing this one's array.
		private void Replace(int index, Material value)
		{
			Material[] materials = new Material[System.Math.Max(m_Materials.Length, index + 1)];
			m_Materials.CopyTo(materials, 0);
			materials[index] = value;
			m_Materials = materials;
		}

		/// <summary>World-space box around the mesh of this object's MeshFilter; without one, an empty box at the position.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
				{
					return new Bounds(t.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
					world.Encapsulate(t.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
