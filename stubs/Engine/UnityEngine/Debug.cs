// Stand-in for UnityEngine's Debug and LogType (Unity engine): log to stdout and to Application.logMessageReceived
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message)
		{
			// Plain log messages reach logMessageReceived with an empty stack trace here, whereas
			// Unity passes one for them too.
			Write(ToText(message), "", LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(ToText(message), Trace(), LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(ToText(message), Trace(), LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static string Trace()
		{
			return new System.Diagnostics.StackTrace(2, false).ToString();
		}

		static void Write(string condition, string stackTrace, LogType type)
		{
			lock (s_Lock)
			{
				switch (type)
				{
					case LogType.Log:
						Console.WriteLine(condition);
						break;
					case LogType.Exception:
						Console.WriteLine("[Exception] " + condition + Environment.NewLine + stackTrace);
						break;
					default:
						Console.WriteLine("[" + type + "] " + condition);
						break;
				}
			}
			Application.RaiseLog(condition, stackTrace, type);
		}
	}
}
