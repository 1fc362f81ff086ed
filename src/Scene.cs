/*
 * Parses a scene record into its saved scene objects and tracks how far their loading has got.
 * ParseData rebuilds the list from scratch and completes at once, so the scene's own completion
 * does not wait for its objects. After that, FetchResources starts each object's AR-content
 * download and Prioritize moves unfinished ones ahead in the queue. IsReady and SceneProgress
 * report the combined state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Albetia
{
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class SceneFactory : StreamFactory 
    {
        public override StreamObject NewObject () {
            return new Scene ();
        }
    }

    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class Scene : StreamObject   {
        private int applicationID;
        private int triggerID;
        private int sceneObjectCount;
        private List<SceneObject> sceneObjects = new List<SceneObject>();

        public Scene () : base(APIEndpointType.Scene) {
        }

        protected override void ParseData (AlbetiaJSONValue json) {

            // Clearing first means a repeated parse replaces the earlier objects instead of
            // appending to them.
            sceneObjects.Clear();
            sceneObjectCount = 0;

            applicationID = json.GetNode ("Application").GetInt ();

            int count = json.GetNode("SceneObjects").Count();

            for (int i = 0; i < count; i++)
            {
                // Only entries whose Saved value is 1 are kept. A missing Saved value reads as 0,
                // so that entry is skipped and not counted.
                if (json.GetNode("SceneObjects").GetNode(i).GetNode("Saved").GetInt(0) == 1)
                {
                    sceneObjectCount++;
                    SceneObject obj = new SceneObject();
                    obj.ParseJSON(json.GetNode("SceneObjects").GetNode(i));
                    sceneObjects.Add(obj);
                }
            }

            // Only the first trigger is kept. When the list is empty or the value is missing,
            // triggerID falls back to -1.
            triggerID = json.GetNode ("Triggers").GetNode(0).GetInt(-1);

            Complete ();
        }

        private void OnTriggerLoaded (StreamObject obj)
        {
            Complete ();
        }

        public List<SceneObject> SceneObjects { get { return sceneObjects; } }
        public int SceneObjectCount { get { return sceneObjectCount; } }
        public int ApplicationID { get { return applicationID; } }
        public int TriggerID { get { return triggerID; } }

        public void FetchResources () {

            foreach (SceneObject obj in sceneObjects) 
            {
                RegisterDownloadTracker (obj.FetchARContent ());
            }
        }

        public void Prioritize () {
            foreach (SceneObject obj in sceneObjects) 
            {
                obj.JumpQueue ();
            }
        }

        /// <summary>
        /// A scene with no objects counts as ready.
        /// </summary>
        public bool IsReady () 
        {
            foreach (SceneObject obj in sceneObjects) 
            {
                if (!obj.IsReady ()) {
                    return false;
                }
            }

            return true;
        }

        public float SceneProgress 
        {
            get 
            {
                // The +1 counts the scene itself as one more item. Example: two objects at 0.5 and
                // 1.0, with the scene at 1.0, give (0.5 + 1.0 + 1.0) / 3 ≈ 0.83.
                float count = (sceneObjectCount + 1.0f);
                float total = 0.0f;

                foreach (SceneObject obj in sceneObjects) 
                {
                    total += obj.Progress;
                }

                total += Progress ();

                return total / count;
            }
        }
    }
}
