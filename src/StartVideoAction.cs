/*
 * Plays the video controller on the stored scene object; when the object or its controller is
 * missing, FindOnSceneObject gives null and nothing happens.
 */
namespace Albetia {
	public class StartVideoAction : BaseAction {
		private int sceneObjectID;

		public StartVideoAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			AlbetiaVideoController video = FindOnSceneObject<AlbetiaVideoController>(sceneObjectID);

			if (video != null)
			{
				video.Play();
			}
		}
	}
}
