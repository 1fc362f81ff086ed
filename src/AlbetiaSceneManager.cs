/*
 * Keeps the project's scenes in step with the server and with the device. A coroutine polls the
 * active-trigger list every few seconds, registers new scene ids and flags version changes. Each
 * Update frame loads or reloads flagged scenes that are active, reports scene lifecycle events
 * through AlbetiaJSONCompiler, raises marker found and lost callbacks and drives the loading
 * indicator. Commands from the JavaScript side arrive as scheme callbacks and fan out to scenes or
 * to the scene objects they hold. The per-scene dictionaries are keyed by scene id and filled
 * together, and AlbetiaSceneObjectInstance pairs a spawned GameObject with its scene object and AR
 * content ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

namespace Albetia {
    public class AlbetiaSceneManager : MonoBehaviour {
        /// <summary>
        /// Every scene id the server has listed, mapped to its instance. Entries are added by the
        /// polling callback and never removed here. Each add also adds the same key to
        /// updateValues, updateTrackerValues, trackerValues and sceneEnabledCount, and Update
        /// relies on that when it indexes those dictionaries without checks.
        /// </summary>
        Dictionary<int, AlbetiaSceneInstance> sceneValues = new Dictionary<int, AlbetiaSceneInstance>();
        /// <summary>
        /// True when a scene needs its content loaded or reloaded. It is set for a new id or a
        /// changed version, and cleared when Update starts the load or finds one already running.
        /// </summary>
        Dictionary<int, bool> updateValues = new Dictionary<int, bool>();
        /// <summary>
        /// True while a SceneData reload for that scene is running. While it is set, Update starts
        /// no new load for the scene, holds back its found event and shows the loading indicator.
        /// </summary>
        Dictionary<int, bool> updateTrackerValues = new Dictionary<int, bool>();

        /// <summary>
        /// How many times Update has reported the scene as found. It is sent as sceneCount, and 0
        /// tells a first appearance from a return.
        /// </summary>
        Dictionary<int, int> sceneEnabledCount = new Dictionary<int, int>();

        /// <summary>
        /// The loaded SceneData for each scene, null until the first full load finishes. In Update,
        /// null selects a full load with a new SceneData and non-null selects an in-place reload.
        /// </summary>
        Dictionary<int, SceneData> trackerValues = new Dictionary<int, SceneData>();
        /// <summary>
        /// Set while an active-trigger request or its JSON parse is outstanding, so the polling
        /// loop does not start a second request before the first is done.
        /// </summary>
        bool isFetching = false;

        /// <summary>
        /// Scene id last reported as found, or -1 when there is none. Update compares scenes
        /// against it each frame so found and lost events go out once per change.
        /// </summary>
        int previousActiveSceneID = -1;
        /// <summary>
        /// Initial enabled state handed to scenes created by later polls. The all-scenes commands
        /// set it so new scenes match the scenes that already exist.
        /// </summary>
        bool initSceneState = true;

        /// <summary>
        /// Returns the pooled manager. The registration lambda runs whenever InstancePool has no
        /// live pooled entry (on first use, or after the pooled object is destroyed) and wires each
        /// JavaScript scheme to the matching method. Handlers resolve Instance when a message
        /// arrives rather than using obj, and read their id from the sceneID, sceneObjectID or
        /// arContentID field of the message.
        /// </summary>
        public static AlbetiaSceneManager Instance {
            get {
                return InstancePool.Get<AlbetiaSceneManager>((AlbetiaSceneManager obj) => {
                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableScene, (AlbetiaJSON json) => {
                        Instance.EnableScene(json["sceneID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableScene, (AlbetiaJSON json) => {
                        Instance.DisableScene(json["sceneID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableAllScenes, (AlbetiaJSON json) => {
                        Instance.DisableAllScenes();
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableAllScenes, (AlbetiaJSON json) => {
                        Instance.EnableAllScenes();
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableAllNewScenes, (AlbetiaJSON json) => {
                        Instance.EnableAllNewScenes();
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableSceneObject, (AlbetiaJSON json) => {
                        Instance.EnableSceneObject(json["sceneObjectID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableSceneObject, (AlbetiaJSON json) => {
                        Instance.DisableSceneObject(json["sceneObjectID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableActiveSceneObject, (AlbetiaJSON json) => {
                        Instance.EnableActiveSceneObject(json["sceneObjectID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableActiveSceneObject, (AlbetiaJSON json) => {
                        Instance.DisableActiveSceneObject(json["sceneObjectID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableAllSceneObjects, (AlbetiaJSON json) => {
                        Instance.EnableAllSceneObjects();
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableAllActiveSceneObjects, (AlbetiaJSON json) => {
                        Instance.EnableAllActiveSceneObjects();
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableARContent, (AlbetiaJSON json) => {
                        Instance.EnableARContent(json["arContentID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableARContent, (AlbetiaJSON json) => {
                        Instance.DisableARContent(json["arContentID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableActiveARContent, (AlbetiaJSON json) => {
                        Instance.EnableActiveARContent(json["arContentID"].GetInt());
                    });

                    UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableActiveARContent, (AlbetiaJSON json) => {
                        Instance.DisableActiveARContent(json["arContentID"].GetInt());
                    });
                });
            }
        }

        /// <summary>
        /// Guards BeginAssembly so each manager starts one polling coroutine, with a five-second
        /// period. Nothing here clears it, so later calls return at once.
        /// </summary>
        bool isAssembling = false;
        public void BeginAssembly() {
            if (isAssembling) {
                return;
            }

            isAssembling = true;
            StartCoroutine(BeginUpdateTask(5.0f));
        }

        /// <summary>
        /// Polls the active-trigger list forever, with the URL built once from the project id. Each
        /// round waits out the previous request, sends a new one, then waits time seconds counted
        /// from sending, not from the reply. With time 5 and a reply that takes 7 seconds, the next
        /// request goes out on the first frame after isFetching clears, about 7 seconds after the
        /// last one.
        /// </summary>
        IEnumerator BeginUpdateTask(float time) {
            AlbetiaURL url = AlbetiaAPIHelper.GetAPIURL(APIEndpointType.ActiveTriggers, CMSApplication.Instance.projectID);

            while (true) {
                // Yields frame by frame while the previous request or its JSON parse is still
                // running.
                while (isFetching) {
                    yield return null;
                }

                isFetching = true;

                // Get the Scenes for the project
                AlbetiaHTTPManager.Instance.Request(url, (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState status) => {
                    // There was an error processing
                    if (status != AlbetiaHTTPManager.RequestState.SUCCESS) {
                        Debug.LogError("AlbetiaSceneManager:BeginUpdateTask:Failed Download " + status);
                        AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CONNECTION, "Failed to update scene data. Please check your internet connection. ");
                        // Clearing the flag lets the next round retry after the wait.
                        isFetching = false;
                        return;
                    }

                    // A successful reply hides any connection error shown after an earlier
                    // failure.
                    AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.HIDE, AlbetiaMessageNotification.NotificationCategory.CONNECTION, null);

                    // got the JSON
                    AlbetiaJSON json = new AlbetiaJSON(res.DataAsText, (AlbetiaJSON finalJSON) => {
                        // The reply is read as a JSON array with one entry per scene, each entry
                        // holding SceneID and SceneVersion.
                        int size = finalJSON.Current.Count();

                        for (int i = 0; i < size; i++) {
                            int id = finalJSON[i]["SceneID"].GetInt();
                            int version = finalJSON[i]["SceneVersion"].GetInt();

                            // A new id gets an instance built with the current initSceneState and
                            // a key in every per-scene dictionary: flagged for loading, no
                            // SceneData, not loading and never found. A SceneAdded event then
                            // reports the id, the version and the initial state.
                            if (!sceneValues.ContainsKey(id)) {
                                AlbetiaSceneInstance instance = new AlbetiaSceneInstance(finalJSON[i], initSceneState);
                                sceneValues.Add(id, instance);
                                updateValues.Add(id, true);
                                trackerValues.Add(id, null);
                                updateTrackerValues.Add(id, false);
                                sceneEnabledCount.Add(id, 0);

                                AlbetiaJSONCompiler.Instance.Put("sceneID", id);
                                AlbetiaJSONCompiler.Instance.Put("version", version);
                                AlbetiaJSONCompiler.Instance.Put("initialState", initSceneState);
                                AlbetiaJSONCompiler.Instance.Deploy("SceneAdded");
                            }
                            else {
                                AlbetiaSceneInstance instance = sceneValues[id];
                                // A known id with a different version is only flagged here. Update
                                // performs the reload, and only while the scene is active.
                                if (instance.Version != version) {
                                    Debug.Log("Version Mismatch: " + instance.Version + " " + version);
                                    updateValues[id] = true;
                                }
                            }
                        }

                        // Cleared only after the whole array has been processed, so the next poll
                        // cannot interleave with these dictionary writes.
                        isFetching = false;
                    });
                }, null, false);

                // wait then check the JSON to see if any data changed
                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// The spawned object of that scene object in whichever scene holds it, or null.
        /// </summary>
        public GameObject FindSceneObject(int sceneObjectID) {
            // Scenes are searched in dictionary order and the first match wins.
            // FindInInstance<Transform> finds the object's own Transform, which every GameObject
            // has, so null comes back only when the wrapper holds no GameObject.
            foreach (AlbetiaSceneInstance scene in sceneValues.Values) {
                AlbetiaSceneObjectInstance found = scene.FindSceneObject(sceneObjectID);

                if (found != null) {
                    Transform root = found.FindInInstance<Transform>();
                    return root != null ? root.gameObject : null;
                }
            }

            return null;
        }

        /// <summary>
        /// Enables every scene object, in every scene, whose ARContentID matches. Several objects
        /// may share one AR content id, and the scene's active state is not checked.
        /// </summary>
        public void EnableARContent(int arContentID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.ARContentID != arContentID) {
                        continue;
                    }

                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Disables every scene object whose ARContentID matches, in active and inactive scenes
        /// alike.
        /// </summary>
        public void DisableARContent(int arContentID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.ARContentID != arContentID) {
                        continue;
                    }

                    sceneObject.DisableContent();
                }
            }
        }

        /// <summary>
        /// Like EnableARContent, but scenes whose IsActive is false are skipped and their objects
        /// are left as they are.
        /// </summary>
        public void EnableActiveARContent(int arContentID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null || !scene.Value.IsActive()) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.ARContentID != arContentID) {
                        continue;
                    }

                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Disables matching AR content only in scenes that report IsActive.
        /// </summary>
        public void DisableActiveARContent(int arContentID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null || !scene.Value.IsActive()) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.ARContentID != arContentID) {
                        continue;
                    }

                    sceneObject.DisableContent();
                }
            }
        }

        /// <summary>
        /// Matches on SceneObjectID instead of ARContentID. The loop goes on after a match, so the
        /// change reaches every scene that holds that id.
        /// </summary>
        public void EnableSceneObject(int sceneObjectID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.SceneObjectID != sceneObjectID) {
                        continue;
                    }

                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Disables the scene object with this id in every scene, whether or not the scene is
        /// active.
        /// </summary>
        public void DisableSceneObject(int sceneObjectID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.SceneObjectID != sceneObjectID) {
                        continue;
                    }

                    sceneObject.DisableContent();
                }
            }
        }

        /// <summary>
        /// Enables the scene object with this id only in scenes that report IsActive.
        /// </summary>
        public void EnableActiveSceneObject(int sceneObjectID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null || !scene.Value.IsActive()) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.SceneObjectID != sceneObjectID) {
                        continue;
                    }

                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Disables the scene object with this id only in scenes that report IsActive.
        /// </summary>
        public void DisableActiveSceneObject(int sceneObjectID) {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null || !scene.Value.IsActive()) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    if (sceneObject.SceneObjectID != sceneObjectID) {
                        continue;
                    }

                    sceneObject.DisableContent();
                }
            }
        }

        /// <summary>
        /// Enables all scene objects of all scenes, inactive scenes included.
        /// </summary>
        public void EnableAllSceneObjects() {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Enables all scene objects, but only in scenes that report IsActive.
        /// </summary>
        public void EnableAllActiveSceneObjects() {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null || !scene.Value.IsActive()) {
                    continue;
                }

                var objectList = scene.Value.SceneObjects;

                if (objectList == null) {
                    continue;
                }

                foreach (AlbetiaSceneObjectInstance sceneObject in objectList) {
                    sceneObject.EnableContent();
                }
            }
        }

        /// <summary>
        /// Builds a new list, in dictionary order, on every read, so callers can keep or change it
        /// without affecting the manager.
        /// </summary>
        public List<AlbetiaSceneInstance> ActiveScenes {
            get {
                List<AlbetiaSceneInstance> scenes = new List<AlbetiaSceneInstance>();

                foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                    if (scene.Value == null || !scene.Value.IsActive()) {
                        continue;
                    }

                    scenes.Add(scene.Value);
                }

                return scenes;
            }
        }

        public void DisableAllScenes() {
            // Cleared before the loop so that scenes added by later polls are also created
            // disabled.
            initSceneState = false;

            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                scene.Value.DisableScene();
            }
        }

        public void EnableAllScenes() {
            // Set so that scenes added by later polls start enabled, matching the ones enabled
            // below.
            initSceneState = true;

            foreach (KeyValuePair<int, AlbetiaSceneInstance> scene in sceneValues) {
                if (scene.Value == null) {
                    continue;
                }

                scene.Value.EnableScene();
            }
        }

        /// <summary>
        /// Changes only the state handed to scenes created by later polls. Existing scenes keep
        /// their current state.
        /// </summary>
        public void EnableAllNewScenes() {
            initSceneState = true;
        }

        public void EnableScene(int sceneID) {
            // Unknown ids and null entries are ignored.
            if (sceneValues.ContainsKey(sceneID) && sceneValues[sceneID] != null) {
                sceneValues[sceneID].EnableScene();
            }
        }

        public void DisableScene(int sceneID) {
            if (sceneValues.ContainsKey(sceneID) && sceneValues[sceneID] != null) {
                sceneValues[sceneID].DisableScene();
            }
        }

        /// <summary>
        /// onMarkerLost is raised from Update when the tracked scene stops being active.
        /// onMarkerFound is raised when an active, fully loaded scene becomes the tracked one. A
        /// null field means no listener.
        /// </summary>
        public System.Action<AlbetiaSceneInstance> onMarkerFound;
        public System.Action<AlbetiaSceneInstance> onMarkerLost;

        /// <summary>
        /// Latest progress from whichever active scene's load reported last, and whether that load
        /// is an update (true) or a first load (false). The third pass of Update uses both to show
        /// and place the indicator.
        /// </summary>
        float progressCache = 0.0f;
        bool progressUpdateCache = false;

        /// <summary>
        /// Runs three passes each frame: start loads for flagged active scenes, emit found and lost
        /// events against previousActiveSceneID, then show or hide the loading indicator. The first
        /// two passes write only the other dictionaries while enumerating sceneValues, because
        /// adding or removing its keys inside these loops would throw.
        /// </summary>
        void Update() {
            foreach (KeyValuePair<int, AlbetiaSceneInstance> pair in sceneValues) {
                // we're currently acquiring data so skip update
                if (updateTrackerValues[pair.Key]) {
                    // A load is already running, so a flag raised meanwhile is dropped instead of
                    // queued. It takes effect only if a later poll flags the scene again.
                    updateValues[pair.Key] = false;
                    continue;
                }

                // Inactive scenes keep their flag, so their loading waits until they become
                // active.
                if (pair.Value.IsActive()) {
                    if (trackerValues[pair.Key] == null && updateValues[pair.Key]) {
                        // need to reload all scene objects
                        SceneData actualScene = new SceneData(pair.Key);
                        // The flags are switched before Reload is called, so a completion callback
                        // that runs at once still leaves them in the finished state.
                        updateValues[pair.Key] = false;
                        updateTrackerValues[pair.Key] = true;

                        actualScene.Reload((SceneObjectData sceneObject, int index, int count) => {

                        }, (float prog) => {
                            // Progress is kept only while the scene is still active. False marks a
                            // first load, which the third pass anchors to the scene's parent.
                            if (sceneValues[actualScene.ID].IsActive()) {
                                progressCache = prog;
                                progressUpdateCache = false;
                            }
                        }, (SceneData finalScene) => {
                            // Once the SceneData is stored, later flags for this scene take the
                            // in-place reload branch.
                            trackerValues[finalScene.ID] = finalScene;
                            updateTrackerValues[finalScene.ID] = false;

                            sceneValues[finalScene.ID].UpdateScene(finalScene);
                        });

                        // SceneLoading and a SceneEnabled with sceneCount 0 go out as soon as the
                        // first load starts. Returns of the scene get their SceneEnabled from the
                        // second pass with the running count.
                        AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                        AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                        AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                        AlbetiaJSONCompiler.Instance.Deploy("SceneLoading");

                        // the scene is enabled. The first count is to tell a new scene is created
                        AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                        AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                        AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                        AlbetiaJSONCompiler.Instance.Put("sceneCount", 0);
                        AlbetiaJSONCompiler.Instance.Deploy("SceneEnabled");
                    }
                    else if (updateValues[pair.Key]) {
                        // optimised scene update. Just reload the required content
                        SceneData trackerScene = trackerValues[pair.Key];
                        // Reached only with an existing SceneData, because every flagged scene
                        // without one took the first branch. The same SceneData object is reloaded
                        // and passed to UpdateScene, and SceneUpdated follows when it completes.
                        updateTrackerValues[pair.Key] = true;
                        updateValues[pair.Key] = false;

                        trackerScene.Reload((SceneObjectData sceneObject, int index, int count) => {

                        }, (float prog) => {
                            if (sceneValues[trackerScene.ID].IsActive()) {
                                progressCache = prog;
                                // True marks an update, which the third pass shows without a
                                // parent.
                                progressUpdateCache = true;
                            }
                        }, (SceneData finalScene) => {
                            sceneValues[finalScene.ID].UpdateScene(finalScene);

                            updateTrackerValues[finalScene.ID] = false;

                            AlbetiaJSONCompiler.Instance.Put("sceneID", finalScene.ID);
                            AlbetiaJSONCompiler.Instance.Deploy("SceneUpdated");
                        });
                    }
                }
            }

            // Worked case for scene 7. Its first activation starts a load (SceneEnabled with count
            // 0), and this pass skips it until the load ends. Then SceneLoaded fires with count 0
            // and the count becomes 1. When it stops being active, SceneUnloaded and SceneDisabled
            // go out with count 1. On its return no load is needed, so SceneLoaded and
            // SceneEnabled fire with count 1 and the count becomes 2.
            foreach (KeyValuePair<int, AlbetiaSceneInstance> pair in sceneValues) {
                if (pair.Value == null) {
                    continue;
                }

                // Only the tracked id can produce a loss, so each loss is reported once and
                // tracking resets to -1.
                if (!pair.Value.IsActive() && previousActiveSceneID == pair.Key) {
                    AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                    AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                    AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                    AlbetiaJSONCompiler.Instance.Put("sceneCount", sceneEnabledCount[pair.Key]);
                    AlbetiaJSONCompiler.Instance.Deploy("SceneUnloaded");

                    AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                    AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                    AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                    AlbetiaJSONCompiler.Instance.Put("sceneCount", sceneEnabledCount[pair.Key]);
                    AlbetiaJSONCompiler.Instance.Deploy("SceneDisabled");

                    if (onMarkerLost != null) {
                        onMarkerLost(pair.Value);
                    }

                    previousActiveSceneID = -1;
                }

                // Needs a finished load, so a first appearance is reported only after its content
                // is ready.
                if (pair.Value.IsActive() && !updateTrackerValues[pair.Value.SceneID] && previousActiveSceneID != pair.Key) {
                    AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                    AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                    AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                    AlbetiaJSONCompiler.Instance.Put("sceneCount", sceneEnabledCount[pair.Key]);
                    AlbetiaJSONCompiler.Instance.Deploy("SceneLoaded");

                    if (onMarkerFound != null) {
                        onMarkerFound(pair.Value);
                    }

                    // The first appearance already sent SceneEnabled with count 0 when its load
                    // started, so this send covers returns only.
                    if (sceneEnabledCount[pair.Key] > 0) {
                        AlbetiaJSONCompiler.Instance.Put("sceneID", pair.Value.SceneID);
                        AlbetiaJSONCompiler.Instance.Put("triggerID", pair.Value.TriggerID);
                        AlbetiaJSONCompiler.Instance.Put("targetID", pair.Value.TriggerTargetID);
                        AlbetiaJSONCompiler.Instance.Put("sceneCount", sceneEnabledCount[pair.Key]);
                        AlbetiaJSONCompiler.Instance.Deploy("SceneEnabled");
                    }

                    sceneEnabledCount[pair.Key] = sceneEnabledCount[pair.Key] + 1;

                    previousActiveSceneID = pair.Key;
                }
            }

            // The first active scene with a running load, in dictionary order, shows the indicator
            // and returns early. If there is none, the indicator is disabled, and that happens on
            // every frame in which nothing is loading.
            foreach (KeyValuePair<int, bool> pair in updateTrackerValues) {
                if (pair.Value) {
                    AlbetiaSceneInstance instance = sceneValues[pair.Key];

                    if (instance.IsActive()) {
                        if (!progressUpdateCache) {
                            // A first load places the indicator at the scene's parent, while an
                            // update shows it without one.
                            SceneLoadingIndicator.Instance.RequestEnable(progressCache, instance.Parent);
                        }
                        else {
                            SceneLoadingIndicator.Instance.RequestEnable(progressCache);
                        }

                        return;
                    }
                }
            }

            SceneLoadingIndicator.Instance.RequestDisable();
        }
    }

    /// <summary>
    /// Pairs one spawned GameObject with the scene object id and the AR content id it was made for.
    /// </summary>
    public class AlbetiaSceneObjectInstance {
        private int sceneObjectID = -1;
        private int arContentID = -1;

        private GameObject sceneObjectInstance = null;

        public AlbetiaSceneObjectInstance(int sceneObjectID, int arContentID, GameObject sceneObjectInstance) {
            this.sceneObjectID = sceneObjectID;
            this.arContentID = arContentID;
            this.sceneObjectInstance = sceneObjectInstance;
        }

        public int SceneObjectID { get { return this.sceneObjectID;  } }
        public int ARContentID { get { return this.arContentID; } }

        /// <summary>
        /// Sets local position, rotation and scale, so the values are relative to the object's
        /// parent. Does nothing when no GameObject is held.
        /// </summary>
        public void UpdateLocalTransform(Vector3 translation, Quaternion rotation, Vector3 scale) {
            if (sceneObjectInstance == null) {
                return;
            }

            sceneObjectInstance.transform.localPosition = translation;
            sceneObjectInstance.transform.localRotation = rotation;
            sceneObjectInstance.transform.localScale = scale;
        }

        public void EnableContent() {
            // SetActive is called only when activeSelf differs. activeSelf ignores parents, so the
            // object can stay hidden under an inactive ancestor.
            if (!sceneObjectInstance.activeSelf) {
                sceneObjectInstance.SetActive(true);
            }
        }

        public void DisableContent() {
            if (sceneObjectInstance.activeSelf) {
                sceneObjectInstance.SetActive(false);
            }
        }

        public void Destroy() {
            if (sceneObjectInstance == null) {
                return;
            }

            // Unity destroys the object at the end of the frame. After that the kept reference
            // compares equal to null, so the null checks here return early.
            UnityEngine.GameObject.Destroy(sceneObjectInstance);
        }

        /// <summary>
        /// Looks for T on the object first, then in its children. Returns default(T) when no
        /// GameObject is held.
        /// </summary>
        public T FindInInstance<T>() {
            if (sceneObjectInstance == null) {
                return default(T);
            }

            T reference = sceneObjectInstance.GetComponent<T>();

            return reference != null ? reference : sceneObjectInstance.GetComponentInChildren<T>();
        }
    }
}
