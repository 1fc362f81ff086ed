/*
 * Loads a 3D model described in JSON into a hidden template GameObject that Spawn clones.
 * GenerateAsync builds the model holder and animation state, downloads the model file and parses
 * its text in a ThreadPool job. In the job's completion callback it calls Fetch and builds the
 * template through the model's own Spawn. When the JSON has no Filename, a bare empty GameObject
 * becomes the template instead. Animation settings stay in animState rather than in the template
 * and are copied onto each clone's animation controller.
 */
using System;
using UnityEngine;


namespace Albetia
{
    public class G3DJVO : VisualObject
    {
        public G3DJVO() : base()
        {

        }

        /// <summary>
        /// Null only when the JSON has no Filename; GenerateLocalCache checks this to choose the
        /// empty template.
        /// </summary>
        private AlbetiaG3DJModel meshData;
        private Object3DAnimationState animState;
        private GameObject localCache;

        override public GameObject Spawn()
        {
            GameObject go = GameObject.Instantiate(localCache);
            go.name = name;
            // we handle this variable as part of this particular class
            // as we don't want it in the prefab
            if (animState != null && animState.HasAnimation)
            {
                AlbetiaG3DJAnimationController controller = go.GetComponent<AlbetiaG3DJAnimationController>();

                // Clones without an AlbetiaG3DJAnimationController skip the animation settings.
                if (controller != null)
                {
                    controller.animationDelay = animState.StartDelay;

                    // PlayState sets two flags: loaded gives autoAnimate true and isLooping false,
                    // and loop gives autoAnimate false and isLooping true. Paused, or any other
                    // state, leaves both false.
                    if (animState.AnimPlayState == Object3DAnimationState.PlayState.loaded)
                    {
                        controller.autoAnimate = true;
                    }
                    else
                    {
                        controller.autoAnimate = false;
                    }

                    if (animState.AnimPlayState == Object3DAnimationState.PlayState.loop)
                    {
                        controller.isLooping = true;
                    }
                    else
                    {
                        controller.isLooping = false;
                    }

                    if (animState.AnimPlayState == Object3DAnimationState.PlayState.paused)
                    {
                        controller.autoAnimate = false;
                    }

                    // Direction is written only for backward or forward; other StartState values
                    // keep the controller's own direction.
                    if (animState.AnimStartState == Object3DAnimationState.StartState.backward)
                    {
                        controller.animDirection = AlbetiaG3DJAnimationState.AnimationDirection.BACKWARD;
                    }

                    if (animState.AnimStartState == Object3DAnimationState.StartState.forward)
                    {
                        controller.animDirection = AlbetiaG3DJAnimationState.AnimationDirection.FORWARD;
                    }
                }
            }

            go.SetActive(true);

            return go;
        }

        override protected void GenerateLocalCache()
        {
            // With no model the template is a plain new GameObject named as invalid, so Spawn
            // still has something to clone.
            if (meshData == null)
            {
                localCache = new GameObject("G3DJVO_" + name + "_Invalid_Cache");
                return;
            }

            localCache = meshData.Spawn();
            localCache.name = "G3DJVO_" + name + "_Cache";
            localCache.SetActive(false);
        }

        public void SetAnimState(AlbetiaJSONValue val)
        {
            animState = new Object3DAnimationState(val);
        }


        // generate and setup the data for the visual object (VO)
        public override void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress)
        {
            name = json["Data"]["Name"].GetString();

            if (!json["Data"]["Filename"].IsNullNode())
            {
                AlbetiaURL fileURL = AlbetiaAPIHelper.GetAssetURL(json["Data"]["Filename"].GetString());

                meshData = new AlbetiaG3DJModel(name, fileURL.Url);

                SetAnimState(json["Object3DAnimation"]);

                animState = new Object3DAnimationState(json["Object3DAnimation"]);

                // The download covers 0-50 of the progress, so a raw 80 is halved to 40, and 50 is
                // reported when it ends. The file is cached, and both SUCCESS and SUCCESS_CACHED
                // count as a good result.
                AlbetiaHTTPManager.Instance.Request(fileURL,
                    delegate (BestHTTP.HTTPResponse res, AlbetiaHTTPManager.RequestState state)
                    {
                        // progress 50%
                        progress(50.0f);

                        // handle state of file download
                        if (state != AlbetiaHTTPManager.RequestState.SUCCESS
                        && state != AlbetiaHTTPManager.RequestState.SUCCESS_CACHED)
                        {
                            // A failed download still reports 100 and calls finished, so callers
                            // waiting on finished are released; the template is then built from
                            // the unparsed model.
                            Debug.LogError("G3DJVO:GenerateAsync:Failed Download: " + name + " Detail: " + state);

                            GenerateLocalCache();
                            // progress 100%
                            progress(100.0f);
                            finished(this);
                            return;
                        }

                        // Parsing is split in two. The first delegate only parses text off the
                        // main thread, and the second, run on completion, does the Unity work, so
                        // Fetch and GenerateLocalCache come after the parse.
                        Debug.Log("G3DJVO:GenerateAsync:Success Download: " + name + " Detail: " + state);

                        // state success and data now available. Do Parse
                        ThreadPool.Instance.EnqueueJob(delegate ()
                        {
                            // we are doing this on another thread
                            // no direct unity methods allowed
                            meshData.Parse(res.DataAsText, null);
                        },
                        delegate ()
                        {
                            // this on main thread
                            // now it is safe to call Fetch
                            meshData.Fetch(delegate ()
                            {

                            });

                            // Fetch's callback is empty; the template is built straight after the
                            // Fetch call returns.
                            GenerateLocalCache();
                            progress(100.0f);
                            finished(this);
                        });
                    },
                    delegate (float prog)
                    {
                        // convert to 0-50
                        prog /= (100.0f / 50.0f);

                        // progress ~50%
                        progress(prog);
                    },
                    true // cache this result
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
