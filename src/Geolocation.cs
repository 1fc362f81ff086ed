/*
 * Describes a geolocation trigger. Parsing copies latitude, longitude, altitude, rotation and
 * radius as floats, plus a list of AR content IDs, from JSON and completes at once. Read-only
 * properties expose these values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class GeoLocationFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new Geolocation ();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Geolocation : StreamObject
	{
		private float latitude;
		private float longitude;
		private float altitude;
		private float rotation;
		private float radius;

		private List<int> arContents = new List<int>();

		public Geolocation () : base(APIEndpointType.Trigger)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			// Unlike its sibling keys, this key is spelled in lowercase, so the payload must carry
			// longitude under this exact spelling.
			longitude = json.GetNode ("longitude").GetFloat ();
			latitude = json.GetNode ("Latitude").GetFloat ();
			altitude = json.GetNode ("Altitude").GetFloat ();
			rotation = json.GetNode ("Rotation").GetFloat ();
			radius = json.GetNode ("Radius").GetFloat ();

			arContents.Clear ();
			json.GetNode ("ARContents").FillIntArray (arContents);

			Complete ();
		}

		public float Latitude{
			get{ return latitude; }
		}

		public float Longitude
		{
			get{ return longitude; }
		}

		public float Altitude
		{
			get{ return altitude; }
		}

		public float Radius
		{
			get{ return radius; }
		}

		public float Rotation
		{
			get{ return rotation; }
		}

		public List<int> ARContents
		{
			// The live list is returned, so changes a caller makes alter this object's contents,
			// and the next parse clears them.
			get{ return arContents; }
		}
	}
}
