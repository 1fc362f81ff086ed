// Stand-in for SimpleBSONParser's BSONObject (document node; here every BSON value is one).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SimpleBSONParser
{
	public class BSONObject : BSONValue
	{
		internal static readonly BSONObject None = new BSONObject(null);

		private List<BSONValue> values;

		internal BSONObject(JToken token) : base(token)
		{
		}

		/// <summary>A child by key; a value with isNone set when the key is missing.</summary>
		public BSONValue this[string key]
		{
			get
			{
				JObject obj = token as JObject;

				if (obj == null || key == null)
				{
					return None;
				}

				JToken child = obj[key];
				return child == null ? None : new BSONObject(child);
			}
		}

		/// <summary>Entries of a document or elements of an array, in document order (empty for scalars).</summary>
		public ICollection<BSONValue> Values
		{
			get
			{
				if (values == null)
				{
					List<BSONValue> list = new List<BSONValue>();
					JObject obj = token as JObject;
					JArray array = token as JArray;

					if (obj != null)
					{
						foreach (JProperty property in obj.Properties())
						{
							list.Add(new BSONObject(property.Value));
						}
					}
					else if (array != null)
					{
						foreach (JToken child in array)
						{
							list.Add(new BSONObject(child));
						}
					}

					values = list;
				}

				return values.AsReadOnly();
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
	}
}
