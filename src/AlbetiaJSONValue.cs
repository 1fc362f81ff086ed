/*
 * Declares the read interface that every wrapped value shares: typed getters, array getters and
 * fillers, Unity vector, quaternion and color readers, and child lookup by key or index. Each
 * scalar and struct reader has a plain form and a defVal form; in JSONValueNull the plain form
 * gives a fixed fallback and the defVal form returns its argument. Lookups return further
 * AlbetiaJSONValue instances, so calls chain down a tree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    public abstract class AlbetiaJSONValue
    {
        /// <summary>
        /// Set by the JSON constructor. The BSON constructor leaves it null.
        /// </summary>
        protected SimpleJSON.JSONNode _NODE;
        /// <summary>
        /// Set by the BSON constructor. The JSON constructor leaves it null, so a subclass reads
        /// only the field its own constructor filled.
        /// </summary>
        protected SimpleBSONParser.BSONObject _BNODE;

        public AlbetiaJSONValue(SimpleJSON.JSONNode node)
        {
            _NODE = node;
        }

        public AlbetiaJSONValue(SimpleBSONParser.BSONObject node)
        {
            _BNODE = node;
        }

        public abstract int GetInt();
        public abstract int GetInt(int defVal);
        public abstract string GetString();
        public abstract string GetString(string defVal);
        public abstract bool GetBool();
        public abstract bool GetBool(bool defVal);
        public abstract float GetFloat();
        public abstract float GetFloat(float defVal);
        public abstract double GetDouble();
        public abstract double GetDouble(double defVal);
        public abstract int Count();
        public abstract List<int> GetIntArray();
        /// <summary>
        /// List fillers append to the given list. Array fillers take ref so an implementation can
        /// replace the caller's array with a new one sized to the data, as JSONValueFull does.
        /// </summary>
        public abstract void FillIntArray(List<int> list);
        public abstract void FillIntArray(ref int[] list);
        public abstract List<string> GetStringArray();
        public abstract void FillStringArray(List<string> list);
        public abstract void FillStringArray(ref string[] list);
        public abstract List<bool> GetBoolArray();
        public abstract void FillBoolArray(List<bool> list);
        public abstract void FillBoolArray(ref bool[] list);
        public abstract List<float> GetFloatArray();
        public abstract void FillFloatArray(List<float> list);
        public abstract void FillFloatArray(ref float[] list);
        public abstract List<double> GetDoubleArray();
        public abstract void FillDoubleArray(List<double> list);
        public abstract void FillDoubleArray(ref double[] list);
        public abstract Vector2 GetVector2();
        public abstract Vector2 GetVector2(Vector2 defVal);
        public abstract Vector3 GetVector3();
        public abstract Vector3 GetVector3(Vector3 defVal);
        public abstract Vector4 GetVector4();
        public abstract Vector4 GetVector4(Vector4 defVal);
        public abstract Quaternion GetQuaternion();
        public abstract Quaternion GetQuaternion(Quaternion defVal);
        public abstract Color GetColorRGB();
        public abstract Color GetColorRGBA();
        public abstract Color GetColorRGB(Color defVal);
        public abstract Color GetColorRGBA(Color defVal);
        public abstract AlbetiaJSONValue GetNode(string node);
        public abstract AlbetiaJSONValue this[string node] { get; }
        public abstract AlbetiaJSONValue GetNode(int index);
        public abstract AlbetiaJSONValue this[int index] { get; }
        /// <summary>
        /// True for the null-value wrappers. It lets callers tell a missing value from a real one
        /// whose getters return the same fallbacks.
        /// </summary>
        public abstract bool IsNullNode();
        public abstract AlbetiaJSON NodeToJSON();
    }
}
