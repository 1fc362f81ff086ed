/*
 * Builds a chroma-keyed video plane from JSON and clones it on demand. GenerateAsync reads the key
 * colour, slope, threshold, title and animation state, then resolves the Video id through the file
 * endpoint to an asset URL. If that asset is a Movie, it downloads the bytes into an
 * AlbetiaVideoInstance. GenerateLocalCache attaches that instance with the key settings to a
 * hidden plane. Spawn clones the plane and gives each clone its own AlbetiaVideoController set to
 * the same instance.
 */
using System;
using System.Globalization;
using UnityEngine;


namespace Albetia
{
    public class VideoVO : VisualObject
    {
        public VideoVO() : base()
        {

        }

        /// <summary>
        /// On a failed parse the colour is the default chroma key, 40a74a.
        /// </summary>
        private Color ConvertHexKey(string htmlHex)
        {
            Color outputColor = new Color();
            // The '#' is prefixed because the stored key is bare hex digits; if that parse fails,
            // the second parse overwrites outputColor with the default key.
            if (!ColorUtility.TryParseHtmlString("#" + htmlHex, out outputColor))
                ColorUtility.TryParseHtmlString("#40a74a", out outputColor);
            return outputColor;
        }

        /// <summary>
        /// Null until a Movie asset has been downloaded; GenerateLocalCache attaches it only when
        /// set.
        /// </summary>
        private AlbetiaVideoInstance video;
        private Color hexColor;
        /// <summary>
        /// slope and threshold are parsed from JSON and only passed on to AttachGreenVideo,
        /// together with hexColor.
        /// </summary>
        private float slope;
        private float threshold;
        private GameObject localCache;
        private ObjectVideoAnimationState animState;

        override public GameObject Spawn()
        {
            GameObject go = GameObject.Instantiate(localCache);
            go.name = name;

            // The controller is added per clone, so the template itself carries no controller, but
            // every clone is given the same video instance.
            AlbetiaVideoController controller = go.AddComponent<AlbetiaVideoController>();
            controller.Set(video);

            go.SetActive(true);

            return go;
        }


        override protected void GenerateLocalCache()
        {
            if (localCache != null)
            {
                GameObject.Destroy(localCache);
            }

            GameObject go = AlbetiaHelper.GetPlane(false);
            go.name = "VideoVO_" + this.name + "_Cache";
            // When video is null the plane is kept without any video attached.
            if (video != null)
            {
                Debug.LogError("Video Object Attached!");
                video.AttachGreenVideo(go, hexColor, slope, threshold);
            }
            else
            {
                Debug.LogError("Video Object NULL!");
            }

            localCache = go;
            localCache.SetActive(false);
        }

        // generate and setup the data for the visual object (VO)
        // asynchronously
        public override void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            // use a default chroma key when none is set
            hexColor = ConvertHexKey(json["ChromaKeyHex"].GetString().CompareTo("null") == 0 ? "40a74a" : json["ChromaKeyHex"].GetString());
            // InvariantCulture makes '0.25' parse the same on any device locale; an unparsable
            // value throws here, before any request is sent.
            slope = float.Parse(json["Slope"].GetString(), CultureInfo.InvariantCulture);
            threshold = float.Parse(json["Threshold"].GetString(), CultureInfo.InvariantCulture);
            name = json["Title"].GetString();

            animState = new ObjectVideoAnimationState(json["ObjectVideoAnimation"]);

            if (!json["Video"].IsNullNode())
            {
                // Build the Asset URL for HTTP Request
                int id = json["Video"].GetInt();

                // Progress runs in steps: 0-25 while the metadata downloads (not cached), 25 on
                // its reply, 50 once its JSON is parsed, then 50-75 and 75 for the movie download,
                // and 100 at the end.
                AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.File, id),
                    delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
                    {
                        // progress 25%
                        progress(25.0f);

                        new AlbetiaJSON(res.DataAsText, delegate (AlbetiaJSON finalJSON)
                        {
                            // progress 50%
                            progress(50.0f);

                            AlbetiaURL fileUrl = AlbetiaAPIHelper.GetAssetURL(finalJSON["Filename"].GetString());
                            APIAssetType contenttype = AlbetiaAPIHelper.GetAssetType(fileUrl);

                            if (contenttype == APIAssetType.Movie)
                            {
                                // The movie download is cached and scaled to a quarter: a raw 60
                                // becomes 50 + 15 = 65.
                                AlbetiaHTTPManager.Instance.Request(fileUrl,
                                    delegate (BestHTTP.HTTPResponse resf, AlbetiaHTTPManager.RequestState statef)
                                    {
                                        // progress 75%
                                        progress(75.0f);

                                        // The raw bytes, title and file extension are handed to
                                        // AlbetiaVideoInstance; its callback is empty and the
                                        // template is built straight after.
                                        video = AlbetiaVideoInstance.ConstructNewInstance(resf.Data, name, AlbetiaAPIHelper.GetAssetExtention(fileUrl), delegate ()
                                        {

                                        });

                                        GenerateLocalCache();
                                        progress(100.0f);
                                        finished(this);
                                    },
                                    delegate (float progf)
                                    {
                                        // convert to 0-25
                                        progf /= (100.0f / 25.0f);

                                        // progress ~75%
                                        progress(50.0f + progf);
                                    },
                                    true // cache this result
                                    );
                            }
                            else
                            {
                                // A non-Movie asset leaves video null, so the plane is built
                                // without video.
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
                    false // do not cache result as we cache stream instead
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
