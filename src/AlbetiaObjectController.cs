/*
 * Abstract base for playable components that tracks enable state and app pauses: disabling pauses
 * and clears ShouldPlay, enabling resumes and sets it, and coming back from an app pause resumes
 * only while ShouldPlay is set.
 */
using UnityEngine;

namespace Albetia {
	public abstract class AlbetiaObjectController : MonoBehaviour {
		private bool shouldPlay;

		protected bool ShouldPlay { get { return shouldPlay; } set { shouldPlay = value; } }

		public abstract void Play();
		public abstract void Pause();
		public abstract void Resume();
		public abstract void Stop();
		public abstract void Restart();

		// use onApplicationPause if exists
		private void OnApplicationPause(bool pause) {
			if (pause) {
				Pause();
				return;
			}

			if (ShouldPlay) {
				Resume();
			}
		}

		private void OnEnable() {
			Resume();
			ShouldPlay = true;
		}

		private void OnDisable() {
			Pause();
			ShouldPlay = false;
		}
	}
}
