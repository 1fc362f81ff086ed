// Stand-in for Unity's UnityEngine.WWW (engine stand-in; a real HTTP GET, only to this machine: any other host fails at once, as on a phone without a network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private const int MaxRedirects = 10;

		private readonly object m_Lock = new object();
		private volatile bool m_IsDone;
		private volatile float m_Progress;
		private string m_Error;
		private byte[] m_Bytes = new byte[0];
		private Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		private HttpWebRequest m_Request;
		private bool m_Disposed;

		// Each download blocks a pool thread while it waits, and Mono's HTTP stack needs pool threads
		// of its own to complete it; with the default minimum (one per core) a few downloads at once
		// wait for the pool to grow.
		static WWW()
		{
			int workers, ports;
			System.Threading.ThreadPool.GetMinThreads(out workers, out ports);
			System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 32), Math.Max(ports, 32));
		}

		/// <summary>Starts a GET of url in the background; poll isDone.</summary>
		public WWW(string url)
		{
			Uri uri;
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				Finish("<url> malformed");
				return;
			}
			if (uri.IsFile)
			{
				Task.Run(() => ReadFile(uri.LocalPath));
				return;
			}
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
			{
				Finish("Unsupported URL");
				return;
			}
			if (!LocalNetwork.IsLocalHost(uri.Host))
			{
				Finish("Cannot resolve destination host");
				return;
			}
			Task.Run(() => Fetch(uri));
		}

		public bool isDone { get { return m_IsDone; } }

		/// <summary>Download progress, 0 to 1.</summary>
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }

		/// <summary>Null on success (also while pending); otherwise a message, such as "404 Not Found".</summary>
		public string error
		{
			get
			{
				lock (m_Lock)
				{
					return m_Error;
				}
			}
		}

		/// <summary>The body; reading it before isDone throws, as in Unity.</summary>
		public byte[] bytes
		{
			get
			{
				CheckDone();
				lock (m_Lock)
				{
					return m_Bytes;
				}
			}
		}

		private void CheckDone()
		{
			if (!m_IsDone)
			{
				throw new UnityException("WWW is not ready downloading yet");
			}
		}

		/// <summary>The body as text (charset from Content-Type, else UTF-8), without a byte order mark; reading it before isDone throws.</summary>
		public string text
		{
			get
			{
				CheckDone();
				Encoding encoding = Encoding.UTF8;
				string contentType;
				if (responseHeaders.TryGetValue("CONTENT-TYPE", out contentType))
				{
					int at = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
					if (at >= 0)
					{
						try
						{
							encoding = Encoding.GetEncoding(contentType.Substring(at + 8).Trim(' ', '"', ';'));
						}
						catch (ArgumentException)
						{
						}
					}
				}
				string s = encoding.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		/// <summary>Response headers with upper-case names, plus STATUS (the status line), as Unity's.</summary>
		public Dictionary<string, string> responseHeaders
		{
			get
			{
				lock (m_Lock)
				{
					return new Dictionary<string, string>(m_Headers);
				}
			}
		}

		/// <summary>Form-URL-encodes s (UTF-8; a space becomes '+').</summary>
		public static string EscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		/// <summary>Stops a download still running; isDone then turns true with an error.</summary>
		public void Dispose()
		{
			HttpWebRequest request;
			lock (m_Lock)
			{
				m_Disposed = true;
				request = m_Request;
			}
			if (request != null && !m_IsDone)
			{
				request.Abort();
			}
		}

		private void ReadFile(string path)
		{
			try
			{
				byte[] data = File.ReadAllBytes(path);
				lock (m_Lock)
				{
					m_Bytes = data;
				}
				Finish(null);
			}
			catch (Exception)
			{
				Finish("Couldn't open file " + path);
			}
		}

		private void Fetch(Uri uri)
		{
			try
			{
				for (int redirect = 0; ; redirect++)
				{
					HttpWebRequest request = WebRequest.CreateHttp(uri);
					request.AllowAutoRedirect = false;
					request.KeepAlive = false;
					// Straight to this machine, never through a configured proxy.
					request.Proxy = null;
					request.UserAgent = "UnityPlayer/2017.4 (stand-in)";
					lock (m_Lock)
					{
						if (m_Disposed)
						{
							Finish("Request aborted");
							return;
						}
						m_Request = request;
					}
					HttpWebResponse response;
					try
					{
						response = (HttpWebResponse)request.GetResponse();
					}
					catch (WebException e)
					{
						response = e.Response as HttpWebResponse;
						if (response == null)
						{
							Finish(Describe(e));
							return;
						}
					}
					using (response)
					{
						int status = (int)response.StatusCode;
						string location = response.Headers["Location"];
						if (status >= 300 && status < 400 && !string.IsNullOrEmpty(location))
						{
							if (redirect >= MaxRedirects)
							{
								Finish("Too many redirects");
								return;
							}
							uri = new Uri(uri, location);
							if (!LocalNetwork.IsLocalHost(uri.Host))
							{
								Finish("Cannot resolve destination host");
								return;
							}
							continue;
						}
						Dictionary<string, string> headers = new Dictionary<string, string>();
						foreach (string key in response.Headers.AllKeys)
						{
							headers[key.ToUpperInvariant()] = response.Headers[key];
						}
						string reason = string.IsNullOrEmpty(response.StatusDescription) ? response.StatusCode.ToString() : response.StatusDescription;
						headers["STATUS"] = "HTTP/" + response.ProtocolVersion.ToString(2) + " " + status + " " + reason;
						byte[] body = ReadBody(response);
						lock (m_Lock)
						{
							m_Headers = headers;
							m_Bytes = body;
						}
						Finish(status >= 200 && status < 300 ? null : status + " " + reason);
						return;
					}
				}
			}
			catch (Exception e)
			{
				Finish(e is WebException ? Describe((WebException)e) : e.Message);
			}
		}

		private byte[] ReadBody(HttpWebResponse response)
		{
			long length = response.ContentLength;
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream memory = new MemoryStream())
			{
				byte[] buffer = new byte[16384];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					memory.Write(buffer, 0, read);
					if (length > 0)
					{
						m_Progress = Math.Min(0.99f, (float)memory.Length / length);
					}
				}
				return memory.ToArray();
			}
		}

		private static string Describe(WebException e)
		{
			switch (e.Status)
			{
				case WebExceptionStatus.ConnectFailure: return "Cannot connect to destination host";
				case WebExceptionStatus.NameResolutionFailure: return "Cannot resolve destination host";
				case WebExceptionStatus.Timeout: return "Request timeout";
				case WebExceptionStatus.RequestCanceled: return "Request aborted";
				default: return e.Message;
			}
		}

		private void Finish(string error)
		{
			lock (m_Lock)
			{
				m_Error = error;
				m_Request = null;
			}
			m_Progress = 1f;
			m_IsDone = true;
		}
	}

	// Which hosts count as this machine: the stand-ins reach nothing else.
	internal static class LocalNetwork
	{
		internal static bool IsLocalHost(string host)
		{
			if (string.IsNullOrEmpty(host))
			{
				return false;
			}
			host = host.Trim('[', ']').TrimEnd('.');
			if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			IPAddress address;
			return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
		}
	}
}
