/*
 * Trigger that finds a scene object by ID, then resets its G3DJ animation controller and restarts
 * its video controller, each only if that component is present.
 */
using UnityEngine;

namespace Albetia {
	public class ActionTriggerRestartAnimation : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerRestartAnimation(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerRestartAnimation() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			// -1 comes from the parameterless constructor and is the fallback passed when reading
			// "SceneObject"; it means there is no target.
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				AlbetiaG3DJAnimationController g3djController = sceneObject.GetComponent<AlbetiaG3DJAnimationController>();

				if (g3djController != null) {
					// Reset is called here without a Pause first, unlike StopAnimation, which
					// pauses and then resets.
					g3djController.Reset();
				}

				AlbetiaVideoController videoController = sceneObject.GetComponent<AlbetiaVideoController>();

				if (videoController != null) {
					videoController.Restart();
				}
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerRestartAnimation(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerRestartAnimation(this.sceneObjID);
		}
	}
}
