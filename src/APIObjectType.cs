namespace Albetia
{
	/// <summary>
	/// The object types the CMS names in a record's "ObjectType" (legacy) or "Type" (live) field.
	/// </summary>
	public enum APIObjectType
	{
		Undefined,
		Object2D,
		Object3D,
		YouTubeVideo,
		Beacon,
		GeoLocation,
		ImageMarker,
		Scene,
		File,
		ObjectButton,
		ObjectVideo,
		ObjectAudio,
		CylinderMarker
	}
}
