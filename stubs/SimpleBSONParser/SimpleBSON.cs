// Stand-in for SimpleBSONParser's SimpleBSON loader, over Newtonsoft.Json.Bson's BsonDataReader.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

namespace SimpleBSONParser
{
	public static class SimpleBSON
	{
		/// <summary>
		/// Decodes one BSON document. Null, truncated or malformed data gives null (never throws).
		/// </summary>
		public static BSONObject Load(byte[] buf)
		{
			// A document is at least 5 bytes and starts with its own length.
			if (buf == null || buf.Length < 5)
			{
				return null;
			}

			int length = BitConverter.ToInt32(buf, 0);

			if (!BitConverter.IsLittleEndian)
			{
				length = (int)((uint)buf[0] | (uint)buf[1] << 8 | (uint)buf[2] << 16 | (uint)buf[3] << 24);
			}

			if (length < 5 || length > buf.Length || buf[length - 1] != 0)
			{
				return null;
			}

			try
			{
				using (BsonDataReader reader = new BsonDataReader(new MemoryStream(buf, 0, length, false)))
				{
					reader.DateTimeKindHandling = DateTimeKind.Utc;
					JObject root = JObject.Load(reader);
					return new BSONObject(root);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
