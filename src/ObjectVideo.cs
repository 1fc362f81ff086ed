/*
 * Builds chroma-keyed video planes from AR-content JSON. ParseData reads the key colour, slope,
 * threshold and animation settings. It then either completes at once or waits for the referenced
 * File record, whose Movie becomes this object's video. SpawnVisual keeps one inactive template
 * plane with the green-screen video attached and returns an active clone on each call. Every clone
 * gets an AlbetiaVideoController pointing at that same video instance.
 */
using UnityEngine;

namespace Albetia
{
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class ObjectVideoFactory : StreamFactory 
    {
        public override StreamObject NewObject ()
        {
            return new ObjectVideo ();
        }
    }

    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class ObjectVideo : StreamObject {
        private AlbetiaVideoInstance video;
        private Color hexColor;
        private float slope;
        private float threshold;
        private ObjectVideoAnimationState animState;
        private GameObject spawnedObject;

        public ObjectVideo () : base (APIEndpointType.ARContent) 
        {
        }

        protected override void ParseData (AlbetiaJSONValue json) 
        {
            // An unparsable hex gives the default chroma key, 40a74a.
            hexColor = ConvertHexKey (json.GetNode ("ChromaKeyHex").GetString ());
            // float.Parse throws on a missing or non-numeric value; the invariant culture reads the
            // CMS's "0.5" the same way whatever the device's locale.
            slope = float.Parse (json.GetNode ("Slope").GetString (), System.Globalization.CultureInfo.InvariantCulture);
            threshold = float.Parse (json.GetNode ("Threshold").GetString (), System.Globalization.CultureInfo.InvariantCulture);
            // A missing ObjectVideoAnimation node yields the defaults, which are the loaded state
            // and a zero delay.
            animState = new ObjectVideoAnimationState (json.GetNode ("ObjectVideoAnimation"));

            // The File check runs after the floats are parsed, so a bad Slope or Threshold throws
            // before any fetch is started and before Complete can run.
            if (!json.GetNode ("File").IsNullNode ()) 
            {
                int id = json.GetNode ("File").GetInt ();

                // On this path Complete comes from OnFetchComplete, once the File record's stream
                // object has finished.
                CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.File, id, OnFetchComplete);
                RegisterDownloadTracker (CMSApplication.Instance.Fetcher.FetchAPI (APIEndpointType.File, id, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
            }
            else 
            {
                Complete ();
            }

        }

        /// <summary>
        /// Adds the '#' so that a bare hex such as ff0000 parses. A null value becomes just "#",
        /// which fails the parse and falls back to the default key, as does any other malformed
        /// value.
        /// </summary>
        private Color ConvertHexKey(string htmlHex) 
        {
            Color r_color = new Color ();
            if (!ColorUtility.TryParseHtmlString ("#" + htmlHex, out r_color))
                ColorUtility.TryParseHtmlString ("#40a74a", out r_color);
            return r_color;
        }

        public Color HexKey { get { return hexColor; } }

        public override UnityEngine.GameObject SpawnVisual ()
        {
            if (IsComplete) 
            {
                if (spawnedObject == null) 
                {
                    GameObject target = AlbetiaHelper.GetPlane ();
                    target.name = ObjectTitle;

                    // When the file had no Movie, the plane is still built, just with no video
                    // attached.
                    if (video != null) {
                        video.AttachGreenVideo (target, HexKey, slope, threshold);
                    }

                    spawnedObject = target;

                    spawnedObject.SetActive (false);
                }

                // Each clone gets its own controller, but all of them point to the same
                // AlbetiaVideoInstance, so a play, pause or stop through any clone acts on that
                // one shared video.
                GameObject spawn = GameObject.Instantiate (spawnedObject);
                spawn.AddComponent<AlbetiaVideoController>().Set(video);
                spawn.SetActive (true);
                return spawn;
            }

            return base.SpawnVisual ();
        }

        private void OnFetchComplete (StreamObject obj) 
        {
            video = obj.Stream<ObjectFile> ().Movie;
            Complete ();
        }
    }

    /// <summary>
    /// Holds the start delay and play state parsed from an animation node. It defaults to the
    /// loaded state with zero delay when the node is null.
    /// </summary>
    public class ObjectVideoAnimationState {
        public enum PlayState {
            paused,
            loaded,
            loop
        }
        private float startDelay;
        private PlayState state = PlayState.loaded;

        public ObjectVideoAnimationState (AlbetiaJSONValue json) 
        {
            if (json.IsNullNode ()) 
            {
                return;
            }

            startDelay = json.GetNode ("Delay").GetFloat ();

            // The "NULL" default matches no state name, so a missing or unknown PlayState keeps
            // the loaded default. The comparison is case-sensitive, so "Loop" does not match loop.
            string playStateVal = json.GetNode ("PlayState").GetString ("NULL");

            if (playStateVal.CompareTo (PlayState.loaded.ToString ()) == 0) 
            {
                state = PlayState.loaded;
            }

            if (playStateVal.CompareTo (PlayState.paused.ToString ()) == 0) 
            {
                state = PlayState.paused;
            }

            if (playStateVal.CompareTo (PlayState.loop.ToString ()) == 0) 
            {
                state = PlayState.loop;
            }
        }

        public PlayState AnimPlayState { get { return state; } }
        public float Delay { get { return startDelay; } }
    }

    /// <summary>
    /// Drives one video instance for a spawned clone. Every control method does nothing while no
    /// video has been set.
    /// </summary>
    public class AlbetiaVideoController : AlbetiaObjectController 
    {
        private AlbetiaVideoInstance video;

        /// <summary>
        /// Starts playback right away if ShouldPlay is true at the moment of this call. Otherwise
        /// playback waits for an explicit Play.
        /// </summary>
        public void Set(AlbetiaVideoInstance vid)
        {
            video = vid;

            if (ShouldPlay) 
            {
                Play();
            }
        }

        public override void Play() 
        {
            if (video != null) 
            {
                video.Play (0);
            }
        }

        public override void Pause () {
            if (video != null) 
            {
                video.Pause ();
            }
        }


        public override void Resume () 
        {
            if (video != null) 
            {
                video.Resume ();
            }
        }

        public override void Stop () {
            if (video != null) 
            {
                video.Stop ();
            }
        }

        public override void Restart () {
            if (video != null) 
            {
                video.Restart ();
            }
        }

    }
}
