using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

namespace Albetia
{
    /*
     * 
     * Processes JS Messages as received / send out via the UWV
     * 
     */

    // encapsulated in a object so we can process a message multiple times without affecting other subscribed scripts.
    public class JSCommMessage
    {
        /// <summary>
        /// Static, so it is shared by every message and never cleared here. It grows by one entry
        /// per distinct ID, and any repeat of an ID is marked invalid.
        /// </summary>
        private static List<int> previousID = new List<int>();
        private int id; 
        private string scheme;
        private string path;
        private string raw;
        private Dictionary<string, string> args;
        private bool valid;

        public JSCommMessage(UniWebViewMessage message)
        {
            // A missing, empty or non-numeric ID gives -1 and an invalid message.
            string idArg;
            id = message.args.TryGetValue("ID", out idArg) && int.TryParse(idArg, out id) ? id : -1;
            scheme = message.scheme;

            if (id == -1)
                return;

            // A repeated ID keeps its id and scheme but leaves the other fields at their defaults,
            // with valid false. The ack can still carry both.
            if (previousID.Contains(id))
                return;

            previousID.Add(id);

            path = message.path;
            raw = message.rawMessage;
            args = message.args;
            valid = true;
        }

        public int ID
        {
            get { return id; }
        }

        public string Scheme
        {
            get { return scheme; }
        }

        public string Path
        {
            get { return path; }
        }

        public string Raw
        {
            get { return raw; }
        }

        public Dictionary<string, string> Args
        {
            get { return args; }
        }

        public bool isValid
        {
            get { return valid; }
        }


    }

    public class JSCommProcess : MonoBehaviour
    {
        /// <summary>
        /// Both spellings exist because scheme names are compared case-sensitively. Each value is
        /// listened for separately and has its own listener table.
        /// </summary>
        public enum ProcessListener
        {
            Albetia, albetia
        }

        public enum Scheme
        {
            // Augmentation Control...
            OnEnableAugmentation, // the Augmentation Screen was opened
            OnEnableCloudAugmentation, // the Cloud Reader was opened
            OnDisableCloudAugmentation, // the Cloud Reader was close
            OnDisableAugmentation, // the Augmentation Screen was closed
            OnTakeScreenshot,
            OnDisableAllScenes,
            OnEnableScene,

            // Camera Control
            ToggleCameraFlash,

            // General
            OnUIContentFinishedLoading,
            OnMouseClick,
            OnCaptureScreenshot,

        }
        // maps a scheme to an action
        private Dictionary<string, Dictionary<string, Action<JSCommMessage>>> listeners = new Dictionary<string, Dictionary<string, Action<JSCommMessage>>>();
        // schema used to acknowledge
        private const string SCHEMA_ACK_FUNC = "OnUnitySchemaAck";

        // emtpy implementation - these don't require specific schemes
        private static Action<JSCommProcess> noFirstInstanceCallback = null;

        #region INSTANCE_AND_LOAD
        public static JSCommProcess Instance { get { return InstancePool.Get(noFirstInstanceCallback); } }

        private void Awake()
        {
            BeginSchemaListening();
        }

        #endregion

        #region GENERAL_ACTIONS

        /// <summary>
        /// These keys exist only after BeginSchemaListening has run in Awake. Before that, the
        /// indexer throws KeyNotFoundException. Removing before adding keeps one copy of action.
        /// </summary>
        public void AddListener(ProcessListener process, Scheme sch, Action<JSCommMessage> action)
        {
            if (action == null)
                return;

            listeners[process.ToString()][sch.ToString()] -= action;
            listeners[process.ToString()][sch.ToString()] += action;
        }
        // deals with the callback as we have received it from the UWV
        private void OnSchemaCallOccured(JSCommMessage message)
        {
            // ack the scheme as soon as its received for callback
            var msg = new StringBuilder();

            // Produces, for example, OnUnitySchemaAck('albetia',17). The ack goes out before the
            // validity check, so repeats and invalid messages are acknowledged too.
            msg.Append(SCHEMA_ACK_FUNC).Append("('").Append(message.Scheme).Append("',").Append(message.ID).Append(")");

            HTMLTemplate.Instance.PerformExternalJSCall(msg.ToString());

            // this is to prevent processing multiple of the same schema command if we are sending more than once for reliability purposes
            if (message.isValid)
                Process(message);
        }

        private void Process(JSCommMessage message)
        {
            // process the message - there is probably a better way to process all this data, but this will do for the moment.
            if (listeners.ContainsKey(message.Scheme))
            {
                var dict = listeners[message.Scheme];

                // The path is matched against Scheme names. Other paths are dropped.
                if (dict.ContainsKey(message.Path))
                {
                    dict[message.Path](message);
                }
            }
        }

        private void BeginSchemaListening()
        {
            foreach (ProcessListener procListener in Enum.GetValues(typeof(ProcessListener)))
            {
                string msgProcess = procListener.ToString();

                HTMLTemplate.Instance.BeginListening(msgProcess, OnSchemaCallOccured);

                listeners.Add(msgProcess, new Dictionary<string, Action<JSCommMessage>>());

                foreach (Scheme scheme in Enum.GetValues(typeof(Scheme)))
                {
                    // OnDefaultAction is an empty placeholder, so every registered entry is
                    // non-null and can be invoked with no subscribers.
                    listeners[msgProcess].Add(scheme.ToString(), OnDefaultAction);
                }
            }
        }

        #endregion


        #region CALLBACK_FUNCTIONS

        private void OnDefaultAction(JSCommMessage msg)
        {
        }

        #endregion

    }
}
