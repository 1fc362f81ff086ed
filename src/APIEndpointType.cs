namespace Albetia
{
	/// <summary>
	/// The CMS web API routes: each name is the URL segment after "api/".
	/// </summary>
	public enum APIEndpointType
	{
		Undefined,
		ARContent,
		Trigger,
		File,
		Application,
		Scene,
		SceneObject,
		VuforiaImage,
		ActiveTriggers
	}
}
