using UnityEngine;
using Albetia;
using System.Collections.Generic;
using System.Text;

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
                AlbetiaJSONCompiler instance = InstancePool.Get<AlbetiaJSONCompiler>();
                return instance;
            }
        }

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
                // The value is not escaped. A quote in it breaks the JSON, and a null string
                // becomes "".
                return "\"" + value + "\"";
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
                return "" + value;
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
                // Numbers are formatted with the current culture. In a locale that uses a decimal
                // comma, this produces invalid JSON.
                return "" + value;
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
                return "" + value;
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
                return value ? "true" : "false";
            }
        }

        private Dictionary<string, IJsonValue> json = new Dictionary<string, IJsonValue>();

        /// <summary>
        /// The first Put for a key wins. Later Puts with the same key, of any type, are ignored
        /// until Clear runs.
        /// </summary>
        public void Put(string key, string value)
        {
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

            // An empty collection sends "{}" and skips the log. Nothing needs clearing in that
            // case.
            if (json.Count == 0)
            {
                compiler.Append("{}");
                UnityJSComm.Instance.CallFunction(jsSchema, compiler);
                return;
            }

            compiler.Append("{");

            foreach (KeyValuePair<string, IJsonValue> entry in json)
            {
                compiler.Append("\"");
                compiler.Append(entry.Key);
                compiler.Append("\":");
                compiler.Append(entry.Value.toJsonValue());
                compiler.Append(",");
            }

            // Removes the trailing comma left after the last entry. This is valid only because the
            // branch above guarantees at least one entry.
            compiler.Remove(compiler.Length - 1, 1);
            compiler.Append("}");

            // Clears before the call, so an exception in CallFunction still leaves the compiler
            // empty.
            this.Clear();

            Debug.Log("Unity::AlbetiaJSONCompiler::Deploy - " + jsSchema);
            UnityJSComm.Instance.CallFunction(jsSchema, compiler);
        }
    }
}
