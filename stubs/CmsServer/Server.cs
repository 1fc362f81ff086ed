// Stand-in for the Albetia CMS web API: serves a content folder over HTTP on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CmsServer
{
	/// <summary>
	/// GET /api/&lt;Type&gt;/&lt;id&gt; answers content/api/&lt;Type&gt;/&lt;id&gt;.json, GET /api/&lt;Type&gt; answers
	/// content/api/&lt;Type&gt;.json, any other path the file at that path under the content root.
	/// Every answer carries "cms-api-version: 2.0"; a missing file answers 404 {"code":404}.
	/// </summary>
	public class Server : IDisposable
	{
		public const string ApiVersion = "2.0";

		private static readonly byte[] NotFoundBody = Encoding.UTF8.GetBytes("{\"code\":404}");

		private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".json", "application/json; charset=utf-8" },
			{ ".g3dj", "application/json; charset=utf-8" },
			{ ".png", "image/png" },
			{ ".jpg", "image/jpeg" },
			{ ".jpeg", "image/jpeg" },
			{ ".mp4", "video/mp4" },
			{ ".wav", "audio/wav" },
			{ ".html", "text/html; charset=utf-8" },
			{ ".htm", "text/html; charset=utf-8" },
		};

		private readonly string root;
		private readonly int requestedPort;
		private readonly object gate = new object();
		private HttpListener listener;
		private Thread acceptThread;

		public Server(string contentRoot, int port = 0)
		{
			if (string.IsNullOrEmpty(contentRoot))
			{
				throw new ArgumentException("A content folder is required.", "contentRoot");
			}

			root = Path.GetFullPath(contentRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			requestedPort = port;
		}

		public int Port { get; private set; }

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		public void Start()
		{
			lock (gate)
			{
				if (listener != null)
				{
					return;
				}

				// Port 0: take a free loopback port (retried, since another process may grab it first).
				for (int attempt = 0; ; ++attempt)
				{
					int port = requestedPort != 0 ? requestedPort : FreePort();
					HttpListener candidate = new HttpListener();
					candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");

					try
					{
						candidate.Start();
						listener = candidate;
						Port = port;
						break;
					}
					catch (Exception)
					{
						candidate.Close();

						if (requestedPort != 0 || attempt >= 4)
						{
							throw;
						}
					}
				}

				HttpListener active = listener;
				acceptThread = new Thread(() => AcceptLoop(active));
				acceptThread.IsBackground = true;
				acceptThread.Name = "CmsServer";
				acceptThread.Start();
			}
		}

		public void Stop()
		{
			HttpListener active;
			Thread thread;

			lock (gate)
			{
				active = listener;
				thread = acceptThread;
				listener = null;
				acceptThread = null;
			}

			if (active == null)
			{
				return;
			}

			try
			{
				active.Stop();
				active.Close();
			}
			catch (Exception)
			{
			}

			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join(2000);
			}
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>The file a request path maps to, or null (missing, or outside the content root).</summary>
		public string Resolve(string rawPath)
		{
			string path = rawPath ?? "/";
			int query = path.IndexOfAny(new[] { '?', '#' });

			if (query >= 0)
			{
				path = path.Substring(0, query);
			}

			List<string> segments = new List<string>();

			foreach (string raw in path.Split('/'))
			{
				if (raw.Length == 0)
				{
					continue;
				}

				string segment = Uri.UnescapeDataString(raw);

				if (segment == "." || segment == ".." || segment.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0 || segment.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				{
					return null;
				}

				segments.Add(segment);
			}

			if (segments.Count == 0)
			{
				return null;
			}

			string relative = string.Join(Path.DirectorySeparatorChar.ToString(), segments);
			List<string> candidates = new List<string>();

			if (segments.Count >= 2 && segments[0] == "api")
			{
				candidates.Add(relative + ".json");
			}

			candidates.Add(relative);

			foreach (string candidate in candidates)
			{
				string full = Path.GetFullPath(Path.Combine(root, candidate));

				if (full.StartsWith(root, StringComparison.Ordinal) && File.Exists(full))
				{
					return full;
				}
			}

			return null;
		}

		public static string ContentTypeFor(string file)
		{
			string type;
			return ContentTypes.TryGetValue(Path.GetExtension(file) ?? string.Empty, out type) ? type : "application/octet-stream";
		}

		private void AcceptLoop(HttpListener active)
		{
			while (active.IsListening)
			{
				HttpListenerContext context;

				try
				{
					context = active.GetContext();
				}
				catch (Exception)
				{
					break;
				}

				ThreadPool.QueueUserWorkItem(state => Handle((HttpListenerContext)state), context);
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerResponse answer = context.Response;

			try
			{
				string file = Resolve(context.Request.RawUrl);
				byte[] body;

				answer.Headers["cms-api-version"] = ApiVersion;

				if (file == null)
				{
					answer.StatusCode = 404;
					answer.ContentType = "application/json; charset=utf-8";
					body = NotFoundBody;
				}
				else
				{
					body = File.ReadAllBytes(file);
					answer.StatusCode = 200;
					answer.ContentType = ContentTypeFor(file);
				}

				answer.ContentLength64 = body.Length;

				if (context.Request.HttpMethod != "HEAD")
				{
					answer.OutputStream.Write(body, 0, body.Length);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("CmsServer: " + context.Request.RawUrl + ": " + e.Message);

				try
				{
					answer.StatusCode = 500;
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					answer.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();

			try
			{
				return ((IPEndPoint)probe.LocalEndpoint).Port;
			}
			finally
			{
				probe.Stop();
			}
		}
	}
}
