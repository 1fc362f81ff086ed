/*
 * Builds a clickable thumbnail plane for a YouTube link. ParseData reads the video URL and then
 * fetches a thumbnail from one of two places. If there is a File record it uses that; otherwise it
 * uses YouTube's thumbnail host with the ID cut from the watch URL. Either way, the object
 * completes only when that download returns. SpawnVisual keeps one inactive template plane
 * textured with the thumbnail and returns an active clone on each call, each with an
 * OpenYoutubeAction for the URL.
 */
using UnityEngine;

namespace Albetia 
{
    [System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class YoutubeFactory : StreamFactory
    {
        public override StreamObject NewObject () 
        {
            return new Youtube ();
        }
    }

    [System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class Youtube : StreamObject {
        private string url;
        private AlbetiaImage img;
        private bool isFetching;
        private GameObject spawnedObject;

        public Youtube () : base (APIEndpointType.ARContent) {}

        protected override void ParseData (AlbetiaJSONValue json)
        {
            // A missing URL becomes the string "NULL" instead of null, so the Replace call below
            // does not throw on it.
            url = json.GetNode ("YouTubeURL").GetString ("NULL");

            if (!json.GetNode ("File").IsNullNode ()) 
            {
                int id = json.GetNode ("File").GetInt ();

                // On this path OnFetchComplete calls Complete, taking the image from the File
                // record.
                CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.File, id, OnFetchComplete);
                RegisterDownloadTracker (CMSApplication.Instance.Fetcher.FetchAPI (APIEndpointType.File, id, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
            }
            else 
            {
                string id = url.Replace ("https://www.youtube.com/watch?v=", string.Empty);
                string result = "http://i3.ytimg.com/vi/" + id + "/0.jpg";
                RegisterDownloadTracker (CMSApplication.Instance.Fetcher.FetchBytes(new AlbetiaURL(result), OnFetchCompleteYoutube, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
            }
        }

        public string YouTubeURL { get { return url; } }

        public AlbetiaImage Thumbnail { get { return img; } }

        override public GameObject SpawnVisual ()
        {
            if (IsComplete) 
            {
                if (spawnedObject == null) {
                    GameObject target = AlbetiaHelper.GetPlane ();

                    target.name = ObjectTitle;

                    Material m = AlbetiaMaterialHelper.GetStandardShader (true, false, false);

                    if (img != null) 
                    {
                        m.mainTexture = img.Tex;
                    }

                    target.GetComponent<Renderer> ().material = m;

                    spawnedObject = target;

                    AlbetiaClickableObject behaviour = spawnedObject.AddComponent<AlbetiaClickableObject> ();

                    behaviour.SetAction (new OpenYoutubeAction (YouTubeURL));

                    spawnedObject.SetActive (false);
                }

                GameObject spawn = GameObject.Instantiate (spawnedObject);

                // Gives each clone its own OpenYoutubeAction instance instead of the template's.
                spawn.GetComponent<AlbetiaClickableObject> ().SetAction (new OpenYoutubeAction (YouTubeURL));
                spawn.SetActive (true);
                return spawn;
            }

            return base.SpawnVisual ();
        }

        private void OnFetchComplete (StreamObject obj)
        {
            img = obj.Stream<ObjectFile> ().Image;
            Complete ();
        }

        private void OnFetchCompleteYoutube (AlbetiaURL url, AlbetiaWWWData data) {
            // An invalid download still completes, leaving Thumbnail null and the plane
            // untextured.
            if (data.IsValid) 
            {
                img = data.Image;
            }

            Complete ();
        }
    }
}
