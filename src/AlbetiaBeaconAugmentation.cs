/*
 * Holds one augmentation object tagged with a minor and a major identifier string; its Check
 * override unconditionally calls DeactivateAugmentation.
 */
using UnityEngine;

namespace Albetia
{
	[System.Serializable]
	public class AlbetiaBeaconAugmentation : AlbetiaAugmentation
	{
		private	string						minorID;
		private string						majorID;

		/// <summary>
		/// Stores both identifiers as given, with no validation, and fills the inherited
		/// augmentation and name fields.
		/// </summary>
		public AlbetiaBeaconAugmentation(string name, string minID, string majID, GameObject aug)
		{
			this.minorID = minID;
			this.majorID = majID;
			this.augmentation = aug;
			this.name = name;
		}

		public string MinorID
		{
			get { return this.minorID; }
			set { this.minorID = value; }
		}

		public string MajorID
		{
			get { return this.majorID; }
			set { this.majorID = value; }
		}

		public override void Check ()
		{
			DeactivateAugmentation();
		}
	}
}
