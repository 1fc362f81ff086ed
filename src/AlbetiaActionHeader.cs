using UnityEngine;

namespace Albetia {
    /// <summary>
    /// Placed on a scene object; executors register on it by sceneObjectDatabaseID to receive its
    /// events.
    /// </summary>
    public class AlbetiaActionHeader : MonoBehaviour {
        public delegate void OnHeaderEvent(int sceneObjectDatabaseID, AlbetiaActionGenerator.ActionHeaderEvent action);

        public int sceneObjectDatabaseID;

        private OnHeaderEvent onListenerCallback;

        /// <summary>
        /// Callbacks accumulate, so adding the same handler twice makes it run twice per event.
        /// </summary>
        public void AddEventCallback(OnHeaderEvent action) {
            onListenerCallback += action;
        }

        /// <summary>
        /// Drops every subscriber at once, not only the one that registered.
        /// </summary>
        public void Clear() {
            this.onListenerCallback = null;
        }
    }
}
