using System;
using UnityEngine;

namespace Albetia {
	/// <summary>
	/// Switches between growing and shrinking the object with AlbetiaBasicAnimator.
	/// </summary>
	[Serializable]
	public class ActionTriggerToggleSceneObj : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerToggleSceneObj(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerToggleSceneObj() {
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
					animator = sceneObject.AddComponent<AlbetiaBasicAnimator>();
					animator.Setup();
				}

				// An inactive object is switched on and gets a full scale-up from zero; an active
				// one reverses direction from its current scale without a jump.
				if (!sceneObject.activeInHierarchy) {
					sceneObject.SetActive(true);
					animator.ScaleUp();
				} else
					animator.ToggleScale();
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerToggleSceneObj(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerToggleSceneObj(this.sceneObjID);
		}
	}
}
