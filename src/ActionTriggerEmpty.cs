/*
 * Trigger that does nothing, used as the fallback when an action type name is unknown.
 */
namespace Albetia {
	public class ActionTriggerEmpty : ActionBaseTrigger {
		public override void PerformAction() {// do nothing
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerEmpty();
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerEmpty();
		}
	}
}
