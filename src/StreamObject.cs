/*
 * Base class for parsed stream objects. SetData reads the shared header fields from the first JSON
 * node, marks the object incomplete and hands that node to the subclass's ParseData, which must
 * call Complete when its own loading ends. Reload refetches the object's API URL and reparses only
 * if the version changed. Progress averages the download trackers that subclasses register.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace Albetia
{
	/// <summary>
	/// The root base class for every Albetia object type. Describes basic data parsing and what is supported
	/// </summary>
	[Obsolete("Module Replaced. Objects now handled via AlbetiaSceneManager.")]
    public abstract class StreamObject
    {
        private APIObjectType objType = APIObjectType.Undefined;
        private APIEndpointType endType = APIEndpointType.Undefined;
        private APINodeType nodeType = APINodeType.Undefined;

        private int databaseID;
        private int version;
        private string title;

        /// <summary>
        /// Starts true, so an object counts as complete until SetData runs and resets the flag to
        /// false.
        /// </summary>
        private bool isComplete = true;
        private bool isReloading = false;

        private List<AlbetiaDownloadTracker> downloadTrackers = new List<AlbetiaDownloadTracker>();

        public StreamObject(APIEndpointType endpoint)
        {
            endType = endpoint;
        }

        public int DatabaseID {
            get { return databaseID; }
        }

        public int Version {
            get { return version; }
        }

        public string ObjectTitle {
            get { return title; }
        }

	    public APIObjectType ObjectType {
		    get { return objType; }
	    }

        public APIEndpointType ObjectEndpoint {
            get { return endType; }
        }

        public APINodeType ObjectNode {
            get { return nodeType; }
        }

        /// <summary>
        /// Placeholder for objects without a visual, named "NVA:" followed by the database ID, for
        /// example "NVA:42".
        /// </summary>
        public virtual GameObject SpawnVisual()
        {
            return new GameObject ("NVA:" + databaseID);
        }

        public void SetData(AlbetiaJSON json)
        {
            // Cleared before parsing so that IsComplete stays false until ParseData or a later
            // callback calls Complete. A subclass that never calls Complete stays incomplete.
            isComplete = false;
            databaseID = json.GetNode (0).GetNode("DatabaseID").GetInt ();
            version = json.GetNode (0).GetNode("Version").GetInt ();
            title = json.GetNode (0).GetNode("ObjectTitle").GetString ();
            objType = AlbetiaAPIHelper.GetObjectType (json.GetNode (0).GetNode("ObjectType").GetString ());
            nodeType = AlbetiaAPIHelper.GetNodeType (json.GetNode (0).GetNode("ObjectNode").GetString ());

            ParseData (json.GetNode (0));  
        }

        protected abstract void ParseData(AlbetiaJSONValue json);

        /// <summary>
        /// Returns the full URL Path that this Streamobject is from (returns API URL)
        /// </summary>
        public AlbetiaURL APIPath {
            get { return AlbetiaAPIHelper.GetAPIURL(ObjectEndpoint, databaseID); }
        }

        /// <summary>
        /// Short hand function. Forces this to fetch its data and reload (if there is new data)
        /// </summary>
        public void Reload()
        {
            isReloading = true;
            // Old trackers are dropped so that Progress reflects only the reload fetch.
            downloadTrackers.Clear ();
            RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchText (AlbetiaAPIHelper.GetAPIURL(endType, databaseID), new AlbetiaWWWTaskManagerCallback(OnReloadComplete), AlbetiaWWWTaskManager.TaskType.DYNAMIC)); 
        }

        private void OnReloadComplete(AlbetiaURL url, AlbetiaWWWData data)
        {
            if (!data.IsValid) {
                // A failed fetch only clears the reloading flag; the existing data stays.
                isReloading = false;
                return;
            }

            AlbetiaJSON json = new AlbetiaJSON (data.Data);
            int checkVersion = json.GetNode (0).GetNode ("Version").GetInt ();

            // A matching version leaves the current data untouched; a different one reruns
            // SetData, which resets completion and reparses.
            if (checkVersion != version) {
                SetData (json);
            }

            isReloading = false;
        }

        protected void Complete()
        {
            isComplete = true;
        }

        public bool IsComplete
        {
            get { return isComplete; }
        }

        public bool IsReloading
        {
            get { return isReloading; }
        }

        public T Stream <T>() where T : StreamObject {
            // This is a direct cast, so T must be this object's actual type or one of its bases;
            // otherwise an InvalidCastException is thrown.
            return (T)this;
        }

        /// <summary>
        /// Registers this instance that it is tracking a particular download
        /// </summary>
        protected void RegisterDownloadTracker(AlbetiaDownloadTracker tracker)
        {
            // Null trackers are skipped so they never count towards the average in Progress.
            if (tracker == null) {
                return;
            }

            downloadTrackers.Add (tracker);
        }

        /// <summary>
        /// Determines The current download progress of this StreamObject. Returns 0 to 1 or 0% to 100% respectively
        /// </summary>
        public float Progress()
        {
            int length = downloadTrackers.Count;

            // No trackers means nothing is downloading, so progress reads as full.
            if (length == 0) {
                return 1.0f;
            }

            float totalProgress = 0.0f;

            for (int i = 0; i < length; i++) {
                totalProgress += downloadTrackers [i].Progress;
            }

            // An unweighted mean: trackers at 1.0 and 0.5 give 0.75, whatever the file sizes.
            return totalProgress / length;
        }

    }
}
