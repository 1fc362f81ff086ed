/*
 * Gathers typed key/value pairs and sends them to the web page as one JSON object. Each Put
 * overload wraps its value in a small struct whose toJsonValue renders a JSON literal. Put stores
 * the value only if the key is new, so the first value for a key wins until Clear runs. Deploy
 * joins the stored literals into one object, doubles its backslashes, clears the store and passes
 * the text to UnityJSComm.CallFunction under the given schema name.
 */
using UnityEngine;
using Albetia;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Albetia
{
    /*
     * Collects key/value pairs and sends them as a JSON object to the web page.
     */
    public class AlbetiaJSONCompiler : MonoBehaviour
    {
        public static AlbetiaJSONCompiler Instance
        {
            get
            {
                return InstancePool.Get<AlbetiaJSONCompiler>();
            }
        }

        /// <summary>
        /// Lets the dictionary hold values of different types and render each of them the same way.
        /// </summary>
        interface IJsonValue
        {
            string toJsonValue();
        }

        struct JsonStringValue : IJsonValue
        {
            readonly string value;

            public JsonStringValue(string val)
            {
                value = val;
            }

            public string toJsonValue()
            {
                // A null string is sent as null. Quotes, backslashes and control characters are
                // escaped, and a single quote as \u0027, so the page's quoted argument stays closed.
                if (value == null)
                {
                    return "null";
                }

                StringBuilder escaped = new StringBuilder("\"");

                foreach (char c in value)
                {
                    // Example: the value a"b becomes "a\"b", and Deploy later doubles that
                    // backslash.
                    if (c == '"' || c == '\\')
                    {
                        escaped.Append('\\').Append(c);
                    }
                    else if (c < ' ' || c == '\'')
                    {
                        escaped.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        escaped.Append(c);
                    }
                }

                return escaped.Append('"').ToString();
            }
        }

        struct JsonIntValue : IJsonValue
        {
            readonly int value;

            public JsonIntValue(int val)
            {
                value = val;
            }

            public string toJsonValue()
            {
                // The invariant culture keeps the digits and the minus sign free of locale
                // formatting.
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        struct JsonFloatValue : IJsonValue
        {
            readonly float value;

            public JsonFloatValue(float val)
            {
                value = val;
            }

            public string toJsonValue()
            {
                // The invariant culture keeps the decimal point in a locale that uses a comma.
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        struct JsonDoubleValue : IJsonValue
        {
            readonly double value;

            public JsonDoubleValue(double val)
            {
                value = val;
            }

            public string toJsonValue()
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        struct JsonBoolValue : IJsonValue
        {
            readonly bool value;

            public JsonBoolValue(bool val)
            {
                value = val;
            }
            public string toJsonValue()
            {
                // Written by hand because bool.ToString gives True and False, which JSON does not
                // accept.
                return value ? "true" : "false";
            }
        }

        /// <summary>
        /// Holds one rendered value per key; Put never overwrites an entry.
        /// </summary>
        private Dictionary<string, IJsonValue> json = new Dictionary<string, IJsonValue>();

        public void Put(string key, string value)
        {
            // A repeated key is ignored without notice; call Clear first to replace a value.
            if (!json.ContainsKey(key))
            {
                json.Add(key, new JsonStringValue(value));
            }
        }

        public void Put(string key, int value)
        {
            if (!json.ContainsKey(key))
            {
                json.Add(key, new JsonIntValue(value));
            }
        }

        public void Put(string key, float value)
        {
            if (!json.ContainsKey(key))
            {
                json.Add(key, new JsonFloatValue(value));
            }
        }

        public void Put(string key, double value)
        {
            if (!json.ContainsKey(key))
            {
                json.Add(key, new JsonDoubleValue(value));
            }
        }

        public void Put(string key, bool value)
        {
            if (!json.ContainsKey(key))
            {
                json.Add(key, new JsonBoolValue(value));
            }
        }

        public void Clear()
        {
            // Runs this every deployment
            this.json.Clear();
        }

        public void Deploy(string jsSchema)
        {
            StringBuilder compiler = new StringBuilder();

            // When nothing is stored, "{}" is sent directly and the debug log below is skipped.
            if (json.Count == 0)
            {
                compiler.Append("{}");
                UnityJSComm.Instance.CallFunction(jsSchema, compiler);
                return;
            }

            compiler.Append("{");

            // Keys are written exactly as given, each pair followed by a comma, in dictionary
            // enumeration order.
            foreach (KeyValuePair<string, IJsonValue> entry in json)
            {
                compiler.Append("\"");
                compiler.Append(entry.Key);
                compiler.Append("\":");
                compiler.Append(entry.Value.toJsonValue());
                compiler.Append(",");
            }

            // Drops the comma after the last pair; one exists because the store is not empty here.
            // Put("a", 1) followed by Put("b", true) gives {"a":1,"b":true}.
            compiler.Remove(compiler.Length - 1, 1);
            compiler.Append("}");

            // The page gets the JSON inside a quoted script argument, where a backslash is itself
            // an escape, so each one of the string escapes is doubled.
            compiler.Replace("\\", "\\\\");

            // The store is cleared after the text is built, so anything Put from here on goes into
            // the next Deploy.
            this.Clear();

            Debug.Log("Unity::AlbetiaJSONCompiler::Deploy - " + jsSchema);
            UnityJSComm.Instance.CallFunction(jsSchema, compiler);
        }
    }
}
