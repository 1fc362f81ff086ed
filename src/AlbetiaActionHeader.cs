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
        /// Adding a handler that is already registered keeps it once, so it runs once per event.
        /// </summary>
        public void AddEventCallback(OnHeaderEvent action) {
            onListenerCallback -= action;
            onListenerCallback += action;
        }

        /// <summary>
        /// Raises the event for this header's scene object to every subscriber.
        /// </summary>
        public void RaiseEvent(AlbetiaActionGenerator.ActionHeaderEvent headerEvent) {
            if (onListenerCallback != null) {
                onListenerCallback(sceneObjectDatabaseID, headerEvent);
            }
        }

        private void Start() {
            RaiseEvent(AlbetiaActionGenerator.ActionHeaderEvent.OnLoaded);
        }

        private void OnEnable() {
            RaiseEvent(AlbetiaActionGenerator.ActionHeaderEvent.OnVisible);
        }

        private void OnDisable() {
            RaiseEvent(AlbetiaActionGenerator.ActionHeaderEvent.OnInvisible);
        }

        /// <summary>
        /// Drops every subscriber at once, not only the one that registered.
        /// </summary>
        public void Clear() {
            this.onListenerCallback = null;
        }
    }
}
