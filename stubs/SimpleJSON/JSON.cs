// Stand-in for SimpleJSON's JSON entry point (JSON.Parse), over Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>
		/// Parses JSON text. Empty or malformed text gives a node that compares == null (never throws).
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrEmpty(aJSON))
			{
				return JSONNode.Missing;
			}

			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;

					if (!reader.Read())
					{
						return JSONNode.Missing;
					}

					JToken token = JToken.ReadFrom(reader);

					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment)
						{
							return JSONNode.Missing;
						}
					}

					return JSONNode.Wrap(token);
				}
			}
			catch (Exception)
			{
				return JSONNode.Missing;
			}
		}
	}
}
