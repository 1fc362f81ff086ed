namespace Albetia
{
	/// <summary>
	/// The base of a module's setup data (AlbetiaSetupHelper creates, validates, links and deletes
	/// the module's scene objects through it).
	/// </summary>
	public class SetupData
	{
	}
}
