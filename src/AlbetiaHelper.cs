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
		/// A 1 x 1 plane with a renderer for its material and a collider for taps, lying on the
		/// marker (facing up) or, when vertical, standing up (facing the viewer).
		/// </summary>
		public static GameObject GetPlane(bool vertical = false)
		{
			GameObject plane = new GameObject("Plane");
			Vector3[] corners = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };

			for (int i = 0; vertical && i < corners.Length; i++)
			{
				corners[i] = new Vector3(corners[i].x, corners[i].z, 0);
			}

			Mesh mesh = new Mesh();
			mesh.vertices = corners;
			mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
			mesh.SetIndices(vertical ? new int[] { 0, 1, 2, 0, 2, 3 } : new int[] { 0, 2, 1, 0, 3, 2 }, MeshTopology.Triangles, 0);
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();

			plane.AddComponent<MeshFilter>().mesh = mesh;
			plane.AddComponent<MeshRenderer>();
			plane.AddComponent<BoxCollider>().size = vertical ? new Vector3(1, 1, 0) : new Vector3(1, 0, 1);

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
