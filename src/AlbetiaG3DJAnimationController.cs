/*
 * Plays keyframe animation on this object's child nodes. Animate picks a take from animations by
 * ID, or falls back to the first entry. It then rebuilds one shared AlbetiaG3DJAnimationState from
 * the frames that match each child G3DJAnimationNode's nodeID. Update advances that state every
 * frame by smoothed frame time scaled by animationSpeed, unless the controller is paused. Reset
 * and ToggleDirection do nothing until Animate has built the state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Albetia
{
	public class AlbetiaG3DJAnimationController : MonoBehaviour
	{
		public AlbetiaG3DJAnimationState state;

		public float animationDelay;

		public AlbetiaG3DJAnimationState.AnimationDirection animDirection;

		public List<AlbetiaG3DJAnimation> animations = new List<AlbetiaG3DJAnimation>();

		/// <summary>
		/// Multiplies frame time before it reaches the state; at the default 1000, a 0.02 s frame
		/// advances the clock by 20.
		/// </summary>
		public float animationSpeed = 1000.0f;

		public bool autoAnimate = true;

		public bool isLooping = true;

		private bool isPaused;

		void OnEnable()
		{
			if (!autoAnimate) {
				return;
			}

			// Plays the take named Take 001 with the inspector's loop setting each time the
			// component is enabled.
			Animate ("Take 001", isLooping);
		}

		public List<AlbetiaG3DJAnimation> Animations {
			set {
				// Refills the existing list in place, so the argument's items are copied in; a
				// state already built is not affected until Animate runs again.
				animations.Clear ();
				animations.AddRange (value);
			}
		}

		public void Animate()
		{
			if (state != null)
			{
				state.ResetAnimation ();
			}

			Animate ("Take 001", isLooping);
		}

		/// <summary>
		/// Returns without playing when animationID matches no take, unlike Animate, which would
		/// fall back to the first one.
		/// </summary>
		public void AnimateStrict(string animationID, bool loop)
		{
			if (animations.Count == 0) {
				return;
			}

			AlbetiaG3DJAnimation anim = null;
			foreach (var pAnim in animations) {
				if (pAnim.ID == animationID) {
					anim = pAnim;
					break;
				}
			}

			if (anim == null) {
				return;
			}

			Animate (animationID, loop);
		}

		public void Animate(string animationID, bool loop)
		{
			if (animations.Count == 0) {
				return;
			}

			AlbetiaG3DJAnimation anim = null;
			foreach (var pAnim in animations) {
				if (pAnim.ID == animationID) {
					anim = pAnim;
					break;
				}
			}

			// An unknown ID does not stop playback: the first take in the list plays instead, and
			// both the miss and the substitute are logged.
			if (anim == null && animations.Count > 0) {
				Debug.Log ("Animation: " + animationID + " Not Found!");
				anim = animations [0];

				if (anim == null) {
					return;
				}

				Debug.Log ("Animation: Playing Animation: " + anim.ID + " Instead!");
			}

			// Reuses the existing state object after clearing it, so its node list, maxFrame,
			// clock and delay counter start fresh for the new take.
			if (state == null) {
				state = new AlbetiaG3DJAnimationState ();
			} else {
				state.Clear ();
			}

			state.Direction = animDirection;

			G3DJAnimationNode[] nodes = this.gameObject.GetComponentsInChildren<G3DJAnimationNode> ();
			state.SetState (loop, animationDelay);

			// Nodes whose nodeID has no frames in the take are skipped and keep their current
			// transform.
			foreach (var node in nodes) {
				List<AlbetiaG3DJAnimationKeyframe> frames = anim.GetFramesWithID (node.nodeID);

				if (frames != null) {
					state.AddAnimationState (node.gameObject, frames);
				}
			}

			// starts the clock and the nodes at the take's first key in its direction
			state.ResetAnimation ();
		}

		public void Pause()
		{
			isPaused = true;
		}

		public bool IsPaused {
			get {
				return isPaused;
			}
		}

		public bool IsPlaying {
			get {
				if (state == null) {
					return false;
				}

				return !IsPaused;
			}
		}

		public float KeyTime {
			get {
				if (state == null) {
					return 0.0f;
				}

				return state.KeyTime;
			}

		}

		public void Resume()
		{
			isPaused = false;
		}

		public void Reset()
		{
			if (state != null)
			{
				state.ResetAnimation ();
			}
		}

		public void ToggleDirection()
		{
			if (state != null) {
				state.ToggleDirection ();
			}
		}

		void Update()
		{
			// Pausing only skips this call; the state keeps its clock, so Resume continues from
			// the same key time.
			if (state != null) {
				if (!IsPaused) {
					state.UpdateAnimation (Time.smoothDeltaTime * animationSpeed);
				}
			}
		}
	}
}
