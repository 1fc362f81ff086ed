using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Referenced by AlbetiaBeaconManager, which switches its object on and off.
	/// </summary>
	public class BeaconCamera : MonoBehaviour
	{
		public BeaconCamera()
		{

		}

		// Use this for initialization
		void Start()
		{
			
		}

		// Update is called once per frame
		void Update()
		{
			
		}
	}
}
