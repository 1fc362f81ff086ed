/*
 * Builds a tree of scene nodes from JSON and later turns it into a GameObject hierarchy. Parse
 * reads a node's ID, local transform, parts and children, recursing into each child. Construct
 * mirrors that tree under a given root, places each part's meshes and tags each node with an
 * animation component that carries its ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Albetia
{
	public class AlbetiaG3DJNode
	{
		private string nodeID;
		private Vector3 translation;
		private Quaternion rotation;
		private Vector3 scale;

		private List<AlbetiaG3DJNodePart> parts;
		private List<AlbetiaG3DJNode> children;

		public string ID
		{
			get
			{
				return nodeID;
			}
		}

		public Vector3 Translation
		{
			get
			{
				return translation;
			}
		}

		public Quaternion Rotation
		{
			get
			{
				return rotation;
			}
		}

		public Vector3 Scale
		{
			get
			{
				return scale;
			}
		}

		public AlbetiaG3DJNode()
		{
			parts = new List<AlbetiaG3DJNodePart>();
			children = new List<AlbetiaG3DJNode>();
		}

		public void Parse(AlbetiaJSONValue json)
		{
			this.nodeID = json.GetNode("id").GetString("NULL");

			this.translation = json.GetNode("translation").GetVector3();
			// Scale is read with Vector3.one as its fallback, unlike translation, so a node
			// without scale data keeps unit size rather than zero.
			this.scale = json.GetNode("scale").GetVector3(Vector3.one);
			this.rotation = json.GetNode("rotation").GetQuaternion();

			int partCount = json.GetNode("parts").Count();

			for (int i = 0; i < partCount; i++)
			{
				AlbetiaG3DJNodePart part = new AlbetiaG3DJNodePart();
				part.Parse(json.GetNode("parts").GetNode(i));
				parts.Add(part);
			}

			int childCount = json.GetNode("children").Count();

			for (int i = 0; i < childCount; i++)
			{
				AlbetiaG3DJNode childNode = new AlbetiaG3DJNode();
				childNode.Parse(json.GetNode("children").GetNode(i));
				children.Add(childNode);
			}
		}

		public GameObject Construct(GameObject root, AlbetiaG3DJModel modelRef)
		{
			GameObject nodeRoot = new GameObject("Node_" + ID);
			nodeRoot.AddComponent<G3DJAnimationNode>().nodeID = ID;
			// Children are built before parts, and the local transform is applied last. SetParent
			// with its default keeps the world pose by rewriting local values, so assigning them
			// afterwards is what makes the JSON values hold.
			nodeRoot.transform.SetParent(root.transform);

			foreach (AlbetiaG3DJNode child in children)
			{
				child.Construct(nodeRoot, modelRef);
			}

			foreach (AlbetiaG3DJNodePart part in parts)
			{
				part.Construct(nodeRoot, modelRef);
			}

			// construct translation, scale, rotation

			nodeRoot.transform.localPosition = this.Translation;
			nodeRoot.transform.localRotation = this.Rotation;
			nodeRoot.transform.localScale = this.Scale;

			return nodeRoot;
		}
	}
}
