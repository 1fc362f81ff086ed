// Stand-in for BestHTTP's HTTPResponse (status, headers with lower-case keys, body).
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		private readonly Dictionary<string, List<string>> headers;
		private readonly byte[] data;

		/// <summary>An empty response (status 0, no body, no headers), as callers build for failures.</summary>
		public HTTPResponse() : this(0, null, null)
		{
		}

		internal HTTPResponse(int statusCode, byte[] data, Dictionary<string, List<string>> headers)
		{
			StatusCode = statusCode;
			this.data = data;
			this.headers = headers ?? new Dictionary<string, List<string>>();
		}

		public int StatusCode { get; private set; }

		public bool IsSuccess
		{
			get { return StatusCode >= 200 && StatusCode < 300; }
		}

		public byte[] Data
		{
			get { return data; }
		}

		/// <summary>The body as UTF-8 text; "" when there is no body.</summary>
		public string DataAsText
		{
			get
			{
				if (data == null || data.Length == 0)
				{
					return string.Empty;
				}

				return Encoding.UTF8.GetString(data);
			}
		}

		/// <summary>The body decoded as a PNG/JPEG texture; null when there is no body. Main thread only.</summary>
		public UnityEngine.Texture2D DataAsTexture2D
		{
			get
			{
				if (data == null || data.Length == 0)
				{
					return null;
				}

				UnityEngine.Texture2D texture = new UnityEngine.Texture2D(0, 0);
				texture.LoadImage(data);
				return texture;
			}
		}

		/// <summary>Response headers, keyed by lower-case name.</summary>
		public Dictionary<string, List<string>> Headers
		{
			get { return headers; }
		}
	}
}
