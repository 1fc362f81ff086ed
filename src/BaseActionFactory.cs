namespace Albetia
{
	/// <summary>
	/// One subclass per action type. Each one gets the event and that action's own JSON node.
	/// </summary>
	public abstract class BaseActionFactory
	{
		/// <summary>
		/// Used to generate the actions from the factory.
		/// </summary>
		/// <returns>The action.</returns>
		/// <param name="actionEvent">Action event.</param>
		/// <param name="json">Json.</param>
		public abstract BaseAction GenerateAction(AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json);
	}
}
