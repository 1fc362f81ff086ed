// Stand-in for Unity's UnityEngine.Debug (messages printed to standard output and standard error).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Prints by type to standard output or standard error, then passes the text to
	/// Application.RaiseLogMessage, swallowing anything that call throws.
	/// </summary>
	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (s_Lock)
			{
				switch (type)
				{
					case LogType.Log:
						Console.Out.WriteLine("[Log] " + text);
						break;
					case LogType.Warning:
						Console.Out.WriteLine("[Warning] " + text);
						break;
					case LogType.Error:
						Console.Error.WriteLine("[Error] " + text);
						break;
					default:
						Console.Error.WriteLine("[Exception] " + text);
						break;
				}
			}
			try
			{
				Exception exception = message as Exception;
				Application.RaiseLogMessage(exception != null ? exception.GetType().Name + ": " + exception.Message : text,
					exception != null ? exception.StackTrace ?? "" : "", type);
			}
			catch (Exception)
			{
			}
		}
	}
}
