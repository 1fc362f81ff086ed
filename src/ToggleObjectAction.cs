/*
 * When BaseAction schedules it for a matching event, toggles the scene object with the stored ID
 * by running a toggle trigger.
 */
namespace Albetia {
	public class ToggleObjectAction : BaseAction {
		private int sceneObjectID;

		public ToggleObjectAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			new ActionTriggerToggleSceneObj(sceneObjectID).PerformAction();
		}
	}
}
