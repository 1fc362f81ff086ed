namespace Albetia
{
	/// <summary>
	/// A page-driven scene event that AlbetiaCustomEventExecutor runs by its "eventType" name.
	/// </summary>
	public interface AlbetiaCustomEvent
	{
		void Execute(AlbetiaJSON data);
	}
}
