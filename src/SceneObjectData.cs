/*
 * Loads one scene object's record and then its AR content through the content cache, and later
 * spawns that content with the stored local transform, action setup and display state. Reload
 * calls finished on a failed download, on an unsaved object and when the visual arrives. In the
 * first two cases visual stays null, and Spawn returns an empty placeholder.
 */
using System;
using UnityEngine;
using BestHTTP;

namespace Albetia
{
    public class SceneObjectData
    {
        public enum DisplayType
        {
            visible,
            hidden
        }

        private int databaseID;

        private int arContent;

        private Vector3 transformPosition;
        private Vector3 transformScale;
        private Quaternion transformRotation;

        private DisplayType display;

        private AlbetiaJSON actionJSON;

        private VisualObject visual;

        public SceneObjectData(int databaseID)
        {
            this.databaseID = databaseID;
        }

        public void Reload(Action<SceneObjectData> finished, Action<float> progress)
        {
            AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.SceneObject, databaseID), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
            {
                // A failed download still reports full progress and completion, leaving every
                // field at its default.
                if (state != AlbetiaHTTPManager.RequestState.SUCCESS)
                {
                    Debug.LogError("SceneObjectData:Reload:Failed Download: " + databaseID + " Detail: " + state);
                    progress(100.0f);
                    finished(this);
                    return;
                }

                Debug.Log("SceneObjectData:Reload:Success Download: " + databaseID + " Detail: " + state);

                AlbetiaJSON j = new AlbetiaJSON(res.DataAsText, (AlbetiaJSON finalJson) =>
                {
                    string save = finalJson["Saved"].GetString();

                    // An object saved as "0" is treated as having no content and finishes without
                    // reading further fields.
                    if (save.CompareTo("0") == 0)
                    {
                        progress(100.0f);
                        finished(this);
                        return;
                    }

                    progress(50.0f);

                    // Display defaults to visible; only the exact text "hidden" hides the object.
                    display = DisplayType.visible;

                    string displayString = finalJson["Display"].GetString("NULL");

                    if (displayString.CompareTo(DisplayType.hidden.ToString()) == 0)
                    {
                        display = DisplayType.hidden;
                    }
                    else if (displayString.CompareTo(DisplayType.visible.ToString()) == 0)
                    {
                        display = DisplayType.visible;
                    }

                    arContent = finalJson["ARContent"].GetInt();

                    // The Action node is kept as its own JSON for ObjectActionController.Setup at
                    // spawn time.
                    actionJSON = finalJson["Action"].NodeToJSON();

                    // Defaults are reset before parsing, so a reload without TransformData gives
                    // the identity transform.
                    transformPosition = Vector3.zero;
                    transformScale = Vector3.one;
                    transformRotation = Quaternion.identity;

                    AlbetiaJSONValue transformJSON = finalJson["TransformNode"]["TransformData"];

                    // TransformData holds ten values in order: position x, y, z, then rotation x,
                    // y, z, w, then scale x, y, z. float.TryParse writes 0 when a value does not
                    // parse, so a bad scale entry gives 0, not 1.
                    if (!transformJSON.IsNullNode())
                    {
                        // load from our transform JSON data object
                        float.TryParse(transformJSON.GetNode(0).GetString(), out transformPosition.x);
                        float.TryParse(transformJSON.GetNode(1).GetString(), out transformPosition.y);
                        float.TryParse(transformJSON.GetNode(2).GetString(), out transformPosition.z);

                        float.TryParse(transformJSON.GetNode(3).GetString(), out transformRotation.x);
                        float.TryParse(transformJSON.GetNode(4).GetString(), out transformRotation.y);
                        float.TryParse(transformJSON.GetNode(5).GetString(), out transformRotation.z);
                        float.TryParse(transformJSON.GetNode(6).GetString(), out transformRotation.w);

                        float.TryParse(transformJSON.GetNode(7).GetString(), out transformScale.x);
                        float.TryParse(transformJSON.GetNode(8).GetString(), out transformScale.y);
                        float.TryParse(transformJSON.GetNode(9).GetString(), out transformScale.z);
                    }

                    // less hassle just to flip it here for reuse as well
                    transformPosition.x *= -1.0f;

                    // finished waits for the content cache, whose 0 to 100 progress maps onto 50
                    // to 100 here.
                    AlbetiaContentCache.Instance.Request(arContent, (VisualObject finalVisual) =>
                    {
                        visual = finalVisual;
                        finished(this);
                    }, (float prog) =>
                    {
                        progress(50.0f + (prog / 2.0f));
                    });
                });

            }, (float prog) =>
            {
                progress(prog / 4.0f);
            });
        }

        public GameObject Spawn()
        {
            // Without a loaded visual, an empty named object stands in, with no transform, actions
            // or display state applied.
            if (visual == null)
            {
                return new GameObject("EMPTY_OBJECT");
            }

            GameObject obj = visual.Spawn();
            // These are local values; AlbetiaSceneInstance parents the result with
            // worldPositionStays false, so they stay relative to the scene parent.
            obj.transform.localPosition = this.Position;
            obj.transform.localRotation = this.Rotation;
            obj.transform.localScale = this.Scale;

            ObjectActionController controller = obj.AddComponent<ObjectActionController>();
            controller.Setup(actionJSON);

            // an object the CMS marks hidden waits for the page to enable it
            obj.SetActive(display != DisplayType.hidden);

            return obj;
        }

        public Vector3 Position
        {
            get
            {
                return transformPosition;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return transformScale;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return transformRotation;
            }
        }

        public int ID
        {
            get
            {
                return databaseID;
            }
        }

        public int ARContentID
        {
            get
            {
                return arContent;
            }
        }
    }
}
