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
		}
	}
}
