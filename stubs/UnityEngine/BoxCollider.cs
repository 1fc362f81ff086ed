// Stand-in for Unity's UnityEngine.BoxCollider (a box in the transform's local space, tested by Physics ray casts).
using System;
using System.Reflection;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		Vector3 m_Center = new Vector3(0f, 0f, 0f);
		Vector3 m_Size = new Vector3(1f, 1f, 1f);

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		// Like Unity, a box added beside a mesh fits the mesh's bounds (read through MeshFilter.sharedMesh.bounds).
		internal override void OnAddedByEngine()
		{
			try
			{
				Component filter = null;
				foreach (Component component in gameObject.m_Components)
				{
					if (component.GetType().Name == "MeshFilter")
					{
						filter = component;
						break;
					}
				}
				if (filter == null)
				{
					return;
				}
				PropertyInfo meshProperty = filter.GetType().GetProperty("sharedMesh") ?? filter.GetType().GetProperty("mesh");
				object mesh = meshProperty != null ? meshProperty.GetValue(filter, null) : null;
				PropertyInfo boundsProperty = mesh != null ? mesh.GetType().GetProperty("bounds") : null;
				if (boundsProperty == null || boundsProperty.PropertyType != typeof(Bounds))
				{
					return;
				}
				Bounds meshBounds = (Bounds)boundsProperty.GetValue(mesh, null);
				m_Center = meshBounds.center;
				m_Size = meshBounds.size;
			}
			catch (Exception)
			{
			}
		}

		// Slab test in the box's local space; the ray's parameter is the same there, so it is the world distance.
		internal override bool IntersectRay(Ray ray, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Transform t = transform;
			Vector3 origin = t.InverseTransformPoint(ray.origin);
			Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { direction.x, direction.y, direction.z };
			float[] c = { m_Center.x, m_Center.y, m_Center.z };
			float[] s = { Math.Abs(m_Size.x) * 0.5f, Math.Abs(m_Size.y) * 0.5f, Math.Abs(m_Size.z) * 0.5f };
			double tMin = double.NegativeInfinity;
			double tMax = double.PositiveInfinity;
			int entryAxis = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				if (float.IsNaN(o[axis]) || float.IsInfinity(o[axis]) || float.IsNaN(d[axis]) || float.IsInfinity(d[axis]))
				{
					return false;
				}
				double low = c[axis] - s[axis];
				double high = c[axis] + s[axis];
				if (Math.Abs(d[axis]) < 1e-12)
				{
					if (o[axis] < low || o[axis] > high)
					{
						return false;
					}
					continue;
				}
				double t1 = (low - o[axis]) / d[axis];
				double t2 = (high - o[axis]) / d[axis];
				if (t1 > t2)
				{
					double swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					entryAxis = axis;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					return false;
				}
			}
			if (entryAxis < 0 || tMin < 0)
			{
				return false;
			}
			hit.m_Distance = (float)tMin;
			hit.m_Collider = this;
			return true;
		}
	}
}
