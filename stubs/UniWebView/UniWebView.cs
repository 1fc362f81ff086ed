// Stand-in for the UniWebView 2 web view component (a plain stand-in: Load fetches the URL over HTTP, scripts are printed, nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// A web view. Load reads a local file or fetches an http(s) URL on this machine (any other host
/// fails at once, as a phone without a network would) and raises OnLoadComplete with the real
/// outcome on the main thread. EvaluatingJavaScript prints the script. UniWebViewStandIn plays the
/// user's part: navigating in the page and closing the view.
/// </summary>
public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30), DefaultRequestHeaders = { ConnectionClose = true } };
	private static int nextShowOrder;

	private readonly List<string> schemes = new List<string>();
	private int loadCount;

	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool autoShowWhenLoadComplete;

	/// <summary>Scripts passed to EvaluatingJavaScript, in order.</summary>
	public readonly List<string> EvaluatedScripts = new List<string>();

	/// <summary>The URL last given to Load.</summary>
	public string Url { get; private set; }
	public bool IsShown { get; private set; }
	public bool ToolBarShown { get; private set; }

	internal int ShowOrder { get; private set; }

	// Protected so the engine's reflection finds it.
	protected virtual void Awake()
	{
		UniWebViewStandIn.Register(this);
	}

	public void AddUrlScheme(string scheme)
	{
		if (!string.IsNullOrEmpty(scheme) && !HasUrlScheme(scheme))
		{
			schemes.Add(scheme);
		}
	}

	public bool HasUrlScheme(string scheme)
	{
		return schemes.Exists(s => string.Equals(s, scheme, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>Nothing is cached: every Load fetches afresh.</summary>
	public void CleanCache()
	{
	}

	/// <summary>No cookies are kept: the HTTP client does not store them.</summary>
	public void CleanCookie()
	{
	}

	// Nothing is drawn, so neither the colour nor the spinner setting is kept.
	public void SetBackgroundColor(Color color)
	{
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	public void Show()
	{
		IsShown = true;
		ShowOrder = ++nextShowOrder;
	}

	public void Hide()
	{
		IsShown = false;
	}

	public void ShowToolBar(bool animate)
	{
		ToolBarShown = true;
	}

	public void HideToolBar(bool animate)
	{
		ToolBarShown = false;
	}

	/// <summary>Prints the script (this is how the page would receive it) and reports "" next frame.</summary>
	public void EvaluatingJavaScript(string javaScript)
	{
		Console.WriteLine("JS: " + javaScript);
		EvaluatedScripts.Add(javaScript);

		Engine.Post(() =>
		{
			if (this != null && OnEvalJavaScriptFinished != null)
			{
				OnEvalJavaScriptFinished(this, string.Empty);
			}
		});
	}

	/// <summary>
	/// Loads the URL in the background. A URL with a scheme added by AddUrlScheme comes back as a
	/// message instead. Only the outcome of the latest Load is reported.
	/// </summary>
	public void Load(string url)
	{
		Url = url;
		int load = ++loadCount;

		Uri uri;
		if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile && HasUrlScheme(uri.Scheme))
		{
			Engine.Post(() => RaiseMessage(url));
			return;
		}

		Task.Run(() => Fetch(url)).ContinueWith(task =>
		{
			string error = task.IsFaulted ? task.Exception.GetBaseException().Message : task.Result;
			Engine.Post(() => Complete(load, error));
		});
	}

	internal void RaiseMessage(string url)
	{
		if (this != null && OnReceivedMessage != null)
		{
			OnReceivedMessage(this, new UniWebViewMessage(url));
		}
	}

	/// <summary>Asks the handlers whether to close; true when there are none or all agree.</summary>
	internal bool ShouldClose()
	{
		if (OnWebViewShouldClose == null)
		{
			return true;
		}

		bool close = true;
		foreach (WebViewShouldCloseDelegate handler in OnWebViewShouldClose.GetInvocationList())
		{
			close &= handler(this);
		}
		return close;
	}

	private void Complete(int load, string error)
	{
		if (this == null || load != loadCount)
		{
			return;
		}

		bool success = error == null;
		if (success && autoShowWhenLoadComplete)
		{
			Show();
		}

		if (OnLoadComplete != null)
		{
			OnLoadComplete(this, success, error);
		}
	}

	// Returns null on success, else the error message.
	private static async Task<string> Fetch(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return "Empty URL.";
		}

		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
		{
			if (File.Exists(url))
			{
				File.ReadAllBytes(url);
				return null;
			}
			return "Bad URL: " + url;
		}

		if (uri.IsFile)
		{
			if (!File.Exists(uri.LocalPath))
			{
				return "File not found: " + uri.LocalPath;
			}
			File.ReadAllBytes(uri.LocalPath);
			return null;
		}

		if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
		{
			return "Unsupported URL: " + url;
		}

		if (!IsThisMachine(uri.Host))
		{
			return "The Internet connection appears to be offline (" + uri.Host + " cannot be reached).";
		}

		using (HttpResponseMessage response = await Http.GetAsync(uri).ConfigureAwait(false))
		{
			await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
			{
				return (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			return null;
		}
	}

	private static bool IsThisMachine(string host)
	{
		if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}

		IPAddress address;
		return IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
	}
}
