namespace Albetia {
	public class SetVideoStateAction : BaseAction {
		private int sceneObjectID;
		private bool isLooping;

		/// <summary>
		/// Keeps the target scene object id and the loop flag.
		/// </summary>
		public SetVideoStateAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID, bool isLooping) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
			this.isLooping = isLooping;
		}

		protected override void OnAction ()
		{
			AlbetiaVideoController video = FindOnSceneObject<AlbetiaVideoController>(sceneObjectID);

			// a video restarts at its end, so a looping state plays it and any other stops it
			if (video != null)
			{
				if (isLooping)
					video.Play();
				else
					video.Stop();
			}
		}
	}
}
