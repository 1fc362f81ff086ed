/*
 * Turns one interleaved vertex buffer and its indexed parts into Unity meshes. Parse walks the
 * attribute list and builds one offset and width record for each known attribute, along with a
 * running stride, then copies the float array and parses each part. GenerateMeshByID finds a part,
 * has each record pull its values out of the shared array, and expands the part's indices into
 * unshared triangle vertices spread across as many meshes as needed. Parse must run first, since
 * the stride, the records and the array all come from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJMesh
	{
		/// <summary>
		/// Flat interleaved vertex data: each vertex takes stride consecutive floats, laid out in
		/// the order the attributes were listed.
		/// </summary>
		private float[] vertices;
		private List<AlbetiaG3DJMeshPart> parts;
		private List<AlbetiaG3DJInterleavedData> interleaved;
		/// <summary>
		/// Width of one vertex in floats; it starts at 0 and grows by each recognized attribute's
		/// width as Parse walks the list.
		/// </summary>
		private int stride = 0;

		public float[] Vertices
		{
			get
			{
				return vertices;
			}
		}

		public List<AlbetiaG3DJMeshPart> Parts
		{
			get
			{
				return parts;
			}
		}

		public AlbetiaG3DJMesh()
		{
			parts = new List<AlbetiaG3DJMeshPart>();
			interleaved = new List<AlbetiaG3DJInterleavedData>();
		}

		public void Parse(AlbetiaJSONValue json)
		{
			int attributeCount = json.GetNode("attributes").Count();

			for (int i = 0; i < attributeCount; i++)
			{
				string attribute = json.GetNode("attributes").GetNode(i).GetString();

				// Each record's offset is the stride before its own width is added, so POSITION,
				// NORMAL, TEXCOORD0 give offsets 0, 3 and 6 and a final stride of 8; unrecognized
				// names add neither a record nor width.
				if (attribute.CompareTo(AlbetiaG3DJInterleavedData.DataAttributes.POSITION.ToString()) == 0)
				{
					AlbetiaG3DJInterleavedData i_data = new AlbetiaG3DJInterleavedData(stride, 3, AlbetiaG3DJInterleavedData.DataAttributes.POSITION);
					this.stride += 3;
					interleaved.Add(i_data);
				}
				else if (attribute.CompareTo(AlbetiaG3DJInterleavedData.DataAttributes.NORMAL.ToString()) == 0)
				{
					AlbetiaG3DJInterleavedData i_data = new AlbetiaG3DJInterleavedData(stride, 3, AlbetiaG3DJInterleavedData.DataAttributes.NORMAL);
					this.stride += 3;
					interleaved.Add(i_data);
				}
				else if (attribute.CompareTo(AlbetiaG3DJInterleavedData.DataAttributes.COLOR.ToString()) == 0)
				{
					AlbetiaG3DJInterleavedData i_data = new AlbetiaG3DJInterleavedData(stride, 4, AlbetiaG3DJInterleavedData.DataAttributes.COLOR);
					this.stride += 4;
					interleaved.Add(i_data);
				}
				else if (attribute.CompareTo(AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD0.ToString()) == 0)
				{
					AlbetiaG3DJInterleavedData i_data = new AlbetiaG3DJInterleavedData(stride, 2, AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD0);
					this.stride += 2;
					interleaved.Add(i_data);
				}
				else if (attribute.CompareTo(AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD1.ToString()) == 0)
				{
					AlbetiaG3DJInterleavedData i_data = new AlbetiaG3DJInterleavedData(stride, 2, AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD1);
					this.stride += 2;
					interleaved.Add(i_data);
				}
				else
				{

				}
			}

			json.GetNode("vertices").FillFloatArray(ref this.vertices);

			int partCount = json.GetNode("parts").Count();

			for (int i = 0; i < partCount; i++)
			{
				AlbetiaG3DJMeshPart part = new AlbetiaG3DJMeshPart();
				part.Parse(json.GetNode("parts").GetNode(i));
				parts.Add(part);
			}
		}

		public List<Mesh> GenerateMeshByID(string id)
		{
			AlbetiaG3DJMeshPart part = GetPartByID(id);

			if (part == null)
			{
				return null;
			}

			List<Mesh> bufferedMeshes = new List<Mesh>();

			Vector3[] v = null;
			Vector3[] n = null;
			Vector2[] uv = null;
			Vector2[] uv2 = null;

			int[] indices = part.Indices;

			foreach (AlbetiaG3DJInterleavedData i_data in interleaved)
			{
				// Extraction runs again on every call and for every record, COLOR included,
				// although only positions, normals and both UV sets are assigned below.
				i_data.Extract(ref this.vertices, this.stride);

				if (i_data.Attribute == AlbetiaG3DJInterleavedData.DataAttributes.POSITION)
				{
					v = i_data.ExtractedDataV3;
				}
				else if (i_data.Attribute == AlbetiaG3DJInterleavedData.DataAttributes.NORMAL)
				{
					n = i_data.ExtractedDataV3;
				}
				else if (i_data.Attribute == AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD0)
				{
					uv = i_data.ExtractedDataV2;
				}
				else if (i_data.Attribute == AlbetiaG3DJInterleavedData.DataAttributes.TEXCOORD1)
				{
					uv2 = i_data.ExtractedDataV2;
				}
				else
				{

				}
			}

			// Meshes are cut every 27000 indices; since 27000 is a multiple of 3, no triangle
			// spans two meshes. For example, 60000 indices give chunks of 27000, 27000 and 6000.
			for (int i = 0; i < indices.Length; i += 27000)
			{
				Mesh m = new Mesh();

				List<Vector3> bufferedV = new List<Vector3>();
				List<Vector3> bufferedN = new List<Vector3>();
				List<Vector2> bufferedUV = new List<Vector2>();
				List<Vector2> bufferedUV2 = new List<Vector2>();
				List<int> bufferedI = new List<int>();

				int currentVerticeCount = Mathf.Min(indices.Length - i, 27000);

				if (v != null)
				{
					// Each index yields its own vertex, so shared vertices are duplicated, and the
					// new indices are just 0, 1, 2, ... counted from this chunk's start, pointing
					// into this mesh's own vertex list.
					for (int j = 0; j < currentVerticeCount; j += 3)
					{
						bufferedV.Add(v[indices[i + j + 0]]);
						bufferedV.Add(v[indices[i + j + 1]]);
						bufferedV.Add(v[indices[i + j + 2]]);

						bufferedI.Add(j);
						bufferedI.Add(j + 1);
						bufferedI.Add(j + 2);
					}

					m.vertices = bufferedV.ToArray();
				}

				if (n != null)
				{
					for (int j = 0; j < currentVerticeCount; j += 3)
					{
						bufferedN.Add(n[indices[i + j + 0]]);
						bufferedN.Add(n[indices[i + j + 1]]);
						bufferedN.Add(n[indices[i + j + 2]]);
					}

					m.normals = bufferedN.ToArray();
				}

				if (uv != null)
				{
					for (int j = 0; j < currentVerticeCount; j += 3)
					{
						bufferedUV.Add(uv[indices[i + j + 0]]);
						bufferedUV.Add(uv[indices[i + j + 1]]);
						bufferedUV.Add(uv[indices[i + j + 2]]);
					}

					m.uv = bufferedUV.ToArray();
				}

				if (uv2 != null)
				{
					for (int j = 0; j < currentVerticeCount; j += 3)
					{
						bufferedUV2.Add(uv2[indices[i + j + 0]]);
						bufferedUV2.Add(uv2[indices[i + j + 1]]);
						bufferedUV2.Add(uv2[indices[i + j + 2]]);
					}

					m.uv2 = bufferedUV2.ToArray();
				}

				// Indices are set after all vertex arrays because Unity checks them against the
				// current vertex count; without positions the index list is empty.
				m.SetIndices(bufferedI.ToArray(), MeshTopology.Triangles, 0);

				// When the source has no normals, they are computed from the triangles just
				// assigned.
				if (n == null)
				{
					m.RecalculateNormals();
				}

				bufferedMeshes.Add(m);
			}

			return bufferedMeshes;
		}

		/// <summary>
		/// Linear search that returns the first part with a matching ID, or null, which
		/// GenerateMeshByID passes on to its caller.
		/// </summary>
		private AlbetiaG3DJMeshPart GetPartByID(string id)
		{
			foreach (AlbetiaG3DJMeshPart mp in parts)
			{
				if (mp.ID == id)
				{
					return mp;
				}
			}

			return null;
		}
	}
}
