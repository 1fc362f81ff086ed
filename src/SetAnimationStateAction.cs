/*
 * Writes the stored loop flag, speed and direction onto the animation controller of a scene object
 * and then calls Animate; a missing object or controller means nothing is changed.
 */
namespace Albetia {
	public class SetAnimationStateAction : BaseAction {
		private int sceneObjectID;
		private bool isLooping;
		private string direction;
		private float speed;

		public SetAnimationStateAction(AlbetiaActionGenerator.ActionHeaderEvent aEvent, float delayFactor, int sceneObjectID, bool isLooping, string direction, float speed) : base(aEvent, delayFactor)
		{
			this.sceneObjectID = sceneObjectID;
			this.isLooping = isLooping;
			this.direction = direction;
			this.speed = speed;
		}

		protected override void OnAction ()
		{
			AlbetiaG3DJAnimationController anim = FindOnSceneObject<AlbetiaG3DJAnimationController>(sceneObjectID);

			if (anim != null)
			{
				anim.isLooping = isLooping;
				anim.animationSpeed = speed;
				// Only the exact lowercase string "backward" reverses playback; "Backward", null
				// or any other text gives FORWARD.
				anim.animDirection = direction == "backward" ? AlbetiaG3DJAnimationState.AnimationDirection.BACKWARD : AlbetiaG3DJAnimationState.AnimationDirection.FORWARD;
				// the take restarts with the new state
				anim.Animate();
			}
		}
	}
}
