/*
 * Sends log messages to Unity's log and, in a web player, to a page-side IceSDK debug console by
 * building JavaScript calls as strings for Application.ExternalEval. Turning fullLog on subscribes
 * to Application.logMessageReceived, so every Unity log entry is forwarded to the page. In that
 * mode the Log, Warrning and Error methods skip their own Debug calls, which would otherwise come
 * back through the handler. Error also places a red full-screen label with the message and stack
 * trace on the UI root.
 */
using System;
using LanteTra.UI;
using UnityEngine;
namespace LanteTra {
	internal static class Console {
		private struct LogElement {
			public string message;
			public Exception exception;
			public LogType type;
		}

		private enum LogType {
			log, error, warning
		}

		/// <summary>
		/// This property has a setter only. Turning it on makes Unity's own log stream the source
		/// of page messages.
		/// </summary>
		public static bool fullLog {
			set {
				_fullLog = value;
				if (value)
				{
					Application.logMessageReceived += LogMessageReseived;
				}
				else
				{
					Application.logMessageReceived -= LogMessageReseived;
				}
			}
		}

		private static bool _fullLog = false;
		private static void LogMessageReseived(string condition, string stackTrace, UnityEngine.LogType type)
		{
			// Unity exceptions go to Error like errors do. Log types not listed here, such as
			// asserts, fall through to Log.
			switch (type)
			{                    
				case UnityEngine.LogType.Log:
					Log(condition, null, stackTrace);
					break;
				case UnityEngine.LogType.Error:
					Error(condition, null, stackTrace);
					break;
				case UnityEngine.LogType.Exception:
					Error(condition, null, stackTrace);
					break;
				case UnityEngine.LogType.Warning:
					Warrning(condition, null, stackTrace);
					break;
				default:
					Log(condition, null, stackTrace);
					break;

			}
		}

		private static bool consolShowed = false;
		/// <summary>
		/// The flag flips even outside a web player, where no JavaScript call is made, so it only
		/// tracks the requested visibility.
		/// </summary>
		public static void ToggleConsole() {
			if (consolShowed) {
				if (Application.isWebPlayer) {
					Application.ExternalEval("IceSDK.Debug_Hade();");
				}
			}
			else {
				if (Application.isWebPlayer) {
					Application.ExternalEval("IceSDK.Debug_Show();");
				}
			}
			consolShowed = !consolShowed;
		}

		public static void Log (string text, Exception exp = null, string stackTrace = null) {
			// When fullLog is on this call came from, or would echo back through, the
			// logMessageReceived handler, so writing to Debug here would loop.
			if (!_fullLog) { Debug.Log (text); }
			// A stack trace passed in explicitly wins; the exception's trace is used only when
			// none was given.
			if (stackTrace == null && exp != null) { stackTrace = exp.StackTrace; }
			if (Application.isWebPlayer) {
				Application.ExternalEval ("IceSDK.Debug_AddLog('" + PrepareString(text) + "','log', " + ((stackTrace!=null)?"'"+PrepareString(stackTrace)+"'":"null") + ");");
			}
		}
		public static void Warrning (string text, Exception exp = null, string stackTrace = null) {
            if (!_fullLog) { Debug.LogWarning(text); }
            if (stackTrace == null && exp != null) { stackTrace = exp.StackTrace; }

            if (Application.isWebPlayer) {
				Application.ExternalEval ("IceSDK.Debug_AddLog('" + PrepareString(text) + "','warrning', " + ((stackTrace!=null)?"'"+PrepareString(stackTrace)+"'":"null") + ");");
			}
		}
		public static void Error (string text, Exception exp = null, string stackTrace = null) {			
			if (!_fullLog) { Debug.LogError(text); }
			if (stackTrace == null && exp != null) { stackTrace = exp.StackTrace; }
			if (Application.isWebPlayer) {
				Application.ExternalEval ("IceSDK.Debug_AddLog('" + PrepareString(text) + "','error', " + ((stackTrace!=null)?"'"+PrepareString(stackTrace)+"'":"null") + ");");
			}
			// The label goes up for every Error, including Unity errors forwarded while fullLog is
			// on, and is not tied to the web player check.
			new LanteTra.UI.Label(new LanteTra.UI.Unit(20), LanteTra.UI.TextAlign.left, LanteTra.UI.TextVAlign.top, null).SetText(text + "\n" + stackTrace).Style("width:100%;height:100%;z-index:500;color:#f00;pixel-correction:20,20,20,20").AppendToRoot();
		}

        /// <summary>
        /// Makes text fit inside a single-quoted JavaScript literal. Backslashes are doubled first
        /// so the escapes added later are not doubled again, and single quotes become double
        /// quotes. CRLF is replaced before LF so "a\r\nb" becomes "a\nb" with one escape, not two.
        /// For example, "it's" becomes it"s.
        /// </summary>
        private static string PrepareString (string input) {
			return input.Replace("\\", "\\\\").Replace('\'', '"').Replace("\r\n","\\n").Replace("\n","\\n");
		}
	}
}
