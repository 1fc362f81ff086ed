using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Albetia;
using UnityEngine;
using UnityEngine.UI;

namespace Albetia
{
    /// <summary>
    /// Singleton reached through InstancePool; the init callback runs on the pooled instance and is
    /// where share gets its value.
    /// </summary>
    public class AlbetiaUtil : MonoBehaviour {
        private NativeShare share = null;
        private const string SCREENSHOT_NAME = "screenshot";
        private const string SCREENSHOT_EXT = "png";

        /* Singleton Access */
        public static AlbetiaUtil Instance { get { return InstancePool.Get<AlbetiaUtil>((obj) =>
        {
            // This is the only place share is assigned, and ShareScreenshot needs it.
            obj.share = new NativeShare(); 
        }); } }

        public void TakeAndShareScreenshot()
        {
            StartCoroutine(TakeAndShareScreenshotAsync());
        }

        /// <summary>
        /// Capture writes the file after this frame, so this polls once per frame until the file
        /// exists, with no timeout.
        /// </summary>
        private IEnumerator TakeAndShareScreenshotAsync()
        {
            // The same id must be used for the path, because the file name is built from it.
            int id = TakeScreenshot();
            while (!File.Exists(getUniqueScreenshotPath(id)))
            {
                yield return null;
            }
            ShareScreenshot("Albetia Experience", id);
        }

        /* converts a Dictionary of headers to a JSON Compatible string */
        public string HeaderToJSON(Dictionary<string, List<string>> headers)
        {
            // Example: {"A": ["x","y"]} gives {"Headers":[{"Key":"A","Values":["x","y"]}]}. A null
            // or empty map gives {"Headers":[]}. Keys and values are inserted as they are, without
            // escaping.
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("{");
            jsonBuilder.Append("\"Headers\"");
            jsonBuilder.Append(":").Append("[");
           
            // only proceed if we have headers
            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    List<string> valueList = pair.Value;

                    jsonBuilder.Append("{");
                    jsonBuilder.Append("\"Key\"");
                    jsonBuilder.Append(":");
                    jsonBuilder.Append("\"" + pair.Key + "\"");
                    jsonBuilder.Append(",");
                    jsonBuilder.Append("\"Values\"");
                    jsonBuilder.Append(": [");

                    for(int i = 0; i < valueList.Count; i++)
                    {
                        jsonBuilder.Append("\"" + valueList[i] + "\"");
                        jsonBuilder.Append(",");
                    }

                    // Drops the comma after the last value. With no values the last char is '[',
                    // so nothing is removed and the result is "Values": [].
                    if (jsonBuilder[jsonBuilder.Length - 1] == ',')
                    {
                        jsonBuilder.Remove((jsonBuilder.Length - 1), 1);
                    }
                    jsonBuilder.Append("]},");
                }

                // Drops the comma after the last entry. With an empty map the last char is '[', so
                // the array stays empty.
                if (jsonBuilder[jsonBuilder.Length - 1] == ',')
                {
                    jsonBuilder.Remove((jsonBuilder.Length - 1), 1);
                }
            }

            jsonBuilder.Append("]}");

