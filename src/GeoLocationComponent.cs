using System;
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Places latitude/longitude points in the world around the target camera, from the device's
	/// position given by the location service: x points east, z north, in metres.
	/// </summary>
	public class GeoLocation : MonoBehaviour
	{
		private const double EARTH_RADIUS = 6378137.0;

		private Camera targetCamera;

		public void StartService(Camera target)
		{
			targetCamera = target;
			Input.compass.enabled = true;
			Input.location.Start();
		}

		/// <summary>
		/// The world position of a point, relative to the camera's position; alt is the height above
		/// the device.
		/// </summary>
		public Vector3 GetGeoPlaneProjectionRelative(float lat, float lon, double alt)
		{
			LocationInfo device = Input.location.lastData;

			double deviceLat = device.latitude * Math.PI / 180.0;
			double north = (lat - device.latitude) * Math.PI / 180.0 * EARTH_RADIUS;
			double east = (lon - device.longitude) * Math.PI / 180.0 * EARTH_RADIUS * Math.Cos(deviceLat);

			return CameraTarget + new Vector3((float)east, (float)alt, (float)north);
		}

		public Vector3 CameraTarget
		{
			get
			{
				return targetCamera != null ? targetCamera.transform.position : Vector3.zero;
			}
		}
	}
}
