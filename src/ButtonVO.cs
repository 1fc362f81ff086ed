/*
 * Builds a clickable textured plane from JSON and clones it on demand. GenerateAsync reads the
 * title and, when an Image id is present, asks the file endpoint for that id. It turns the reply's
 * Filename into an asset URL and downloads that asset as a texture only if its asset type is
 * Texture. Each route ends in GenerateLocalCache, which puts the texture on a hidden plane kept in
 * localCache, and then in finished. Spawn copies that hidden plane, so it relies on
 * GenerateLocalCache having run first.
 */
using System;
using UnityEngine;

namespace Albetia
{
    public class ButtonVO : VisualObject
    {
        public ButtonVO() : base()
        {

        }

        /// <summary>
        /// Stays null when the JSON has no Image or the asset is not a Texture; the plane then gets
        /// a material with no main texture.
        /// </summary>
        private Texture2D image;
        /// <summary>
        /// Read from Event.URL only when an Image is present, so a button without an image spawns
        /// with no click action.
        /// </summary>
        private string url;

        override public GameObject Spawn()
        {
            GameObject go = GameObject.Instantiate(localCache);
            go.name = name;

            if (!string.IsNullOrEmpty(url))
            {
                // The click action goes on each clone, not on the hidden template.
                go.AddComponent<AlbetiaClickableObject>().SetAction(new OpenURLAction(url));
            }

            go.SetActive(true);

            return go;
        }


        private GameObject localCache;
        override protected void GenerateLocalCache()
        {
            // Regenerating destroys the earlier template first, so only one hidden plane per
            // object stays around.
            if (localCache != null)
            {
                GameObject.Destroy(localCache);
            }

            GameObject go = AlbetiaHelper.GetPlane(false);
            go.name = "VideoVO_" + this.name + "_Cache";

            Material mat = AlbetiaMaterialHelper.GetStandardShader(true, true, false);
            mat.mainTexture = image;

            go.GetComponent<Renderer>().material = mat;

            localCache = go;
            localCache.SetActive(false);
        }

        // generate and setup the data for the visual object (VO)
        // asynchronously
        public override void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            name = json["Title"].GetString();

            // image is optional property, not always available
            if (!json["Image"].IsNullNode())
            {
                // Event.URL is read inside this branch, so any entry with an Image is expected to
                // carry an Event node too.
                url = json["Event"]["URL"].GetString();

                // Build the Asset URL for HTTP Request
                int id = json["Image"].GetInt();

                // The metadata request covers 0-25 of the progress: a raw 60 is divided by 4 to
                // give 15. It is not cached, and its JSON reply gives the Filename of the real
                // asset.
                AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.File, id),
                    delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
                    {
                        // progress 25%
                        progress(25.0f);

                        new AlbetiaJSON(res.DataAsText, delegate (AlbetiaJSON finalJSON)
                        {
                            // progress 50%
                            progress(50.0f);

                            AlbetiaURL fileURL = AlbetiaAPIHelper.GetAssetURL(finalJSON["Filename"].GetString());
                            APIAssetType contenttype = AlbetiaAPIHelper.GetAssetType(fileURL);

                            if (contenttype == APIAssetType.Texture)
                            {
                                // The asset download covers 50-100: a raw 40 is halved and added
                                // to 50, giving 70. This download is cached.
                                AlbetiaHTTPManager.Instance.Request(fileURL,
                                    delegate (BestHTTP.HTTPResponse resf, AlbetiaHTTPManager.RequestState statef)
                                    {
                                        // progress 100%
                                        progress(100.0f);

                                        image = resf.DataAsTexture2D;
                                        GenerateLocalCache();

                                        // progress 100%
                                        progress(100.0f);
                                        finished(this);
                                    },
                                    delegate (float progf)
                                    {
                                        // convert to 0-50
                                        progf /= (100.0f / 50.0f);

                                        // progress ~100%
                                        progress(50.0f + progf);
                                    },
                                    true // cache this result
                                    );
                            }
                            else
                            {
                                GenerateLocalCache();
                                progress(100.0f);
                                finished(this);
                            }
                        });
                    },
                    delegate (float prog)
                    {
                        // convert to 0-25
                        prog /= (100.0f / 25.0f);

                        // progress ~25%
                        progress(prog);
                    },
                    false // do not cache result as we cache image instead
                    );
            }
            else
            {
                // generate what we have before returning
                GenerateLocalCache();
                progress(100.0f);
                finished(this);
            }
        }

    }
}
