/*
 * Describes a trigger built from JSON: the factory returns a fresh Beacon, whose parsing reads two
 * integer IDs and a list of AR content IDs. It then completes at once, since it fetches nothing
 * further.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class BeaconFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new Beacon();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Beacon : StreamObject
	{
		private int minorID;
		private int majorID;

		private List<int> arContents = new List<int>();

		public Beacon() : base (APIEndpointType.Trigger)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			minorID = json.GetNode ("MinorID").GetInt(0);
			majorID = json.GetNode ("MajorID").GetInt(0);

			// Cleared first so that a second SetData, such as after a version-changed Reload,
			// replaces the content IDs rather than appending to them.
			arContents.Clear ();
			json.GetNode ("ARContents").FillIntArray (arContents);

			Complete ();
		}

		public int MinorID
		{
			get { return minorID; }
		}

		public int MajorID
		{
			get { return majorID; }
		}

		public List<int> ARContents
		{
			get { return arContents; }
		}
	}
}
