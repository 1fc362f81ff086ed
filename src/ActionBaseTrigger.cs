/*
 * Base for actions run on a scene object: subclasses perform the action, build themselves from
 * JSON and copy themselves, while each base version only logs an error.
 */
using System;
using UnityEngine;

namespace Albetia {
	[Serializable]
	public class ActionBaseTrigger {
		public virtual void PerformAction() {
			Debug.LogError("ALBETIA:ActionBaseTrigger:PerformAction");
		}

		public virtual ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			Debug.LogError("ALBETIA:ActionBaseTrigger:GetInstance");
			return new ActionBaseTrigger();
		}

		public virtual ActionBaseTrigger Copy() {
			Debug.LogError("ALBETIA:ActionBaseTrigger:Copy");
			return new ActionBaseTrigger();
		}
	}
}
