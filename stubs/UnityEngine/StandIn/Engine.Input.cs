// Part of the engine stand-in's driver (no Unity counterpart): feeds Input with touches, a location fix and a compass heading.
using System;

namespace UnityEngine.StandIn
{
	public static partial class Engine
	{
		/// <summary>A touch begins at that screen pixel; Input.touchCount and GetTouch show it (phase Began) during the next frame only.</summary>
		public static void Touch(float x, float y)
		{
			Input.AddTouch(new Vector2(x, y), Time.frameCount + 1);
		}

		/// <summary>A location fix (degrees; the altitude is not kept, nothing reads it); Input.location.lastData gives it while the service runs.</summary>
		public static void SetLocation(float lat, float lon, float alt)
		{
			Input.location.SetFix(lat, lon);
		}

		/// <summary>A compass reading: the device lies face up with its top pointing that many degrees east of north.</summary>
		public static void SetHeading(float degrees)
		{
			float heading = ((degrees % 360f) + 360f) % 360f;
			Compass compass = Input.compass;
			compass.trueHeading = heading;
			// North in device axes (x right, y top): (-sin h, cos h), about 40 microteslas.
			float r = heading * Mathf.Deg2Rad;
			compass.rawVector = new Vector3(-(float)Math.Sin(r) * 40f, (float)Math.Cos(r) * 40f, 0f);
			// Seconds since 1970, as Unity's, and always later than the previous reading.
			double now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			compass.timestamp = Math.Max(now, compass.timestamp + 0.001);
		}

		/// <summary>Back to no touches, no fix, no heading, the device lying face up (Reset calls it).</summary>
		internal static void ResetInput()
		{
			Input.ResetState();
		}
	}
}
