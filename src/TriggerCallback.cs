/*
 * Reports each enable and disable of its object through AlbetiaJSONCompiler, sending the trigger
 * ID, the target ID and a count. The first enable and the first disable are skipped.
 */
using UnityEngine;
using Albetia;

namespace Albetia
{
    /// <summary>
    /// Reports enable and disable events for a trigger through AlbetiaJSONCompiler.
    /// </summary>
    public class TriggerCallback : MonoBehaviour
    {
        public int triggerID;
        public string targetID;

        private int numTriggered;
        /// <summary>
        /// Stays false until the first OnDisable, which only sets it. As a result, the enable from
        /// AddComponent and the first disable are not reported.
        /// </summary>
        private bool sendCallback;

        public void Set(int trigID, string tarID)
        {
            this.triggerID = trigID;
            this.targetID = tarID;
            this.numTriggered = 0;
        }

        void OnEnable()
        {
            if (!sendCallback)
            {
                return;
            }

            AlbetiaJSONCompiler.Instance.Put("triggerID", this.triggerID);
            AlbetiaJSONCompiler.Instance.Put("targetID", this.targetID);
            AlbetiaJSONCompiler.Instance.Put("triggerCount", this.numTriggered);
            AlbetiaJSONCompiler.Instance.Deploy("TriggerEnabled");

            // The count is incremented after sending, so an enable reports n and the following
            // disable reports n + 1. The first reported pair is 0, then 1.
            ++this.numTriggered;
        }

        void OnDisable()
        {
            if (!sendCallback)
            {
                sendCallback = true;
                return;
            }

            AlbetiaJSONCompiler.Instance.Put("triggerID", this.triggerID);
            AlbetiaJSONCompiler.Instance.Put("targetID", this.targetID);
            AlbetiaJSONCompiler.Instance.Put("triggerCount", this.numTriggered);
            AlbetiaJSONCompiler.Instance.Deploy("TriggerDisabled");
        }
    }
}
