/*
 * Holds a serialized click action and runs it when PerformAction is called. Start adds a
 * BoxCollider when the GameObject has none, so that raycasts from the click manager can hit it.
 */
using UnityEngine;

namespace Albetia
{
    public class AlbetiaClickableObject : MonoBehaviour
    { 
        [SerializeField]
        private AlbetiaClickableAction action;

        void Start()
        {
            BoxCollider tempBox = this.gameObject.GetComponent<BoxCollider>();

            if (tempBox == null)
            {
                this.gameObject.AddComponent<BoxCollider>();
            }
        }

        public void SetAction(AlbetiaClickableAction newAction)
        {
            this.action = newAction;
        }

        public void PerformAction()
        {
            // With no action set, a click does nothing.
            if (this.action != null)
            {
                this.action.PerformAction();
            }
        }
    }
}
