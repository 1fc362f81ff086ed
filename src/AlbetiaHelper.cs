using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Builds the textured plane that pictures, buttons and videos are shown on, and measures
	/// hierarchies.
	/// </summary>
	public static class AlbetiaHelper
	{
		/// <summary>
		/// A 1 x 1 plane lying on the marker (facing up), with a renderer for its material. With a
		/// collider it can be hit by taps; without one a clickable component adds its own.
		/// </summary>
		public static GameObject GetPlane(bool withCollider = true)
		{
			GameObject plane = new GameObject("Plane");

			Mesh mesh = new Mesh();
			mesh.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
			mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
			mesh.SetIndices(new int[] { 0, 2, 1, 0, 3, 2 }, MeshTopology.Triangles, 0);
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();

			plane.AddComponent<MeshFilter>().mesh = mesh;
			plane.AddComponent<MeshRenderer>();

			if (withCollider)
			{
				plane.AddComponent<BoxCollider>().size = new Vector3(1, 0, 1);
			}

			return plane;
		}

		/// <summary>
		/// The combined world bounds of every renderer in the hierarchy, or empty bounds at the
		/// object's position when it has none.
		/// </summary>
		public static Bounds GetRecursiveBounds(GameObject root)
		{
			Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);

			if (renderers.Length == 0)
			{
				return new Bounds(root.transform.position, Vector3.zero);
			}

			Bounds bounds = renderers[0].bounds;

			for (int i = 1; i < renderers.Length; i++)
			{
				bounds.Encapsulate(renderers[i].bounds);
			}

			return bounds;
		}
	}
}
