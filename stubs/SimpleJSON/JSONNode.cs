// Stand-in for SimpleJSON's JSONNode (a thin wrapper over a Newtonsoft.Json JToken).
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON value. A missing child (or a JSON null) is a node that compares == null; its As* give
	/// defaults and indexing it gives further such nodes, as SimpleJSON's lazy creator does.
	/// </summary>
	public class JSONNode
	{
		internal static readonly JSONNode Missing = new JSONNode(null);

		private readonly JToken token;

		internal JSONNode(JToken token)
		{
			this.token = token;
		}

		internal static JSONNode Wrap(JToken token)
		{
			if (token == null)
			{
				return Missing;
			}

			if (token.Type == JTokenType.Array)
			{
				return new JSONArray((JArray)token);
			}

			if (token.Type == JTokenType.Object)
			{
				return new JSONClass((JObject)token);
			}

			return new JSONNode(token);
		}

		private bool IsNullLike
		{
			get { return token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined; }
		}

		public virtual JSONNode this[string aKey]
		{
			get
			{
				JObject obj = token as JObject;

				if (obj == null || aKey == null)
				{
					return Missing;
				}

				return Wrap(obj[aKey]);
			}
		}

		public virtual JSONNode this[int aIndex]
		{
			get
			{
				JContainer container = token as JContainer;

				if (container == null || aIndex < 0 || aIndex >= container.Count)
				{
					return Missing;
				}

				JArray array = container as JArray;

				if (array != null)
				{
					return Wrap(array[aIndex]);
				}

				// An object is indexed by the position of its property, as SimpleJSON's JSONClass does.
				int i = 0;

				foreach (JProperty property in ((JObject)container).Properties())
				{
					if (i++ == aIndex)
					{
						return Wrap(property.Value);
					}
				}

				return Missing;
			}
		}

		public int Count
		{
			get
			{
				JContainer container = token as JContainer;
				return container == null ? 0 : container.Count;
			}
		}

		/// <summary>The scalar as text ("" for objects, arrays, null and missing nodes).</summary>
		public string Value
		{
			get
			{
				JValue value = token as JValue;

				if (value == null || value.Value == null)
				{
					return string.Empty;
				}

				switch (value.Type)
				{
					case JTokenType.Boolean:
						return (bool)value.Value ? "true" : "false";
					case JTokenType.Float:
						if (value.Value is double)
						{
							return ((double)value.Value).ToString("R", CultureInfo.InvariantCulture);
						}
						return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
					default:
						return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
				}
			}
		}

		public double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
		}

		public int AsInt
		{
			get
			{
				int i;

				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					return i;
				}

				double d = AsDouble;

				if (double.IsNaN(d))
				{
					return 0;
				}

				return d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;
			}
		}

		public bool AsBool
		{
			get
			{
				string text = Value;
				bool b;

				if (bool.TryParse(text, out b))
				{
					return b;
				}

				double d;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0.0;
			}
		}

		/// <summary>This node as an array, or null when it is not an array.</summary>
		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		/// <summary>JSON text of the node ("" for a missing node), readable again by JSON.Parse.</summary>
		public override string ToString()
		{
			return token == null ? string.Empty : token.ToString(Formatting.None);
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
			JSONNode bNode = b as JSONNode;
			bool bNull = b == null || (!ReferenceEquals(bNode, null) && bNode.IsNullLike);

			if (aNull || bNull)
			{
				return aNull && bNull;
			}

			if (!ReferenceEquals(bNode, null))
			{
				return ReferenceEquals(a.token, bNode.token);
			}

			return false;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return IsNullLike ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(token);
		}
	}
}
