// Stand-in for SimpleBSONParser's BSONValue (a thin wrapper over a Newtonsoft.Json JToken).
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleBSONParser
{
	/// <summary>
	/// A decoded BSON value. Every instance is in fact a BSONObject (documents, arrays and scalars
	/// alike), so callers may cast any child to BSONObject. A missing entry has isNone set.
	/// </summary>
	public abstract class BSONValue
	{
		internal readonly JToken token;

		internal BSONValue(JToken token)
		{
			this.token = token;
		}

		public bool isNone
		{
			get { return token == null; }
		}

		public int int32Value
		{
			get
			{
				JValue value = token as JValue;

				if (value == null || value.Value == null)
				{
					return 0;
				}

				try
				{
					switch (value.Type)
					{
						case JTokenType.Integer:
						case JTokenType.Float:
						case JTokenType.Boolean:
							return Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
						case JTokenType.String:
							int i;
							return int.TryParse((string)value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
						default:
							return 0;
					}
				}
				catch (OverflowException)
				{
					return 0;
				}
			}
		}

		/// <summary>The value as a double; integers widen.</summary>
		public double doubleValue
		{
			get
			{
				JValue value = token as JValue;

				if (value == null || value.Value == null)
				{
					return 0.0;
				}

				switch (value.Type)
				{
					case JTokenType.Integer:
					case JTokenType.Float:
					case JTokenType.Boolean:
						return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
					case JTokenType.String:
						double d;
						return double.TryParse((string)value.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
					default:
						return 0.0;
				}
			}
		}

		/// <summary>The string; other scalars as invariant text; null for documents, arrays and missing entries.</summary>
		public string stringValue
		{
			get
			{
				JValue value = token as JValue;

				if (value == null || value.Value == null)
				{
					return null;
				}

				if (value.Type == JTokenType.Boolean)
				{
					return (bool)value.Value ? "true" : "false";
				}

				return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
			}
		}

		public bool boolValue
		{
			get
			{
				JValue value = token as JValue;

				if (value == null || value.Value == null)
				{
					return false;
				}

				switch (value.Type)
				{
					case JTokenType.Boolean:
						return (bool)value.Value;
					case JTokenType.Integer:
					case JTokenType.Float:
						return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture) != 0.0;
					case JTokenType.String:
						bool b;
						return bool.TryParse((string)value.Value, out b) && b;
					default:
						return false;
				}
			}
		}

		/// <summary>An array element (or a document's entry by position); isNone when out of range.</summary>
		public BSONValue this[int index]
		{
			get
			{
				JContainer container = token as JContainer;

				if (container == null || index < 0 || index >= container.Count)
				{
					return BSONObject.None;
				}

				JArray array = container as JArray;

				if (array != null)
				{
					return new BSONObject(array[index]);
				}

				int i = 0;

				foreach (JProperty property in ((JObject)container).Properties())
				{
					if (i++ == index)
					{
						return new BSONObject(property.Value);
					}
				}

				return BSONObject.None;
			}
		}

		/// <summary>JSON text of the value ("null" for a missing entry).</summary>
		public override string ToString()
		{
			return token == null ? "null" : token.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
