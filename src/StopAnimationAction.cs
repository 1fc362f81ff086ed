/*
 * When scheduled for a matching event, stops the animation on the scene object with the stored ID
 * by running a stop trigger.
 */
namespace Albetia {
	public class StopAnimationAction : BaseAction {
		private int sceneObjectID;

		public StopAnimationAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			new ActionTriggerStopAnimation(sceneObjectID).PerformAction();
		}
	}
}
