/*
 * When BaseAction schedules it for a matching event, passes the stored URL string to an
 * external-URL trigger and runs it.
 */
namespace Albetia {
	public class VisitExternalURLAction : BaseAction {
		private int sceneObjectID;
		private string url;

		public VisitExternalURLAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID, string url) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
			this.url = url;
		}

		protected override void OnAction ()
		{
			new ActionTriggerExternalUrl(url).PerformAction();
		}
	}
}
