using System;
using UnityEngine;
using Albetia;

namespace Albetia
{
    [Serializable]
    public class PlayVideoAction : AlbetiaClickableAction
    {
        private AlbetiaVideoInstance tex = null;

        /// <summary>
        /// A null video leaves tex unset, and PerformAction then does nothing.
        /// </summary>
        public PlayVideoAction(AlbetiaVideoInstance r_tex)
        {
            if (r_tex == null)
            {
                return;
            }

            tex = r_tex;
        }

        public override void PerformAction()
        {
            if (tex != null)
            {
                // Playback always starts from time 0.
                tex.Play(0f);
            }
        }
    }
}
