/*
 * Event that matches no input, used as the fallback when an event name is unknown.
 */
using System;

namespace Albetia {
	[Serializable]
	public class EventEmpty : ActionBaseEvent {
		public override bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			return false;
		}

		public override ActionBaseEvent GetInstance() {
			return new EventEmpty();
		}
	}
}
