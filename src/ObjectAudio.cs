/*
 * Describes an audio object and the controller that plays it. With a "File" node, parsing
 * registers a per-ID callback and starts the file's fetch, completing once the callback stores the
 * file's audio instance; without a file it completes at once. Spawning a complete object creates a
 * GameObject whose controller is set to that audio, and the controller forwards each playback
 * command to the audio when present.
 */
using System;
using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class ObjectAudioFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new ObjectAudio();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class ObjectAudio : StreamObject
	{
		public ObjectAudio() : base(APIEndpointType.ARContent)
		{
		}

		private AlbetiaAudioInstance aud;

		/// <summary>
		/// The audio File is fetched like ObjectVideo's movie; without one the object completes at
		/// once.
		/// </summary>
		protected override void ParseData(AlbetiaJSONValue json)
		{
			if (!json.GetNode("File").IsNullNode())
			{
				int id = json.GetNode("File").GetInt();

				CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.File, id, OnFetchComplete);
				RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchAPI(APIEndpointType.File, id, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
			}
			else
			{
				Complete();
			}
		}

		public override GameObject SpawnVisual()
		{
			if (IsComplete)
			{
				GameObject spawn = new GameObject(ObjectTitle);
				// If the object completed without a file, aud is null and every controller command
				// does nothing.
				spawn.AddComponent<AlbetiaAudioController>().Set(aud);
				return spawn;
			}

			return base.SpawnVisual();
		}

		private void OnFetchComplete(StreamObject obj)
		{
			// Stream casts to ObjectFile, so a callback object of any other type throws.
			aud = obj.Stream<ObjectFile>().Audio;
			Complete();
		}
	}

    public class AlbetiaAudioController : AlbetiaObjectController
    {
        private AlbetiaAudioInstance aud;
        public AlbetiaAudioController()
        { }
        public void Set(AlbetiaAudioInstance aud)
        {
            this.aud = aud;
            // Playback starts immediately when ShouldPlay is true, so assigning audio can start
            // sound.
            if (ShouldPlay) { Play(); }
        }
        public override void Play()
        {
            if (aud != null) { aud.Play(); }
        }
        public override void Pause()
        {
            if (aud != null) { aud.Pause(); }
        }
        public override void Resume()
        {
            if (aud != null) { aud.Resume(); }
        }
        public override void Stop()
        {
            if (aud != null) { aud.Stop(); }
        }
        public override void Restart()
        {
            if (aud != null) { aud.Restart(); }
        }
    }
}
