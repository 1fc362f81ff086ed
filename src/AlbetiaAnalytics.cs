/*
 * Counts named events in a string-to-int dictionary and turns the counts into a JSON string for
 * analytics. RegisterKey and Increment create entries and Value reads them. The JSON getter writes
 * every entry and then empties the dictionary, so each read reports only the counts gathered since
 * the previous read. Buffer copies the entries into the parallel keys and values lists, and
 * ReConstruct rebuilds the dictionary from those lists, relying on both lists having been filled
 * together.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
namespace Albetia
{
    public class AlbetiaAnalytics : MonoBehaviour
    {
        public static AlbetiaAnalytics Instance
        {
            get
            {
                return InstancePool.Get<AlbetiaAnalytics>();
            }
        }

        /// <summary>
        /// Maps each key to its count; keys and values below are index-aligned copies that Buffer
        /// fills.
        /// </summary>
        private Dictionary<string, int> regos = new Dictionary<string, int>();
        private List<string> keys = new List<string>();
        private List<int> values = new List<int>();

        public void RegisterKey(string key)
        {
            // Registering a key that already exists leaves its count unchanged.
            if (!ContainsKey(key))
            {
                regos.Add(key, 0);
            }
        }

        public bool ContainsKey(string key)
        {
            return regos.ContainsKey(key);
        }

        /**
        * returns value.
        **/
        public int Value(string key)
        {
            if (ContainsKey(key))
            {
                return regos[key];
            }
            
            // An unknown key reads as 0 and is not registered.
            return 0;
        }

        /**
        * increments value by ++
        **/
        public int Increment(string key)
        {
            if (ContainsKey(key))
            {
                regos[key]++;
                return regos[key];
            }
            else
            {
                // A new key starts at 0 and is incremented at once, so the first Increment of
                // "clicks" returns 1.
                RegisterKey(key);
                regos[key]++;
                return regos[key];
            }
        }

        /**
        * Copies the current entries into the key and value buffers
        **/
        public void Buffer()
        {
            keys.Clear();
            values.Clear();

            foreach (KeyValuePair<string, int> kvp in regos)
            {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }
        }

        private void ReConstruct()
        {
            regos.Clear();

            // Pairs keys[i] with values[i]. Add throws on a repeated key, which cannot happen when
            // the lists come from Buffer, because dictionary keys are unique.
            for (int i = 0, j = keys.Count; i < j; ++i)
            {
                regos.Add(keys[i], values[i]);
            }
        }

        /*
         * Returns the JSON formatted string for analytics and clears the entries.
         */
        public string JSON
        {
            get
            {
                // With no CMSApplication instance and one entry "a" at 2, the result is
                // {"ProjectID":"-1","Data":{"EntriesCount":1,"Entries":[{"Key":"a","Value":2}]}}.
                // The project id is quoted as a string, while the counts are bare numbers.
                StringBuilder compiler = new StringBuilder();
                compiler.Append("{");

                int tempProject = -1;

                if (CMSApplication.Instance != null)
                {
                    tempProject = CMSApplication.Instance.projectID;
                }

                compiler.Append("\"ProjectID\"");
                compiler.Append(":");
                compiler.Append("\"" + tempProject + "\"");
                compiler.Append(",");
                compiler.Append("\"Data\"");
                compiler.Append(":");
                compiler.Append("{");
                compiler.Append("\"EntriesCount\"");
                compiler.Append(":");
                compiler.Append(regos.Count);
                compiler.Append(",");
                compiler.Append("\"Entries\"");
                compiler.Append(":");
                    compiler.Append("[");

                // Puts a comma before every entry except the first, so no comma comes right before
                // the closing bracket.
                bool isFirst = true;

                foreach (KeyValuePair<string, int> pair in regos)
                {
                    if (isFirst == false)
                    {
                        compiler.Append(",");
                    }
                    
                    compiler.Append("{");
                    compiler.Append("\"Key\"");
                    compiler.Append(":");
                    compiler.Append("\"" + pair.Key + "\"");
                    compiler.Append(",");
                    compiler.Append("\"Value\"");
                    compiler.Append(":");
                    compiler.Append(pair.Value);
                    compiler.Append("}");

                    isFirst = false;
                }

                compiler.Append("]");
                compiler.Append("}");
                compiler.Append("}");

                // Reading the property clears the counts, so a second read returns EntriesCount 0
                // and an empty Entries array.
                regos.Clear();

                return compiler.ToString();
            }
        }
    }
}
