namespace Albetia
{
	/// <summary>
	/// The kind of a file asset, from its extension (AlbetiaAPIHelper.GetAssetType).
	/// </summary>
	public enum APIAssetType
	{
		Undefined,
		Movie,
		Texture,
		Audio
	}
}
