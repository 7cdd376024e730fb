// Stand-in for UnityEngine (Unity engine): Debug logging to the console (and Application.logMessageReceived).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class Logger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		public static Logger unityLogger { get; private set; } = new Logger();

		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
		/// <summary>
		/// The context object is dropped here; in Unity the Editor console uses it to highlight
		/// that object.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

		internal static void ResetLogger() => unityLogger = new Logger();

		static void Write(LogType type, string text, string stackTrace)
		{
			if (!unityLogger.logEnabled) return;
			var line = type == LogType.Log ? text : type + ": " + text;
			if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
			else Console.Error.WriteLine(stackTrace == null ? line : line + "\n" + stackTrace);
		}
	}
}
