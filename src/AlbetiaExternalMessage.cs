/*
 * Wraps a UniWebView message together with the scheme the caller sorted it under. Both
 * constructors copy the message's args, path and raw text. One constructor also records touch,
 * screen-touch and document-size coordinates. The other sets all three to zero, so a message with
 * a real touch at the origin looks the same as one that carried no touch data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    [System.Obsolete("Module Replaced. External Messages now handled via pure JSON via AlbetiaJSON.")]
    public class AlbetiaExternalMessage {
        /// <summary>
        /// Holds the same dictionary object as the message, not a copy, so a later change made
        /// through either one shows up in both.
        /// </summary>
        private Dictionary<string, string> args;
        private string path;
        private string rawMessage;
        private UnityJSComm.Schemes scheme;
        private Vector2 touchCoords;
        private Vector2 touchScreenCoords;
        private Vector2 documentSize;
        public AlbetiaExternalMessage (UniWebViewMessage message, UnityJSComm.Schemes r_scheme, Vector2 r_touchCoords, Vector2 r_touchScreenCoords, Vector2 r_documentSize) 
        {
            args = message.args;
            path = message.path;
            rawMessage = message.rawMessage;
            scheme = r_scheme;
            touchCoords = r_touchCoords;
            touchScreenCoords = r_touchScreenCoords;
            documentSize = r_documentSize;
        }

        public AlbetiaExternalMessage (UniWebViewMessage message, UnityJSComm.Schemes r_scheme) 
        {
            args = message.args;
            path = message.path;
            rawMessage = message.rawMessage;
            scheme = r_scheme;

            // Zero stands in for "no coordinates" here, so readers cannot tell it apart from a
            // real zero value.
            touchCoords = Vector2.zero;
            touchScreenCoords = Vector2.zero; 
            documentSize = Vector2.zero;
        }

        public Dictionary<string, string> Args { get { return args; } }
        public string Path { get { return path; } }
        public string RawMessage { get { return rawMessage; } }
        public UnityJSComm.Schemes Scheme { get { return scheme; } }
        public Vector2 TouchCoords { get { return touchCoords; } }
        public Vector2 TouchScreenCoords { get { return touchScreenCoords; } }
        public Vector2 DocumentSize { get { return documentSize; } }
    }
}
