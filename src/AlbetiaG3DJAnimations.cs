/*
 * Holds the parsed keyframe data and the playback clock used by the animation controller.
 * AlbetiaG3DJNodeAnimation parses one bone's list of AlbetiaG3DJAnimationKeyframe from JSON. The
 * controller hands such frame lists to AlbetiaG3DJAnimationState, which wraps each in a per-node
 * G3DJAnimationState and tracks the longest one in maxFrame. Each UpdateAnimation call waits out
 * the delay, moves currentTime forward or backward, and eases every attached transform toward the
 * keyframe its node state returns for that time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	[System.Serializable]
	public class AlbetiaG3DJAnimationKeyframe
	{
		[SerializeField]
		private float keytime;

		[SerializeField]
		private Vector3 translation;

		[SerializeField]
		private Quaternion rotation;

		[SerializeField]
		private Vector3 scale;

		[SerializeField]
		private bool hasTranslation;

		[SerializeField]
		private bool hasRotation;

		[SerializeField]
		private bool hasScale;

		/// <summary>
		/// Defaults give an identity transform at keytime -1 with all three channels flagged as
		/// present, so a keyframe that is never parsed still overwrites position, rotation and
		/// scale.
		/// </summary>
		public AlbetiaG3DJAnimationKeyframe()
		{
			keytime = -1.0f;
			translation = Vector3.zero;
			rotation = Quaternion.identity;
			scale = Vector3.one;

			hasTranslation = true;
			hasRotation = true;
			hasScale = true;
		}

		public void Parse(AlbetiaJSONValue json)
		{
			keytime = json.GetNode ("keytime").GetFloat (-1.0f);
			translation = json.GetNode ("translation").GetVector3 (Vector3.zero);
			scale = json.GetNode ("scale").GetVector3 (Vector3.one);
			rotation = json.GetNode ("rotation").GetQuaternion (Quaternion.identity);

			// A channel counts as present only when its JSON node exists; absent channels keep
			// their defaults and are left untouched during playback.
			hasTranslation = !json.GetNode ("translation").IsNullNode ();
			hasRotation = !json.GetNode ("rotation").IsNullNode ();
			hasScale = !json.GetNode ("scale").IsNullNode ();
		}

		public float KeyTime {
			get {
				return keytime;
			}
		}

		public Vector3 Translation {
			get {
				return translation;
			}
		}

		public Quaternion Rotation {
			get {
				return rotation;
			}
		}

		public Vector3 Scale {
			get {
				return scale;
			}
		}

		public bool HasTranslation {
			get {
				return hasTranslation;
			}
		}

		public bool HasRotation {
			get {
				return hasRotation;
			}
		}

		public bool HasScale {
			get {
				return hasScale;
			}
		}
	}

	[System.Serializable]
	public class AlbetiaG3DJAnimationState
	{
		public enum AnimationDirection
		{
			FORWARD,
			BACKWARD
		}

		[SerializeField]
		private float currentTime;

		/// <summary>
		/// Largest per-node maximum seen since the last Clear; it is the wrap point going forward
		/// and the start point going backward.
		/// </summary>
		[SerializeField]
		private float maxFrame;

		[SerializeField]
		private bool loop;

		[SerializeField]
		private float delayFactor;

		/// <summary>
		/// Grows on every update and is reset only by Clear, so the delay holds back playback once
		/// per take, not on each loop.
		/// </summary>
		[SerializeField]
		private float delayCounter;

		[SerializeField]
		private AnimationDirection direction;

		[SerializeField]
		private List<G3DJAnimationState> states = new List<G3DJAnimationState>();

		public void SetState(bool loop, float delay = 0)
		{
			this.loop = loop;
			delayFactor = delay;
		}

		public void AddAnimationState(GameObject objectRef, List<AlbetiaG3DJAnimationKeyframe> frames)
		{
			G3DJAnimationState state = new G3DJAnimationState (objectRef, frames);

			states.Add (state);

			// Example: node states with maxima 40 and 75 leave maxFrame at 75.
			float maxFrameRef = state.GetMaxFrame ();

			if (maxFrameRef > maxFrame) {
				maxFrame = maxFrameRef;
			}
		}

		public void UpdateAnimation(float deltaTime)
		{
			delayCounter += deltaTime;

			if (delayCounter >= delayFactor) {
				if (direction == AnimationDirection.FORWARD) {
					UpdateAnimationForward (deltaTime);
				} else if (direction == AnimationDirection.BACKWARD) {
					UpdateAnimationBackward (deltaTime);
				}
			}
		}

		private void UpdateAnimationForward(float deltaTime)
		{
			// Looping wraps before time is advanced; with loop off, currentTime keeps growing past
			// maxFrame and each node keeps receiving whatever keyframe GetMaxFrame returns for
			// that time.
			if (currentTime >= maxFrame && loop) {
				ResetAnimation ();
			}

			currentTime += deltaTime;

			foreach (var state in states) {
				var maxFrameValue = state.GetMaxFrame (currentTime);

				if (maxFrameValue != null && state.AttachedObject != null) {
					var currentTranslation = state.AttachedObject.transform.localPosition;
					var currentScale = state.AttachedObject.transform.localScale;
					var currentRotation = state.AttachedObject.transform.localRotation;
					// Each update moves halfway from the current transform to the key's value: x
					// going from 0 toward 10 gives 5, then 7.5, then 8.75. How fast a pose is
					// reached therefore depends on frame rate, not on key times.
					var lerpTime = 0.5f;

					if (maxFrameValue.HasTranslation) {
						state.AttachedObject.transform.localPosition = Vector3.Lerp (currentTranslation, maxFrameValue.Translation, lerpTime);
					}

					if (maxFrameValue.HasScale) {
						state.AttachedObject.transform.localScale = Vector3.Lerp (currentScale, maxFrameValue.Scale, lerpTime);
					}

					if (maxFrameValue.HasRotation) {
						state.AttachedObject.transform.localRotation = Quaternion.Lerp (currentRotation, maxFrameValue.Rotation, lerpTime);
					}
				}
			}
		}

		private void UpdateAnimationBackward(float deltaTime)
		{
			// Mirror of the forward step: the clock counts down and, when looping, wraps back to
			// maxFrame once it reaches 0 or below.
			if (currentTime <= 0.0f && loop) {
				ResetAnimation ();
			}

			currentTime -= deltaTime;

			foreach (var state in states) {
				var minFrameValue = state.GetMinFrame (currentTime);

				if (minFrameValue != null && state.AttachedObject != null) {
					var currentTranslation = state.AttachedObject.transform.localPosition;
					var currentScale = state.AttachedObject.transform.localScale;
					var currentRotation = state.AttachedObject.transform.localRotation;
					var lerpTime = 0.5f;

					if (minFrameValue.HasTranslation) {
						state.AttachedObject.transform.localPosition = Vector3.Lerp (currentTranslation, minFrameValue.Translation, lerpTime);
					}

					if (minFrameValue.HasScale) {
						state.AttachedObject.transform.localScale = Vector3.Lerp (currentScale, minFrameValue.Scale, lerpTime);
					}

					if (minFrameValue.HasRotation) {
						state.AttachedObject.transform.localRotation = Quaternion.Lerp (currentRotation, minFrameValue.Rotation, lerpTime);
					}
				}
			}
		}

		/// <summary>
		/// Leaves delayCounter alone; each node state is also told which end to restart from.
		/// </summary>
		public void ResetAnimation()
		{
			if (direction == AnimationDirection.FORWARD) {
				currentTime = 0.0f;
			} else if (direction == AnimationDirection.BACKWARD) {
				currentTime = maxFrame;
			}

			foreach (var state in states) {
				state.ResetAnimation (direction == AnimationDirection.BACKWARD);
			}
		}

		public float KeyTime {
			get { return currentTime; }
		}

		/// <summary>
		/// Each node state is reset before the list is dropped, and currentTime and delayCounter go
		/// back to 0 so the take and its delay play again.
		/// </summary>
		public void Clear()
		{
			foreach (var state in states) {
				state.Reset ();
			}

			maxFrame = 0.0f;
			currentTime = 0.0f;
			delayCounter = 0.0f;

			states.Clear ();
		}

		public AnimationDirection Direction {
			get {
				return direction;
			}

			set {
				direction = value;
			}
		}

		/// <summary>
		/// Only the direction flips; currentTime stays, so playback turns around from the current
		/// point rather than restarting.
		/// </summary>
		public void ToggleDirection()
		{
			if (direction == AnimationDirection.BACKWARD) {
				direction = AnimationDirection.FORWARD;
			} else if (direction == AnimationDirection.FORWARD) {
				direction = AnimationDirection.BACKWARD;
			}
		}
	}

	[System.Serializable]
	public class AlbetiaG3DJNodeAnimation
	{
		[SerializeField]
		private string boneID;

		[SerializeField]
		private List<AlbetiaG3DJAnimationKeyframe> keyframes;

		public AlbetiaG3DJNodeAnimation()
		{
			keyframes = new List<AlbetiaG3DJAnimationKeyframe>();
		}

		public void Parse(AlbetiaJSONValue json)
		{
			// A missing boneId becomes the string NULL, which the controller then compares against
			// node IDs.
			boneID = json.GetNode ("boneId").GetString ("NULL");

			// Keyframes are appended, so parsing into the same object twice leaves duplicate
			// frames in order.
			int count = json.GetNode ("keyframes").Count ();
			for (int i = 0; i < count; ++i) {
				AlbetiaG3DJAnimationKeyframe keyframe = new AlbetiaG3DJAnimationKeyframe ();
				keyframe.Parse (json.GetNode ("keyframes").GetNode (i));

				keyframes.Add (keyframe);
			}
		}

		public string ID {
			get {
				return boneID;
			}
		}

		public List<AlbetiaG3DJAnimationKeyframe> KeyFrames {
			get {
				return keyframes;
			}
		}
	}
}
