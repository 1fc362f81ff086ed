namespace Albetia {
	public class ToggleVideoAction : BaseAction {
		private int sceneObjectID;
		private bool isPaused;

		/// <summary>
		/// Keeps the target scene object id; the delay goes to the base class.
		/// </summary>
		public ToggleVideoAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			AlbetiaVideoController video = FindOnSceneObject<AlbetiaVideoController>(sceneObjectID);

			// a shown video plays, so the first toggle pauses it and the next resumes it
			if (video != null)
			{
				if (isPaused)
					video.Resume();
				else
					video.Pause();

				isPaused = !isPaused;
			}
		}
	}
}
