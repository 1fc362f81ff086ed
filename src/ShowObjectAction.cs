/*
 * When BaseAction schedules it for a matching event, shows the scene object with the stored ID by
 * running a show trigger.
 */
namespace Albetia {
	public class ShowObjectAction : BaseAction {
		private int sceneObjectID;

		public ShowObjectAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			new ActionTriggerShowSceneObj(sceneObjectID).PerformAction();
		}
	}
}
