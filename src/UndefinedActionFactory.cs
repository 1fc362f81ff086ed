/*
 * Returns an UndefinedAction bound to the event and reads nothing from the JSON, so no delay or
 * target is kept.
 */
namespace Albetia {
	public class UndefinedActionFactory : BaseActionFactory {
		public override BaseAction GenerateAction (AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
		{
			// does nothing for now
			return new UndefinedAction(actionEvent);
		}
	}
}
