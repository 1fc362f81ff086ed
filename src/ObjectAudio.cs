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

		/// <summary>
		/// Parses nothing and never calls Complete, so the object stays incomplete and callbacks
		/// waiting on it never fire.
		/// </summary>
		protected override void ParseData(AlbetiaJSONValue json)
		{
		}
	}

    public class AlbetiaaudController : AlbetiaObjectController
    {
        private AlbetiaAudioInstance aud;
        public AlbetiaaudController()
        { }
        /// <summary>
        /// Starts playback right away when the controller was already flagged to play before the
        /// instance arrived.
        /// </summary>
        public void Set(AlbetiaAudioInstance aud)
        {
            this.aud = aud;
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
