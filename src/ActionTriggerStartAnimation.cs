/*
 * Trigger that starts playback on a scene object found by ID: a paused G3DJ animation is resumed
 * and the video controller is restarted, each only if present.
 */
using UnityEngine;

namespace Albetia {
	public class ActionTriggerStartAnimation : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerStartAnimation(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerStartAnimation() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				AlbetiaG3DJAnimationController g3djController = sceneObject.GetComponent<AlbetiaG3DJAnimationController>();

				if (g3djController != null) {
					// Only a paused animation is resumed, so one that is already running is left
					// alone.
					if (g3djController.IsPaused)
						g3djController.Resume();
				}

				AlbetiaVideoController videoController = sceneObject.GetComponent<AlbetiaVideoController>();

				if (videoController != null) {
					// Video is restarted rather than resumed, whether or not it was paused.
					videoController.Restart();
				}
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerStartAnimation(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerStartAnimation(this.sceneObjID);
		}
	}
}
