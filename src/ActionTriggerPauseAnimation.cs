/*
 * Trigger that finds a scene object by ID and pauses whichever of its
 * AlbetiaG3DJAnimationController and AlbetiaVideoController are present; an ID of -1 makes it do
 * nothing.
 */
using UnityEngine;

namespace Albetia {
	public class ActionTriggerPauseAnimation : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerPauseAnimation(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerPauseAnimation() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				// Each controller is looked up on its own, so an object with either one or both
				// gets paused, and a missing one is skipped.
				AlbetiaG3DJAnimationController g3djController = sceneObject.GetComponent<AlbetiaG3DJAnimationController>();

				if (g3djController != null) {
					g3djController.Pause();
				}

				AlbetiaVideoController videoController = sceneObject.GetComponent<AlbetiaVideoController>();

				if (videoController != null) {
					videoController.Pause();
				}
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerPauseAnimation(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerPauseAnimation(this.sceneObjID);
		}
	}
}
