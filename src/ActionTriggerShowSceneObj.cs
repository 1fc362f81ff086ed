using System;
using UnityEngine;

namespace Albetia {
	/// <summary>
	/// Shows an object by switching it on and growing its scale from zero back to the recorded original.
	/// </summary>
	[Serializable]
	public class ActionTriggerShowSceneObj : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerShowSceneObj(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerShowSceneObj() {
			sceneObjID = -1;
		}

		public override void PerformAction() {
			if (sceneObjID == -1)
				return;

			GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjID);

			if (sceneObject != null) {
				AlbetiaBasicAnimator animator = sceneObject.GetComponent<AlbetiaBasicAnimator>();

				// generate one - default behaviour
				if (animator == null) {
					// The original scale is recorded here, so if the object already sits at zero
					// scale, that zero becomes the target.
					animator = sceneObject.AddComponent<AlbetiaBasicAnimator>();
					animator.Setup();
				}

				// Starts from zero scale each time, so showing an already visible object makes it
				// pop in again.
				sceneObject.SetActive(true);
				animator.ScaleUp();
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerShowSceneObj(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerShowSceneObj(this.sceneObjID);
		}
	}
}