            return jsonBuilder.ToString();
        }

        /* converts a Dictionary to a JSON Compatible string */
        [Obsolete("Function Discontinued, use AlbetiaJSONCompile.Instance for a more efficient method")]
        public string DictToJSON(Dictionary<string, string> headers)
        {
            // Example: {"a":"1","b":"2"} gives {"a":"1","b":"2"}, which is then passed through
            // EscapeJavaScriptFunctionParam.
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("{");

            // only proceed if we have headers
            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    jsonBuilder.Append("\"" + pair.Key + "\"");
                    jsonBuilder.Append(":");
                    jsonBuilder.Append("\"" + pair.Value + "\"");
                    jsonBuilder.Append(",");
                }

                if (jsonBuilder[jsonBuilder.Length - 1] == ',')
                {
                    jsonBuilder.Remove((jsonBuilder.Length - 1), 1);
                }
            }

            jsonBuilder.Append("}");

            // Quotes are left as they are. Only backslashes and control characters are escaped.
            return EscapeJavaScriptFunctionParam(jsonBuilder.ToString());
        }

        /* Escapes a string so it is readable in a javascript injection */
        public string EscapeJavaScriptFunctionParam(string param)
        {
            // Each char maps to at most one escape, so a backslash becomes two backslashes once
            // and is never escaped again. Example: a newline between a and b becomes a, backslash,
            // n, b.
            char[] charList = param.ToCharArray();
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < charList.Length; i++)
            {
                switch (charList[i])
                {
                    case '\\':
                        stringBuilder.Append("\\\\");
                        break;
                    case '\n':
                        stringBuilder.Append("\\n");
                        break;
                    case '\r':
                        stringBuilder.Append("\\r");
                        break;
                    case '\b':
                        stringBuilder.Append("\\b");
                        break;
                    case '\f':
                        stringBuilder.Append("\\f");
                        break;
                    case '\t':
                        stringBuilder.Append("\\t");
                        break;
                    default:
                        stringBuilder.Append(charList[i]);
                        break;
                }
            }

            return stringBuilder.ToString();
        }

        /* Takes a screenshot and returns an unique Id for this screenshot, can be called multiple times to take multiple screenshots */
        private int TakeScreenshot()
        {
            // The counter gives a new number on each call, so each capture gets its own file, e.g.
            // id 3 gives "screenshot3.png".
            int uniqueId = AlbetiaAnalytics.Instance.Increment("AlbetiaUtil:TakeScreenshot");
            string name = getUniqueScreenshotName(uniqueId);
            string path = getUniqueScreenshotPath(uniqueId);
            ScreenshotManager.SaveScreenshot(name, "AlbetiaScreenshots", "jpg");
            // If a file was already saved at that location, delete it.
            if (File.Exists(path))
            {
                // Deleting first keeps the polling loop from treating an older file with the same
                // name as this capture.
                File.Delete(path);
            }
            // On device a bare file name is written under persistentDataPath, which is where
            // getUniqueScreenshotPath looks.
            Application.CaptureScreenshot(name);
            return uniqueId;
        }

        /* Kicks off the Native Share Menu */
        private void ShareScreenshot(string text, int id)
        {
            share.Share(text, getUniqueScreenshotPath(id), string.Empty, string.Empty);
        }

        /* Returns the unique file name of the screenshot since unique ids */
        private string getUniqueScreenshotName(int id)
        {
            StringBuilder nameBuilder = new StringBuilder();
            nameBuilder.Append(SCREENSHOT_NAME);
            nameBuilder.Append(id);
            nameBuilder.Append(".");
            nameBuilder.Append(SCREENSHOT_EXT);
            return nameBuilder.ToString();
        }

        /* Returns the unique file path of the screenshot with our unique screenshot id */
        private string getUniqueScreenshotPath(int id)
        {
            return Path.Combine(Application.persistentDataPath, getUniqueScreenshotName(id));
        }

        /// <summary>
        /// complete runs only on SUCCESS. Any other result shows the error, if showUI is set, and
        /// never calls complete. With showUI false no notice is shown or hidden.
        /// </summary>
        public void CheckInternetConnection(Action complete, bool showUI = true)
        {
            int retryCount = 1;

			AlbetiaHTTPManager.Instance.TestConnection(5.0f, (result) => {
				if (result == AlbetiaHTTPManager.ConnectionResult.SUCCESS)
                {
                    if (showUI)
                    {
                        // Hides any connection error left from an earlier failed check.
                        AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.HIDE, AlbetiaMessageNotification.NotificationCategory.CONNECTION, null);
                    }
					complete();
				}
				else
				{
                    if (showUI)
                    {
                        AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CONNECTION, "No internet connection detected. Please check your wifi and mobile data settings and retry.");
                    }
					retryCount++;
				}
			});
        }
    }


    /// <summary>
    /// This is used to display the version number
    /// </summary>
    public class VersionReporter : MonoBehaviour
    {
        Text text;

        /// <summary>
        /// Without a Text component this does nothing. The text ends with a trailing space.
        /// </summary>
        void Awake()
        {
            text = GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            text.text = "Albetia Version " + CMSApplication.Instance.albetiaVersion + " ";
        }
    }

    public class LoadingAnimator : MonoBehaviour
    {

        public string atlasName;    // Name of atlas as it appears in Resources
        public int FPS = 24;
        public int startFrame;      // Frame at which to begin looping

        // private
        Image img;
        float time;                 // Secs for an individual frame
        public int index;             // Current frame being displayed
        Sprite[] sprites;           // Array of the Sprites that are in the Atlas


        // Use this for initialization
        void Start()
        {
            //Load sprites from resources
            sprites = Resources.LoadAll<Sprite>(atlasName);
            // If there is no Image or the atlas holds no sprites, Update returns early and the
            // frame never advances.
            img = gameObject.GetComponent<Image>();

            //Assign start index
            index = startFrame;
        }

        // Update called once per frame
        void Update()
        {
            if (img == null || sprites.Length == 0)
            {
                return;
            }
            //Wrap animation
            if (index >= sprites.Length)
            {
                // Wraps to startFrame, not 0. With 10 sprites and startFrame 3, frames 0–2 play
                // only once and then 3–9 loop.
                index = Mathf.Min(startFrame, sprites.Length - 1);
            }

            // Check if framerate interval has elapsed
            float targetTime = 1.0f / FPS;
            time += Time.deltaTime;

            if (time >= targetTime)
            {
                //Display next sprite (frame) in atlas
                img.sprite = sprites[index];
                index++;

                // Reset time til next elapsed interval
                time = 0f;
            }
        }
    }

}

public class ProgressIndicator3D : MonoBehaviour {
    public Text progressText;
    public Image progressCircle;

    /// <summary>
    /// Expects a percentage from 0 to 100, not 0–1. Example: 45.6 shows "46%" and sets fillAmount
    /// to 0.456.
    /// </summary>
    public void UpdateProgress(float percentage)
    {
        progressText.text = Mathf.Round(percentage) + "%";
        progressCircle.fillAmount = percentage / 100.0f;
    }
}
