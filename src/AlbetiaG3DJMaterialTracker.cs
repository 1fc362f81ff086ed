using UnityEngine;
using System.Collections.Generic;
using System;

namespace Albetia
{
	public class AlbetiaG3DJMaterialTracker : MonoBehaviour
	{
		private static AlbetiaG3DJMaterialTracker _INSTANCE;

		private Material defaultMaterial;

		private Dictionary<string, List<AlbetiaG3DJMaterialTrackerNode>> trackers = new Dictionary<string, List<AlbetiaG3DJMaterialTrackerNode>> ();

		private Dictionary<string, Material> trackedMaterials = new Dictionary<string, Material> ();

		/// <summary>
		/// Lazily finds or creates the single tracker. The default material is rebuilt each time
		/// _INSTANCE is found null, for example after the object is destroyed.
		/// </summary>
		public static AlbetiaG3DJMaterialTracker Instance
		{
			get {
				if (_INSTANCE == null) {
					_INSTANCE = FindObjectOfType<AlbetiaG3DJMaterialTracker> ();

					if (_INSTANCE == null) {
						GameObject go = new GameObject ("G3DJMaterialTracker");

						// add the component after
						_INSTANCE = go.AddComponent<AlbetiaG3DJMaterialTracker> ();
					}

					_INSTANCE.defaultMaterial = AlbetiaMaterialHelper.GetStandardShader (false, false, false);
					_INSTANCE.defaultMaterial.mainTexture = Texture2D.blackTexture;
				}

				return _INSTANCE;
			}
		}

		/// <summary>
		/// A renderer registered before its material is ready gets the black default, then switches
		/// over when UpdateMaterialTracker is called for that ID.
		/// </summary>
		public void AddTracker(string ID, AlbetiaG3DJMaterialTrackerNode rend)
		{
			if (rend == null) {
				return;
			}

			if (trackedMaterials.ContainsKey (ID)) {
				//set material to that
				rend.SetMaterial (trackedMaterials [ID]);
			} else {
				//set material to default
				rend.SetMaterial (defaultMaterial);
			}

			if (!trackers.ContainsKey (ID)) {
				trackers.Add (ID, new List<AlbetiaG3DJMaterialTrackerNode> ());
			}

			// we do not let adding the same renderer again
			// just to keep the size minimal; destroyed nodes are dropped here
			trackers [ID].RemoveAll (node => node == null);
			if (!trackers [ID].Contains (rend)) {
				trackers [ID].Add (rend);
			}
		}

		/// <summary>
		/// Registering or replacing a material pushes it straight away to every renderer already
		/// tracked under that ID.
		/// </summary>
		public void UpdateMaterialTracker(string ID, Material mat)
		{
			if (trackedMaterials.ContainsKey (ID)) {
				trackedMaterials [ID] = mat;
			} else {
				trackedMaterials.Add (ID, mat);
			}

			UpdateAllTrackers (ID);
		}

		private void UpdateAllTrackers(string ID)
		{
			if (trackers.ContainsKey (ID)) {

				List<AlbetiaG3DJMaterialTrackerNode> refList = trackers [ID];

				for (int i = 0; i < refList.Count; ++i) {
					var reference = refList [i];

					// Destroyed nodes compare equal to null under Unity's rules and are skipped;
					// AddTracker drops them from the list.
					if (reference != null) {
						reference.SetMaterial (trackedMaterials [ID]);
					}
				}
			}
		}
	}
}
