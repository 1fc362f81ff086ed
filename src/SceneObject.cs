using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// Describes one object placed in a scene: which AR-content record it shows, its transform, its
    /// display mode and its action JSON. ParseJSON fills these from a scene entry and builds the
    /// AR-content API URL. FetchARContent downloads that record into the shared application data.
    /// IsReady, Progress and AttachedObject then look up the resulting stream object there by its
    /// AR-content ID. Once it is ready, SpawnAttachedContent asks that stream object for its
    /// visual, applies the transform and attaches an action controller built from the action JSON.
    /// </summary>
    [System.Serializable]
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class SceneObject {
        public enum DisplayType {
            visible,
            hidden
        }
        private int arContent;
        private int databaseID;
        private Vector3 transformPosition;
        private Vector3 transformScale;
        private Quaternion transformRotation;
        private DisplayType display;

        private AlbetiaJSON actionJSON;
        private AlbetiaURL url;
        private AlbetiaDownloadTracker tracker;

        public SceneObject () {}

        public void ParseJSON (AlbetiaJSONValue json) {
            // A null node leaves every field at its default, including a rotation of all zeros
            // rather than the identity quaternion.
            if (json.IsNullNode ()) {
                return;
            }

            display = DisplayType.visible;

            // Only an exact "hidden" hides the object. A missing value or any other value stays
            // visible.
            string disp = json.GetNode("Display").GetString("NULL");

            if (disp.CompareTo (DisplayType.hidden.ToString()) == 0) 
            {
                display = DisplayType.hidden;
            }
            else if (disp.CompareTo (DisplayType.visible.ToString()) == 0) 
            {
                display = DisplayType.visible;
            }

            arContent = json.GetNode ("ARContent").GetInt ();
            databaseID = json.GetNode ("DatabaseID").GetInt ();
            actionJSON = json.GetNode ("Action").NodeToJSON ();

            // These defaults apply when TransformData is absent: the origin, unit scale and no
            // rotation.
            transformPosition = Vector3.zero;
            transformScale = Vector3.one;
            transformRotation = Quaternion.identity;

            AlbetiaJSONValue transform = json.GetNode ("TransformNode").GetNode ("TransformData");
            // TransformData holds ten values in this order: position x, y, z, then rotation
            // quaternion x, y, z, w, then scale x, y, z. A value that fails to parse is set to 0
            // by TryParse rather than kept at its default, so a bad scale entry flattens that
            // axis.
            if (!transform.IsNullNode()) 
            {
                float.TryParse(transform.GetNode(0).GetString(), out transformPosition.x);
                float.TryParse(transform.GetNode(1).GetString(), out transformPosition.y);
                float.TryParse(transform.GetNode(2).GetString(), out transformPosition.z);

                float.TryParse(transform.GetNode(3).GetString(), out transformRotation.x);
                float.TryParse(transform.GetNode(4).GetString(), out transformRotation.y);
                float.TryParse(transform.GetNode(5).GetString(), out transformRotation.z);
                float.TryParse(transform.GetNode(6).GetString(), out transformRotation.w);

                float.TryParse(transform.GetNode(7).GetString(), out transformScale.x);
                float.TryParse(transform.GetNode(8).GetString(), out transformScale.y);
                float.TryParse(transform.GetNode(9).GetString(), out transformScale.z);
            }

            url = AlbetiaAPIHelper.GetAPIURL (APIEndpointType.ARContent, arContent);

            {
                // Position x is negated on every parse, which mirrors the placement across the x
                // axis; for example, a stored 2.5 becomes -2.5. Rotation and scale are left as
                // parsed.
                transformPosition.x *= -1.0f;
            }
        }

        public int ARContentID { get { return arContent; } }

        public Vector3 Position { get { return transformPosition; } }
        public Vector3 Scale { get { return transformScale; } }
        public Quaternion Rotation { get { return transformRotation; } }

        public int DatabaseID { get { return databaseID; } }

        public DisplayType Display { get { return display; } }

        /// <summary>
        /// Returns an empty object named NOT_READY instead of null when the content is not loaded
        /// yet.
        /// </summary>
        public GameObject SpawnAttachedContent () {
            if (!IsReady ()) 
            {
                return new GameObject ("NOT_READY");
            }

            StreamObject obj = AttachedObject;
            GameObject target = obj.SpawnVisual ();

            // The transform is applied as local values, so it is relative to whatever parent the
            // caller attaches the object to.
            target.transform.localPosition = Position;
            target.transform.localRotation = Rotation;
            target.transform.localScale = Scale;

            ObjectActionController controller = target.AddComponent<ObjectActionController>();
            controller.Setup(actionJSON);

            return target;
        }

        public AlbetiaDownloadTracker FetchARContent () {
            // The downloaded text goes to the shared ApplicationData handler, not to this object,
            // and the download is moved ahead in the queue at once. The tracker is kept so that
            // JumpQueue can act on it later.
            tracker = CMSApplication.Instance.Fetcher.FetchText(url, CMSApplication.Instance.ApplicationData.OnFetchComplete, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH);
            tracker.JumpQueue ();

            return tracker;
        }

        /// <summary>
        /// Does nothing before FetchARContent has run, or once the content is already ready.
        /// </summary>
        public void JumpQueue () 
        {
            if (tracker == null) 
            {
                return;
            }

            if (!IsReady ()) 
            {
                tracker.JumpQueue();
            }
        }

        public float Progress {
            get {
                StreamObject obj = AttachedObject;
                if (obj != null) {
                    return obj.Progress ();
                }
                return 0.0f;
            }
        }

        public bool IsReady () 
        {
            // Looks the object up in the shared application data on every call, so readiness
            // always reflects what that store currently holds for this AR-content ID.
            StreamObject obj = CMSApplication.Instance.ApplicationData.GetStreamObject (APIEndpointType.ARContent, arContent);
            if (obj == null) {
                return false;
            }

            return obj.IsComplete;
        }

        public StreamObject AttachedObject 
        {
            get 
            {
                return CMSApplication.Instance.ApplicationData.GetStreamObject (APIEndpointType.ARContent, arContent);
            }
        }
    }
}
