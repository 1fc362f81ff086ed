/*
 * Event matching only TOUCH_UP, registered in ObjectActionStates as "onSwipeUp"; GetInstance
 * returns a fresh copy.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventTouchUp : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			if (e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_UP)
				return true;

			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventTouchUp();
		}
	}
}
