/*
 * Builds a SetVideoStateAction from JSON, with -1 as the fallback for Delay and SceneObject and
 * false for Loop.
 */
namespace Albetia {
	public class SetVideoStateActionFactory : BaseActionFactory {
		public override BaseAction GenerateAction (AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
		{
			return new SetVideoStateAction(actionEvent, json.GetNode("Delay").GetFloat(-1), json.GetNode("SceneObject").GetInt(-1), json.GetNode("Loop").GetBool(false)); 
		}
	}
}
