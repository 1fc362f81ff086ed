/*
 * Builds a StopAnimationAction from JSON, passing -1 as the fallback for both Delay and
 * SceneObject.
 */
namespace Albetia {
	public class StopAnimationActionFactory : BaseActionFactory {
		public override BaseAction GenerateAction (AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
		{
			return new StopAnimationAction(actionEvent, json.GetNode("Delay").GetFloat(-1), json.GetNode("SceneObject").GetInt(-1));
		}
	}
}
