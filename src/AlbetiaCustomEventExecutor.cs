/*
 * Maps event type names to AlbetiaCustomEvent handlers. Once set up, it runs the handler named by
 * the "eventType" field of each OnSceneEvent message from UnityJSComm and passes it the whole
 * message. Setup runs through the callback given to InstancePool.Get.
 */
using System.Collections.Generic;
using UnityEngine;
using Albetia;

namespace Albetia
{
    public class AlbetiaCustomEventExecutor : MonoBehaviour
    {
        public static AlbetiaCustomEventExecutor Instance
        {
            get
            {
                return InstancePool.Get(delegate (AlbetiaCustomEventExecutor obj)
                {
                    obj.Setup();
                });
            }
        }

        private Dictionary<string, AlbetiaCustomEvent> events = new Dictionary<string, AlbetiaCustomEvent>();

        private void Setup()
        {
            // variable to register new events
            events.Add("PlayAnimation", new PlayAnimationEvent());

            UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnSceneEvent, delegate (AlbetiaJSON data)
            {
                Debug.Log("Recieved Event!: " + data["eventType"].GetString());

                // An eventType with no registered handler is logged above and otherwise ignored.
                if (events.ContainsKey(data["eventType"].GetString()))
                {
                    Debug.Log("Executed Event!");
                    events[data["eventType"].GetString()].Execute(data);
                }
            });
        }

    }
}
