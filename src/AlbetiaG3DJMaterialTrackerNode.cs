/*
 * Registers with the shared material tracker under materialID on Awake and OnEnable, so rend gets
 * that ID's material now and on each update; AddTracker skips duplicates, and an empty ID opts
 * out.
 */
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJMaterialTrackerNode : MonoBehaviour
	{
		public string materialID;

		public Renderer rend;

		void Awake()
		{
			if (string.IsNullOrEmpty (materialID)) {
				return;
			}

			AlbetiaG3DJMaterialTracker.Instance.AddTracker (materialID, this);
		}

		void OnEnable()
		{
			if (string.IsNullOrEmpty (materialID)) {
				return;
			}

			AlbetiaG3DJMaterialTracker.Instance.AddTracker (materialID, this);
		}

		public void SetMaterial(Material mat)
		{
			if (rend == null) {
				return;
			}

			rend.material = mat;
		}
	}
}
