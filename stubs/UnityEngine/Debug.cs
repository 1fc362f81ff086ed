// Stand-in for Unity's UnityEngine.Debug (messages printed to standard output and standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		public static void LogException(Exception exception, Object context)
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
