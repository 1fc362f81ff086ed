/*
 * Trigger that flips the playback direction of a scene object's G3DJ animation controller, found
 * by ID; video controllers are not touched, and an ID of -1 or a missing object or controller
 * makes it do nothing.
 */
using UnityEngine;

namespace Albetia {
	public class ActionTriggerToggleAnimationDirection : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerToggleAnimationDirection(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerToggleAnimationDirection() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				AlbetiaG3DJAnimationController g3djController = sceneObject.GetComponent<AlbetiaG3DJAnimationController>();

				if (g3djController != null) {
					g3djController.ToggleDirection();
				}
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerToggleAnimationDirection(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerToggleAnimationDirection(this.sceneObjID);
		}
	}
}
