// The UniWebView stand-in's own driver (not part of UniWebView): the host and tests play the user of the web views.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UniWebViewStandIn
{
	private static readonly List<UniWebView> views = new List<UniWebView>();

	/// <summary>The live web views, oldest first.</summary>
	public static List<UniWebView> Live
	{
		get
		{
			views.RemoveAll(v => v == null);
			return new List<UniWebView>(views);
		}
	}

	/// <summary>The shown view shown last, or null.</summary>
	public static UniWebView Topmost
	{
		get
		{
			UniWebView top = null;
			foreach (UniWebView view in Live)
			{
				if (view.IsShown && (top == null || view.ShowOrder > top.ShowOrder))
				{
					top = view;
				}
			}
			return top;
		}
	}

	/// <summary>
	/// The page in the topmost shown view (else the first live view, the app's main one) navigates to url: a URL
	/// whose scheme the view added with AddUrlScheme raises OnReceivedMessage at once; any other is
	/// loaded. Returns the view, or null when there is none.
	/// </summary>
	public static UniWebView Navigate(string url)
	{
		List<UniWebView> live = Live;
		UniWebView view = Topmost ?? (live.Count > 0 ? live[0] : null);
		if (view == null || url == null)
		{
			return null;
		}

		int colon = url.IndexOf(':');
		string scheme = colon > 0 ? url.Substring(0, colon) : string.Empty;

		if (view.HasUrlScheme(scheme))
		{
			view.RaiseMessage(url);
		}
		else
		{
			view.Load(url);
		}

		return view;
	}

	/// <summary>
	/// The user closes the topmost shown view: when OnWebViewShouldClose allows it (no handler, or
	/// all return true) the view is hidden and its component destroyed. Returns whether it closed.
	/// </summary>
	public static bool Close()
	{
		UniWebView view = Topmost;
		if (view == null || !view.ShouldClose())
		{
			return false;
		}

		view.Hide();
		UnityEngine.Object.Destroy(view);
		return true;
	}

	/// <summary>Forgets every view (tests call it between tests).</summary>
	public static void Reset()
	{
		views.Clear();
	}

	internal static void Register(UniWebView view)
	{
		views.Add(view);
	}
}
