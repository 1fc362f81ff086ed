// Stand-in for Unity's UnityEngine.Camera (a perspective camera: rays and projections from its transform and Screen's size).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_FieldOfView = 60f;
		float m_NearClipPlane = 0.3f;
		float m_Aspect = -1f;

		// The first enabled camera of an active GameObject (there are no tags).
		public static Camera main
		{
			get
			{
				foreach (Object candidate in Lifecycle.LiveObjects(typeof(Camera), false))
				{
					Camera camera = (Camera)candidate;
					if (camera.enabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		// Screen's width / height unless set.
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Math.Max(1, Screen.height); }
			set { m_Aspect = value; }
		}

		float TanHalfFov
		{
			get { return (float)Math.Tan(m_FieldOfView * Math.PI / 360.0); }
		}

		// From the near plane through the screen pixel (z of position is ignored).
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / Math.Max(1, Screen.width), position.y / Math.Max(1, Screen.height), 0f));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			float tan = TanHalfFov;
			Vector3 local = new Vector3((2f * position.x - 1f) * tan * aspect, (2f * position.y - 1f) * tan, 1f);
			Quaternion rotation = transform.rotation;
			Vector3 direction = rotation * local;
			Vector3 origin = transform.position + direction * m_NearClipPlane;
			return new Ray(origin, direction);
		}

		// Viewport coordinates (0..1 across the view) and, in z, the depth in world units along the view.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = TanHalfFov;
			float z = local.z;
			if (Math.Abs(z) < 1e-12f)
			{
				z = 1e-12f;
			}
			return new Vector3(
				(local.x / (z * tan * aspect) + 1f) * 0.5f,
				(local.y / (z * tan) + 1f) * 0.5f,
				local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}
	}
}
