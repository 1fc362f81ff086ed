/*
 * Trigger that stops playback on a scene object found by ID: the G3DJ animation controller is
 * paused and then reset, and the video controller is stopped, each only if present.
 */
using UnityEngine;


namespace Albetia {
	public class ActionTriggerStopAnimation : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerStopAnimation(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerStopAnimation() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				AlbetiaG3DJAnimationController g3djController = sceneObject.GetComponent<AlbetiaG3DJAnimationController>();

				if (g3djController != null) {
					// Pausing before Reset leaves the animation both halted and reset;
					// RestartAnimation calls Reset alone.
					g3djController.Pause();
					g3djController.Reset();
				}

				AlbetiaVideoController videoController = sceneObject.GetComponent<AlbetiaVideoController>();

				if (videoController != null) {
					videoController.Stop();
				}
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerStopAnimation(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerStopAnimation(this.sceneObjID);
		}
	}
}
