/*
 * Trigger that finds a scene object by ID through AlbetiaSceneManager and hides it by shrinking
 * its scale with AlbetiaBasicAnimator, leaving the object active.
 */
using System;
using UnityEngine;

namespace Albetia {
	/// <summary>
	/// Hides an object by shrinking its scale to zero through AlbetiaBasicAnimator.
	/// </summary>
	[Serializable]
	public class ActionTriggerHideSceneObj : ActionBaseTrigger {
		[SerializeField]
		private int sceneObjID;

		public ActionTriggerHideSceneObj(int sceneObjectID) {
			sceneObjID = sceneObjectID;
		}

		public ActionTriggerHideSceneObj() {
			// -1 means no target, so PerformAction does nothing; it is also the fallback passed
			// when "SceneObject" is read from JSON.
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
					// Setup must run right after the component is added, so originalScale holds
					// the current scale before ScaleDown snaps to it; otherwise it would still be
					// zero.
					animator.Setup();
				}
				
				// With reset on, the scale first snaps to the recorded original, so hiding an
				// already shrunk object pops it back to full size before it shrinks again.
				animator.ScaleDown();
			}
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerHideSceneObj(json.GetNode("SceneObject").GetInt(-1));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerHideSceneObj(this.sceneObjID);
		}
	}
}
