/*
 * Calls Resume and then Animate on the animation controller of the stored scene object; when the
 * object or its controller is missing, neither call is made.
 */
namespace Albetia {
	public class StartAnimationAction : BaseAction {
		private int sceneObjectID;

		public StartAnimationAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
		}

		protected override void OnAction ()
		{
			AlbetiaG3DJAnimationController anim = FindOnSceneObject<AlbetiaG3DJAnimationController>(sceneObjectID);

			if (anim != null)
			{
				anim.Resume();
				anim.Animate();
			}
		}
	}
}
