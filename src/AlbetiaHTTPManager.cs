using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// The HTTP client over BestHTTP. Every request calls back once on the main thread, success or
	/// not, with progress in percent. A response asked for with isCached is kept for the session, and
	/// a later request for the same URL is answered from it.
	/// </summary>
	public class AlbetiaHTTPManager : MonoBehaviour
	{
		public enum RequestState
		{
			SUCCESS,
			SUCCESS_CACHED,
			FAILED
		}

		public enum ConnectionResult
		{
			SUCCESS,
			FAILED
		}

		[Header("URL requested by TestConnection (empty: AlbetiaAPIHelper.GetPingUrl)")]
		public string pingURL;

		private Dictionary<uint, HTTPResponse> cache = new Dictionary<uint, HTTPResponse>();

		public static AlbetiaHTTPManager Instance
		{
			get
			{
				return InstancePool.Get<AlbetiaHTTPManager>();
			}
		}

		/// <summary>
		/// A failed request still calls back, with an empty response, so callers may read DataAsText
		/// without checking the state.
		/// </summary>
		public void Request(AlbetiaURL url, Action<HTTPResponse, RequestState> onDone, Action<float> onProgress = null, bool isCached = false)
		{
			HTTPResponse cached;

			if (isCached && cache.TryGetValue(url.Hash, out cached))
			{
				if (onProgress != null)
				{
					onProgress(100.0f);
				}

				onDone(cached, RequestState.SUCCESS_CACHED);
				return;
			}

			HTTPRequest request = new HTTPRequest(url.Uri, HTTPMethods.Get, (HTTPRequest req, HTTPResponse res) =>
			{
				if (req.State == HTTPRequestStates.Finished && res != null && res.IsSuccess)
				{
					if (isCached)
					{
						cache[url.Hash] = res;
					}

					onDone(res, RequestState.SUCCESS);
					return;
				}

				Debug.LogWarning("AlbetiaHTTPManager:Request:Failed: " + url.Url + " " + req.State + (res != null ? " " + res.StatusCode : string.Empty));
				onDone(res ?? new HTTPResponse(), RequestState.FAILED);
			});

			if (onProgress != null)
			{
				request.OnProgress = (HTTPRequest req, long downloaded, long length) =>
				{
					if (length > 0)
					{
						onProgress(downloaded * 100.0f / length);
					}
				};
			}

			request.Send();
		}

		public void TestConnection(float timeoutSeconds, Action<ConnectionResult> onResult)
		{
			Uri ping = string.IsNullOrEmpty(pingURL) ? AlbetiaAPIHelper.GetPingUrl().Uri : new Uri(pingURL);

			HTTPRequest request = new HTTPRequest(ping, HTTPMethods.Get, (HTTPRequest req, HTTPResponse res) =>
			{
				onResult(req.State == HTTPRequestStates.Finished && res != null ? ConnectionResult.SUCCESS : ConnectionResult.FAILED);
			});

			request.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
			request.ConnectTimeout = TimeSpan.FromSeconds(timeoutSeconds);
			request.Send();
		}
	}
}
