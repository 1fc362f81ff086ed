using UnityEngine;
using System.Collections.Generic;
using System;

namespace Albetia
{
    /// <summary>
    /// Holds built VisualObjects keyed by database ID. On a miss it builds them from the content
    /// service response, so repeat requests skip the network.
    /// </summary>
    public class AlbetiaContentCache : MonoBehaviour
    {
        public AlbetiaContentCache()
        {
        }

        public static AlbetiaContentCache Instance
        {
            get
            {
                // Shared instance comes from InstancePool rather than from a scene reference.
                return InstancePool.Get<AlbetiaContentCache>();
            }
        }

        // stores memory cache objects for saving time reading from disk
        private Dictionary<int, VisualObject> memoryCache = new Dictionary<int, VisualObject>();

        // stores pre-known disk cached objects
        private List<int> diskCache = new List<int>();

        /// <summary>
        /// Requests the content cache for a specific database ID.
        /// </summary>
        /// <param name="databaseID">Database ID to request, this will re-request from disk or the www service</param>
        /// <param name="finished">Action to call when we have finish preparing the VisualObject for use</param>
        /// <param name="progress">Action to call after each part of the request is completed, please expect at least 3 calls to this action</param>
        public void Request(int databaseID, Action<Albetia.VisualObject> finished, Action<float> progress = null)
        {
            // if we have a memory cache, use it directly
            if (memoryCache.ContainsKey(databaseID))
            {
                // A memory hit reports 100 and calls finished synchronously, before Request
                // returns.
                SetProgress(progress, 100.0f);
                finished(memoryCache[databaseID]);
                return;
            }

            // if we have a disk cache, load it directly
            if (diskCache.Contains(databaseID))
            {
                SetProgress(progress, 25.0f);
                LoadFromDisk(databaseID, delegate (AlbetiaJSON json)
                {
                    SetProgress(progress, 50.0f);
                });
                return;
            }
            // request remaining content from the cloud, calculate the status bar percentage
            LoadFromAPI(databaseID, delegate (AlbetiaJSON json)
            {
                // if no data was returned, do not cache this request
                if (json == null)
                {
                    // A failed or empty fetch still reports 100 and passes null to finished, and
                    // nothing is cached for this ID.
                    SetProgress(progress, 100.0f);
                    finished(null);
                }
                // process all content including the www requests such as the bytes or textures
                else
                {
                    // Processing progress of 0 to 100 is mapped onto 50 to 100. For example, 40
                    // becomes 70.
                    ProcessContent(json, finished, delegate (float fProg)
                    {
                        SetProgress(progress, 50.0f + (fProg / 2.0f));
                    });
                }
            }, delegate (float prog)
            {
                // LoadFromAPI has already halved the HTTP progress, so it is halved twice here. An
                // HTTP value of 80 arrives as 40 and is reported as 20.
                SetProgress(progress, prog / 2.0f);
            });
        }

        // loads object from disk
        private void LoadFromDisk(int databaseID, Action<AlbetiaJSON> finished)
        {

        }

        // loads content from API, without passing in any Cached bytes/textures
        private void LoadFromAPI(int databaseID, Action<AlbetiaJSON> finished, Action<float> progress)
        {
            // The trailing false asks the HTTP manager not to cache this response.
            AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.ARContent, databaseID), delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
            {
                if (state == AlbetiaHTTPManager.RequestState.SUCCESS)
                {
                    // Parsing completes through the callback, so finished runs only once the JSON
                    // is ready.
                    new AlbetiaJSON(res.DataAsText, delegate (AlbetiaJSON finalJSON)
                    {
                        progress(100);
                        finished(finalJSON);
                    });
                }
                else
                {
                    // Any state other than SUCCESS is treated as no data, and finished receives
                    // null.
                    progress(100);
                    finished(null);
                }
            }, delegate (float prog)
            {
                progress(prog / 2.0f);
            }, false /* not cached */);
        }

        // sets progress, avoids requiring null check every time in the code
        private void SetProgress(Action<float> progress, float amt)
        {
            if (progress != null)
            {
                progress(amt);
            }
        }

        // processes json into corrosponding VisualObject
        private void ProcessContent(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            // get MetaData from API call
            string type = json["Type"].GetString();
            // The cache key is the ID read from the response, not the databaseID that was
            // requested.
            int DBID = json["ID"].GetInt();
            VisualObject vObject = null;

            // append to Visual Object type and construct dynamic object based on type requested
            if (type.CompareTo(APIObjectType.YouTubeVideo.ToString()) == 0)
            {
                vObject = new YouTubeVO();
            }
            else if (type.CompareTo(APIObjectType.ObjectVideo.ToString()) == 0)
            {
                vObject = new VideoVO();
            }
            else if (type.CompareTo(APIObjectType.ObjectButton.ToString()) == 0)
            {
                vObject = new ButtonVO();
            }
            else if (type.CompareTo(APIObjectType.Object3D.ToString()) == 0)
            {
                vObject = new G3DJVO();
            }
            else if (type.CompareTo(APIObjectType.Object2D.ToString()) == 0)
            {
                vObject = new ImageVO();
            }

            // if visual object is allocated below, continue to find all data we need before displaying
            if (vObject != null)
            {
                // Caching happens only after generation finishes. Two overlapping requests for one
                // ID can both miss, so the first result stored wins.
                vObject.GenerateAsync(json, new Action<VisualObject>(delegate (VisualObject fObj)
                {
                    // add to cache, so we don't keep re-requesting www service
                    if (!memoryCache.ContainsKey(DBID))
                    {
                        memoryCache.Add(DBID, fObj);
                    }
                    finished(fObj);
                }), progress);
            }
            else
            {
                // For an unrecognised type, progress is still completed and null is passed, so
                // callers always get a single finished call.
                progress(100.0f);
                finished(null);
            }
        }

    }
}
