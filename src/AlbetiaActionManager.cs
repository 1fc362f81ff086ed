using UnityEngine;
using System.Collections;

namespace Albetia {
	/**
	 * A custom action manager which executes/manages custom actions
	 */
	public class AlbetiaActionManager : MonoBehaviour {
		public delegate void OnActionCallback();

		private static AlbetiaActionManager _INSTANCE;
		/// <summary>
		/// Uses an existing manager in the scene if there is one, otherwise creates a GameObject
		/// holding a new one.
		/// </summary>
		public static AlbetiaActionManager Instance {
			get {
				if (_INSTANCE == null) {
					_INSTANCE = FindObjectOfType<AlbetiaActionManager>();

					// if none is found, generate one
					if (_INSTANCE == null) {
						GameObject actionManager = new GameObject("AlbetiaActionManager");
						_INSTANCE = actionManager.AddComponent<AlbetiaActionManager>();
					}
				}

				return _INSTANCE;
			}
		}
		
		/// <summary>
		/// delayFactor is in seconds; zero or negative runs the callback at once on the calling
		/// frame. A null callback is ignored.
		/// </summary>
		public void AddTimedAction(OnActionCallback callback, float delayFactor) {
			if (callback == null)
				return;
			
			// if delay is zero, we execute now
			if (delayFactor <= 0) {
				callback();
				return;
			}

			// The coroutine belongs to this manager, so disabling or destroying it cancels pending
			// delayed callbacks.
			StartCoroutine(TimedCallback(callback, delayFactor));
		}

		private IEnumerator TimedCallback(OnActionCallback callback, float delayFactor) {
			yield return new WaitForSeconds(delayFactor);
			callback();
		}
	}
}
