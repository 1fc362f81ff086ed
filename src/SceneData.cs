/*
 * Loads a scene record and its scene objects over HTTP, reports progress on a 0 to 100 scale and
 * buffers the loaded objects. Each Reload downloads the scene record again, but objects are
 * reloaded only when the returned version string differs from the stored one. Each object's
 * completion is reported through finished, and sceneFinished follows the last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

namespace Albetia
{
    public class SceneData
    {
        private int databaseID;
        private string title;
        private int triggerID;

        private string version = string.Empty;
        private List<SceneObjectData> bufferSceneObjects = new List<SceneObjectData>();

        public SceneData(int databaseID)
        {
            this.databaseID = databaseID;
        }

        public void Reload(Action<SceneObjectData, int, int> finished, Action<float> progress, Action<SceneData> sceneFinished = null)
        {
            AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.Scene, databaseID), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
            {
                AlbetiaJSON j = new AlbetiaJSON(res.DataAsText, (AlbetiaJSON finalJSON) =>
                {
                    // Progress runs in stages: download progress divided by four maps 0 to 100
                    // onto 0 to 25, the parsed record reports 50, and object loading fills 50 to
                    // 100.
                    progress(50.0f);

                    string currentVersion = finalJSON["Version"].GetString("NULL");

                    // Only the first entry of Triggers is kept.
                    triggerID = finalJSON["Triggers"][0].GetInt();

                    // With an unchanged version, no callback fires beyond the 50 progress report,
                    // and the buffered objects are kept.
                    if (currentVersion.CompareTo(version) != 0)
                    {
                        version = currentVersion;

                        int objCount = finalJSON["SceneObjects"].Count();

                        bufferSceneObjects.Clear();

                        if (objCount == 0)
                        {
                            progress(100.0f);

                            if (sceneFinished != null)
                            {
                                sceneFinished(this);
                            }

                            return;
                        }

                        float[] loaders = new float[objCount];
                        // loadedCount starts at 1 and is incremented after each completion, so
                        // with 3 objects finished receives 1, 2 and 3, and sceneFinished fires on
                        // the third. Objects enter the buffer in completion order, not JSON order.
                        int loadedCount = 1;

                        for (int i = 0; i < objCount; i++)
                        {
                            // A copy of i, so each progress closure writes its own slot.
                            int index = i;

                            SceneObjectData scObj = new SceneObjectData(finalJSON["SceneObjects"][i].GetInt());
                            scObj.Reload((SceneObjectData finalObject) =>
                            {
                                bufferSceneObjects.Add(finalObject);

                                finished(finalObject, loadedCount, objCount);

                                if (loadedCount >= objCount)
                                {
                                    if (sceneFinished != null)
                                    {
                                        sceneFinished(this);
                                    }
                                }
                                    

                                loadedCount++;
                            }, (float nProg) =>
                            {
                                loaders[index] = nProg;
                                float total = GetTotal(loaders);
                                progress(50.0f + (total / 2.0f));
                            });
                        }
                    }
                });

            }, (float prog) =>
            {
                progress(prog / 4.0f);
            });
        }

        /// <summary>
        /// Averages per-object progress with each value capped at 100. For example, [100, 40, 0]
        /// gives 140 / 3 ≈ 46.7, which Reload reports as 50 + 23.3 = 73.3.
        /// </summary>
        private float GetTotal(float[] loaders)
        {
            float total = 0.0f;

            for (int i = 0; i < loaders.Length; i++)
            {
                total += Mathf.Min(loaders[i], 100.0f);
            }

            return (total / (float)loaders.Length);
        }

        public List<SceneObjectData> SceneObjects
        {
            get
            {
                return bufferSceneObjects;
            }
        }

        public int ID
        {
            get
            {
                return databaseID;
            }
        }

        public int Version
        {
            get
            {
                // The version string is parsed on each read; a non-numeric value yields 0.
                int value = 0;
                int.TryParse(version, out value);
                return value;
            }
        }

        public int TriggerID
        {
            get
            {
                return triggerID;
            }
        }
    }
}
