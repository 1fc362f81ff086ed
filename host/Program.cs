// The host example: does Unity's part for the project (scenes, the player loop) and forwards the
// device events read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Reads standard input a line at a time until its end or a quit line, skipping blank lines and
	/// # comments.
	/// </summary>
	public static int Main(string[] args)
	{
		int scene = 0;
		string adapter = "html";
		List<string> servers = new List<string>();

		// Options come in flag and value pairs; an odd count leaves the last word unread here, and
		// the check below then rejects the call.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--scene": scene = int.Parse(args[i + 1]); break;
				case "--data": Engine.PersistentDataPath = args[i + 1]; break;
				case "--server": servers.Add(args[i + 1].TrimEnd('/')); break;
				case "--adapter": adapter = args[i + 1]; break;
				default: return Usage();
			}
		}

		if (args.Length % 2 != 0 || (adapter != "html" && adapter != "scene" && adapter != "default"))
		{
			return Usage();
		}

		Scenes.Register(servers, adapter, servers.Count > 0 ? servers[0] : null);
		Engine.LoadScene(scene);

		string line;

		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();

			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			// Echoed before it runs, so whatever the command prints follows its own echo.
			Console.WriteLine("> " + line);

			if (line == "quit")
			{
				break;
			}

			// A failing line is reported and reading goes on; a line whose command throws gets no
			// frame.
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("host: " + line + ": " + e.Message);
			}
		}

		return 0;
	}

	// Runs one line. A device event is followed by one frame, in which the app sees it.
	private static void Run(string line)
	{
		// Only trimmed, non-empty lines get here, so words[0] exists; rest is the text after the
		// command word, e.g. "see Target A" gives "Target A".
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(words[0].Length).Trim();

		// wait, frames and dump return without the extra frame; every other command breaks to the
		// one frame at the end.
		switch (words[0])
		{
			// Seconds to frames at 60 a second, rounded up: wait 0.51 gives 30.6, so 31 frames;
			// the 1e-6 keeps a product a hair above a whole number from adding a frame.
			case "wait": Frames((int)Math.Ceiling(Number(words[1]) * 60 - 1e-6)); return;
			case "frames": Frames(int.Parse(words[1])); return;
			case "dump": Dump(); return;
			case "see": Console.WriteLine(Vuforia.StandIn.ARCamera.See(rest) + " target(s) tracked"); break;
			case "lose": Console.WriteLine(Vuforia.StandIn.ARCamera.Lose(rest) + " target(s) lost"); break;
			// "cloud key a b" calls Cloud("key", "a b").
			case "cloud": Console.WriteLine(Vuforia.StandIn.ARCamera.Cloud(words[1], rest.Substring(words[1].Length).Trim()) + " cloud finder(s) answered"); break;
			case "tap": Engine.Touch(Number(words[1]), Number(words[2])); break;
			case "page": Console.WriteLine(UniWebViewStandIn.Navigate(rest) != null ? "navigated" : "no web view"); break;
			case "close": UniWebViewStandIn.Close(); Console.WriteLine("shown: " + (UniWebViewStandIn.Topmost != null ? UniWebViewStandIn.Topmost.Url : "nothing")); break;
			// click, select and toggle go through Find, so a hidden or disabled control throws;
			// toggle turns off for any word but on.
			case "click": Find<Button>(words[1]).onClick.Invoke(); break;
			case "select": Find<Dropdown>(words[1]).value = int.Parse(words[2]); break;
			case "toggle": Find<Toggle>(words[1]).isOn = words[2] == "on"; break;
			case "location": Engine.SetLocation(Number(words[1]), Number(words[2]), Number(words[3])); break;
			case "heading": Engine.SetHeading(Number(words[1])); break;
			case "pause": Engine.SetApplicationPaused(true); break;
			case "resume": Engine.SetApplicationPaused(false); break;
			default: throw new ArgumentException("unknown line");
		}

		Frames(1);
	}

	// The player loop: frames of 1/60 s of game time, kept in step with real time so that answers
	// from the network arrive when they would on a device.
	private static void Frames(int count)
	{
		// Frame i is due i/60 s after the call began, and an early frame sleeps the rest: frame 1
		// is due at 16 ms (16.67 truncated), so 3 ms of work sleeps 13 ms. Late frames are not
		// skipped; the next ones run without sleeping until real time is caught up.
		Stopwatch clock = Stopwatch.StartNew();

		for (int i = 1; i <= count; i++)
		{
			Engine.RunFrames(1);
			int ahead = (int)(i * 1000.0 / 60.0 - clock.ElapsedMilliseconds);

			if (ahead > 0)
			{
				Thread.Sleep(ahead);
			}
		}
	}

	// A UI element the user can reach: found by its hierarchy path ("Canvas/launch"), active and interactable.
	private static T Find<T>(string path) where T : Selectable
	{
		// The first root whose path leads to a T wins; if that one is hidden the search stops with
		// an error rather than trying later roots.
		foreach (Transform root in Roots())
		{
			string[] names = path.Split('/');
			// The first name must be the root's own; each further name goes one level down, and a
			// miss leaves found null.
			Transform found = root.name == names[0] ? root : null;

			for (int i = 1; i < names.Length && found != null; i++)
			{
				found = found.Find(names[i]);
			}

			T element = found != null ? found.GetComponent<T>() : null;

			if (element != null)
			{
				if (!element.gameObject.activeInHierarchy || !element.enabled || !element.interactable)
				{
					throw new InvalidOperationException("not shown");
				}

				return element;
			}
		}

		throw new ArgumentException("no " + typeof(T).Name + " at " + path);
	}

	private static void Dump()
	{
		foreach (Transform root in Roots())
		{
			Dump(root, 0);
		}

		foreach (string label in Engine.GUIButtons)
		{
			Console.WriteLine("GUI button: " + label);
		}
	}

	private static void Dump(Transform t, int depth)
	{
		StringBuilder text = new StringBuilder(new string(' ', depth * 2));
		// activeSelf, so a child under an inactive parent is not marked itself.
		text.Append(t.name).Append(t.gameObject.activeSelf ? "" : " (inactive)");
		text.Append(" pos ").Append(t.localPosition).Append(" rot ").Append(t.localRotation.eulerAngles).Append(" scale ").Append(t.localScale);
		text.Append(" [");

		foreach (Component component in t.GetComponents<Component>())
		{
			if (component is Transform)
			{
				continue;
			}

			text.Append(' ').Append(component.GetType().Name);
			Text label = component as Text;

			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				text.Append("(\"").Append(label.text).Append("\")");
			}

			Renderer renderer = component as Renderer;

			if (renderer != null && renderer.sharedMaterial != null)
			{
				Texture texture = renderer.sharedMaterial.mainTexture;
				text.Append("(texture ").Append(texture == null ? "none" : (texture.name + " " + texture.width + "x" + texture.height).Trim()).Append(')');
			}
		}

		Console.WriteLine(text.Append(" ]"));

		foreach (Transform child in t)
		{
			Dump(child, depth + 1);
		}
	}

	// Every live root, in the order it was made.
	private static List<Transform> Roots()
	{
		List<Transform> roots = new List<Transform>();

		foreach (Transform t in Resources.FindObjectsOfTypeAll<Transform>())
		{
			if (t.parent == null)
			{
				roots.Add(t);
			}
		}

		return roots;
	}

	private static float Number(string text)
	{
		// Invariant culture, so 1.5 parses the same under any locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static int Usage()
	{
		Console.Error.WriteLine("usage: Host [--scene 0|1] [--data <folder>] [--server <url>]... [--adapter html|scene|default] < events");
		return 2;
	}
}
