/*
 * Stands in for a value that is absent or failed to parse. Each getter returns a fixed fallback or
 * the caller's defVal, array getters return new empty lists, fillers change nothing, and child
 * lookups return one shared null wrapper. Because lookups never yield a null reference, chains
 * such as v["a"]["b"][0].GetInt() run to the end on missing data and give the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    public class JSONValueNull : AlbetiaJSONValue
    {
        /// <summary>
        /// A single instance shared by all JSONValueNull objects. It is created on the first lookup
        /// and returned for every key and index from then on.
        /// </summary>
        private static AlbetiaJSONValue _NULL_LOOKUP;

        /// <summary>
        /// The node passed in is stored in the base class, but no method in this class reads it.
        /// The shown callers pass null.
        /// </summary>
        public JSONValueNull(SimpleJSON.JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// The plain getters give each type's zero: 0, false, 0.0 or zero vectors.
        /// </summary>
        public override int GetInt()
        {
            return 0;
        }

        public override int GetInt(int defVal)
        {
            return defVal;
        }

        public override string GetString()
        {
            // Returns the text "NULL", not null or an empty string. TriggerHeader treats this same
            // literal as meaning no target.
            return "NULL";
        }

        public override string GetString(string defVal)
        {
            return defVal;
        }

        public override bool GetBool()
        {
            return false;
        }

        public override bool GetBool(bool defVal)
        {
            return defVal;
        }

        public override float GetFloat()
        {
            return 0.0f;
        }

        public override float GetFloat(float defVal)
        {
            return defVal;
        }

        public override double GetDouble()
        {
            return 0;
        }

        public override double GetDouble(double defVal)
        {
            return defVal;
        }

        /// <summary>
        /// Returns zero, matching the empty lists from the array getters.
        /// </summary>
        public override int Count()
        {
            return 0;
        }

        public override List<int> GetIntArray()
        {
            return new List<int>();
        }

        /// <summary>
        /// The caller's lists and arrays are left exactly as passed in, including a null array.
        /// </summary>
        public override void FillIntArray(List<int> list)
        {
        }

        public override void FillIntArray(ref int[] list)
        {
        }

        public override List<string> GetStringArray()
        {
            return new List<string>();
        }

        public override void FillStringArray(List<string> list)
        {
        }

        public override void FillStringArray(ref string[] list)
        {
        }

        public override List<bool> GetBoolArray()
        {
            return new List<bool>();
        }

        public override void FillBoolArray(List<bool> list)
        {
        }

        public override void FillBoolArray(ref bool[] list)
        {
        }

        public override List<float> GetFloatArray()
        {
            return new List<float>();
        }

        public override void FillFloatArray(List<float> list)
        {
        }

        public override void FillFloatArray(ref float[] list)
        {
        }

        public override List<double> GetDoubleArray()
        {
            return new List<double>();
        }

        public override void FillDoubleArray(List<double> list)
        {
        }

        public override void FillDoubleArray(ref double[] list)
        {
        }

        public override Vector2 GetVector2()
        {
            return new Vector2(0, 0);
        }

        public override Vector2 GetVector2(Vector2 defVal)
        {
            return defVal;
        }

        public override Vector3 GetVector3()
        {
            return new Vector3(0, 0, 0);
        }

        public override Vector3 GetVector3(Vector3 defVal)
        {
            return defVal;
        }

        public override Vector4 GetVector4()
        {
            return new Vector4(0, 0, 0, 0);
        }

        public override Vector4 GetVector4(Vector4 defVal)
        {
            return defVal;
        }

        /// <summary>
        /// Returns identity, the same fallback JSONValueFull uses for a wrong-length array.
        /// </summary>
        public override Quaternion GetQuaternion()
        {
            return Quaternion.identity;
        }

        public override Quaternion GetQuaternion(Quaternion defVal)
        {
            return defVal;
        }

        /// <summary>
        /// Returns white, matching JSONValueFull's fallback for an array that is too short.
        /// </summary>
        public override Color GetColorRGB()
        {
            return Color.white;
        }

        public override Color GetColorRGBA()
        {
            return Color.white;
        }

        public override Color GetColorRGB(Color defVal)
        {
            return defVal;
        }

        public override Color GetColorRGBA(Color defVal)
        {
            return defVal;
        }

        public override AlbetiaJSONValue GetNode(string node)
        {
            // The shared instance is created lazily here. Both lookup overloads then return that
            // same instance.
            if (_NULL_LOOKUP == null)
            {
                _NULL_LOOKUP = new JSONValueNull(null);
            }

            // always return a NULL
            return _NULL_LOOKUP;
        }

        public override AlbetiaJSONValue GetNode(int index)
        {
            if (_NULL_LOOKUP == null)
            {
                _NULL_LOOKUP = new JSONValueNull(null);
            }

            return _NULL_LOOKUP;
        }

        public override AlbetiaJSONValue this[int index]
        {
            get
            {
                // always return NULL
                return GetNode(index);
            }
        }

        public override AlbetiaJSONValue this[string node]
        {
            get
            {
                // always return NULL
                return GetNode(node);
            }
        }

        /// <summary>
        /// This is the only way to tell a miss from a real value that happens to equal a fallback,
        /// such as 0 or "NULL".
        /// </summary>
        public override bool IsNullNode()
        {
            return true;
        }

        /// <summary>
        /// Returns an empty AlbetiaJSON, which itself wraps a null node.
        /// </summary>
        public override AlbetiaJSON NodeToJSON()
        {
            return new AlbetiaJSON();
        }
    }
}
