/*
 * Connects the embedded page's "albetia" messages to per-scheme subscribers and sends script calls
 * back to the page. Setup builds one SchemaMap per Schemes member, keyed by its name. It also
 * registers a single handler with HTMLTemplate that looks up the incoming scheme name and forwards
 * the message to InvokeExternalCall. Subscribers added with AddSchemeCallback live in
 * externalSchemes and run only when a matching name arrives. Outgoing calls from CallFunction are
 * wrapped as JSMessage script calls and run through HTMLTemplate.PerformExternalJSCall.
 */
using Vuforia;
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace Albetia
{
    /// <summary>
    /// Bridges the embedded page and the scene. Incoming "albetia" messages go to subscribers
    /// registered per Schemes value, and CallFunction sends script calls back to the page.
    /// </summary>
    public class UnityJSComm : MonoBehaviour
    {
        /// <summary>
        /// Binds one scheme to a callback so that the string-keyed lookup dispatches with the enum
        /// value attached.
        /// </summary>
        internal class SchemaMap
        {
            private readonly Schemes schema;
            private readonly Action<Schemes, AlbetiaJSON> callback;
            
            public SchemaMap(Schemes sc, Action<Schemes, AlbetiaJSON> call)
            {
                schema = sc;
                callback = call;
            }

            /// <summary>
            /// Passes the stored scheme along with the data, so one shared lambda can tell which
            /// scheme fired.
            /// </summary>
            public void Invoke(AlbetiaJSON data)
            {
                if (callback != null)
                    callback(schema, data);
            }
        }
        /// <summary>
        /// Each member's name is the string an incoming message has to carry, because Setup keys
        /// the lookup with ToString. Renaming a member changes which message reaches its
        /// subscribers.
        /// </summary>
        public enum Schemes
        {
            // Augmentation Control...
            OnEnableAugmentation, // the Augmentation Screen was opened
            /// <summary>
            /// AlbetiaInputManager reads this message's x and y as the page size.
            /// </summary>
            OnEnableCloudAugmentation, // the Cloud Reader was opened
            OnDisableCloudAugmentation, // the Cloud Reader was close
            OnDisableAugmentation, // the Augmentation Screen was closed
            OnTakeScreenshot,
            OnDisableAllScenes,
            OnEnableAllScenes,
            OnEnableAllNewScenes,
            OnEnableScene,
            OnDisableScene,

            // Camera Control
            OnToggleCameraFlash,

            // General
            OnUIContentFinishedLoading,
            /// <summary>
            /// AlbetiaInputManager subscribes to OnMouseClick for swipe gestures and to OnTap for
            /// single taps.
            /// </summary>
            OnMouseClick,
            OnCaptureScreenshot,
            OnTap,

            // Scene Events
            OnEnableSceneObject,
            OnDisableSceneObject,
            OnEnableActiveSceneObject,
            OnDisableActiveSceneObject,
            OnEnableAllSceneObjects,
            OnEnableAllActiveSceneObjects,

            // Cloud Events
            OnEnableARContent,
            OnDisableARContent,
            OnEnableActiveARContent,
            OnDisableActiveARContent,

            // Browser Events
            OnOpenUrlExternalBrowser,
            OnOpenUrlInternalBrowser,

            // Events from the website itself
            OnSceneEvent,
            OnCustomApp,
        }

        // Singleton Pattern
        private static Action<UnityJSComm> setupFirstInstance = (UnityJSComm obj) => { obj.Setup(); };
        /// <summary>
        /// setupFirstInstance is passed to InstancePool.Get and calls Setup on the component it is given.
        /// </summary>
        public static UnityJSComm Instance { get { return InstancePool.Get(setupFirstInstance); } }

        /// <summary>
        /// Filled once in Setup, with one entry per Schemes member.
        /// </summary>
        private Dictionary<string, SchemaMap> internalSchemes = new Dictionary<string, SchemaMap>();
        /// <summary>
        /// Holds each scheme's subscribers as one combined delegate, called in the order they were
        /// added.
        /// </summary>
        private Dictionary<Schemes, Action<AlbetiaJSON>> externalSchemes = new Dictionary<Schemes, Action<AlbetiaJSON>>();

        void Setup()
        {
            // pre-determined schemes that we use that get sent to external schemes
            Schemes[] values = (Schemes[])Enum.GetValues(typeof(Schemes));

            // Setup must run only once per component, because Dictionary.Add throws on a second
            // call when the names are already present. Every dispatched message is logged with its
            // scheme.
            for (int i = 0; i < values.Length; ++i)
                internalSchemes.Add(values[i].ToString(), new SchemaMap(values[i], (Schemes scheme, AlbetiaJSON data) => { Debug.Log("Unity::UnityJSComm::Processing - " + scheme); InvokeExternalCall(scheme, data); }));

            // Only messages under the "albetia" name reach this handler. sch is matched against
            // the enum names with an exact, case-sensitive lookup, and names with no match are
            // dropped without a log.
            HTMLTemplate.Instance.AddCustomSchemaCallback("albetia", (string sch, UniWebView view, AlbetiaJSON args) => 
            { 
                if(internalSchemes.ContainsKey(sch))
                    internalSchemes[sch].Invoke(args);
            });
        }

        [Obsolete("Function Discontinued, use AlbetiaJSONCompile.Instance for a more efficient method")]
        public void CallFunction(string functionName, string argName, int argument)
        {
            // The int is sent as its decimal text, so 5 becomes "5", under argName before
            // DictToJSON builds the JSON.
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add(argName, argument.ToString());

            CallFunction(functionName, AlbetiaUtil.Instance.DictToJSON(args));
        }

        [Obsolete("Function Discontinued, use AlbetiaJSONCompile.Instance for a more efficient method")]
        public void CallFunction(string functionName)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            // Sends a single key, "argument", whose value is the text "null".
            args.Add("argument", "null");

            CallFunction(functionName, AlbetiaUtil.Instance.DictToJSON(args));
        }

        [Obsolete("Function Discontinued, use AlbetiaJSONCompile.Instance for a more efficient method")]
        public void CallFunction(string functionName, string argName, string argument)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(argName, argument);

            CallFunction(functionName, AlbetiaUtil.Instance.DictToJSON(dict));
        }

        [Obsolete("Function Discontinued, use AlbetiaJSONCompile.Instance for a more efficient method")]
        public void CallFunction(string functionName, string json)
        {
            StringBuilder sb = new StringBuilder();

            // CallFunction("Ready", "{\"a\":1}") produces JSMessage('unityReady','{"a":1}'). The
            // JSON is placed between single quotes as it is, so it must not itself contain an
            // unescaped single quote.
            sb.Append("JSMessage(").Append("'unity").Append(functionName).Append("'").Append(",").Append("'").Append(json).Append("'").Append(")");

            HTMLTemplate.Instance.PerformExternalJSCall(sb.ToString());
        }

        public void CallFunction(string functionName, StringBuilder jsonRef)
        {
            StringBuilder sb = new StringBuilder();

            // Builds the same script call as the string overload and only reads the builder's
            // contents.
            sb.Append("JSMessage(").Append("'unity").Append(functionName).Append("'").Append(",").Append("'").Append(jsonRef.ToString()).Append("'").Append(")");

            HTMLTemplate.Instance.PerformExternalJSCall(sb.ToString());
        }

        /// <summary>
        /// A null callback is ignored.
        /// </summary>
        public void AddSchemeCallback(Schemes scheme, Action<AlbetiaJSON> callback)
        {
            if (callback == null)
                return;

            // Removing before adding keeps a callback from being registered twice. Re-adding one
            // already present moves it to the end of the call order.
            if (externalSchemes.ContainsKey(scheme))
            {
                externalSchemes[scheme] -= callback;
                externalSchemes[scheme] += callback;
            }
            else
                externalSchemes.Add(scheme, callback);
        }

        /// <summary>
        /// Does the same lookup as the handler registered in Setup.
        /// </summary>
        void OnCustomSchemaRecieved(string schema, UniWebView view, AlbetiaJSON args)
        {
            if (internalSchemes.ContainsKey(schema))
            {
                internalSchemes[schema].Invoke(args);
            }
        }

        void InvokeExternalCall(Schemes scheme, AlbetiaJSON message)
        {
            // A null message is dropped before any subscriber runs.
            if (message == null)
                return;

            // A scheme with no entry means no subscriber was ever added for it.
            if (externalSchemes.ContainsKey(scheme) && externalSchemes[scheme] != null)
            {
                externalSchemes[scheme](message);
            }
        }

        // Augmentation Reader (AR) Related 
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnEnableAugmentation(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnEnableAugmentation, message);
        }
        // Called when the cloud reader is opened... max filters are applied and no AR content is enabled
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnEnableCloudAugmentation(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnEnableCloudAugmentation, message);
        }
        // Called when the cloud reader is closed...max filters are removed
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnDisableCloudAugmentation(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnDisableCloudAugmentation, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnDisableAugmentation(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnDisableAugmentation, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnTakeScreenshot(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnTakeScreenshot, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
		void Albetia_OnDisableAllScenes(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnDisableAllScenes, message);
        }

        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnEnableAllScenes(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnEnableAllScenes, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
		void Albetia_OnEnableAllNewScenes(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnEnableAllNewScenes, message);
        }

        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnEnableScene(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnEnableScene, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
		void Albetia_OnDisableScene(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnDisableScene, message);
        }

        // Camera Related
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_ToggleCameraFlash(UniWebView view, AlbetiaJSON message)
        {
            // This wrapper feeds OnToggleCameraFlash, whose name differs from the wrapper's own.
            InvokeExternalCall(Schemes.OnToggleCameraFlash, message);
        }

        // General
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnUIContentFinishedLoading(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnUIContentFinishedLoading, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnCaptureScreenshot(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnCaptureScreenshot, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnMouseClick(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnMouseClick, message);
        }
        [Obsolete("Function Obselete - Replaced with a direct callback. Use Direct Listeners for Schema's")]
        void Albetia_OnTap(UniWebView view, AlbetiaJSON message)
        {
            InvokeExternalCall(Schemes.OnTap, message);
        }
    }
}
