/*
 * Shows a YouTube link as a plane textured with the video's thumbnail. GenerateAsync derives the
 * video id from the URL, downloads the thumbnail, builds the hidden template in GenerateLocalCache
 * and calls finished. Spawn clones that template and makes every clone open the link on click.
 */
using System;
using UnityEngine;

namespace Albetia
{
    public class YouTubeVO : VisualObject
    {
        public YouTubeVO() : base()
        {

        }

        private Texture2D tex;
        private GameObject localCache;
        private string url;

        override protected void GenerateLocalCache()
        {
            if (localCache != null)
            {
                GameObject.Destroy(localCache);
            }

            GameObject go = AlbetiaHelper.GetPlane(false);
            go.name = "YouTubeVO_" + this.name + "_Cache";

            Material mat = AlbetiaMaterialHelper.GetStandardShader(true, false, false);
            mat.mainTexture = tex;

            go.GetComponent<Renderer>().material = mat;

            localCache = go;
            localCache.SetActive(false);
        }

        override public GameObject Spawn()
        {
            GameObject go = GameObject.Instantiate(localCache);
            go.name = name;

            // Unlike the image plane, the click action is added even when url is empty.
            go.AddComponent<AlbetiaClickableObject>().SetAction(new OpenYoutubeAction(url));

            go.SetActive(true);

            return go;
        }

        // generate and setup the data for the visual object (VO)
        // asynchronously
        public override void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            url = json["YouTubeURL"].GetString();
            name = json["Title"].GetString();

            string youTubeId = url.Replace("https://www.youtube.com/watch?v=", string.Empty);
            string thumbnailUrl = "http://i3.ytimg.com/vi/" + youTubeId + "/0.jpg";

            // The thumbnail download covers 0-50, so a raw 80 is halved to 40, and 100 is reported
            // when it ends; the result is cached.
            AlbetiaHTTPManager.Instance.Request(new AlbetiaURL(thumbnailUrl),
                delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
                {
                    tex = res.DataAsTexture2D;
                    GenerateLocalCache();
                    progress(100.0f);
                    finished(this);
                },
                delegate (float prog)
                {
                    // convert to 0 - 50
                    prog /= (100.0f / 50.0f);

                    // progress ~50%
                    progress(prog);
                },
                true);
        }
    }
}
