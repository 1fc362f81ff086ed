// Stand-in for BestHTTP's HTTPRequest, over System.Net.Http.HttpClient; loopback hosts only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	/// <summary>
	/// One HTTP request. Send() runs it on a worker task; OnProgress and the finished callback are
	/// posted to the main thread (UnityEngine.StandIn.Engine.Post). A host that is not this machine
	/// fails at once with State Error.
	/// </summary>
	public class HTTPRequest
	{
		private const int ChunkSize = 16 * 1024;

		private static readonly HttpClient client;

		private readonly object gate = new object();
		private readonly OnRequestFinishedDelegate callback;
		private CancellationTokenSource cancel;
		private bool done;
		private int generation;
		private volatile HTTPRequestStates state;

		static HTTPRequest()
		{
			if (ServicePointManager.DefaultConnectionLimit < 16)
			{
				ServicePointManager.DefaultConnectionLimit = 16;
			}

			HttpClientHandler handler = new HttpClientHandler();
			handler.UseProxy = false;
			handler.AllowAutoRedirect = false;
			client = new HttpClient(handler);
			client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
			// no kept-alive connections: a test's server on a reused port must not get a stale one
			client.DefaultRequestHeaders.ConnectionClose = true;
		}

		/// <summary>
		/// methodType is not kept: Run always sends GET, whereas BestHTTP sends the method it is
		/// given.
		/// </summary>
		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			this.callback = callback;
			Timeout = TimeSpan.FromSeconds(60);
			ConnectTimeout = TimeSpan.FromSeconds(20);
			state = HTTPRequestStates.Initial;
		}

		public Uri Uri { get; private set; }

		public HTTPRequestStates State
		{
			get { return state; }
		}

		/// <summary>The whole request, connection and body included (default 60 s).</summary>
		public TimeSpan Timeout { get; set; }

		/// <summary>Time allowed to open the TCP connection (default 20 s).</summary>
		public TimeSpan ConnectTimeout { get; set; }

		public OnDownloadProgressDelegate OnProgress { get; set; }

		public HTTPRequest Send()
		{
			lock (gate)
			{
				if (state != HTTPRequestStates.Initial)
				{
					return this;
				}

				state = HTTPRequestStates.Queued;
				generation = UnityEngine.StandIn.Engine.Generation;
				cancel = new CancellationTokenSource();
			}

			if (!IsThisMachine(Uri))
			{
				Finish(HTTPRequestStates.Error, null);
				return this;
			}

			CancellationToken token = cancel.Token;
			Task.Run(() => Run(token));
			return this;
		}

		private async Task Run(CancellationToken token)
		{
			bool connecting = true;

			try
			{
				lock (gate)
				{
					if (done)
					{
						return;
					}

					state = HTTPRequestStates.Processing;
				}

				cancel.CancelAfter(Timeout);
				await Task.Run(() => Connect(Uri, ConnectTimeout, token)).ConfigureAwait(false);
				connecting = false;

				using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, Uri))
				{
					using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
					using (token.Register(answer.Dispose))
					{
						Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
						AddHeaders(headers, answer.Headers);
						AddHeaders(headers, answer.Content.Headers);

						long length = answer.Content.Headers.ContentLength ?? -1;
						MemoryStream body = new MemoryStream();

						using (Stream stream = await answer.Content.ReadAsStreamAsync().ConfigureAwait(false))
						{
							byte[] buffer = new byte[ChunkSize];
							int read;

							while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
							{
								body.Write(buffer, 0, read);
								PostProgress(body.Length, length);
							}
						}

						token.ThrowIfCancellationRequested();
						HTTPResponse result = new HTTPResponse((int)answer.StatusCode, body.ToArray(), headers);
						Finish(HTTPRequestStates.Finished, result);
					}
				}
			}
			catch (Exception e)
			{
				if (e is TimeoutException)
				{
					Finish(HTTPRequestStates.ConnectionTimedOut, null);
				}
				else if (token.IsCancellationRequested)
				{
					Finish(connecting ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.TimedOut, null);
				}
				else
				{
					Finish(HTTPRequestStates.Error, null);
				}
			}
		}

		private void PostProgress(long downloaded, long length)
		{
			OnDownloadProgressDelegate progress = OnProgress;

			if (progress != null)
			{
				UnityEngine.StandIn.Engine.Post(() => { if (generation == UnityEngine.StandIn.Engine.Generation) progress(this, downloaded, length); });
			}
		}

		private void Finish(HTTPRequestStates finalState, HTTPResponse result)
		{
			lock (gate)
			{
				if (done)
				{
					return;
				}

				done = true;
				state = finalState;
			}

			if (callback != null)
			{
				// an answer to a request sent before Engine.Reset belongs to a world that is gone
				UnityEngine.StandIn.Engine.Post(() => { if (generation == UnityEngine.StandIn.Engine.Generation) callback(this, result); });
			}
		}

		/// <summary>Opens (and closes) a TCP connection, so a dead port fails fast and ConnectTimeout applies.</summary>
		private static void Connect(Uri uri, TimeSpan timeout, CancellationToken token)
		{
			Exception last = null;

			foreach (IPAddress address in Dns.GetHostAddresses(uri.DnsSafeHost))
			{
				token.ThrowIfCancellationRequested();

				using (Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
				{
					IAsyncResult pending = socket.BeginConnect(address, uri.Port, null, null);

					if (!pending.AsyncWaitHandle.WaitOne(timeout))
					{
						last = new TimeoutException("Connection timed out: " + uri.Authority);
						continue;
					}

					try
					{
						socket.EndConnect(pending);
						return;
					}
					catch (SocketException e)
					{
						last = e;
					}
				}
			}

			throw last ?? new SocketException((int)SocketError.HostNotFound);
		}

		private static bool IsThisMachine(Uri uri)
		{
			if (uri == null || !uri.IsAbsoluteUri || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				return false;
			}

			string host = uri.DnsSafeHost;

			if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			IPAddress address;
			return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
		}

		private static void AddHeaders(Dictionary<string, List<string>> target, HttpHeaders source)
		{
			foreach (KeyValuePair<string, IEnumerable<string>> header in source)
			{
				string key = header.Key.ToLowerInvariant();
				List<string> values;

				if (!target.TryGetValue(key, out values))
				{
					values = new List<string>();
					target.Add(key, values);
				}

				values.AddRange(header.Value);
			}
		}
	}
}
