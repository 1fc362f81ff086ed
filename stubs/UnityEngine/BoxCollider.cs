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

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3(
						m_Center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * m_Size.x,
						m_Center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * m_Size.y,
						m_Center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * m_Size.z);
					Vector3 world = t.TransformPoint(corner);
					min = new Vector3(Math.Min(min.x, world.x), Math.Min(min.y, world.y), Math.Min(min.z, world.z));
					max = new Vector3(Math.Max(max.x, world.x), Math.Max(max.y, world.y), Math.Max(max.z, world.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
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
			float entrySign = 0f;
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
				float sign = -1f;
				if (t1 > t2)
				{
					double swap = t1;
					t1 = t2;
					t2 = swap;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					entryAxis = axis;
					entrySign = sign;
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
			Vector3 localNormal = new Vector3(entryAxis == 0 ? entrySign : 0f, entryAxis == 1 ? entrySign : 0f, entryAxis == 2 ? entrySign : 0f);
			hit.m_Distance = (float)tMin;
			hit.m_Point = ray.GetPoint((float)tMin);
			hit.m_Normal = t.TransformDirection(localNormal);
			hit.m_Collider = this;
			return true;
		}
	}
}
