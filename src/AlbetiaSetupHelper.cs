/*
 * Lazily creates one shared setup-data object for each of the four modules and returns it, first
 * calling SilentRefresh whenever the cached object is not fully valid, so a getter call may scan
 * the scene. ValidModuleCount adds up how many modules report IsValid.
 */
using UnityEngine;

// Class to manage certain core data
namespace Albetia
{
	public class AlbetiaSetupHelper 
	{
		// cache instances of the SetupData so we can quickly access & use it without creating extra instances
		private static CloudSetupData cloudSetupDataInstance;
		private static GeolocationSetupData geoSetupDataInstance;
		private static BeaconSetupData beaconSetupDataInstance;
		private static AlbetiaSetupData albetiaSetupDataInstance;

		public AlbetiaSetupHelper()
		{

		}

		public static CloudSetupData GetCloudSetupData()
		{
			if (cloudSetupDataInstance == null)
			{
				// The instance is static, so every caller shares it and it persists between calls.
				cloudSetupDataInstance = new CloudSetupData ();
			}

			if (!cloudSetupDataInstance.IsValid ())
			{
				// SilentRefresh is used here so repeated lookups neither log warnings nor create
				// objects.
				cloudSetupDataInstance.SilentRefresh ();
			}

			return cloudSetupDataInstance;
		}

		public static GeolocationSetupData GetGeolocationSetupData()
		{
			if (geoSetupDataInstance == null)
			{
				geoSetupDataInstance = new GeolocationSetupData ();
			}

			if (!geoSetupDataInstance.IsValid ())
			{
				geoSetupDataInstance.SilentRefresh ();
			}

			return geoSetupDataInstance;
		}

		public static BeaconSetupData GetBeaconSetupData()
		{
			if (beaconSetupDataInstance == null)
			{
				beaconSetupDataInstance = new BeaconSetupData ();
			}

			if (!beaconSetupDataInstance.IsValid ())
			{
				beaconSetupDataInstance.SilentRefresh ();
			}

			return beaconSetupDataInstance;
		}

		public static AlbetiaSetupData GetAlbetiaSetupData()
		{
			if (albetiaSetupDataInstance == null)
			{
				albetiaSetupDataInstance = new AlbetiaSetupData ();
			}

			if (!albetiaSetupDataInstance.IsValid ())
			{
				albetiaSetupDataInstance.SilentRefresh ();
			}

			return albetiaSetupDataInstance;
		}

		/// <summary>
		/// Result ranges from 0 to 4; for example, cloud and beacon valid with the other two
		/// invalid gives 2. Each getter may refresh its module before the check.
		/// </summary>
		public static int ValidModuleCount()
		{
			int count = 0;

			if (GetCloudSetupData ().IsValid ())
			{
				count = count + 1;
			}

			if (GetBeaconSetupData ().IsValid ())
			{
				count = count + 1;
			}

			if (GetGeolocationSetupData ().IsValid ())
			{
				count = count + 1;
			}

			if (GetAlbetiaSetupData ().IsValid ())
			{
				count = count + 1;
			}

			return count;
		}
	}
}
