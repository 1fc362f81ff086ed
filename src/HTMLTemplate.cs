using UnityEngine;
using System.Collections.Generic;

namespace Albetia {
    /// <summary>
    /// HTML Template is used by HTMLPanel. It acts as some sort of wrapper/controller for the UniWebview
    /// as well as providings basic HTML Methods.
    /// </summary>
    public class HTMLTemplate : MonoBehaviour {
        // this is added to indicate the websites current URL is nothing, if you don't set edges to 0
        // and there is no content, your users will see a URL in your HTML site!
        public const string NO_URL = "NO URL";

        public delegate void OnJSEvalRecieved (string jsMessage);
        public delegate void OnSchemaRecieved (string rawSchema, UniWebView view, AlbetiaJSON param);

        public UniWebViewEdgeInsets edges = new UniWebViewEdgeInsets(0, 0, 0, 0);
        // main webview, the primary site the HTMLTemplate would display
        private UniWebView view;

        // used for stuff like a Youtube video which shouldn't hang around too long. Will hide the above view when loaded.
        private UniWebView externalView;

        // stores callbacks when the user interacts with the HTML site
        private Dictionary<string, OnSchemaRecieved> schemaCallbacks = new Dictionary<string, OnSchemaRecieved>();

        // raw messages per scheme, for listeners that read the whole message
        private Dictionary<string, System.Action<JSCommMessage>> rawListeners = new Dictionary<string, System.Action<JSCommMessage>>();

        // single point callback what handles just the javascript being evaluated
        private OnJSEvalRecieved jsEvalCallback;

        private string url;


        // if this instance is globally disabled
        private bool isDisabled;

        public static HTMLTemplate Instance {
            get {
                // The pool runs Setup only when it first makes the instance, so the web view is
                // created once.
                return InstancePool.Get<HTMLTemplate>((HTMLTemplate obj) =>
                    {
                        obj.Setup();
                    });
            }
        }

        private void Setup () {
            GameObject go = new GameObject ("WebView");
            view = go.AddComponent<UniWebView> ();
            view.OnLoadComplete += OnLoadComplete;
            go.transform.parent = this.gameObject.transform;
            // Insets are set here and again in ShowView, so a change to edges takes effect on the
            // next load.
            view.insets = edges;

            // Links using the albetia scheme come back as messages to OnMessageRecieved instead
            // of navigating.
            view.AddUrlScheme("albetia");

            // cleans any existing caching it may have
            view.CleanCache();
            view.CleanCookie();

            // important, controls javascript to UnityC# comm
            view.OnReceivedMessage += OnMessageRecieved;

            // basic JS eval to C# comm
            view.OnEvalJavaScriptFinished += OnJavascriptEval;

            // transparent background, should be pretty standard
            view.SetBackgroundColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));

