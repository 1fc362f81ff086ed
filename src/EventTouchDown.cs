/*
 * Event matching only TOUCH_DOWN; ObjectActionStates registers it as "onSwipeDown", and
 * EventTouchOnce accepts TOUCH_DOWN as well.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventTouchDown : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			if (e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_DOWN)
				return true;

			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventTouchDown();
		}
	}
}
