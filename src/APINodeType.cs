namespace Albetia
{
	/// <summary>
	/// A record's "ObjectNode": whether it is fetched up front (Static) or on demand (Dynamic).
	/// </summary>
	public enum APINodeType
	{
		Undefined,
		Static,
		Dynamic
	}
}
