/*
 * Reads which mesh part and material a node part uses, plus a bone list. Construct creates a part
 * object whose children each hold one generated mesh, with a renderer and a material tracker that
 * carries the material ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJNodePart
	{
		private string meshPartID;
		private string materialID;

		private List<AlbetiaG3DJBone> bones;

		public string MeshPartID
		{
			get 
			{
				return meshPartID;
			}
		}

		public string MaterialID
		{
			get
			{
				return materialID;
			}
		}

		public AlbetiaG3DJNodePart()
		{
			bones = new List<AlbetiaG3DJBone>();
		}

		public void Parse(AlbetiaJSONValue json)
		{
            meshPartID = json.GetNode("meshpartid").GetString("NULL");
			materialID = json.GetNode("materialid").GetString("NULL");

			int boneCount = json.GetNode("bones").Count();

			for (int i = 0; i < boneCount; i++)
			{
				AlbetiaG3DJBone bone = new AlbetiaG3DJBone();
				bone.Parse(json.GetNode("bones").GetNode(i));
				bones.Add(bone);
			}
		}

		public GameObject Construct(GameObject root, AlbetiaG3DJModel modelRef)
		{
			GameObject partRoot = new GameObject("Part_" + MeshPartID);
			partRoot.transform.SetParent(root.transform);

			// get mesh by ID
			AlbetiaG3DJMesh foundMesh = modelRef.FindMeshByPartID(MeshPartID);

			// If no mesh contains this part ID, the empty part object is still returned, so the
			// hierarchy keeps a placeholder.
			if (foundMesh == null)
			{
				return partRoot;
			}

			// One mesh comes back per index chunk, so a large part produces several Child_ objects
			// that share the same material ID.
			List<Mesh> meshList = foundMesh.GenerateMeshByID(MeshPartID);

			foreach (Mesh mesh in meshList)
			{
				GameObject g = new GameObject("Child_" + MeshPartID);
				// Built inactive so the tracker node wakes with its ID and renderer set.
				g.SetActive(false);
				MeshRenderer mr = g.AddComponent<MeshRenderer>();
				MeshFilter mf = g.AddComponent<MeshFilter>();

				// Bounds are recomputed from the final vertices before the mesh is handed to the
				// filter, so the renderer's culling box matches the geometry.
				mesh.RecalculateBounds();

				mf.mesh = mesh;

				AlbetiaG3DJMaterialTrackerNode trackerNode = g.AddComponent<AlbetiaG3DJMaterialTrackerNode>();
				trackerNode.materialID = materialID;
				trackerNode.rend = mr;

				g.transform.SetParent(partRoot.transform);
				g.SetActive(true);
			}

			return partRoot;
		}
	}
}
