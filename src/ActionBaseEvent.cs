/*
 * Base for input conditions: subclasses say whether a mouse event matches and make fresh copies of
 * themselves, while these base versions only log an error and never match.
 */
using System;

namespace Albetia {
	[Serializable]
	public class ActionBaseEvent {
		public virtual bool CheckActionAgainst(AlbetiaInputManager.AlbetiaMouseEvent e) {
			UnityEngine.Debug.LogError("ALBETIA:ActionBaseEvent:CheckActionAgainst");
			return false;
		}

		public virtual ActionBaseEvent GetInstance() {
			UnityEngine.Debug.LogError("ALBETIA:ActionBaseEvent:GetInstance");
			return new ActionBaseEvent();
		}
	}
}
