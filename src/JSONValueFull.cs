/*
 * Reads typed values out of a SimpleJSON node that is present. Scalars use SimpleJSON's As*
 * conversions and Value. Array, vector, quaternion and color readers first take AsArray and fall
 * back to an empty result, a fixed value or the caller's default when the node is not an array of
 * the required length. Child lookups by key or index wrap each child once and keep it in one of
 * two caches, so repeated or chained indexing such as v["a"][0] hands back the same instances.
 * Missing children become JSONValueNull, whose getters keep returning fallbacks further down the
 * chain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Albetia
{
    public class JSONValueFull : AlbetiaJSONValue
    {
        /// <summary>
        /// Children already fetched by key, including misses, which map to a JSONValueNull. Entries
        /// are never removed, so the cache assumes the wrapped node does not change after the first
        /// lookup.
        /// </summary>
        private Dictionary<string, AlbetiaJSONValue> stringLookupTable = new Dictionary<string, AlbetiaJSONValue>();
        /// <summary>
        /// The same kind of cache for children fetched by position.
        /// </summary>
        private Dictionary<int, AlbetiaJSONValue> indexLookupTable = new Dictionary<int, AlbetiaJSONValue>();

        /// <summary>
        /// Only _NODE is set here; _BNODE stays null.
        /// </summary>
        public JSONValueFull(SimpleJSON.JSONNode node) : base(node)
        {
        }

        public override int GetInt()
        {
            return _NODE.AsInt;
        }

        public override int GetInt(int defVal)
        {
            return _NODE.AsInt;
        }

        public override string GetString()
        {
            // Value gives the node's text content, so a JSON string comes back without its quotes,
            // unlike ToString below.
            return _NODE.Value;
        }

        public override string GetString(string defVal)
        {
            return _NODE.Value;
        }

        public override bool GetBool()
        {
            return _NODE.AsBool;
        }

        public override bool GetBool(bool defVal)
        {
            return _NODE.AsBool;
        }

        public override float GetFloat()
        {
            return _NODE.AsFloat;
        }

        public override float GetFloat(float defVal)
        {
            return _NODE.AsFloat;
        }

        public override double GetDouble()
        {
            return _NODE.AsDouble;
        }

        public override double GetDouble(double defVal)
        {
            return _NODE.AsDouble;
        }

        public override int Count()
        {
            // This is the number of children of the node, which is meaningful for arrays and
            // objects.
            return _NODE.Count;
        }

        /// <summary>
        /// Builds a new list on each call, with one int per element in array order.
        /// </summary>
        public override List<int> GetIntArray()
        {
            List<int> retValues = new List<int>();
            // AsArray is null when the node is not a JSON array. That case returns the empty list,
            // so callers can iterate without checking.
            SimpleJSON.JSONArray array = (_NODE.AsArray);
            if (array == null)
            {
                return retValues;
            }
            int max = array.Count;
            for (int i = 0; i < max; ++i)
            {
                retValues.Add(array[i].AsInt);
            }
            return retValues;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so calling twice with the same list
        /// duplicates the values. A node that is not an array adds nothing.
        /// </summary>
        public override void FillIntArray(List<int> list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;

            if (list == null)
            {
                list = new List<int>();
            }

            for (int i = 0; i < max; ++i)
            {
                list.Add(array[i].AsInt);
            }
        }

        public override void FillIntArray(ref int[] list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;
            // The caller's array is replaced, not written into, and the new array is sized to the
            // JSON array. When the node is not an array, the early return leaves the caller's
            // array as it was.
            list = new int[max];
            for (int i = 0; i < max; ++i)
            {
                list[i] = array[i].AsInt;
            }
        }

        /// <summary>
        /// Each entry is the element's Value, so it is the element's text rather than its JSON
        /// form.
        /// </summary>
        public override List<string> GetStringArray()
        {
            List<string> retValues = new List<string>();
            SimpleJSON.JSONArray array = (_NODE.AsArray);
            if (array == null)
            {
                return retValues;
            }
            int max = array.Count;
            for (int i = 0; i < max; ++i)
            {
                retValues.Add(array[i].Value);
            }
            return retValues;
        }

        public override void FillStringArray(List<string> list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;

            if (list == null)
            {
                list = new List<string>(max);
            }

            for (int i = 0; i < max; ++i)
            {
                list.Add(array[i].Value);
            }
        }

        public override void FillStringArray(ref string[] list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;
            list = new string[max];
            for (int i = 0; i < max; ++i)
            {
                list[i] = array[i].Value;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetIntArray, converting each element with AsBool.
        /// </summary>
        public override List<bool> GetBoolArray()
        {
            List<bool> retValues = new List<bool>();
            SimpleJSON.JSONArray array = (_NODE.AsArray);
            if (array == null)
            {
                return retValues;
            }
            int max = array.Count;
            for (int i = 0; i < max; ++i)
            {
                retValues.Add(array[i].AsBool);
            }
            return retValues;
        }

        public override void FillBoolArray(List<bool> list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;

            if (list == null)
            {
                list = new List<bool>(max);
            }

            for (int i = 0; i < max; ++i)
            {
                list.Add(array[i].AsBool);
            }
        }

        public override void FillBoolArray(ref bool[] list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;
            list = new bool[max];
            for (int i = 0; i < max; ++i)
            {
                list[i] = array[i].AsBool;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetIntArray, converting each element with AsFloat.
        /// </summary>
        public override List<float> GetFloatArray()
        {
            List<float> retValues = new List<float>();
            SimpleJSON.JSONArray array = (_NODE.AsArray);
            if (array == null)
            {
                return retValues;
            }
            int max = array.Count;
            for (int i = 0; i < max; ++i)
            {
                retValues.Add(array[i].AsFloat);
            }
            return retValues;
        }

        public override void FillFloatArray(List<float> list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;

            if (list == null)
            {
                list = new List<float>(max);
            }

            for (int i = 0; i < max; ++i)
            {
                list.Add(array[i].AsFloat);
            }
        }

        public override void FillFloatArray(ref float[] list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;
            list = new float[max];
            for (int i = 0; i < max; ++i)
            {
                list[i] = array[i].AsFloat;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetIntArray, converting each element with AsDouble.
        /// </summary>
        public override List<double> GetDoubleArray()
        {
            List<double> retValues = new List<double>();
            SimpleJSON.JSONArray array = (_NODE.AsArray);
            if (array == null)
            {
                return retValues;
            }
            int max = array.Count;
            for (int i = 0; i < max; ++i)
            {
                retValues.Add(array[i].AsDouble);
            }
            return retValues;
        }

        public override void FillDoubleArray(List<double> list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;

            if (list == null)
            {
                list = new List<double>(max);
            }

            for (int i = 0; i < max; ++i)
            {
                list.Add(array[i].AsDouble);
            }
        }

        public override void FillDoubleArray(ref double[] list)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            if (array == null)
            {
                return;
            }

            int max = array.Count;
            list = new double[max];
            for (int i = 0; i < max; ++i)
            {
                list[i] = array[i].AsDouble;
            }
        }

        /// <summary>
        /// Requires exactly two elements. A missing node, a node that is not an array, or [1, 2, 3]
        /// all give (0, 0).
        /// </summary>
        public override Vector2 GetVector2()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            // A node that is not an array counts as length 0, so one comparison covers that case
            // too.
            int max = array == null ? 0 : array.Count;

            if (max != 2)
            {
                return new Vector2(0, 0);
            }

            return new Vector2(array[0].AsFloat, array[1].AsFloat);
        }

        /// <summary>
        /// Uses the same length rule as GetVector2(), with defVal in place of (0, 0).
        /// </summary>
        public override Vector2 GetVector2(Vector2 defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 2)
            {
                return defVal;
            }

            return new Vector2(array[0].AsFloat, array[1].AsFloat);
        }

        /// <summary>
        /// Requires exactly three elements, otherwise it returns (0, 0, 0). A two-element array is
        /// not padded.
        /// </summary>
        public override Vector3 GetVector3()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 3)
            {
                return new Vector3(0, 0, 0);
            }

            return new Vector3(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat);
        }

        public override Vector3 GetVector3(Vector3 defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 3)
            {
                return defVal;
            }

            return new Vector3(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat);
        }


        /// <summary>
        /// Requires exactly four elements, read in x, y, z, w order, otherwise it returns all
        /// zeros.
        /// </summary>
        public override Vector4 GetVector4()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 4)
            {
                return new Vector4(0, 0, 0, 0);
            }

            return new Vector4(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, array[3].AsFloat);
        }

        public override Vector4 GetVector4(Vector4 defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 4)
            {
                return defVal;
            }

            return new Vector4(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, array[3].AsFloat);
        }

        /// <summary>
        /// Reads [x, y, z, w] in that order. The values are used as given and are not normalized.
        /// </summary>
        public override Quaternion GetQuaternion()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 4)
            {
                return Quaternion.identity;
            }

            Quaternion quat = new Quaternion();
            quat.x = array[0].AsFloat;
            quat.y = array[1].AsFloat;
            quat.z = array[2].AsFloat;
            quat.w = array[3].AsFloat;

            // An all-zero quaternion is not a valid rotation, so identity is returned instead, the
            // same result as for a wrong-length array.
            if (quat.x == 0 && quat.y == 0 && quat.z == 0 && quat.w == 0)
            {
                return Quaternion.identity;
            }

            return quat;
        }

        /// <summary>
        /// Applies the same length rule but builds the quaternion directly, so an all-zero array
        /// comes back as all zeros rather than as identity or defVal.
        /// </summary>
        public override Quaternion GetQuaternion(Quaternion defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int max = array == null ? 0 : array.Count;

            if (max != 4)
            {
                return defVal;
            }

            return new Quaternion(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, array[3].AsFloat);
        }

        /// <summary>
        /// Accepts three or more elements, ignores any beyond the third, and always sets alpha to
        /// 1; for example, [1, 0, 0, 0.5] gives opaque red. Fewer than three elements, or a node
        /// that is not an array, gives white.
        /// </summary>
        public override Color GetColorRGB()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int size = array == null ? 0 : array.Count;

            if (size < 3)
            {
                return Color.white;
            }

            return new Color(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, 1);
        }

        /// <summary>
        /// Needs exactly four elements. A three-element RGB array is not accepted here and gives
        /// white, so GetColorRGB is the reader for those.
        /// </summary>
        public override Color GetColorRGBA()
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int size = array == null ? 0 : array.Count;

            if (size != 4)
            {
                return Color.white;
            }

            return new Color(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, array[3].AsFloat);
        }

        /// <summary>
        /// Uses the same three-or-more rule as GetColorRGB(), returning defVal when the rule is not
        /// met.
        /// </summary>
        public override Color GetColorRGB(Color defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int size = array == null ? 0 : array.Count;

            if (size < 3)
            {
                return defVal;
            }

            return new Color(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, 1);
        }

        /// <summary>
        /// Uses the same exact-four rule as GetColorRGBA(), returning defVal when the rule is not
        /// met.
        /// </summary>
        public override Color GetColorRGBA(Color defVal)
        {
            SimpleJSON.JSONArray array = (_NODE.AsArray);

            int size = array == null ? 0 : array.Count;

            if (size != 4)
            {
                return defVal;
            }

            return new Color(array[0].AsFloat, array[1].AsFloat, array[2].AsFloat, array[3].AsFloat);
        }

        /// <summary>
        /// Each key is wrapped at most once. The first call decides the result and caches it, and
        /// later calls return that same instance.
        /// </summary>
        public override AlbetiaJSONValue GetNode(string node)
        {
            if (stringLookupTable.ContainsKey(node))
            {
                return stringLookupTable[node];
            }

            // A missing key is detected when SimpleJSON's indexer compares equal to null. The miss
            // is cached as well, as its own JSONValueNull.
            if (_NODE[node] == null)
            {
                AlbetiaJSONValue retVal = new JSONValueNull(null);
                stringLookupTable.Add(node, retVal);
                return retVal;
            }

            // The child gets a new JSONValueFull with its own empty caches, so a subtree is cached
            // level by level as it is walked.
            AlbetiaJSONValue value = new JSONValueFull(_NODE[node]);
            stringLookupTable.Add(node, value);
            return value;
        }

        /// <summary>
        /// Works like GetNode(string) but by position, with its own cache. An index for which
        /// SimpleJSON's indexer gives null ends in a cached JSONValueNull.
        /// </summary>
        public override AlbetiaJSONValue GetNode(int index)
        {
            if (indexLookupTable.ContainsKey(index))
            {
                return indexLookupTable[index];
            }

            if (_NODE[index] == null)
            {
                AlbetiaJSONValue retVal = new JSONValueNull(null);
                indexLookupTable.Add(index, retVal);
                return retVal;
            }

            AlbetiaJSONValue value = new JSONValueFull(_NODE[index]);
            indexLookupTable.Add(index, value);

            return value;
        }

        public override AlbetiaJSONValue this[int index]
        {
            get
            {
                return GetNode(index);
            }
        }

        public override AlbetiaJSONValue this[string node]
        {
            get
            {
                return GetNode(node);
            }
        }

        /// <summary>
        /// This is a constant false. A present node is never reported as null by this class.
        /// </summary>
        public override bool IsNullNode()
        {
            return false;
        }

        /// <summary>
        /// The node as JSON text.
        /// </summary>
        public override string ToString()
        {
            return _NODE.ToString();
        }

        /// <summary>
        /// Round-trips the node through its string form, so the returned AlbetiaJSON is built from
        /// a fresh parse of this subtree.
        /// </summary>
        public override AlbetiaJSON NodeToJSON()
        {
            // Because the subtree is parsed again, the new AlbetiaJSON shares no caches with this
            // wrapper.
            return new AlbetiaJSON(_NODE.ToString());
        }
    }
}
