/*
 * Event matching only TOUCH_RIGHT, registered in ObjectActionStates as "onSwipeRight"; GetInstance
 * returns a fresh copy.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventTouchRight : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			if (e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_RIGHT)
				return true;

			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventTouchRight();
		}
	}
}
