/*
 * Holds one bone's identifier and its local translation, rotation and scale behind read-only
 * properties; the constructor starts from the identity transform, which is zero translation, the
 * unit quaternion (0, 0, 0, 1) and scale (1, 1, 1).
 */
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJBone 
	{
		private string nodeID;
		private Vector3 translation;
		private Quaternion rotation;
		private Vector3 scale;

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

		public AlbetiaG3DJBone()
		{
			this.translation = new Vector3();
			this.rotation = new Quaternion(0, 0, 0, 1);
			this.scale = new Vector3(1, 1, 1);
		}

		public void Parse(AlbetiaJSONValue json)
		{
		}
	}
}
