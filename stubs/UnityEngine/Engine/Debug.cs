// Stand-in for the Unity engine: Debug, the log (written to the console, errors to stderr) and debug lines (not drawn).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool developerConsoleVisible;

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
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		// lines drawn in the editor's scene view: nothing to draw here
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		private static void Write(LogType type, object message)
		{
			Write(type, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		private static void Write(LogType type, string text, string stackTrace)
		{
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else if (type == LogType.Warning) Console.Out.WriteLine("Warning: " + text);
			else Console.Error.WriteLine((type == LogType.Exception ? "Exception: " : "Error: ") + text);
			Application.RaiseLog(text, stackTrace ?? string.Empty, type);
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}
}
