/*
 * Event registered as "onTap" that matches TOUCH, TOUCH_DOWN or TOUCH_PRESS and rejects every
 * other mouse event.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventTouchOnce : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			if (e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH ||
				e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_DOWN ||
				e == AlbetiaInputManager.AlbetiaMouseEvent.TOUCH_PRESS)
				return true;

			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventTouchOnce();
		}
	}
}