            view.OnWebViewShouldClose += (UniWebView webView) =>
            {
                // the main web view is never allowed to close itself
                return false;
            };
        }

        /// <summary>
        /// Performs Javascript on the HTML site from outside of the HTMLTemplate class.
        /// </summary>
        public void PerformExternalJSCall (string jsFunction)
        {
            view.EvaluatingJavaScript (jsFunction);
        }

        /// <summary>
        /// Displays the HTMLTemplate View (UniWebview), you'll usually want to turn this on only
        /// when your HTMLTemplate is set and ready to go, otherwise its preferred to use Enable/DisableView
        /// functions
        /// </summary>
        public void ShowView ()
        {
            if (isDisabled) {
                return;
            }

            if (string.IsNullOrEmpty(url) || url == NO_URL)
            {
                return;
            }

            view.insets = edges;
            // Load does not show the view itself; it appears through the web view's own load
            // handling.
            view.Load (url);
        }

        private void OnLoadComplete (UniWebView webView, bool success, string errorMessage) {
            if (isDisabled) {
                return;
            }

            if (!success) {
                AlbetiaMessageNotification.Instance.SendNotification (AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.HTML, errorMessage);
            }
        }

        private void OnMessageRecieved (UniWebView view, UniWebViewMessage message)
        {
            // to avoid spambacks
            if (schemaCallbacks.ContainsKey (message.scheme)) 
            {
                if (schemaCallbacks [message.scheme] != null) 
                {
                    // some params are important
                    if (message.args != null && message.args.ContainsKey("action")) 
                    {
                        if (message.args.ContainsKey("params") && !string.IsNullOrEmpty(message.args["params"])) 
                        {
                            Debug.Log ("ALBETIA::EVENT::Parsing Params: " + message.args["params"]);

                            // params is parsed as JSON; with no params the callback receives an
                            // empty object, never null.
                            AlbetiaJSON parameters = new AlbetiaJSON(message.args["params"]);

                            schemaCallbacks [message.scheme] (message.args ["action"], view, parameters);
                        }
                        else 
                        {
                            Debug.Log("ALBETIA::EVENT::Parsing Empty Params");
                            schemaCallbacks [message.scheme] (message.args ["action"], view, new AlbetiaJSON ());
                        }
                    }
                }
            }

            if (rawListeners.ContainsKey(message.scheme))
            {
                rawListeners[message.scheme](new JSCommMessage(message));
            }
        }

        private void OnJavascriptEval (UniWebView view, string message)
        {
            if (jsEvalCallback != null) 
            {
                jsEvalCallback (message);
            }
        }

        /// <summary>
        /// Adds a custom callback that triggers when an HTML user event occurs, if a callback already exists
        /// for the schema, the previous one will be removed and the new one put in place
        /// </summary>
        /// <param name="schema">Schema.</param>
        /// <param name="callback">Callback.</param>
        public void AddCustomSchemaCallback (string schema, OnSchemaRecieved callback)
        {
            if (callback == null) {
                return;
            }

            if (schemaCallbacks.ContainsKey(schema)) 
            {
                // Removing before adding keeps the same delegate from being invoked twice for one
                // message.
                schemaCallbacks[schema] -= callback;
                schemaCallbacks[schema] += callback;
            }
            else {
                schemaCallbacks.Add (schema, callback);
            }
        }

        /// <summary>
        /// Hands every message the page sends with this scheme to the listener, unparsed.
        /// </summary>
        public void BeginListening (string scheme, System.Action<JSCommMessage> listener)
        {
            view.AddUrlScheme(scheme);

            if (rawListeners.ContainsKey(scheme))
            {
                rawListeners[scheme] += listener;
            }
            else
            {
                rawListeners.Add(scheme, listener);
            }
        }

        /// <summary>
        /// Adds the custom javascript callback when Javascript is evaluated
        /// </summary>
        /// <param name="jsEval">JS eval.</param>
        public void AddCustomJSCallback (OnJSEvalRecieved jsEval)
        {
            if (jsEvalCallback == null) {
                jsEvalCallback = jsEval;
            } else {
                // Same remove-then-add rule for JavaScript results.
                jsEvalCallback -= jsEval;
                jsEvalCallback += jsEval;
            }
        }

        /// <summary>
        /// Simple method to Hide the current view 
        /// </summary>
        public void HideView ()
        {
            view.Hide ();
        }

        /// <summary>
        /// Loads a new URl and displays the webview. On re-showing view for another URL whilst
        /// another is being displayed, it will re-direct to this new URL
        /// </summary>
        /// <param name="url">URL.</param>
        public void ShowView (string url)
        {
            // "NULL" and "null" count as no URL, and the stored URL is left unchanged.
            if (string.IsNullOrEmpty(url) || url.CompareTo("NULL") == 0 || url.CompareTo("null") == 0) {
                return;
            }

            this.url = url;

            ShowView ();
        }

        /// <summary>
        /// Shows the external web view. This can be used to open a Youtube video for example
        /// </summary>
        /// <param name="extnUrl">Extn URL.</param>
        public void ShowExternalView (string extnUrl) {
            if (string.IsNullOrEmpty(extnUrl) || extnUrl.CompareTo("NULL") == 0 || extnUrl.CompareTo("null") == 0) {
                return;
            }

            // The external view is created once and reused; its toolbar and spinner settings
            // persist across loads.
            if (externalView == null) {
                GameObject go = new GameObject ("External_Web");

                externalView = go.AddComponent<UniWebView> ();
                externalView.OnWebViewShouldClose += OnCloseExternalView;
                externalView.autoShowWhenLoadComplete = true;
                externalView.SetShowSpinnerWhenLoading (true);
            }

            // The main view is hidden while the external page is open and shown again when it
            // closes.
            view.Hide ();
            externalView.ShowToolBar (true);
            externalView.Load (extnUrl);
        }

        private bool OnCloseExternalView (UniWebView externView)
        {
            externView.HideToolBar (true);
            externView.Hide ();
            view.Show ();
            // Returning false keeps the external view alive so the next ShowExternalView can reuse
            // it.
            return false;
        }

        /// <summary>
        /// Displays the HTML Template View, useful for showing content that was previously hidden
        /// </summary>
        public void Show ()
        {
            view.Show ();
        }

        /// <summary>
        /// Disables the HTML Template
        /// </summary>
        public void DisableView ()
        {
            isDisabled = true;
            HideView ();
        }

        /// <summary>
        /// Enables the HTML Template
        /// </summary>
        public void EnableView ()
        {
            // Re-enabling does not show the view again; call ShowView to reload.
            isDisabled = false;
        }

        /// <summary>
        /// Gets the current URL that this HTML Template is set to
        /// </summary>
        /// <value>The current URL.</value>
        public string CurrentURL {
            get {
                return url;
            }
        }
    }
}
