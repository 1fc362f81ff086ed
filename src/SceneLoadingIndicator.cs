/*
 * Shows scene-loading progress in one of two ways: as percentage text inside the controller
 * object, or as a ProgressIndicator3D attached under a given trigger object. The two-argument
 * RequestEnable falls back to the text form when either the indicator or the parent is missing.
 * RequestDisable hides both and detaches the indicator, so the next call with a parent attaches it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using Albetia;

namespace Albetia
{
    public class SceneLoadingIndicator : MonoBehaviour
    {
        public GameObject controller;  // the grouping of values and parent object
        public Text text;
        public ProgressIndicator3D progress;

        /// <summary>
        /// The local pose applied to the indicator each time it is attached to a new parent.
        /// </summary>
        private Vector3 originalScale = new Vector3(135, 135, 135);
        private Quaternion originalRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        private Vector3 originalPosition = new Vector3(0, 0, 0);

        public static SceneLoadingIndicator Instance
        {
            get
            {
                return InstancePool.Get<SceneLoadingIndicator>();
            }
        }

        public void RequestDisable()
        {
            if (controller != null && controller.activeInHierarchy)
            {
                controller.SetActive(false);
            }

            if (progress != null)
            {
                // Moving the indicator to the scene root means its parent no longer matches any
                // trigger, so the next RequestEnable with a parent takes the attach branch again.
                progress.gameObject.transform.SetParent(null);
                progress.gameObject.SetActive(false);
            }
        }

        public void RequestEnable(float loadedPercentage)
        {
            if (controller == null)
            {
                return;
            }

            if (!controller.activeInHierarchy)
            {
                controller.SetActive(true);
            }

            if (text != null)
            {
                // The value is printed as given, with two decimals and a percent sign; for
                // example, 45.5 gives "45.50%".
                text.text = loadedPercentage.ToString("F2") + "%";
            }
        }

        public void RequestEnable(float loadedPercentage, GameObject triggerParent)
        {
            if (progress == null || triggerParent == null)
            {
                RequestEnable(loadedPercentage);
                return;
            }

            if (progress.transform.parent != triggerParent.transform)
            {
                if (!progress.gameObject.activeInHierarchy)
                {
                    progress.gameObject.SetActive(true);
                }

                progress.gameObject.transform.SetParent(triggerParent.transform);
                progress.gameObject.transform.localPosition = originalPosition;
                progress.gameObject.transform.localRotation = originalRotation;
                progress.gameObject.transform.localScale = originalScale;
                Canvas.ForceUpdateCanvases();
            }

            progress.UpdateProgress(loadedPercentage);
        }
    }
}
