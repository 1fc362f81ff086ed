/*
 * Presents a parsed BSON tree through the AlbetiaJSONValue interface, so callers read ints,
 * strings, arrays, Unity vectors, quaternions and colors without touching the BSON types.
 * BSONValueFull reads typed values straight from the BSONObject it wraps, and BSONValueNull stands
 * in for any missing node by returning fixed defaults or the caller's default. Navigation goes
 * through GetNode and the two indexers. A full node caches one child wrapper per key or index and
 * turns a missing child into a BSONValueNull, so a chain of lookups down a missing path keeps
 * yielding null nodes. Every vector and color reader takes the elements' doubleValue and narrows
 * it to float.
 */
using System.Collections.Generic;
using SimpleBSONParser;
using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// Wraps a present BSON node. The getters that take defVal ignore it and read the node, so a
    /// default only takes effect through BSONValueNull or through the size checks in the vector and
    /// color readers.
    /// </summary>
    public class BSONValueFull : AlbetiaJSONValue
    {
        /// <summary>
        /// Caches child wrappers by key, including the BSONValueNull made for a missing key.
        /// Entries are never removed, so each later lookup of the same key returns the wrapper
        /// created the first time.
        /// </summary>
        private Dictionary<string, AlbetiaJSONValue> stringLookupTable = new Dictionary<string, AlbetiaJSONValue>();
        /// <summary>
        /// Caches child wrappers by position, following the same rules as the string-keyed table.
        /// </summary>
        private Dictionary<int, AlbetiaJSONValue> indexLookupTable = new Dictionary<int, AlbetiaJSONValue>();

        /// <summary>
        /// Hands the node to the base class, which the accessors below read as _BNODE. Both lookup
        /// tables start empty.
        /// </summary>
        public BSONValueFull(BSONObject node) : base(node)
        {

        }

        public override int GetInt()
        {
            return _BNODE.int32Value;
        }

        /// <summary>
        /// defVal is never returned here; the result is always _BNODE.int32Value. The string, bool,
        /// float and double overloads below follow the same pattern.
        /// </summary>
        public override int GetInt(int defVal)
        {
            return _BNODE.int32Value;
        }

        public override string GetString()
        {
            return _BNODE.stringValue;
        }

        public override string GetString(string defVal)
        {
            return _BNODE.stringValue;
        }

        public override bool GetBool()
        {
            return _BNODE.boolValue;
        }

        public override bool GetBool(bool defVal)
        {
            return _BNODE.boolValue;
        }

        public override float GetFloat()
        {
            // Narrows the stored double to float, so values beyond float precision are rounded;
            // for example 0.1 becomes about 0.100000001.
            return (float) _BNODE.doubleValue;
        }

        public override float GetFloat(float defVal)
        {
            return (float) _BNODE.doubleValue;
        }

        public override double GetDouble()
        {
            return _BNODE.doubleValue;
        }

        public override double GetDouble(double defVal)
        {
            return _BNODE.doubleValue;
        }

        /// <summary>
        /// Delegates to the wrapped node's own Count rather than counting Values.
        /// </summary>
        public override int Count()
        {
            return _BNODE.Count;
        }

        /// <summary>
        /// Builds a new list holding each element's int32Value in the order _BNODE.Values
        /// enumerates them. If Values is null, the list comes back empty.
        /// </summary>
        public override List<int> GetIntArray()
        {
            List<int> _OUT = new List<int>();
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    _OUT.Add(node.int32Value);
                }
            }

            return _OUT;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first, so calling it twice with the
        /// same list doubles the entries.
        /// </summary>
        public override void FillIntArray(List<int> list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    list.Add(node.int32Value);
                }
            }
        }

        /// <summary>
        /// Replaces the caller's array reference with a new array instead of filling the old one.
        /// If Values is null, the caller's array is left exactly as it was.
        /// </summary>
        public override void FillIntArray(ref int[] list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                int _SIZE = _NODES.Count;
                // Sized from Values.Count, so the loop below writes every slot once, in
                // enumeration order.
                list = new int[_SIZE];

                int i = 0;
                foreach (BSONValue node in _NODES)
                {
                    list[i] = node.int32Value;
                    ++i;
                }
            }
        }

        /// <summary>
        /// Each element's stringValue is taken as it stands, with no conversion.
        /// </summary>
        public override List<string> GetStringArray()
        {
            List<string> _OUT = new List<string>();
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    _OUT.Add(node.stringValue);
                }
            }
            return _OUT;
        }

        public override void FillStringArray(List<string> list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    list.Add(node.stringValue);
                }
            }
        }

        /// <summary>
        /// Works the same way as the int version: a new array replaces the caller's, and a null
        /// Values leaves it untouched.
        /// </summary>
        public override void FillStringArray(ref string[] list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                int _SIZE = _NODES.Count;
                list = new string[_SIZE];

                int i = 0;
                foreach (BSONValue node in _NODES)
                {
                    list[i] = node.stringValue;
                    ++i;
                }
            }
        }

        /// <summary>
        /// Reads boolValue from each element; an empty list is returned when Values is null.
        /// </summary>
        public override List<bool> GetBoolArray()
        {
            List<bool> _OUT = new List<bool>();
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    _OUT.Add(node.boolValue);
                }
            }

            return _OUT;
        }

        public override void FillBoolArray(List<bool> list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    list.Add(node.boolValue);
                }
            }
        }

        public override void FillBoolArray(ref bool[] list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                int _SIZE = _NODES.Count;
                list = new bool[_SIZE];

                int i = 0;
                foreach (BSONValue node in _NODES)
                {
                    list[i] = node.boolValue;
                    ++i;
                }
            }
        }

        /// <summary>
        /// Each element is read through doubleValue and narrowed to float.
        /// </summary>
        public override List<float> GetFloatArray()
        {
            List<float> _OUT = new List<float>();
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    _OUT.Add((float) node.doubleValue);
                }
            }
            
            return _OUT;
        }

        public override void FillFloatArray(List<float> list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    list.Add((float) node.doubleValue);
                }
            }
        }

        /// <summary>
        /// Allocates a new float array of Values.Count slots and narrows each doubleValue into it.
        /// </summary>
        public override void FillFloatArray(ref float[] list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                int _SIZE = _NODES.Count;
                list = new float[_SIZE];

                int i = 0;
                foreach (BSONValue node in _NODES)
                {
                    list[i] = (float) node.doubleValue;
                    ++i;
                }
            }
        }

        /// <summary>
        /// Keeps full double precision, unlike the float readers.
        /// </summary>
        public override List<double> GetDoubleArray()
        {
            List<double> _OUT = new List<double>();
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    _OUT.Add(node.doubleValue);
                }
            }
            
            return _OUT;
        }

        public override void FillDoubleArray(List<double> list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                foreach (BSONValue node in _NODES)
                {
                    list.Add(node.doubleValue);
                }
            }
        }

        public override void FillDoubleArray(ref double[] list)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;

            if (_NODES != null)
            {
                int _SIZE = _NODES.Count;
                list = new double[_SIZE];

                int i = 0;
                foreach (BSONValue node in _NODES)
                {
                    list[i] = node.doubleValue;
                    ++i;
                }
            }
        }

        /// <summary>
        /// Requires exactly two elements, read as x then y. For example, [1.5, -2] gives (1.5, -2),
        /// while [1, 2, 3] gives Vector2.zero.
        /// </summary>
        public override Vector2 GetVector2()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 2)
                return Vector2.zero;

            var enumerator = _NODES.GetEnumerator();
            Vector2 _VALUE = new Vector2();

            // MoveNext must run before each Current read; the size check above guarantees two
            // successful moves.
            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// defVal is returned only when the element count is not 2; otherwise the stored values
        /// win.
        /// </summary>
        public override Vector2 GetVector2(Vector2 defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 2)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Vector2 _VALUE = new Vector2();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Requires exactly three elements, mapped in order to x, y and z. Any other count yields
        /// Vector3.zero.
        /// </summary>
        public override Vector3 GetVector3()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 3)
                return Vector3.zero;

            var enumerator = _NODES.GetEnumerator();
            Vector3 _VALUE = new Vector3();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Falls back to defVal on any count other than 3.
        /// </summary>
        public override Vector3 GetVector3(Vector3 defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 3)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Vector3 _VALUE = new Vector3();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Requires exactly four elements, mapped in order to x, y, z and w. Any other count yields
        /// Vector4.zero.
        /// </summary>
        public override Vector4 GetVector4()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return Vector4.zero;

            var enumerator = _NODES.GetEnumerator();
            Vector4 _VALUE = new Vector4();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.w = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        public override Vector4 GetVector4(Vector4 defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Vector4 _VALUE = new Vector4();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.w = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Reads the four elements as x, y, z, w in that order and does not normalize them. For
        /// example, [0, 0, 0, 1] gives the identity rotation. Any count other than 4 also yields
        /// Quaternion.identity.
        /// </summary>
        public override Quaternion GetQuaternion()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return Quaternion.identity;

            var enumerator = _NODES.GetEnumerator();
            Quaternion _VALUE = new Quaternion();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.w = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Returns defVal instead of identity when the count is not 4.
        /// </summary>
        public override Quaternion GetQuaternion(Quaternion defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Quaternion _VALUE = new Quaternion();

            enumerator.MoveNext();
            _VALUE.x = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.y = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.z = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.w = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Accepts three or more elements but reads only the first three. For example, [0.2, 0.4,
        /// 0.6, 0.8] gives (0.2, 0.4, 0.6, 1), and two elements give Color.white.
        /// </summary>
        public override Color GetColorRGB()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size < 3)
                return Color.white;

            var enumerator = _NODES.GetEnumerator();
            Color _VALUE = new Color();

            // supports RGB and RGBA value types
            enumerator.MoveNext();
            _VALUE.r = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.g = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.b = (float) enumerator.Current.doubleValue;

            // Alpha is fixed at 1 even when a fourth element is present.
            _VALUE.a = 1.0f;

            return _VALUE;
        }

        /// <summary>
        /// Requires exactly four elements. A three-element array returns Color.white, not an opaque
        /// version of the stored color.
        /// </summary>
        public override Color GetColorRGBA()
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return Color.white;

            var enumerator = _NODES.GetEnumerator();
            Color _VALUE = new Color();

            enumerator.MoveNext();
            _VALUE.r = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.g = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.b = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.a = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Same reading as GetColorRGB(), except that fewer than three elements return defVal.
        /// </summary>
        public override Color GetColorRGB(Color defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size < 3)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Color _VALUE = new Color();

            // supports RGB and RGBA value types
            enumerator.MoveNext();
            _VALUE.r = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.g = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.b = (float) enumerator.Current.doubleValue;

            _VALUE.a = 1.0f;

            return _VALUE;
        }

        /// <summary>
        /// Returns defVal when the count is not exactly 4; otherwise every channel, alpha included,
        /// comes from the data.
        /// </summary>
        public override Color GetColorRGBA(Color defVal)
        {
            ICollection<BSONValue> _NODES = _BNODE.Values;
            int size = _NODES.Count;

            if (size != 4)
                return defVal;

            var enumerator = _NODES.GetEnumerator();
            Color _VALUE = new Color();

            enumerator.MoveNext();
            _VALUE.r = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.g = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.b = (float) enumerator.Current.doubleValue;

            enumerator.MoveNext();
            _VALUE.a = (float) enumerator.Current.doubleValue;

            return _VALUE;
        }

        /// <summary>
        /// Checks the cache first, so repeated lookups of one key return the same wrapper instance.
        /// On a miss it asks _BNODE, wraps the child as either a null node or a full node, stores
        /// the wrapper, and returns it.
        /// </summary>
        public override AlbetiaJSONValue GetNode(string node)
        {
            if (stringLookupTable.ContainsKey(node))
            {
                return stringLookupTable[node];
            }

            // A missing child is cached as its own BSONValueNull, so later lookups of that key
            // skip the presence check.
            if (_BNODE[node].isNone)
            {
                AlbetiaJSONValue TMP_VAL = new BSONValueNull(null);
                stringLookupTable.Add(node, TMP_VAL);
                return TMP_VAL;
            }

            // The child must be a BSONObject; the explicit cast throws InvalidCastException for
            // any other BSONValue type.
            AlbetiaJSONValue VALUE = new BSONValueFull((BSONObject) _BNODE[node]);
            stringLookupTable.Add(node, VALUE);

            return VALUE;
        }

        /// <summary>
        /// Same cache-then-wrap flow as the string overload, keyed by position in indexLookupTable.
        /// </summary>
        public override AlbetiaJSONValue GetNode(int index)
        {
            if (indexLookupTable.ContainsKey(index))
            {
                return indexLookupTable[index];
            }

            // The presence check reads the same _BNODE entry that is read below.
            if (_BNODE[index].isNone)
            {
                AlbetiaJSONValue TMP_VAL = new BSONValueNull(null);
                indexLookupTable.Add(index, TMP_VAL);
                return TMP_VAL;
            }

            // Like the string overload, this cast requires the element to be a BSONObject.
            AlbetiaJSONValue VALUE = new BSONValueFull((BSONObject) _BNODE[index]);
            indexLookupTable.Add(index, VALUE);

            return VALUE;
        }

        /// <summary>
        /// Both indexers route through GetNode, so node[...] lookups share the same caches.
        /// </summary>
        public override AlbetiaJSONValue this[int index] => GetNode(index);

        public override AlbetiaJSONValue this[string node] => GetNode(node);

        /// <summary>
        /// Lets callers tell a present node from a missing one without type checks.
        /// </summary>
        public override bool IsNullNode()
        {
            return false;
        }

        public override AlbetiaJSON NodeToJSON()
        {
            // Serializes the wrapped node through its ToString and parses the result into a new
            // AlbetiaJSON.
            return new AlbetiaJSON(_BNODE.ToString());
        }
    }

    /// <summary>
    /// Stands in for an absent node. Getters without a default return fixed values (zero, false,
    /// "NULL", Color.white or Quaternion.identity), and each overload that takes defVal returns it
    /// unchanged.
    /// </summary>
    public class BSONValueNull : AlbetiaJSONValue
    {
        /// <summary>
        /// Shared by every BSONValueNull and created on first child lookup, so navigating below a
        /// missing node allocates at most one extra instance.
        /// </summary>
        private static AlbetiaJSONValue _NULL_LOOKUP;

        /// <summary>
        /// No BSON node exists for a missing value, so every instance is built with null.
        /// </summary>
        public BSONValueNull(BSONObject node) : base(node)
        {
        }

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
            // Returns the literal text "NULL", not a null reference; callers that need to detect
            // absence should use IsNullNode or the defVal overload.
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
            return 0.0;
        }

        public override double GetDouble(double defVal)
        {
            return defVal;
        }

        public override int Count()
        {
            return 0;
        }

        /// <summary>
        /// Each array getter returns a fresh empty list, so callers may modify it.
        /// </summary>
        public override List<int> GetIntArray()
        {
            return new List<int>();
        }

        /// <summary>
        /// Leaves the caller's list unchanged; nothing is appended.
        /// </summary>
        public override void FillIntArray(List<int> list)
        {
        }

        /// <summary>
        /// Leaves the caller's array reference as passed in, which may still be null.
        /// </summary>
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

        /// <summary>
        /// Returns the zero vector, matching what BSONValueFull returns on a size mismatch.
        /// </summary>
        public override Vector2 GetVector2()
        {
            return Vector2.zero;
        }

        public override Vector2 GetVector2(Vector2 defVal)
        {
            return defVal;
        }

        public override Vector3 GetVector3()
        {
            return Vector3.zero;
        }

        public override Vector3 GetVector3(Vector3 defVal)
        {
            return defVal;
        }

        public override Vector4 GetVector4()
        {
            return Vector4.zero;
        }

        public override Vector4 GetVector4(Vector4 defVal)
        {
            return defVal;
        }

        public override Quaternion GetQuaternion()
        {
            // Returns identity rather than an all-zero quaternion, matching the full node's
            // fallback.
            return Quaternion.identity;
        }

        public override Quaternion GetQuaternion(Quaternion defVal)
        {
            return defVal;
        }

        public override Color GetColorRGB()
        {
            // Matches the white fallback that BSONValueFull uses for too few elements.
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

        /// <summary>
        /// Every key yields the same shared null node, so chains such as a[x][y] stay null all the
        /// way down.
        /// </summary>
        public override AlbetiaJSONValue GetNode(string node)
        {
            if (_NULL_LOOKUP == null)
            {
                _NULL_LOOKUP = new BSONValueNull(null);
            }

            return _NULL_LOOKUP;
        }

        /// <summary>
        /// Shares the instance with the string overload through the static field.
        /// </summary>
        public override AlbetiaJSONValue GetNode(int index)
        {
            if (_NULL_LOOKUP == null)
            {
                _NULL_LOOKUP = new BSONValueNull(null);
            }

            return _NULL_LOOKUP;
        }

        public override AlbetiaJSONValue this[int index] => GetNode(index);

        public override AlbetiaJSONValue this[string node] => GetNode(node);

        /// <summary>
        /// True for every instance, which is how callers detect a missing path after chained
        /// lookups.
        /// </summary>
        public override bool IsNullNode()
        {
            return true;
        }

        public override AlbetiaJSON NodeToJSON()
        {
            // Produces an AlbetiaJSON through its parameterless constructor, since there is no
            // node to serialize.
            return new AlbetiaJSON();
        }
    }
}
