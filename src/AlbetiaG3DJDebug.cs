/*
 * Collects timestamped log entries in memory, each tagged with one of five severities. Each Log
 * method returns at once while disabled. When enabled, it prefixes the text with GetTime's clock
 * reading and a severity label, then AddLog stores it as a DebugInfo. The typed getters filter
 * that single list by severity and each returns a new list, so callers can hold or change it
 * without affecting what is stored.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

namespace Albetia
{
    public class AlbetiaG3DJDebug
    {
        public class DebugInfo
        {
            public enum DebugType
            {
                SUCCESS,
                ERROR,
                WARNING,
                CRITICAL,
                NORMAL
            }

            private string debugString;
            private DebugType type;

            public DebugInfo(string debug, DebugType type)
            {
                debugString = debug;
                this.type = type;
            }

            public string DebugString {
                get {
                    return debugString;
                }
            }

            public DebugType Type {
                get {
                    return type;
                }
            }

            /// <summary>
            /// Maps each severity to a display colour; black is returned only for a value outside
            /// the five listed.
            /// </summary>
            public Color DebugColor {
                get {
                    switch (type) {
                    case DebugType.CRITICAL:
                        return Color.cyan;
                    case DebugType.ERROR:
                        return Color.red;
                    case DebugType.NORMAL:
                        return Color.blue;
                    case DebugType.SUCCESS:
                        return new Color (0.0f, 0.40784313725490196078431372549f, 0.0f); // Dark Green from W3 site
                    case DebugType.WARNING:
                        return new Color(0.8f, 0.2f, 0.0f); // Yellow but too light so changed to Red - Orange
                    }

                    return Color.black;
                }
            }
        }

        /// <summary>
        /// Checked by every Log method at call time, so toggling IsEnabled affects only later calls
        /// and never removes stored entries.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Keeps entries in the order they were logged, with no size limit.
        /// </summary>
        private List<DebugInfo> debugs;

        public AlbetiaG3DJDebug (bool enable)
        {
            isEnabled = enable;
            debugs = new List<DebugInfo> ();
        }

        public List<DebugInfo> SuccessDebugs {
            get {
                return CollectType (DebugInfo.DebugType.SUCCESS);
            }
        }

        public List<DebugInfo> ErrorDebugs {
            get {
                return CollectType (DebugInfo.DebugType.ERROR);
            }
        }

        public List<DebugInfo> WarningDebugs {
            get {
                return CollectType (DebugInfo.DebugType.WARNING);
            }
        }

        public List<DebugInfo> CriticalDebugs {
            get {
                return CollectType (DebugInfo.DebugType.CRITICAL);
            }
        }

        public List<DebugInfo> NormalDebugs {
            get {
                return CollectType (DebugInfo.DebugType.NORMAL);
            }
        }

        /// <summary>
        /// Copies the list itself, not the entries; the DebugInfo objects are shared but expose
        /// only getters.
        /// </summary>
        public List<DebugInfo> Debugs {
            get {
                return new List<DebugInfo>(debugs);
            }
        }

        public void LogSuccess (string value)
        {
            if (!isEnabled) {
                return;
            }

            StringBuilder builder = new StringBuilder ();
            // Produces text such as 12:5:7: - SUCCESS: loaded, with the severity label after the
            // time prefix.
            builder.Append (GetTime ()).Append("SUCCESS: ").Append (value);
            AddLog (builder.ToString (), DebugInfo.DebugType.SUCCESS);
        }

        public void LogError (string value)
        {
            if (!isEnabled) {
                return;
            }

            StringBuilder builder = new StringBuilder ();
            builder.Append (GetTime ()).Append("ERROR: ").Append (value);
            AddLog (builder.ToString (), DebugInfo.DebugType.ERROR);
        }

        public void LogWarning (string value)
        {
            if (!isEnabled) {
                return;
            }

            StringBuilder builder = new StringBuilder ();
            builder.Append (GetTime ()).Append("WARNING: ").Append (value);
            AddLog (builder.ToString (), DebugInfo.DebugType.WARNING);
        }

        public void LogCritical (string value)
        {
            if (!isEnabled) {
                return;
            }

            StringBuilder builder = new StringBuilder ();
            builder.Append (GetTime ()).Append("CRITICAL: ").Append (value);
            AddLog (builder.ToString (), DebugInfo.DebugType.CRITICAL);
        }

        public void Log (string value)
        {
            if (!isEnabled) {
                return;
            }

            StringBuilder builder = new StringBuilder ();
            builder.Append (GetTime ()).Append("MESSAGE: ").Append (value);
            AddLog (builder.ToString (), DebugInfo.DebugType.NORMAL);
        }

        private void AddLog(string debugInfo, DebugInfo.DebugType type)
        {
            debugs.Add (new DebugInfo (debugInfo, type));
        }

        /// <summary>
        /// Scans all entries on each call, keeping logging order; returns an empty list when none
        /// match.
        /// </summary>
        private List<DebugInfo> CollectType(DebugInfo.DebugType type)
        {
            List<DebugInfo> tempDebug = new List<DebugInfo> ();

            foreach (DebugInfo debug in debugs) {
                if (debug.Type == type) {
                    tempDebug.Add (debug);
                }
            }

            return tempDebug;
        }

        /// <summary>
        /// Uses local time with no zero padding, so minute 3, second 5, millisecond 40 gives
        /// 3:5:40: - . Hours are not included, so readings an hour apart look the same.
        /// </summary>
        private string GetTime()
        {
            StringBuilder builder = new StringBuilder ();
            DateTime now = DateTime.Now;
            builder.Append (now.Minute).Append (":").
                Append (now.Second).Append (":").
                Append (now.Millisecond).
                Append (": - ");
            return builder.ToString ();
        }

        public bool IsEnabled {
            get {
                return isEnabled;
            }
            set {
                isEnabled = value;
            }
        }
    }
}
