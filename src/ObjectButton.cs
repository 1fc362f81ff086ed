/*
 * Turns an AR-content record into a clickable textured plane. ParseData completes at once when
 * there is no File node. Otherwise it registers OnFetchComplete for the File record and starts
 * that fetch; the callback takes the loaded image and completes the object. SpawnVisual builds one
 * hidden template plane on its first call after completion. It then returns an active clone on
 * every call, and each clone gets its own action that opens the stored URL.
 */
using UnityEngine;

namespace Albetia
{
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class ObjectButton : StreamObject {
        private AlbetiaImage image;
        private string url;
        private GameObject spawnedObject;

        public ObjectButton () : base (APIEndpointType.ARContent) 
        {
        }

        protected override void ParseData (AlbetiaJSONValue json) 
        {
            if (!json.GetNode ("File").IsNullNode ()) 
            {
                int id = json.GetNode ("File").GetInt ();

                // On this path Complete is called by OnFetchComplete, not by this method, so the
                // button stays incomplete until the File record arrives.
                CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.File, id, OnFetchComplete);
                RegisterDownloadTracker (CMSApplication.Instance.Fetcher.FetchAPI (APIEndpointType.File, id, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));

                // The URL is read only when a File node exists. Without a File node, url stays
                // null and spawned planes get no click behaviour.
                url = json.GetNode ("Event").GetNode ("URL").GetString ();
            } 
            else 
            {
                Complete ();
            }
        }

        override public GameObject SpawnVisual ()
        {
            if (IsComplete) 
            {
                if (spawnedObject == null) {
                    GameObject target = AlbetiaHelper.GetPlane ();
                    target.name = ObjectTitle;

                    Material m = AlbetiaMaterialHelper.GetStandardShader (true, true, false);

                    if (image != null) 
                    {
                        m.mainTexture = image.Tex;
                    }

                    target.GetComponent<Renderer> ().material = m;

                    spawnedObject = target;

                    if (!string.IsNullOrEmpty (url)) 
                    {
                        AlbetiaClickableObject behaviour = spawnedObject.AddComponent<AlbetiaClickableObject>();
                        behaviour.SetAction(new OpenURLAction(url));
                    }

                    // The template stays inactive and is kept only as a source for clones, so
                    // later calls skip rebuilding the material and texture.
                    spawnedObject.SetActive (false);
                }

                GameObject spawn = GameObject.Instantiate (spawnedObject);

                if (!string.IsNullOrEmpty (url)) 
                {
                    // Gives the clone a new OpenURLAction instance of its own instead of the one
                    // on the template.
                    spawn.GetComponent<AlbetiaClickableObject>().SetAction(new OpenURLAction(url));
                }

                spawn.SetActive (true);
                return spawn;
            }

            // Before completion, the base class decides what gets returned.
            return base.SpawnVisual ();
        }

        private void OnFetchComplete (StreamObject obj) 
        {
            image = obj.Stream<ObjectFile> ().Image;
            Complete ();
        }
        public AlbetiaImage Image { get { return image; } }
    }
}
