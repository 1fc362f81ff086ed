using System;
using UnityEngine;
using Albetia;

namespace Albetia
{
    [Serializable]
    public class PlayVideoAction : AlbetiaClickableAction
    {
        private AlbetiaVideoInstance video = null;

        /// <summary>
        /// A null video leaves video unset, and PerformAction then does nothing.
        /// </summary>
        public PlayVideoAction(AlbetiaVideoInstance r_video)
        {
            if (r_video == null)
            {
                return;
            }

            video = r_video;
        }

        public override void PerformAction()
        {
            if (video != null)
            {
                // Playback always starts from time 0.
                video.Play(0f);
            }
        }
    }
}
