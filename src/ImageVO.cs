/*
 * Turns an image entry from JSON into a hidden textured plane that Spawn clones. GenerateAsync
 * resolves the Image id through the file endpoint to an asset filename and downloads that asset as
 * a texture when its type is Texture. Otherwise, or when there is no Image, it uses Unity's
 * built-in white texture. Every route builds the template in GenerateLocalCache and then calls
 * finished.
 */
using System;
using UnityEngine;


namespace Albetia
{
    public class ImageVO : VisualObject
    {
        public ImageVO() : base()
        {

        }

        /// <summary>
        /// The downloaded texture, or Texture2D.whiteTexture when there is no Image or the asset is
        /// not a Texture.
        /// </summary>
        private Texture2D tex;
        private string url;

        override public GameObject Spawn()
        {
            // The clone keeps Unity's default instance name, unlike the other visual objects,
            // which set it to name.
            GameObject go = GameObject.Instantiate(localCache);

            if (!string.IsNullOrEmpty(url))
            {
                // The plane carries no clickable component, so each copy gets its own.
                go.AddComponent<AlbetiaClickableObject>().SetAction(new OpenURLAction(url));
            }

            go.SetActive(true);

            return go;
        }


        private GameObject localCache;
        override protected void GenerateLocalCache()
        {
            // Any earlier template is destroyed, so regenerating leaves only one hidden plane.
            if (localCache != null)
            {
                GameObject.Destroy(localCache);
            }

            GameObject go = AlbetiaHelper.GetPlane(false);
            // name is never assigned in this class, so it keeps the base value and the template is
            // called ImageVO_Default_Cache.
            go.name = "ImageVO_" + this.name + "_Cache";

            Material mat = AlbetiaMaterialHelper.GetStandardShader(true, true, false);
            mat.mainTexture = tex;

            go.GetComponent<Renderer>().material = mat;

            localCache = go;
            localCache.SetActive(false);
        }

        // generate and setup the data for the visual object (VO)
        // asynchronously
        public override void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            if (!json["Image"].IsNullNode())
            {
                // Build the Asset URL for HTTP Request
                int id = json["Image"].GetInt();

                // The link is read only when an Image exists; without one the spawned plane has no
                // click action.
                url = json["Event"]["URL"].GetString();

                // The metadata request covers 0-25: a raw 40 is divided by 4 to give 10. No 25 is
                // reported when the reply arrives; progress jumps to 50 once the reply JSON is
                // parsed.
                AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.File, id),
                    delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
                    {
                        new AlbetiaJSON(res.DataAsText, delegate (AlbetiaJSON finalJSON)
                        {
                            // progress 50%
                            progress(50.0f);

                            AlbetiaURL fileURL = AlbetiaAPIHelper.GetAssetURL(finalJSON["Filename"].GetString());
                            APIAssetType contenttype = AlbetiaAPIHelper.GetAssetType(fileURL);

                            if (contenttype == APIAssetType.Texture)
                            {
                                // The texture download covers 50-100: a raw 30 is halved to 15 and
                                // added to 50, giving 65.
                                AlbetiaHTTPManager.Instance.Request(fileURL,
                                    delegate (BestHTTP.HTTPResponse resf, AlbetiaHTTPManager.RequestState statef)
                                    {
                                        tex = resf.DataAsTexture2D;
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
                                tex = Texture2D.whiteTexture;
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
                tex = Texture2D.whiteTexture;
                GenerateLocalCache();
                progress(100.0f);
                finished(this);
            }
        }
    }
}
