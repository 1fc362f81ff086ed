/*
 * Turns pointer messages from the embedded page into screen-space positions and swipe gestures for
 * scene code. Taps arrive on OnTap, are scaled from page coordinates to Screen.width and
 * Screen.height using documentSize, and go straight to onMouseInputEvent. Clicks arrive on
 * OnMouseClick as a list of down and up points. ProcessMouseInputJSON stores the converted start
 * and end and sets the two touch flags, and Update later turns a finished pair into one
 * onMouseEvent call. The page size has to arrive on OnEnableCloudAugmentation before any tap or
 * click can be scaled.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Xml.Serialization;

namespace Albetia
{
    public class AlbetiaInputManager : MonoBehaviour
    {
        /// <summary>
        /// registerSchemeCallbacks is passed to InstancePool.Get and subscribes this component to
        /// OnEnableCloudAugmentation for the document size and to OnTap for taps. Until a size
        /// message arrives, documentSize is (0,0) and ConvertCoordinates divides by zero. A tap at
        /// 0 then gives NaN, and any other tap gives an infinite coordinate.
        /// </summary>
        private static Action<AlbetiaInputManager> registerSchemeCallbacks = (AlbetiaInputManager obj) =>
            {
                // Register the OnDocumentSize and Tap for Template
                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableCloudAugmentation, (AlbetiaJSON dat) =>
                {
                    // convert screensize to Vector2
                    obj.documentSize = obj.GetDocumentSize(dat["x"].GetInt(), dat["y"].GetInt());
                });

                // Tap coordinates are cast to int before scaling, so the fraction is cut off: 12.9
                // becomes 12.
                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnTap, (dat) =>
                    {
                        // process the mouse input
                        float tx = dat["touchX"].GetFloat();
                        float ty = dat["touchY"].GetFloat();

                        // convert the document to a new coord system
                        Vector2 touchCoord = obj.ConvertCoordinates((int)tx, (int)ty, obj.documentSize);

                        // fire the event and let the developers handle it
                        if (obj.onMouseInputEvent != null)
                            obj.onMouseInputEvent(touchCoord);
                    });

                // A click's down and up points become a gesture, raised from Update.
                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnMouseClick, (dat) =>
                    {
                        // The message's current node is handed over as text and parsed again as
                        // JSON. The call only sets state; the gesture itself fires on the next
                        // Update.
                        obj.ProcessMouseInputJSON(dat.Current.ToString());
                    });
            };
        // Singleton Pattern
        public static AlbetiaInputManager Instance { get { return InstancePool.Get(registerSchemeCallbacks); } }

        /** 
         * Touch Related
         */
        public enum AlbetiaMouseEvent
        {
            /// <summary>
            /// The vertical names follow the y comparison in ProcessGestures. TOUCH_DOWN is raised
            /// when the start y is greater than the end y, and TOUCH_UP otherwise; after the y flip
            /// in ConvertCoordinates, a larger y is higher on screen.
            /// </summary>
            TOUCH_DOWN,
            TOUCH_UP,
            TOUCH_LEFT,
            TOUCH_RIGHT,
            TOUCH_PRESS,
            TOUCH_RELEASE,
            TOUCH,
        }

        /// <summary>
        /// Both points are screen-space values from ConvertCoordinates, and the z of the stored
        /// Vector3 is always 0.
        /// </summary>
        public delegate void OnMouseEvent(Vector2 touchStart, Vector2 touchEnd, AlbetiaMouseEvent touchEvent);
        public delegate void OnMouseInputEvent(Vector2 touchCoords);

        /// <summary>
        /// Either delegate may be null; every call site checks before invoking it.
        /// </summary>
        public OnMouseEvent onMouseEvent;
        public OnMouseInputEvent onMouseInputEvent;
        /// <summary>
        /// A down point sets started, an up point clears started and sets ended, and
        /// ProcessGestures clears both once it has raised a gesture.
        /// </summary>
        private bool isTouchStarted = false, isTouchEnded = false;
        private Vector3 startTouchEvent = Vector3.zero;
        private Vector3 endTouchEvent = Vector3.zero;
        /// <summary>
        /// Holds the page size as returned by GetDocumentSize, so it is already swapped in
        /// landscape.
        /// </summary>
        private Vector2 documentSize = new Vector2();

        [Obsolete("Callback Done Directly. Remove if not in use")]
        void OnDocumentSizeUpdate(AlbetiaJSON newMessage)
        {
            documentSize = GetDocumentSize(newMessage["x"].GetInt(), newMessage["y"].GetInt());
        }

        /// <summary>
        /// In landscape, width and height are swapped: x=800, y=400 is stored as (400,800).
        /// ConvertXYCoords swaps it back when scaling, so the two swaps cancel as long as the
        /// orientation stays the same between the size message and the input.
        /// </summary>
        Vector2 GetDocumentSize(float width, float height)
        {// we use the screen because the document resizes to the screen size
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                return new Vector2(height, width);
            }
            else
                return new Vector2(width, height);
        }

        [Obsolete("Callback Done Directly. Remove if not in use")]
        void TemplateInputEvent(Vector3 touchCoords)
        {
            if (onMouseInputEvent != null)
                onMouseInputEvent(touchCoords);
        }

        [Obsolete("Callback Done Directly. Remove if not in use")]
        void TemplateInputEvent(Vector3 startTouchCoord, Vector3 endTouchCoord, AlbetiaMouseEvent mouseEvent)
        {
            if (onMouseEvent != null)
                onMouseEvent(startTouchCoord, endTouchCoord, mouseEvent);
        }

        [Obsolete("Process Via Direct Callbacks. Remove if not in use.")]
        public void ProcessMouseInputJSON(string mouseJSON)
        {
            if (string.IsNullOrEmpty(mouseJSON))
                return;

            SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(mouseJSON);

            if (root == null)
                return;

            // Entries are scanned in order, and one entry can both start and end a touch. The loop
            // stops at the first end, so later entries in the same message are ignored.
            for (int i = 0, count = root.Count; i < count; ++i)
            {
                var mouseInput = root[i];

                int mStartX = (int)mouseInput["mouseDownX"].AsFloat;
                int mStartY = (int)mouseInput["mouseDownY"].AsFloat;
                int mEndX = (int)mouseInput["mouseUpX"].AsFloat;
                int mEndY = (int)mouseInput["mouseUpY"].AsFloat;

                // A coordinate of -1 or less marks a missing point. A down point is only taken
                // when no touch is open, so a second down before an up is ignored.
                if (!isTouchStarted && mStartX > -1)
                {
                    //start of touch event
                    isTouchStarted = true;
                    isTouchEnded = false;

                    // set the start event positions
                    startTouchEvent = ConvertCoordinates(mStartX, mStartY, documentSize);
                    // The down point also goes out at once to onMouseInputEvent as a single-point
                    // event.
                    TemplateInputEvent(startTouchEvent);
                }

                // An up point closes only an open touch; without a prior down it is ignored.
                if (isTouchStarted && mEndX > -1)
                {
                    // end of touch event
                    isTouchStarted = false;
                    isTouchEnded = true;
                    endTouchEvent = ConvertCoordinates(mEndX, mEndY, documentSize);
                }

                if (isTouchEnded)
                    break;
            }
        }

        /// <summary>
        /// Converts one point and raises the single-point event without touching the gesture flags,
        /// so no swipe follows.
        /// </summary>
        [Obsolete("Callback Done Directly. Remove if not in use")]
        internal void ProcessMouseInputJSON(Vector2 click, bool mouseDown)
        {
            startTouchEvent = ConvertCoordinates((int)click.x, (int)click.y, documentSize);
            TemplateInputEvent(startTouchEvent);
        }

        [Obsolete("Callback Done Directly. Remove if not in use")]
        Vector2 ConvertXYCoords(Vector2 coords)
        {
            return ConvertXYCoords(coords.x, coords.y);
        }

        [Obsolete("Callback Done Directly. Remove if not in use")]
        Vector2 ConvertXYCoords(int x, int y)
        {
            return ConvertXYCoords((float)x, (float)y);
        }

        [Obsolete("Callback Done Directly. Remove if not in use")]
        Vector2 ConvertXYCoords(float x, float y)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeRight)
                return new Vector2(y, x);
            else
                return new Vector2(x, y);
        }

        /// <summary>
        /// Keeps x and measures y from the opposite edge in both orientations: with doc.y 800, ty
        /// 200 becomes 600.
        /// </summary>
        [Obsolete("Callback Done Directly. Remove if not in use")]
        Vector2 ConvertTouchCoords(float tx, float ty, Vector2 doc)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeRight)
                return new Vector2(tx, (doc.y - ty));
            else
                return new Vector2(tx, (doc.y - ty));
        }

        /// <summary>
        /// In portrait, with documentSize (400,800) on a 1080x2160 screen, a tap at (100,200) flips
        /// to (100,600) and then scales to (100*1080/400, 600*2160/800) = (270,1620).
        /// </summary>
        Vector2 ConvertCoordinates(int i_posX, int i_posY, Vector2 documentScreenRange)
        {//convert from HTML unity coordinates to actual unity coordinates
            documentScreenRange = ConvertXYCoords(documentScreenRange);

            Vector2 vuforiaScreenRange = new Vector2(Screen.width, Screen.height);
            Vector2 convertedCoords = ConvertTouchCoords(i_posX, i_posY, documentScreenRange);

            float inputx = convertedCoords.x;
            float inputy = convertedCoords.y;

            // x = pos*screen_size/doc_size on each axis (both ranges start at 0)
            float posX = inputx * vuforiaScreenRange.x / documentScreenRange.x;
            float posY = inputy * vuforiaScreenRange.y / documentScreenRange.y;

            return new Vector2(posX, posY);
        }

        /// <summary>
        /// Drops an open or finished touch so ProcessGestures raises nothing for it; the stored
        /// start and end points stay as they are.
        /// </summary>
        public void ResetInputState()
        {
            isTouchStarted = false;
            isTouchEnded = false;
        }

        private void Update()
        {
            // Gestures are raised here, at most once per frame, rather than inside the message
            // callback.
            ProcessGestures();
        }

        private void ProcessGestures()
        {
            // Runs only after an up point has closed a touch.
            if (!isTouchStarted && isTouchEnded)
            {
                // process the start/end events
                isTouchStarted = false;
                isTouchEnded = false;

                // get the length between in down/up touch events
                float changeX = Mathf.Sqrt((startTouchEvent.x - endTouchEvent.x) * (startTouchEvent.x - endTouchEvent.x));
                float changeY = Mathf.Sqrt((startTouchEvent.y - endTouchEvent.y) * (startTouchEvent.y - endTouchEvent.y));

                // A start of (100,200) and an end of (40,210) give changeX 60 and changeY 10. The
                // move is horizontal, and since start x is greater than end x, TOUCH_LEFT is
                // raised.
                if (changeX > changeY)
                {
                    if (startTouchEvent.x > endTouchEvent.x)
                    {
                        TemplateInputEvent(startTouchEvent, endTouchEvent, AlbetiaMouseEvent.TOUCH_LEFT);
                    }
                    else
                    {
                        TemplateInputEvent(startTouchEvent, endTouchEvent, AlbetiaMouseEvent.TOUCH_RIGHT);
                    }
                }
                else if (changeX < changeY)
                {
                    //up
                    if (startTouchEvent.y > endTouchEvent.y)
                    {
                        TemplateInputEvent(startTouchEvent, endTouchEvent, AlbetiaMouseEvent.TOUCH_DOWN);
                    }
                    else
                    {
                        TemplateInputEvent(startTouchEvent, endTouchEvent, AlbetiaMouseEvent.TOUCH_UP);
                    }
                }
                else
                {
                    // if its the same (e.g. start x = 10 and end x = 10)
                    TemplateInputEvent(startTouchEvent, endTouchEvent, AlbetiaMouseEvent.TOUCH);
                }
            }
        }
    }
}
