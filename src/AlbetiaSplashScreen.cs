/*
 * Provides one splash component, taken from the scene or created on a new object named "Splash",
 * and shows a given texture through that object's RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Albetia
{
    public class AlbetiaSplashScreen : MonoBehaviour
    {
        private static AlbetiaSplashScreen _INSTANCE;

        public static AlbetiaSplashScreen Instance
        {
            get
            {
                if (_INSTANCE == null)
                {
                    _INSTANCE = FindObjectOfType<AlbetiaSplashScreen>();

                    if (_INSTANCE == null) // still null
                    {
                        GameObject _TempObject = new GameObject("Splash");

                        _INSTANCE = _TempObject.AddComponent<AlbetiaSplashScreen>();
                    }
                }

                return _INSTANCE;
            }
        }

        /// <summary>
        /// Leaves the texture unchanged when the object has no RawImage. That includes an object
        /// created by Instance, which adds only this component.
        /// </summary>
        public void SetSplash(Texture2D tex)
        {
            RawImage rawimg = GetComponent<RawImage>();

            if(rawimg != null)
            {
                rawimg.texture = tex;
            }
        }
    }
}
