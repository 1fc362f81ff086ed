using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// There is one instance per local video path, found again through FindInstance. All instances
    /// share the single AlbetiaVideoPlayer, so loading one stream unloads another instance's
    /// stream.
    /// </summary>
    public class AlbetiaVideoInstance : MonoBehaviour
    {
        public delegate void OnVideoStreamReady();

        public const string RENDERING_KEY = "_Enabled";

        public const float RENDERING_ENABLED_VALUE = 1.0f;
        public const float RENDERING_DISABLED_VALUE = -1.0f;

        public const string MAIN_TEX_KEY = "_MainTex";
        public const string MASK_KEY = "_MaskCol";
        public const string SLOPE_KEY = "_slope";
        public const string THRESHOLD_KEY = "_thresh";

        public const int MAX_SKIP_FRAMES = 30;
        public const int MAX_ACTIVE_VIDEOS = 1;

        public const float VOLUME_ENABLED = 1.0f;
        public const float VOLUME_DISABLED = 0.0f;

        public string path;
        public Material movieMaterial;

        VideoPlayerHelper.MediaState currentState = VideoPlayerHelper.MediaState.NOT_READY;
        VideoPlayerHelper.MediaState previousState = VideoPlayerHelper.MediaState.NOT_READY;

        Texture2D videoTexture;
        /// <summary>
        /// This holds only the latest request made before the stream is ready. Each new request
        /// overwrites it.
        /// </summary>
        private enum QueuedAction { PAUSE, RESUME, RESTART, /* stops but does not reset video */ STOP, PLAY, NULL};
        QueuedAction queueAction = QueuedAction.NULL;

        float seekPosition = 0.0f;
        float savedSeekPosition = 0.0f;

        int skipFrames = 0;

        // is the video loaded and ready to go?
        private bool isReady = false;
        // has the video been setup? if not, we cannot really play it
        private bool isSetup = false;
        // flag to indicate whether updates should be done (to reduce unnecessary calls)
        private bool stopUpdate = false;

        OnVideoStreamReady onStreamReadyCallbacks;

        public Material MovieMaterial { get { return movieMaterial; } }

        /// <summary>
        /// Sets the function that determines which color in the video is classed as the mask
        /// Usage: slope greater than or equals to more color(s) will be included
        /// Usage: threshold larger means more color will be accepted
        /// The slope * threshold values are what determines what is/isnt masked
        /// Usage: This must be called AFTER movieMaterial has been set (i.e after SetupInstance is called)
        /// </summary>
        /// <param name="col">the mask color, alpha values are irrelevant</param>
        /// <param name="slope">higher = more darker colors accepted as part of the mask</param>
        /// <param name="threshold">higher = more lighter colors accepted as part of the mask</param>
        public void SetMaskColor(Color col, float slope, float threshold)
        {
            // there is no point in a null video
            if (movieMaterial == null)
                return;

            movieMaterial.SetColor(MASK_KEY, col);

            movieMaterial.SetFloat(SLOPE_KEY, slope);
            movieMaterial.SetFloat(THRESHOLD_KEY, threshold);
        }

        /// <summary>
        /// isReady must be set before the queued action is replayed. Play, Pause, Resume and Stop
        /// each test it and would otherwise only queue the request again. The callbacks registered
        /// while the stream was not ready run then.
        /// </summary>
        private void OnLoadCompleteCallback()
        {
            isReady = true;
            ProcessQueueAction();
            InvokeCallbacks();
        }

        /// <summary>
        /// The player calls this as an unload begins, before it stops the stream. Clearing the
        /// queue keeps a request made for the old stream from running when this instance loads
        /// again.
        /// </summary>
        private void OnUnloadCompleteCallback()
        {
            isReady = false;
            movieMaterial.SetFloat(RENDERING_KEY, RENDERING_DISABLED_VALUE);

            // The stream is gone, so its last state no longer holds; left as PLAYING, a Play or
            // Resume after the next load would take the already-playing branch.
            previousState = currentState;
            currentState = VideoPlayerHelper.MediaState.NOT_READY;

            queueAction = QueuedAction.NULL;
        }

        private void LoadVideo()
        {
            // Before SetupInstance there is no texture to hand to the player, and once ready the
            // stream is already bound.
            if (isReady || !isSetup)
                return;

            // request the container to load as fullscreen video!
            AlbetiaVideoPlayer.Instance.LoadVideo(path, videoTexture.GetNativeTexturePtr().ToInt32(), OnLoadCompleteCallback, OnUnloadCompleteCallback);
        }

        /// <summary>
        /// Ensures the OnVideoStreamReady delegate is called as soon as video is ready
        /// </summary>
        /// <param name="readyCallback"></param>
        public void AddOnReadyCallback(OnVideoStreamReady readyCallback)
        {
            if (readyCallback == null)
                return;

            // if we are already ready, just call this now
            if (isReady)
            {
                // It runs at once and is not stored, so it will not run again for a later load.
                readyCallback();
            }
            // otherwise we have to register the callback
            else
            {
                // remove duplicates (defensive)
                onStreamReadyCallbacks -= readyCallback;
                // safe to add now
                onStreamReadyCallbacks += readyCallback;
            }
        }

        private void InvokeCallbacks()
        {
            if (onStreamReadyCallbacks == null)
                return;

            // Registered callbacks are not removed after running, so each call runs all of them.
            onStreamReadyCallbacks();
        }

        public void SetupInstance(byte[] videoData, string videoName, string videoExts)
        {
            // FindInstance matches on this path. ConstructNewInstance reuses an instance only if
            // GetMovieLocalPath returns the same string for the same name and extensions.
            path = AlbetiaAPIHelper.SaveMovieLocalPath(videoData, videoName, videoExts);

            InitVideoTexture();

            // isSetup is set before the callbacks run, so a callback that calls Play can already
            // start the load. LoadVideo returns early until then.
            isSetup = true;
            // catch the case where we have property loaded before this
            InvokeCallbacks();
        }

        void InitVideoMaterial()
        {
            if (movieMaterial != null)
                return;

            movieMaterial = AlbetiaMaterialHelper.GetChromaKeyShader();

            // do not enable rendering at this point
            movieMaterial.SetFloat(RENDERING_KEY, RENDERING_DISABLED_VALUE);

            // set offset for image (otherwise it would be flipped)
            // Change scale if you want to change mapping of image to texture
            movieMaterial.SetTextureScale(MAIN_TEX_KEY, new Vector2(1.0f, -1.0f));
            // Scale -1 with offset 1 maps v to 1 - v, so v = 0 samples the top row and v = 1 the
            // bottom.
            movieMaterial.SetTextureOffset(MAIN_TEX_KEY, new Vector2(0.0f, 1.0f));
        }

        void InitVideoTexture()
        {
            if (videoTexture != null)
            {
                InitVideoMaterial();
                return;
            }

            // The texture is zero-sized; only its native pointer is used. LoadVideo passes that
            // pointer to the player as the texture to render into.
            videoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
            videoTexture.filterMode = FilterMode.Bilinear;
            videoTexture.wrapMode = TextureWrapMode.Clamp;

            InitVideoMaterial();

            movieMaterial.mainTexture = videoTexture;
        }

        

        /// <summary>
        /// Call this to indicate to this instance that the current video is to stop and stay that way
        /// Useful to call before loading new video instances
        /// </summary>
        public void Stop()
        {
            // if we are not ready, we have to wait until
            // thats because we cannot pause or stop the inner video
            if (!isReady)
            {
                // queue the action, it will be called once its ready
                queueAction = QueuedAction.STOP;
                // No load is requested here, so the queued STOP runs only when a load already in
                // progress completes.
                stopUpdate = true;
                return;
            }

            // prevent update loop from calling Update checks that god know why are broken in Unity
            stopUpdate = true;

            if (currentState == VideoPlayerHelper.MediaState.PLAYING ||
                currentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                // This is set by hand for the same reason as in Pause. Unlike Pause, no position
                // is kept, and the reset below makes a later Resume start at 0.
                HandleStateChange(VideoPlayerHelper.MediaState.PAUSED);
                AlbetiaVideoPlayer.Instance.Player.Pause();
            }

            // reset seek positions
            savedSeekPosition = 0.0f;
            seekPosition = 0.0f;
        }

        /// <summary>
        /// Will call Play again if the video is already playing
        /// </summary>
        public void Play(float seek = 0.0f)
        {
            // if we are not ready, we have to wait until
            // thats because we cannot pause or stop the inner video
            if (!isReady)
            {
                // if the video is set to play, it has to load first
                queueAction = QueuedAction.PLAY;
                // The seek is not queued. ProcessQueueAction replays PLAY as Play(0), so playback
                // starts from the beginning.
                LoadVideo();

                stopUpdate = false;
                return;
            }

            stopUpdate = false;

            if (currentState == VideoPlayerHelper.MediaState.PLAYING ||
                currentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                seekPosition = seek;
                savedSeekPosition = seek;
                AlbetiaVideoPlayer.Instance.Player.SeekTo(seekPosition);
                
                return;
            }

            seekPosition = seek;
            savedSeekPosition = seek;
            // Restarting the count mutes audio and halts state polling in Update for the next 29
            // frames. This also happens on each loop restart after REACHED_END.
            skipFrames = 0;
            AlbetiaVideoPlayer.Instance.Player.Play(false, seekPosition);
        }

        public void Resume()
        {
            if (!isReady)
            {
                queueAction = QueuedAction.RESUME;
                LoadVideo();

                stopUpdate = false;
                return;
            }

            stopUpdate = false;

            // if we are currently playing, do not apply a new seek
            if (currentState == VideoPlayerHelper.MediaState.PLAYING ||
                currentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                return;
            }

            // This is the position Pause saved, 0 after Stop, or the seek of the last Play.
            seekPosition = savedSeekPosition;
            Play(seekPosition);
        }

        public void Restart()
        {
            // If the stream is not ready, Play replaces this with PLAY. If it is ready, the value
            // stays RESTART until an unload clears it.
            queueAction = QueuedAction.RESTART;

            Play(0);
        }

        /// <summary>
        /// Pauses the video, below plays will resume at the paused position
        /// </summary>
        public void Pause()
        {
            // if we are not ready, we have to wait until
            // thats because we cannot pause or stop the inner video
            if (!isReady)
            {
                // queue the pause, we will pause once its ready to do so
                queueAction = QueuedAction.PAUSE;
                // No load is requested here, so the queued PAUSE runs only when a load already in
                // progress completes.
                stopUpdate = true;
                return;
            }

            // prevent update loop from calling Update checks that god know why are broken in Unity
            stopUpdate = true;

            // no point continuing if we are already paused
            if (currentState == VideoPlayerHelper.MediaState.PAUSED)
                return;

            // get last position
            seekPosition = AlbetiaVideoPlayer.Instance.Player.GetCurrentPosition();
            savedSeekPosition = seekPosition;

            // The state is set by hand because stopUpdate keeps Update from polling the player and
            // reporting PAUSED. PAUSED keeps the material rendering.
            HandleStateChange(VideoPlayerHelper.MediaState.PAUSED);
            AlbetiaVideoPlayer.Instance.Player.Pause();
        }

        /// <summary>
        /// Handles a state change - performed on update loop mostly
        /// </summary>
        /// <param name="newState"></param>
        void HandleStateChange(VideoPlayerHelper.MediaState newState)
        {
            previousState = currentState;
            currentState = newState;

            // turn on
            if (currentState == VideoPlayerHelper.MediaState.PLAYING ||
                currentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN ||
                currentState == VideoPlayerHelper.MediaState.PAUSED)
            {
                // enable video when playing
                movieMaterial.SetFloat(RENDERING_KEY, RENDERING_ENABLED_VALUE);
                // increase volume
                AlbetiaVideoPlayer.Instance.Player.SetVolume(VOLUME_ENABLED);
            }
            else // turn off
            {
                // disable video when not playing
                movieMaterial.SetFloat(RENDERING_KEY, RENDERING_DISABLED_VALUE);
                // remove volume
                AlbetiaVideoPlayer.Instance.Player.SetVolume(VOLUME_DISABLED);
            }
        }

        private void Update()
        {
            if (!isReady)
                return;

            // The count goes up before the check, so Update returns while it is 1 to 29 and first
            // polls the player on the 30th frame. That is about half a second at 60 frames per
            // second.
            skipFrames++;

            // we only start playing once we skip a certain number of frames
            // the reason for this is Unity draws a first texture when the video (unplayed) video is displayed
            // which resulted in the texture not updating. we need to prime it to the correct texture on first frame
            // otherwise a blank texture will be displayed forever!
            if (skipFrames < MAX_SKIP_FRAMES)
            {
                // disable audio while loading
                AlbetiaVideoPlayer.Instance.Player.SetVolume(VOLUME_DISABLED);
                return;
            }


            // we have requested to stop the video so do not update
            if (stopUpdate)
                return;

            // do a call to deal with any updates
            VideoPlayerHelper.MediaState state = AlbetiaVideoPlayer.Instance.Player.UpdateVideoData();

            // handle state changes
            if (state != currentState)
            {
                // This runs only on a change, so material and volume are set once per transition
                // rather than every frame.
                HandleStateChange(state);
            }

            // if we are playing video, we should reset the GL renderer
            // This pevents a weird model offset bug where the video maybe rendered below the model!
            if (currentState == VideoPlayerHelper.MediaState.PLAYING ||
                currentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN ||
                currentState == VideoPlayerHelper.MediaState.PAUSED)
            {
                // forces render state to update - fixes the video render below model bug
                GL.InvalidateState();
            }

            // reset the videos when completed
            if (currentState == VideoPlayerHelper.MediaState.REACHED_END)
                Restart();
        }

        /// <summary>
        /// Attaches a Green-Screen video to the given GameObject
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="hexColor"></param>
        /// <param name="slope"></param>
        /// <param name="threshold"></param>
        public void AttachGreenVideo(GameObject obj, Color hexColor, float slope, float threshold)
        {
            // do not attach if youre not ready
            if (!isSetup)
                return;

            // no need if the object is not defined
            if (obj == null)
                return;

            Renderer rend = obj.GetComponent<Renderer>();
            if (rend == null)
                rend = obj.AddComponent<MeshRenderer>();

            // set the color mask range etc
            SetMaskColor(hexColor, slope, threshold);

            if (MovieMaterial != null)
                rend.material = MovieMaterial;
        }

        /// <summary>
        /// Attempts to find the VideoInstance using the defined path as a reference
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static AlbetiaVideoInstance FindInstance(string path)
        {
            // FindObjectsOfType skips inactive objects, so an instance on an inactive GameObject
            // is not found and a second one would be created.
            AlbetiaVideoInstance[] instances = FindObjectsOfType<AlbetiaVideoInstance>();

            foreach (AlbetiaVideoInstance instance in instances)
            {
                // found the instance, return it
                if (instance.path.CompareTo(path) == 0)
                    return instance;
            }

            return null;
        }

        public static AlbetiaVideoInstance ConstructNewInstance(byte[] videoData, string videoName, string videoExts, OnVideoStreamReady rdyCallback = null)
        {

            string localPath = AlbetiaAPIHelper.GetMovieLocalPath(videoName, videoExts);

            // attempt to find the current instance
            AlbetiaVideoInstance instance = FindInstance(localPath);

            // if we have found the instance, we should reuse the same material as currently loaded video
            // so that the 3D scene doesnt change
            if (instance != null)
            {
                // The existing instance keeps its saved file, and videoData is not written again.
                instance.AddOnReadyCallback(rdyCallback);
                return instance;
            }

            // otherwise, no instance was found, create new gameobject and attach a new instance to it
            GameObject go = new GameObject("AlbetiaVideoInstance_" + videoName);
            // add instance to it - this holds the material for the video and will be reused
            instance = go.AddComponent<AlbetiaVideoInstance>();
            // The callback is registered before SetupInstance, whose InvokeCallbacks then runs it.
            instance.AddOnReadyCallback(rdyCallback);
            // call setup to apply extra data
            instance.SetupInstance(videoData, videoName, videoExts);

            return instance;
        }

        /// <summary>
        /// Generally called when video is ready, needed as the video will be loaded internally
        /// and we need to resume the playback
        /// </summary>
        void ProcessQueueAction()
        {
            // a pause was requested when the stream was not loaded
            if (queueAction == QueuedAction.PAUSE)
            {
                // isReady is already true here, so each call takes its ready branch. queueAction
                // is not cleared here, and only an unload resets it.
                Pause();
            }
            else if (queueAction == QueuedAction.RESUME)
            {
                Resume();
            }
            else if (queueAction == QueuedAction.PLAY)
            {
                Play(0f);
            }
            else if (queueAction == QueuedAction.RESTART)
            {
                Restart();
            }
            else if (queueAction == QueuedAction.STOP)
            {
                Stop();
            }
        }
    }
}
