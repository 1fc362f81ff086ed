// Stand-in for SimpleJSON's JSONClass, the object node (wraps a Newtonsoft.Json JObject).
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	/// <summary>
	/// Read-only here: no Add or Remove, unlike SimpleJSON's JSONClass.
	/// </summary>
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly JObject obj;

		internal JSONClass(JObject obj) : base(obj)
		{
			this.obj = obj;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (JProperty property in obj.Properties())
			{
				yield return new KeyValuePair<string, JSONNode>(property.Name, Wrap(property.Value));
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
