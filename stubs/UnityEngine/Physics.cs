// Stand-in for Unity's UnityEngine.Physics (ray casts against the enabled BoxColliders of active GameObjects).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, whose RaycastAll order is undefined, these hits are sorted by distance, so
	/// Raycast always takes the nearest.
	/// </summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Every hit within maxDistance, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object candidate in Lifecycle.LiveObjects(typeof(Collider), false))
			{
				Collider collider = (Collider)candidate;
				RaycastHit hit;
				if (collider.enabled && collider.IntersectRay(ray, out hit) && hit.m_Distance <= maxDistance)
				{
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}
	}
}
