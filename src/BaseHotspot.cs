using UnityEngine;

namespace Albetia
{
    public abstract class BaseHotspot : MonoBehaviour
    {
        public Texture defaultTex;

        // Use this for initialization
        void Awake()
        {
            PerformSetup();
        }

        // Update is called once per frame
        void Update ()
        {
            // The subclass update runs before touches are handled.
            PerformUpdate();

            RaycastHit hit;
            
            // Each new touch is raycast from every enabled camera. With two such cameras hitting
            // the same hotspot, its action runs twice.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).phase.Equals(TouchPhase.Began))
                {
                    // Construct a ray from the current touch coordinates
                    Camera[] cameras = GameObject.FindObjectsOfType<Camera>();

                    foreach (Camera cam in cameras)
                    {
                        if (cam != null && cam.enabled == true)
                        {
                            Ray ray = cam.ScreenPointToRay(Input.GetTouch(i).position);

                            if (Physics.Raycast(ray, out hit))
                            {
                                // Every BaseHotspot in the scene runs this loop, so each one acts
                                // only when it is the hotspot that was hit.
                                BaseHotspot hotspot = hit.transform.gameObject.GetComponent<BaseHotspot>();

                                if (hotspot == this)
                                {
                                    hotspot.PerformAction();
                                }
                            }
                        }
                    }
                }
            }
        }

        public abstract void PerformAction();
        public abstract void PerformSetup();
        public abstract void PerformUpdate();
    }
}
