using System.Collections;
using UnityEngine;

namespace Albetia
{
    public class AlbetiaVideoPlayer : MonoBehaviour
    {
        private static AlbetiaVideoPlayer _INSTANCE;

        private VideoPlayerHelper player;
        private bool wasInitSuccessful = false;
        /// <summary>
        /// Two buffer objects rotate: current holds the loaded stream and queued holds the next
        /// request. unloadingCurrentBuffer is set only while an unload runs.
        /// </summary>
        private VideoBuffer currentBuffer = new VideoBuffer();
        private VideoBuffer queuedBuffer = new VideoBuffer();
        private VideoBuffer unloadingCurrentBuffer = null;

        public delegate void OnLoadingComplete();
        public delegate void OnUnloadComplete();

        public static AlbetiaVideoPlayer Instance
        {
            get
            {
                // Unity reports a destroyed object as null, so a destroyed player is replaced by a
                // new one with a new helper.
                if (_INSTANCE == null)
                {
                    _INSTANCE = InstanceCreator.GenerateInstance<AlbetiaVideoPlayer>();
                    _INSTANCE.Setup();
                }

                return _INSTANCE;
            }
        }

        private void Setup()
        {
            player = new VideoPlayerHelper();
            wasInitSuccessful = player.Init();
        }

        private void Update()
        {
            // we are swapping the buffers
            if (queuedBuffer != null && queuedBuffer.isSet && currentBuffer != null)
            {
                unloadingCurrentBuffer = currentBuffer;
                // While null, a second swap cannot start during the unload. LoadVideo requests
                // made meanwhile overwrite the queued buffer's fields.
                currentBuffer = null;
                // The old stream's unload callback runs first, then the player stops and unloads,
                // then SwapBuffers starts the queued load. On the first load the unset initial
                // buffer calls SwapBuffers at once, in this frame.
                unloadingCurrentBuffer.Unload(SwapBuffers);
            }
        }

        /// <summary>
        /// The finished buffer is cleared and reused as the next queue slot. Its callbacks are
        /// dropped so the old instance is not called again.
        /// </summary>
        private void SwapBuffers()
        {
            currentBuffer = queuedBuffer;
            unloadingCurrentBuffer.isSet = false;
            unloadingCurrentBuffer.loadingCallback = null;
            unloadingCurrentBuffer.unloadCallback = null;
            queuedBuffer = unloadingCurrentBuffer;

            currentBuffer.Load();
            unloadingCurrentBuffer = null;
        }

        public void LoadVideo(string path, int textureID, OnLoadingComplete loading, OnUnloadComplete unload)
        {
            // do not proceed if we are missing callbacks
            if (loading == null || unload == null)
                return;

            // defensive check only - this will simply invoke the callback functions without doing anything
            // anything and subsequently cause the Shader to display nothing better than a crash
            if (!wasInitSuccessful)
            {
                // Only the loading callback runs, so the caller becomes ready with no stream
                // loaded.
                loading();
                return;
            }

            if (currentBuffer != null && currentBuffer.path.CompareTo(path) == 0)
            {
                return;
            }

            // A queued request for a different path is replaced, and its callbacks are dropped
            // without being called.
            if (queuedBuffer.isSet && queuedBuffer.path.CompareTo(path) == 0)
            {
                return;
            }

            queuedBuffer.isLoading = false;
            queuedBuffer.isUnloading = false;
            queuedBuffer.loadingCallback = loading;
            queuedBuffer.unloadCallback = unload;
            queuedBuffer.textureID = textureID;
            queuedBuffer.path = path;
            queuedBuffer.isSet = true;
        }

        public VideoPlayerHelper Player
        {
            get { return player; }
        }

        public VideoPlayerHelper.MediaState UpdateVideo()
        {
            if (!wasInitSuccessful)
                return VideoPlayerHelper.MediaState.ERROR;

            return player.UpdateVideoData();
        }

        internal class VideoBuffer
        {
            public string path = "NULL";
            public bool isSet = false;
            public OnUnloadComplete unloadCallback = null;
            public OnLoadingComplete loadingCallback = null;
            public int textureID = 0;
            public bool isUnloading = false;
            public bool isLoading = false;

            public void Unload(OnUnloadComplete complete = null)
            {
                // An unset buffer with a callback completes at once. Without a callback it still
                // stops and unloads the player.
                if (!isSet && complete != null)
                {
                    complete();
                    return;
                }

                // A second Unload while one runs is ignored, along with its callback.
                if (!isUnloading)
                {
                    isUnloading = true;
                    AlbetiaVideoPlayer.Instance.StartCoroutine(UnloadVideoResources(complete));
                }
            }

            public void Load(OnLoadingComplete complete = null)
            {
                if (!isSet && complete != null)
                {
                    complete();
                    return;
                }

                if (!isLoading)
                {
                    isLoading = true;
                    AlbetiaVideoPlayer.Instance.StartCoroutine(LoadVideoResources(complete));
                }
            }

            private IEnumerator UnloadVideoResources(OnUnloadComplete complete)
            {
                // invoke this first before doing any unloading, otherwise underlying video will drop bytes
                // ideally it should wait until isLoading = false, if that ever becomes a problem
                // we can disable rendering at which point there would be nothing to drop
                if (unloadCallback != null)
                {
                    unloadCallback();
                }

                // attempt to prevent miracle access violation error which really does not make sense
                // if isLoading is true, it will wait until it loads before unloading
                // otherwise if isLoading = false, we will just unload immediately
                while (isLoading)
                    yield return null;

                // stop any playback
                AlbetiaVideoPlayer.Instance.Player.Stop();
                // unload all references
                AlbetiaVideoPlayer.Instance.Player.Unload();

                isUnloading = false;

                if (complete != null)
                {
                    complete();
                }
            }

            private IEnumerator LoadVideoResources(OnLoadingComplete complete)
            {
                // attempt to prevent miracle access violation error which really does not make sense
                // if isLoading is true, it will wait until it loads before unloading
                if (isUnloading)
                    yield return null;

                // tell the underlying plugin to load
                AlbetiaVideoPlayer.Instance.Player.Load(path, VideoPlayerHelper.MediaType.ON_TEXTURE_FULLSCREEN, false, 0.0f);

                // do a blocking update for minimum of a single frame or until its complete
                VideoPlayerHelper.MediaState status;
                while ((status = AlbetiaVideoPlayer.Instance.Player.GetStatus()) != VideoPlayerHelper.MediaState.READY &&
                    status != VideoPlayerHelper.MediaState.ERROR)
                {
                    // Polled once per frame; the callbacks below run only after the status reaches
                    // READY or ERROR. After ERROR the caller is ready with no stream, and its
                    // update then reports the error state.
                    yield return null;
                }

                // Tell the underlying plugin the texture the video should render to once its ready
                AlbetiaVideoPlayer.Instance.Player.SetVideoTextureID(textureID);

                isLoading = false;

                // need to let caller know this has been completed first; a caller whose unload has
                // already begun was told the stream is gone and is not told it is ready
                if (loadingCallback != null && !isUnloading)
                {
                    // This marks the instance ready and replays its queued action, so the texture
                    // ID must already be set.
                    loadingCallback();
                }

                // resume any calls after everything has been dealt with
                if (complete != null)
                {
                    complete();
                }
            }
        }
    }
}
