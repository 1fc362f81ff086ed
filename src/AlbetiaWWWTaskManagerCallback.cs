namespace Albetia
{
	/// <summary>
	/// Called by AlbetiaWWWTaskManager when a queued download is done, with its cached data.
	/// </summary>
	public delegate void AlbetiaWWWTaskManagerCallback(AlbetiaURL url, AlbetiaWWWData data);
}
