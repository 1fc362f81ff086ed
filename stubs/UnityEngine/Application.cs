// Stand-in for Unity's UnityEngine.Application, RuntimePlatform and LogType (engine stand-in; no real device).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		LinuxPlayer = 13,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		internal static int s_TargetFrameRate = -1;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// Raised for every Debug.Log* message (as Unity's Application.logMessageReceived).
		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get { return Engine.PersistentDataPath; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		// There is no browser: the URL is printed and kept in Engine.LastOpenedURL.
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
			Engine.LastOpenedURL = url;
		}

		// There is no renderer: writes an opaque black PNG of the screen's size under persistentDataPath.
		public static void CaptureScreenshot(string filename)
		{
			CaptureScreenshot(filename, 1);
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
			int factor = Math.Max(1, superSize);
			string path = Path.Combine(persistentDataPath, filename);
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, PngWriter.BlankOpaque(Screen.width * factor, Screen.height * factor));
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}
	}
}
