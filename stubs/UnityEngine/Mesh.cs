// Stand-in for Unity's UnityEngine.Mesh and MeshTopology (engine stand-in; vertex data kept in memory, nothing renders).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Arrays are cloned on every get and set. Index arrays must hold a multiple of 3, 4, 2 or 1
	/// indices (triangles, quads, lines, any other topology), all within the vertex count; any
	/// failure logs an error and leaves the submesh unchanged. A channel whose length is neither
	/// zero nor the vertex count is logged and replaced by an empty array. When normals are
	/// recalculated, each quad is split into two triangles and all other topologies are ignored.
	/// </summary>
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		Points = 5,
	}

	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector2[] m_UV = new Vector2[0];
		private Vector2[] m_UV2 = new Vector2[0];
		private readonly List<int[]> m_Indices = new List<int[]>();
		private readonly List<MeshTopology> m_Topologies = new List<MeshTopology>();
		private Bounds m_Bounds;

		// The MeshFilter whose instance this mesh is (MeshFilter.mesh copies a mesh it doesn't own).
		internal object m_InstanceOwner;

		public Mesh()
		{
		}

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Channel(value, "normals"); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Channel(value, "uv"); } }
		public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = Channel(value, "uv2"); } }

		public int vertexCount { get { return m_Vertices.Length; } }

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public int subMeshCount
		{
			get { return m_Indices.Count; }
			set
			{
				if (value < 0)
				{
					Debug.LogError("Mesh.subMeshCount can't be negative.");
					return;
				}
				while (m_Indices.Count > value)
				{
					m_Indices.RemoveAt(m_Indices.Count - 1);
					m_Topologies.RemoveAt(m_Topologies.Count - 1);
				}
				while (m_Indices.Count < value)
				{
					m_Indices.Add(new int[0]);
					m_Topologies.Add(MeshTopology.Triangles);
				}
			}
		}

		/// <summary>All triangle indices of the triangle submeshes; setting makes one triangle submesh.</summary>
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int i = 0; i < m_Indices.Count; i++)
				{
					if (m_Topologies[i] == MeshTopology.Triangles)
					{
						all.AddRange(m_Indices[i]);
					}
				}
				return all.ToArray();
			}
			set
			{
				if (!Valid(value, MeshTopology.Triangles))
				{
					return;
				}
				subMeshCount = 1;
				m_Indices[0] = Copy(value);
				m_Topologies[0] = MeshTopology.Triangles;
				RecalculateBounds();
			}
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			SetIndices(indices, topology, submesh, true);
		}

		/// <summary>Sets a submesh's indices; the submesh count grows by one when submesh equals it.</summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			if (submesh < 0 || submesh > m_Indices.Count)
			{
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			if (!Valid(indices, topology))
			{
				return;
			}
			if (submesh == m_Indices.Count)
			{
				subMeshCount = submesh + 1;
			}
			m_Indices[submesh] = Copy(indices);
			m_Topologies[submesh] = topology;
			if (calculateBounds)
			{
				RecalculateBounds();
			}
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				min = Vector3.Min(min, m_Vertices[i]);
				max = Vector3.Max(max, m_Vertices[i]);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			m_Bounds = b;
		}

		/// <summary>Each vertex's normal is the area-weighted mean of its faces' normals (triangles and quads).</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int s = 0; s < m_Indices.Count; s++)
			{
				int[] idx = m_Indices[s];
				if (m_Topologies[s] == MeshTopology.Triangles)
				{
					for (int i = 0; i + 2 < idx.Length; i += 3)
					{
						AddFace(n, idx[i], idx[i + 1], idx[i + 2]);
					}
				}
				else if (m_Topologies[s] == MeshTopology.Quads)
				{
					for (int i = 0; i + 3 < idx.Length; i += 4)
					{
						AddFace(n, idx[i], idx[i + 1], idx[i + 2]);
						AddFace(n, idx[i], idx[i + 2], idx[i + 3]);
					}
				}
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			m_Normals = n;
		}

		private void AddFace(Vector3[] n, int a, int b, int c)
		{
			// Unity's winding is clockwise for a front face in its left-handed space.
			Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
			n[a] += face;
			n[b] += face;
			n[c] += face;
		}

		internal Mesh Clone()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.m_Vertices = Copy(m_Vertices);
			copy.m_Normals = Copy(m_Normals);
			copy.m_UV = Copy(m_UV);
			copy.m_UV2 = Copy(m_UV2);
			for (int i = 0; i < m_Indices.Count; i++)
			{
				copy.m_Indices.Add(Copy(m_Indices[i]));
				copy.m_Topologies.Add(m_Topologies[i]);
			}
			copy.m_Bounds = m_Bounds;
			return copy;
		}

		private bool Valid(int[] indices, MeshTopology topology)
		{
			if (indices == null)
			{
				Debug.LogError("Failed setting triangles. The indices array is null.");
				return false;
			}
			int per = topology == MeshTopology.Triangles ? 3 : topology == MeshTopology.Quads ? 4 : topology == MeshTopology.Lines ? 2 : 1;
			if (indices.Length % per != 0)
			{
				Debug.LogError("Failed setting triangles. The number of supplied indices must be a multiple of " + per + ".");
				return false;
			}
			foreach (int i in indices)
			{
				if (i < 0 || i >= m_Vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + m_Vertices.Length);
					return false;
				}
			}
			return true;
		}

		private T[] Channel<T>(T[] value, string channel)
		{
			if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return new T[0];
			}
			return Copy(value);
		}

		private static T[] Copy<T>(T[] value)
		{
			return value == null ? new T[0] : (T[])value.Clone();
		}
	}
}
