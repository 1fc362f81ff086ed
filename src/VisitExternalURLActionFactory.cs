/*
 * Builds a VisitExternalURLAction from JSON, reading the URL node's string with no fallback and -1
 * fallbacks for Delay and SceneObject.
 */
namespace Albetia {
	public class VisitExternalURLActionFactory : BaseActionFactory {
		public override BaseAction GenerateAction (AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
		{
			return new VisitExternalURLAction(actionEvent, json.GetNode("Delay").GetFloat(-1), json.GetNode("SceneObject").GetInt(-1), json.GetNode("URL").GetString());
		}
	}
}
