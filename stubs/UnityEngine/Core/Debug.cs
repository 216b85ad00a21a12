// Stand-in for UnityEngine.Debug: thread-safe logging to the console and to a sink the host may set (EngineHost.LogSink).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed partial class Debug
	{
		static readonly object sLock = new object();
		public static bool isDebugBuild { get; set; }

		/// <summary>
		/// The context object is not used here, while Unity uses it to highlight that object in the
		/// editor.
		/// </summary>
		internal static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Action<LogType, string> sink = EngineHost.LogSink;
			lock (sLock)
			{
				if (EngineHost.LogToConsole)
				{
					string prefix = type == LogType.Log ? "" : "[" + type + "] ";
					if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
					else Console.Error.WriteLine(prefix + text);
				}
				if (sink != null) sink(type, text);
			}
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
		/// <summary>
		/// Draws nothing, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
