/*
 * Builds a SetAnimationStateAction from JSON, with fallbacks of -1 for Delay and SceneObject,
 * false for Loop, "forward" for Direction and 1.0 for Speed.
 */
namespace Albetia {
	public class SetAnimationStateActionFactory : BaseActionFactory {
		public override BaseAction GenerateAction (AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
		{
			return new SetAnimationStateAction(actionEvent, json.GetNode("Delay").GetFloat(-1), json.GetNode("SceneObject").GetInt(-1), json.GetNode("Loop").GetBool(false), json.GetNode("Direction").GetString("forward"), json.GetNode("Speed").GetFloat(1.0f));
		}
	}
}
