// Stand-in for SimpleJSON's JSONArray (wraps a Newtonsoft.Json JArray).
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	/// <summary>
	/// Read-only: no Add or setters, unlike SimpleJSON's JSONArray.
	/// </summary>
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly JArray array;

		internal JSONArray(JArray array) : base(array)
		{
			this.array = array;
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			foreach (JToken child in array)
			{
				yield return Wrap(child);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
