/*
 * Keeps one scene's content in the AR view in step with server data. Construction creates an empty
 * parent object and attaches it to a trigger. Image-target scenes attach at once through
 * TriggerHeader.CreateOrFind, while scenes without a target fetch their trigger over HTTP, build a
 * cloud marker visual and attach once it spawns. UpdateScene re-fetches the trigger when its ID
 * changes and reconciles the object list by scene object ID. isEnabled records the caller's wish,
 * while the manual enable and disable helpers apply it to the parent, so hiding during a trigger
 * load never overrides a caller's DisableScene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

namespace Albetia
{
    public class AlbetiaSceneInstance
    {
        private int sceneID;
        private int triggerID;
        private string triggerTargetID;
        private int sceneVersion;

        private GameObject sceneObject;

        /// <summary>
        /// Desired visibility set by EnableScene and DisableScene; SetManualDisable can hide the
        /// parent temporarily without changing it.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// currentObjects is the live set after the last update; updatedObjects is the working list
        /// filled during an update and then copied into it.
        /// </summary>
        private List<AlbetiaSceneObjectInstance> currentObjects = new List<AlbetiaSceneObjectInstance>();
        private List<AlbetiaSceneObjectInstance> updatedObjects = new List<AlbetiaSceneObjectInstance>();

        public AlbetiaSceneInstance(AlbetiaJSONValue json, bool initialEnabled = true)
        {
            isEnabled = initialEnabled;
            sceneID = json["SceneID"].GetInt();
            triggerID = json["TriggerID"].GetInt();
            sceneVersion = json["SceneVersion"].GetInt();
            sceneObject = new GameObject("SCENE_PARENT_" + sceneID);

            // we've encountered a non target based trigger
            // should treat these as WorldAnchor SDK markers
            if (json["TriggerTarget"].IsNullNode())
            {
                // The parent stays hidden until the trigger visual is spawned and the scene is
                // attached to it.
                SetManualDisable();

                AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.Trigger, triggerID), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
                {
                    AlbetiaJSON t = new AlbetiaJSON(res.DataAsText, (AlbetiaJSON fTriggerJSON) =>
                    {
                        // assert check that data's valid and the scene was not destroyed meanwhile
                        if (triggerID != fTriggerJSON["ID"].GetInt() || sceneObject == null)
                        {
                            return;
                        }

                        sceneObject.transform.SetParent(null);
                        VisualObject visual = new CloudMarkerVO();
                        visual.GenerateAsync(fTriggerJSON, (VisualObject fObject) =>
                        {
                            // spawn the visual (with its triggers)
                            GameObject triggerObject = fObject.Spawn();
                            TriggerHeader header = triggerObject.GetComponent<TriggerHeader>();

                            // attach scene to this trigger
                            header.Attach(sceneObject);

                            // toggle visibility
                            SetManualEnable();

                        }, (float prog) =>
                            {
                            });
                    });
                });
            }
            else
            {
                // Image-target path: the header is created or reused synchronously from the target
                // ID and image size, so the scene is attached and shown before the constructor
                // returns.
                triggerTargetID = json["TriggerTarget"].GetString();
                int width = json["ImageWidth"].GetInt();
                int height = json["ImageHeight"].GetInt();

                TriggerHeader header = TriggerHeader.CreateOrFind(triggerID, triggerTargetID, width, height);

                // attach scene to this trigger
                header.Attach(sceneObject);

                // toggle visibility
                SetManualEnable();
            }
        
        }

        public void UpdateScene(SceneData scene)
        {
            Debug.LogError("AlbetiaSceneInstance:UpdateScene:" + scene.ID);

            // A changed trigger moves the scene: it is detached and hidden before the new trigger
            // ID is stored, then reattached when the fetched visual spawns.
            if (this.triggerID != scene.TriggerID)
            {
                sceneObject.transform.SetParent(null);

                SetManualDisable();
                
                this.triggerID = scene.TriggerID;
                
                // The callback compares against the field when the reply arrives. If the trigger
                // changes from 5 to 7 before the reply for 5 comes in, that reply is ignored, and
                // only the one for 7 attaches the scene.
                AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.Trigger, triggerID), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
                {
                    AlbetiaJSON t = new AlbetiaJSON(res.DataAsText, (AlbetiaJSON fTriggerJSON) =>
                    {
                        // assert check that data's valid and the scene was not destroyed meanwhile
                        if (triggerID != fTriggerJSON["ID"].GetInt() || sceneObject == null)
                        {
                            return;
                        }

                        sceneObject.transform.SetParent(null);
                        VisualObject visual = new CloudMarkerVO();
                        visual.GenerateAsync(fTriggerJSON, (VisualObject fObject) =>
                        {
                            // spawn the visual (with its triggers)
                            GameObject triggerObject = fObject.Spawn();
                            TriggerHeader header = triggerObject.GetComponent<TriggerHeader>();

                            // attach scene to this trigger
                            header.Attach(sceneObject);

                            // toggle visibility
                            SetManualEnable();

                        }, (float prog) =>
                        {
                        });
                    });
                });
            }

            // Object reconciliation runs right away and does not wait for the trigger fetch;
            // objects hang under sceneObject, which stays the same object throughout.
            sceneVersion = scene.Version;

            List<SceneObjectData> updatedObjs = scene.SceneObjects;

            updatedObjects.Clear();

            foreach (SceneObjectData obj in updatedObjs)
            {
                ProcessSceneObject(obj);
            }

            // remove scene objects that no longer exist: their spawned content is destroyed and the
            // new list replaces the previous one
            foreach (AlbetiaSceneObjectInstance previous in currentObjects)
            {
                // Any previous instance that ProcessSceneObject did not carry into updatedObjects
                // has its spawned content destroyed.
                if (!updatedObjects.Contains(previous))
                {
                    previous.Destroy();
                }
            }

            // Clearing and refilling keeps the list returned by SceneObjects as the same
            // reference.
            currentObjects.Clear();
            currentObjects.AddRange(updatedObjects);
        }

        public List<AlbetiaSceneObjectInstance> SceneObjects
        {
            get
            {
                return currentObjects;
            }
        }

        public AlbetiaSceneObjectInstance FindSceneObject(int id)
        {
            return FindFromCurrent(id);
        }

        public bool IsActive()
        {
            // activeInHierarchy is false while the parent or any ancestor, such as the trigger
            // object it is attached to, is inactive.
            return sceneObject.activeInHierarchy;
        }

        public int SceneID
        {
            get
            {
                return sceneID;
            }
        }

        public int TriggerID
        {
            get
            {
                return triggerID;
            }
        }

        public string TriggerTargetID
        {
            get
            {
                return triggerTargetID;
            }
        }

        public int Version
        {
            get
            {
                return sceneVersion;
            }
        }

        public void Destroy()
        {
            // The object is deactivated at once because GameObject.Destroy only takes effect at
            // the end of the frame. Afterwards, Unity's null comparison on sceneObject makes
            // pending trigger callbacks and the enable helpers return early.
            sceneObject.transform.SetParent(null);
            sceneObject.SetActive(false);
            GameObject.Destroy(sceneObject);
        }

        public GameObject Parent
        {
            get
            {
                return sceneObject;
            }
        }

        private void SetManualEnable()
        {
            if (sceneObject == null)
            {
                return;
            }

            // Applies isEnabled only when the active state differs, so a scene hidden by
            // DisableScene stays hidden after a trigger load finishes.
            if (isEnabled && sceneObject.activeSelf == false)
            {
                sceneObject.SetActive(true);
            }

            if ((!isEnabled) && sceneObject.activeSelf)
            {
                sceneObject.SetActive(false);
            }
        }

        private void SetManualDisable()
        {
            if (sceneObject == null)
            {
                return;
            }

            if (sceneObject.activeSelf)
            {
                sceneObject.SetActive(false);
            }
        }

        public void EnableScene()
        {
            isEnabled = true;
            SetManualEnable();
        }

        public void DisableScene()
        {
            isEnabled = false;
            SetManualDisable();
        }

        /// <summary>
        /// Handles three cases. An unknown ID spawns a new instance. A known ID whose AR content
        /// changed destroys the old content and spawns fresh. Otherwise the existing instance only
        /// has its local transform updated.
        /// </summary>
        private void ProcessSceneObject(SceneObjectData obj)
        {
            AlbetiaSceneObjectInstance foundObject = FindFromCurrent(obj.ID);

            if (foundObject == null)
            {
                // spawns new object
                GameObject newT = obj.Spawn();

                // attach object to parent
                newT.transform.SetParent(this.sceneObject.transform, false);

                AlbetiaSceneObjectInstance newObj = new AlbetiaSceneObjectInstance(obj.ID, obj.ARContentID, newT);

                updatedObjects.Add(newObj);

                return;
            }

            // check if visual was updated
            if (foundObject.ARContentID != obj.ARContentID)
            {
                // destroy old object
                foundObject.Destroy();

                // spawn/attach new object
                GameObject newT = obj.Spawn();

                // attach object to parent
                newT.transform.SetParent(this.sceneObject.transform, false);

                AlbetiaSceneObjectInstance newObj = new AlbetiaSceneObjectInstance(obj.ID, obj.ARContentID, newT);

                updatedObjects.Add(newObj);

                return;
            }

            // updates local properties
            foundObject.UpdateLocalTransform(obj.Position, obj.Rotation, obj.Scale);

            updatedObjects.Add(foundObject);
        }

        /// <summary>
        /// Linear search by scene object ID over the previous update's objects; returns null when
        /// the list is empty or nothing matches.
        /// </summary>
        private AlbetiaSceneObjectInstance FindFromCurrent(int sceneObjectID)
        {
            if (currentObjects.Count == 0)
            {
                return null;
            }

            foreach(AlbetiaSceneObjectInstance obj in currentObjects)
            {
                if (obj.SceneObjectID == sceneObjectID)
                {
                    return obj;
                }
            }

            return null;
        }
    }
}
