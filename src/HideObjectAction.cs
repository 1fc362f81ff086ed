/*
 * When BaseAction schedules it for a matching event, hides the scene object with the stored ID by
 * running a hide trigger.
 */
namespace Albetia {
	public class HideObjectAction : BaseAction {
		private int sceneObjectID;

		public HideObjectAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			new ActionTriggerHideSceneObj(sceneObjectID).PerformAction();
		}
	}
}
