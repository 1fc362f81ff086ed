/*
 * Forwards each adapter hook to a UnityEvent, so responses to fetch, restart and loading can be
 * wired up as listeners instead of in code.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace Albetia
{
	public class DefaultAlbetiaAdapter : AlbetiaUserAdapter
    {
        public UnityEvent onPreFetchCallback = new UnityEvent();
        public UnityEvent onPostFetchCallback = new UnityEvent();
        public UnityEvent onRestartCallback = new UnityEvent();
        public OnLoadEvent onLoadingCallback = new OnLoadEvent();

        public override void OnPreFetch()
        {
            onPreFetchCallback.Invoke();
        }

        public override void OnPostFetch()
        {
            onPostFetchCallback.Invoke();
        }

        public override void OnRestart()
        {
            onRestartCallback.Invoke();
        }

        public override void OnLoading(float percentLoaded)
        {
            onLoadingCallback.Invoke(percentLoaded);
        }

        /// <summary>
        /// Serializable float event type, so the loading listener, which receives the percentage,
        /// can be shown and assigned in the Inspector.
        /// </summary>
        [Serializable]
        public class OnLoadEvent : UnityEvent<float> { }
    }
}
