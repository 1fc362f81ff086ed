/*
 * Event matching only TOUCH_LEFT, registered in ObjectActionStates as "onSwipeLeft"; GetInstance
 * returns a fresh copy.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventTouchLeft : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			if (e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_LEFT)
				return true;

			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventTouchLeft();
		}
	}
}
