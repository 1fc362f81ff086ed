/*
 * Describes a downloadable 3D model and its animation settings. Parsing reads the data name and,
 * only when it differs from the stored one, builds a model from the asset URL, reads the animation
 * settings and starts a text fetch. The fetch callback parses the model and fetches its remaining
 * files, completing either directly or after threaded parsing finishes. Spawning a complete object
 * instantiates the model and copies the animation settings onto its animation controller when one
 * is present.
 */
using System;

using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Object3DFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new Object3D ();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Object3D : StreamObject
	{
		private AlbetiaG3DJModel meshData;
		private string name;

		private Object3DAnimationState animState;

		public Object3D() : base(APIEndpointType.ARContent)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			if (!json.GetNode ("Data").GetNode ("Filename").IsNullNode ())
			{
				string dataName = json.GetNode ("Data").GetNode ("Name").GetString ();

				// new data
				if (dataName.CompareTo (name) != 0) {
					
					name = dataName;

					AlbetiaURL url = AlbetiaAPIHelper.GetAssetURL (json.GetNode ("Data").GetNode ("Filename").GetString ());
					meshData = new AlbetiaG3DJModel(name, url.Url);

					animState = new Object3DAnimationState (json.GetNode ("Object3DAnimation"));

					RegisterDownloadTracker (CMSApplication.Instance.Fetcher.FetchText (url, new AlbetiaWWWTaskManagerCallback (OnFetchComplete),
                        AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
				}else{
					// same data, dont refetch
					Complete ();
				}
			}else{
				Complete ();
			}
		}

		private void OnFetchComplete(AlbetiaURL url, AlbetiaWWWData data)
		{
			if (data.IsValid) {

				// if everything is OK, fetch any remaining files
				if (CMSApplication.Instance.isThreaded) {
					meshData.Parse (data.Data, OnG3DJThreadCompleted);
				}else{
					meshData.Parse (data.Data, null);
					meshData.Fetch(OnG3DJCompleted);

					Complete ();
				}
			}else{
				// file data is invalid
				Complete ();
			}
		}

		public override GameObject SpawnVisual()
		{
			// meshData stays null when no Filename node was present, and so does animState, so
			// such objects fall back to the placeholder even though they are complete.
			if (IsComplete && meshData != null) {
				GameObject model = meshData.Spawn ();

				// 3D Anim functionality
				if (animState.HasAnimation) {
					AlbetiaG3DJAnimationController animController = model.GetComponent <AlbetiaG3DJAnimationController> ();

					if (animController != null) {

						animController.animationDelay = animState.StartDelay;

						// Play states map as follows: loaded turns auto-animate on without
						// looping, loop turns looping on with auto-animate off, and paused turns
						// both off.
						if (animState.AnimPlayState == Object3DAnimationState.PlayState.loaded) {
							animController.autoAnimate = true;
						} else {
							animController.autoAnimate = false;
						}

						if (animState.AnimPlayState == Object3DAnimationState.PlayState.loop) {
							animController.isLooping = true;
						} else {
							animController.isLooping = false;
						}

						if (animState.AnimPlayState == Object3DAnimationState.PlayState.paused) {
							animController.autoAnimate = false;
						}

						// With only two start states, one of these branches always runs; the start
						// state defaults to forward when the JSON matched neither.
						if (animState.AnimStartState == Object3DAnimationState.StartState.backward) {
							animController.animDirection = AlbetiaG3DJAnimationState.AnimationDirection.BACKWARD;
						}

						if (animState.AnimStartState == Object3DAnimationState.StartState.forward) {
							animController.animDirection = AlbetiaG3DJAnimationState.AnimationDirection.FORWARD;
						}
					}
				}

				return model;
			}
			
			return base.SpawnVisual ();
		}

		private void OnG3DJThreadCompleted()
		{
			meshData.Fetch(OnG3DJCompleted);
			// Complete is called right after the extra file fetch starts, so it does not wait for
			// OnG3DJCompleted.
			Complete ();
		}

		private void OnG3DJCompleted()
		{
		}

		public string Name
		{
			get { return name; }
		}

		public AlbetiaG3DJModel MeshData
		{
			get { return meshData; }
		}
	}

	// holds animation state data
	[Serializable]
	public class Object3DAnimationState
	{
		public enum StartState{
			forward,
			backward
		}

		public enum PlayState{
			paused,
			loaded,
			loop
		}

		/// <summary>
		/// These fields keep their defaults when the node is null or a value doesn't match: no
		/// animation, forward, zero delay and loop.
		/// </summary>
		private bool hasAnimation;
		private Object3DAnimationState.StartState startState;
		private float startDelay = 0.0f;
		private Object3DAnimationState.PlayState playState = Object3DAnimationState.PlayState.loop;

		public Object3DAnimationState(AlbetiaJSONValue json)
		{
			if (json.IsNullNode ()) {
				return;
			}

			hasAnimation = json.GetNode ("HasAnimation").GetBool();
			startDelay = json.GetNode ("Delay").GetFloat ();

			// get play state
			string playStateVal = json.GetNode("PlayState").GetString ("NULL");

			// loaded
			if (playStateVal.CompareTo (PlayState.loaded.ToString ()) == 0) {
				// CompareTo matching is case-sensitive against the enum names. For example,
				// "Paused" matches nothing, so the default loop remains.
				playState = PlayState.loaded;
			}

			// paused
			if (playStateVal.CompareTo (PlayState.paused.ToString ()) == 0) {
				playState = PlayState.paused;
			}

			// loop
			if (playStateVal.CompareTo (PlayState.loop.ToString ()) == 0) {
				playState = PlayState.loop;
			}

			// get start state
			string startStateVal = json.GetNode("StartState").GetString ("NULL");

			// backward
			if (startStateVal.CompareTo (StartState.backward.ToString ()) == 0) {
				startState = StartState.backward;
			}

			// forward
			if (startStateVal.CompareTo (StartState.forward.ToString ()) == 0) {
				startState = StartState.forward;
			}
		}

		public bool HasAnimation
		{
			get{ return hasAnimation; }
		}

		public Object3DAnimationState.PlayState AnimPlayState
		{
			get{ return playState; }
		}

		public Object3DAnimationState.StartState AnimStartState
		{
			get{ return startState; }
		}

		public float StartDelay
		{
			get{ return startDelay; }
		}
	}
}
