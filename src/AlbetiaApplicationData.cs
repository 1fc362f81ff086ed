#pragma warning disable 0618

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace Albetia
{
	/// <summary>
	/// Albetia StreamObject Data Entry. Descriptive of how a streamobject is founds, handled and where in the 3D space it should be
	/// </summary>
    [Obsolete("Module Replaced. No longer required. Handled internally.")]
    public class AlbetiaApplicationData : MonoBehaviour {
        /// <summary>
        /// Listeners receive the object only once it reports IsComplete, so its parsed fields and
        /// downloads are ready when the handler runs.
        /// </summary>
        public delegate void OnStreamLoaded(StreamObject obj);

        [SerializeField]
        private string appRawData;

        [NonSerialized]
        private bool savingCache = false;

        /// <summary>
        /// One multicast delegate per endpoint, fired for every completed object of that endpoint.
        /// </summary>
        private Dictionary<APIEndpointType, OnStreamLoaded> callbacks = new Dictionary<APIEndpointType, OnStreamLoaded>();
        /// <summary>
        /// Listeners keyed first by endpoint and then by database ID, fired only for that one
        /// record.
        /// </summary>
        private Dictionary<APIEndpointType, Dictionary<int, OnStreamLoaded>> idCallbacks = new Dictionary<APIEndpointType, Dictionary<int, OnStreamLoaded>>();

        private static Dictionary<string, StreamFactory> factories;

        private List<StreamObject> objects = new List<StreamObject>();

        static AlbetiaApplicationData()
        {
            // Keys are the enum names as strings, so OnFetchComplete matches them against the raw
            // "ObjectType" text of a record.
            factories = new Dictionary<string, StreamFactory>
            {
                { APIObjectType.Object2D.ToString(), new Object2DFactory() },
                { APIObjectType.Object3D.ToString(), new Object3DFactory() },
                { APIObjectType.YouTubeVideo.ToString(), new YoutubeFactory() },
                { APIObjectType.Beacon.ToString(), new BeaconFactory() },
                { APIObjectType.GeoLocation.ToString(), new GeoLocationFactory() },
                { APIObjectType.ImageMarker.ToString(), new ImageMarkerFactory() },
                { APIObjectType.Scene.ToString(), new SceneFactory() },
                { APIObjectType.ObjectButton.ToString(), new ObjectButtonFactory() },
                { APIObjectType.File.ToString(), new ObjectFileFactory() },
                { APIObjectType.ObjectVideo.ToString(), new ObjectVideoFactory() },
                { APIObjectType.ObjectAudio.ToString(), new ObjectAudioFactory() },
                { APIObjectType.CylinderMarker.ToString(), new CylinderMarkerFactory() }
            };
        }

        public static void AddNewFactory(string objType, StreamFactory factory)
        {
            // An existing key wins, so this cannot replace a default factory; a second call with
            // the same key is ignored.
            if (!factories.ContainsKey (objType)){
                factories.Add (objType, factory);
            }
        }

        /// <summary>
        /// Adds a callback for when we load a specific Albetia Streamobject. You can get this from the AlbetiaAPIHelper to get the Endpoint. This will return all Objects including newly added ones using this endpoint
        /// </summary>
        public void AddCallback(APIEndpointType type, OnStreamLoaded loaded)
        {
            // Removing before adding keeps a handler registered at most once, so calling this
            // twice with the same handler does not make it fire twice.
            if (callbacks.ContainsKey (type)) {
                callbacks [type] -= loaded;
                callbacks [type] += loaded;
            } else {
                callbacks.Add (type, loaded);
            }
        }

        /// <summary>
        /// Adds a callback for when we load a specific Albetia Streamobject. You can get this from the AlbetiaAPIHelper to get the Endpoint. This will return all Objects including newly added ones using this endpoint
        /// </summary>
        public void AddCallback(APIEndpointType type, int databaseID, OnStreamLoaded loaded)
        {
            if (idCallbacks.ContainsKey (type)) {
                if (idCallbacks [type].ContainsKey (databaseID)) {
                    idCallbacks [type] [databaseID] -= loaded;
                    idCallbacks [type] [databaseID] += loaded;
                } else {
                    idCallbacks [type].Add (databaseID, loaded);
                }
            } else {
                Dictionary<int, OnStreamLoaded> callbacksByID = new Dictionary<int, OnStreamLoaded> ();
                callbacksByID.Add (databaseID, loaded);
                idCallbacks.Add (type, callbacksByID);
            }
        }

        /// <summary>
        /// Complete objects notify at once; incomplete ones are polled every frame by a coroutine,
        /// so a listener may be called in a later frame than the fetch.
        /// </summary>
        private void PerformCallback(StreamObject obj)
        {
            if (obj == null) {
                return;
            }

            if (obj.IsComplete) {
                if(callbacks.ContainsKey(obj.ObjectEndpoint)) {
                    callbacks [obj.ObjectEndpoint].Invoke (obj);
                }

                // Both the endpoint listeners and the per-ID listeners fire for the same object,
                // endpoint ones first.
                if (idCallbacks.ContainsKey (obj.ObjectEndpoint) && idCallbacks[obj.ObjectEndpoint].ContainsKey(obj.DatabaseID)) {
                    idCallbacks [obj.ObjectEndpoint] [obj.DatabaseID].Invoke (obj);
                }
            }else{
                // object isnt finished loading, start again next frame
                StartCoroutine(PerformTimedCallback(obj));
            }
        }

        /// <summary>
        /// Polls once per frame with no timeout; an object that never calls Complete keeps this
        /// coroutine alive for the life of this component.
        /// </summary>
        private IEnumerator PerformTimedCallback(StreamObject obj)
        {
            while (!obj.IsComplete) {
                yield return null;
            }

            if (callbacks.ContainsKey(obj.ObjectEndpoint)) {
                callbacks [obj.ObjectEndpoint].Invoke (obj);
            }

            if (idCallbacks.ContainsKey (obj.ObjectEndpoint) && idCallbacks[obj.ObjectEndpoint].ContainsKey(obj.DatabaseID)) {
                idCallbacks [obj.ObjectEndpoint] [obj.DatabaseID].Invoke (obj);
            }
        }

        /// <summary>
        /// Decides between the serialized cache and freshly fetched data. Both empty: nothing
        /// happens. Only one present: that one is loaded. Both present: the cache is used when the
        /// "Version" values are equal, otherwise the new data replaces it.
        /// </summary>
        public void ConstructNewApplication(string data)
        {
            if (string.IsNullOrEmpty (appRawData)) {
                // cached value is empty
                if (string.IsNullOrEmpty (data)) {
                    // cached value and new value both empty
                    // do nothing

                } else {
                    // cached value if empty but data isnt, lets load and construct
                    appRawData = data;
                    AlbetiaJSON json = new AlbetiaJSON (appRawData);

                    StreamObject obj = new AlbetiaApplication ();
                    obj.SetData (json);
                    objects.Add(obj);

                    PerformCallback (obj);
                }
            } else {
                // cached value contains value
                if (string.IsNullOrEmpty (data)) {
                    // cached value has data and new value is empty
                    // load the cached value
                    LoadOldApplication (new AlbetiaJSON (appRawData));

                } else {
                    // cached value has data and new value has data
                    // compare cached value and new value
                    AlbetiaJSON cacheData = new AlbetiaJSON (appRawData);
                    AlbetiaJSON newData = new AlbetiaJSON (data);

                    // Only the first node's Version is compared, so a change elsewhere with the
                    // same version number still loads the cache.
                    int cachedVersion = cacheData.GetNode (0).GetNode ("Version").GetInt();
                    int latestVersion = newData.GetNode (0).GetNode ("Version").GetInt();

                    if (cachedVersion == latestVersion) {
                        // version is the same, load cache
                        LoadOldApplication (cacheData);
                    } else {
                        // cache is outdated, load new data
                        appRawData = data;

                        StreamObject obj = new AlbetiaApplication ();
                        obj.SetData (newData);
                        objects.Add(obj);
                        PerformCallback (obj);
                    }
                }
            }
        }

        /// <summary>
        /// Each call adds another application object to the list, so calling it repeatedly
        /// accumulates duplicates.
        /// </summary>
        public void LoadOldApplication(AlbetiaJSON json)
        {
            StreamObject obj = new AlbetiaApplication ();
            obj.SetData (json);
            objects.Add(obj);
            PerformCallback (obj);
        }

        /// <summary>
        /// Insert a custom factory to be able to parse a specific Albetia StreamObject. For example insert "2D", Void2DFactory(). It should be avoided to modify the default factories
        /// </summary>
        public static void AddStream(string key, StreamFactory value)
        {
            // Dictionary.Add throws on a duplicate key, so unlike AddNewFactory this fails when
            // the type is already registered.
            factories.Add (key, value);
        }

        /// <summary>
        /// Silently drops invalid responses, records without a first node or ObjectType, and types
        /// with no registered factory; none of these reach listeners.
        /// </summary>
        public void OnFetchComplete(AlbetiaURL url, AlbetiaWWWData data)
        {
            if (!data.IsValid) {
                return;
            }

            AlbetiaJSON json = new AlbetiaJSON (data.Data);

            if (json.GetNode (0).IsNullNode ()) {
                return;
            }

            if (json.GetNode (0).GetNode ("ObjectType").IsNullNode ()) {
                return;
            }

            string type = json.GetNode (0).GetNode ("ObjectType").GetString ();
                
            if (factories.ContainsKey (type)) {
                StreamObject obj = factories [type].NewObject();
                obj.SetData (json);
                // The object is stored before it completes, so StreamObjects and the getters below
                // can return incomplete entries.
                objects.Add(obj);

                PerformCallback (obj);
            } else {
                return;
            }
        }

		/// <summary>
		/// Returns a list of Loaded streamobjects. Only Complete ones are promised
		/// </summary>
		public List<StreamObject> StreamObjects
        {
            // Returns a copy so callers cannot change the internal list, though the objects
            // themselves are shared.
            get{ return new List<StreamObject>(objects); }
        }

        /// <summary>
        /// Returns a list of Loaded streamobjects of a particular type. Only Complete ones are promised
        /// </summary>
        public List<StreamObject> GetStreamObjects(APIObjectType objType)
        {
            List<StreamObject> objs = new List<StreamObject>();

            foreach(StreamObject obj in objects) {
                if(obj.ObjectType == objType) {
                    objs.Add(obj);
                }
            }

            return objs;
        }

        /// <summary>
        /// Returns a list of Loaded streamobjects of a particular endpoint. Only Complete ones are promised
        /// </summary>
        public List<StreamObject> GetStreamObjects(APIEndpointType endType)
        {
            List<StreamObject> objs = new List<StreamObject>();

            foreach(StreamObject obj in objects) {
                if(obj.ObjectEndpoint == endType) {
                    objs.Add(obj);
                }
            }

            return objs;
        }

        /// <summary>
        /// Returns a list of Loaded streamobjects of a particular endpoint. Only Complete ones are promised
        /// </summary>
        public List<StreamObject> GetStreamObjects(APINodeType nodeType)
        {
            List<StreamObject> objs = new List<StreamObject>();

            foreach (StreamObject obj in objects) {
                if (obj.ObjectNode == nodeType) {
                    objs.Add (obj);
                }
            }

            return objs;
        }

        /// <summary>
        /// Gets a particular streamobject based on their Albetia EndpointType and Database ID. returns null if not available
        /// </summary>
        public StreamObject GetStreamObject(APIEndpointType endType, int databaseID)
        {
            // Returns the first match in insertion order; earlier entries win when the same record
            // was added more than once.
            foreach (StreamObject obj in objects) {
                if (obj.ObjectEndpoint == endType && obj.DatabaseID == databaseID) {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false if the scene has yet to complete loading all data including prefetching files and all other miscellaneous files
        /// </summary>
        public bool IsComplete
        {
            // True when the list is empty.
            get {
                // returns false if one object is yet to load
                foreach (StreamObject obj in objects) {
                    if (!obj.IsComplete) {
                        return false;
                    }
                }

                return true;
            }
        }

        public void SaveCache()
        {
            // The flag only guards against re-entry during the synchronous save; it is cleared
            // before returning.
            if (savingCache) {
                return;
            }

            savingCache = true;

            string uniqueName = CMSApplication.UniqueName (typeof(AlbetiaApplicationData));
            AlbetiaSerializer.Save (appRawData, uniqueName);

            savingCache = false;
        }

        public void LoadCache()
        {
            string uniqueName = CMSApplication.UniqueName(typeof(AlbetiaApplicationData));

            object obj = AlbetiaSerializer.Load (uniqueName);

            // Throws InvalidCastException if the stored value is not a string; a null result
            // leaves the cache empty.
            appRawData = (string)obj;
        }
    }
}
