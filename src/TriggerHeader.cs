/*
 * Builds and finds the scene objects that anchor content to an image trigger. Each TriggerHeader
 * owns a "Parent" object with a "Normal" child mirrored on z, and attached content goes under
 * Normal. CreateOrFind reuses a header with the same target ID or creates one. A newly created
 * header registers its target with cloud augmentation when that is available, adds a
 * TriggerCallback and reports "TriggerLoaded". A missing target leaves the Parent object inactive.
 */
using UnityEngine;
using Albetia;

namespace Albetia
{
    public class TriggerHeader : MonoBehaviour
    {
        private int triggerID;
        private string targetID = null;
        private int width = 0;
        private int height = 0;

        private GameObject header;
        private GameObject normal;

        private void Set(int databaseID, string targetID, int width, int height)
        {
            this.triggerID = databaseID;
            this.targetID = targetID;
            this.width = width;
            this.height = height;

            header = new GameObject("Parent");
            normal = new GameObject("Normal");
            // The -1 z scale mirrors content on z. SetNormalScale keeps that mirror by negating z.
            normal.transform.localScale = new Vector3(1, 1, -1);
            normal.transform.SetParent(header.transform);

            header.transform.SetParent(this.gameObject.transform);

            // An empty target, or the literal "NULL" or "null", means there is no target. The
            // hierarchy is still built but hidden, and no callback, augmentation or report is
            // made.
            if (string.IsNullOrEmpty(targetID) || targetID.CompareTo("NULL") == 0 || targetID.CompareTo("null") == 0)
            {
                Parent.SetActive(false);
                return;
            }

            TriggerCallback trigCallback = header.AddComponent<TriggerCallback>();
            trigCallback.Set(this.triggerID, this.targetID);

            if (AlbetiaAugmentationController.Instance.cloudAugmentation != null)
            {
                AlbetiaAugmentationController.Instance.cloudAugmentation.AddNewAugmentation(targetID, false, GetNormalizedMarkerSize(width, height), Parent);
            }

            AlbetiaJSONCompiler.Instance.Put("triggerID", this.triggerID);
            AlbetiaJSONCompiler.Instance.Put("targetID", this.targetID);
            AlbetiaJSONCompiler.Instance.Deploy("TriggerLoaded");
        }

        public int ID
        {
            get
            {
                return this.triggerID;
            }
        }

        public GameObject Parent
        {
            get
            {
                return header;
            }
        }

        public void SetNormalScale(float x, float y, float z)
        {
            normal.transform.localScale = new Vector3(x, y, -z);
        }

        public void Attach(GameObject obj)
        {
            // Passing false for worldPositionStays keeps obj's local position, rotation and scale,
            // so they are read relative to Normal.
            obj.transform.SetParent(normal.transform, false);
        }

        /// <summary>
        /// Matches by trigger ID and returns the first match, or null if there is none. It scans
        /// the scene's TriggerHeader components on every call.
        /// </summary>
        public static TriggerHeader FindHeader(int id)
        {
            TriggerHeader[] triggerHeaders = Object.FindObjectsOfType<TriggerHeader>();

            foreach (TriggerHeader header in triggerHeaders)
            {
                if (header.ID == id)
                {
                    return header;
                }
            }

            return null;
        }

        /// <summary>
        /// Reuse is keyed on targetID, not on id. A header already made for the same target is
        /// returned even if its id differs, and width and height are then ignored.
        /// </summary>
        public static TriggerHeader CreateOrFind(int id, string targetID, int width = 0, int height = 0)
        {
            TriggerHeader[] triggerHeaders = Object.FindObjectsOfType<TriggerHeader>();

            foreach (TriggerHeader header in triggerHeaders)
            {
                if (string.Compare(header.targetID, targetID) == 0)
                {
                    return header;
                }
            }

            GameObject hobj = new GameObject("TRIGGER_IMG_" + targetID);
            TriggerHeader ret = hobj.AddComponent<TriggerHeader>();
            ret.Set(id, targetID, width, height);

            return ret;
        }

        /// <summary>
        /// A width or height of zero (size not given) counts as a square marker, (1, 1).
        /// For example, w=200 and h=100 gives ratio 2, (0.5*2, 2*2) = (1, 4).
        /// </summary>
        private Vector2 GetNormalizedMarkerSize(int width, int height)
        {
            if (width == 0 || height == 0)
            {
                return new Vector2(1, 1);
            }

            float maxSize = Mathf.Max(height, width);
            float minSize = Mathf.Min(height, width);
            float ratio = maxSize / minSize;

            float normW = ((float)height) / ((float)width);
            float normH = ((float)width) / ((float)height);

            // The ratio always equals whichever of normW and normH is at least 1, so the shorter
            // side comes out as 1 and the longer side as the ratio squared. For example, w=100 and
            // h=300 give ratio 3 and (3*3, (1/3)*3) = (9, 1).
            float flipW = normW * ratio;
            float flipH = normH * ratio;

            return new Vector2(flipW, flipH);
        }
    }
}
