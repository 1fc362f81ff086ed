/*
 * Turns taps and mouse gestures into object actions by casting rays from one camera. Start
 * subscribes ProcessInput and ProcessComplexInput to the input manager's events. Each handler
 * drops a screen position it has already handled this frame, casts a ray through that position and
 * hands the hits to ProcessHits. ProcessHits sorts the hits nearest first and sends them to
 * ObjectActionController components, then to AlbetiaClickableObject components. multiClick chooses
 * between acting on the nearest target and acting on all of them. Update empties the per-frame
 * position lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Albetia;

namespace Albetia
{
    public class AlbetiaClickableObjectManager : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before any input arrives, because both handlers call ScreenPointToRay
        /// on it without a null check.
        /// </summary>
        public Camera castingCamera;

        public bool multiClick = false;

        public static AlbetiaClickableObjectManager Instance
        {
            get
            {
                if (_INSTANCE == null)
                {
                    _INSTANCE = InstanceCreator.GenerateInstance<AlbetiaClickableObjectManager>();
                }

                return _INSTANCE;
            }
        }

        /// <summary>
        /// Created through InstanceCreator the first time Instance is read, then reused.
        /// </summary>
        private static AlbetiaClickableObjectManager _INSTANCE = null;

        /// <summary>
        /// Holds the screen positions already handled in the current frame; Update clears it.
        /// </summary>
        private List<Vector2> startTouchEvents = new List<Vector2>();
        private List<Vector2> endTouchEvents = new List<Vector2>();

        private void Start()
        {
            AlbetiaInputManager.Instance.onMouseInputEvent += new AlbetiaInputManager.OnMouseInputEvent(ProcessInput);
            AlbetiaInputManager.Instance.onMouseEvent += new AlbetiaInputManager.OnMouseEvent(ProcessComplexInput);

            Input.multiTouchEnabled = true;
        }

        void Update()
        {
            // Do before anything else
            ClearCache();
        }

        private void ClearCache()
        {
            startTouchEvents.Clear();
            endTouchEvents.Clear();
        }

        /// <summary>
        /// Uses Unity's Vector2 ==, which treats points within a very small tolerance of each other
        /// as equal.
        /// </summary>
        private bool CheckDuplicateStart(Vector2 vec)
        {
            foreach (Vector2 v2 in startTouchEvents)
            {
                if (v2 == vec)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckDuplicateEnd(Vector2 vec)
        {
            foreach (Vector2 v2 in endTouchEvents)
            {
                if (v2 == vec)
                {
                    return true;
                }
            }

            return false;
        }

        private void ProcessInput(Vector2 inputEvent)
        {
            // check if we've already performed 
            // action. Don't want to double perform
            // when streaming data in at group level
            if (CheckDuplicateStart(inputEvent))
            {
                return;
            }

            startTouchEvents.Add(inputEvent);

            Ray ray = castingCamera.ScreenPointToRay((Vector3)inputEvent);
            // Hits beyond 100000 units are ignored. RaycastAll returns the hits in no guaranteed
            // order, so ProcessHits sorts them nearest first.
            RaycastHit[] hits = Physics.RaycastAll(ray, 100000f);

            ProcessHits(hits, AlbetiaInputManager.AlbetiaMouseEvent.TOUCH);
        }

        // handle complex inputs
        private void ProcessComplexInput(Vector2 start, Vector2 end, AlbetiaInputManager.AlbetiaMouseEvent tevent)
        {
            // check if we've already performed 
            // action. Don't want to double perform
            // when streaming data in at group level
            if (CheckDuplicateStart(start))
            {
                return;
            }

            startTouchEvents.Add(start);

            // Only start is used, both for the duplicate check and for the ray; end is not read
            // here.
            Ray ray = castingCamera.ScreenPointToRay((Vector3)start);
            RaycastHit[] hits = Physics.RaycastAll(ray, 100000f);

            ProcessHits(hits, tevent);
        }

        /**
         * Processes the raycast hits to attach new hotspot information
         **/
        private void ProcessHits(RaycastHit[] hits, AlbetiaInputManager.AlbetiaMouseEvent tevent)
        {
            if (hits == null)
            {
                return;
            }

            // Sorts by ascending distance, so index 0 is the nearest hit.
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            // Perform Object Action First
            foreach (RaycastHit hit in hits)
            {
                ObjectActionController controller = hit.transform.gameObject.GetComponent<ObjectActionController>();

                if (controller != null)
                {
                    controller.CheckAndPerformAction(tevent);
                }

                // Without multiClick, this loop stops after the nearest hit whether or not that
                // hit has an ObjectActionController, so a controller behind another collider is
                // never reached.
                if (multiClick == false)
                {
                    break;
                }
            }

            foreach (RaycastHit hit in hits)
            {
                // Then do the AlbetiaClickableObject
                AlbetiaClickableObject obj = hit.transform.gameObject.GetComponent<AlbetiaClickableObject>();

                if (obj != null && obj.gameObject.activeInHierarchy)
                {
                    obj.PerformAction();

                    // Here the break comes only after an active clickable object has acted.
                    // Without multiClick, the nearest active AlbetiaClickableObject runs even when
                    // other colliders are nearer.
                    if (multiClick == false)
                    {
                        break;
                    }
                }
            }
        }
    }
}
