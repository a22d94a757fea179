// Stand-ins for Unity's Debug (one line per message on stdout: "[Log] ...", "[Warning] ...",
// "[Error] ...", "[Exception] ...") and Gizmos (nothing is drawn: each call is recorded in
// Gizmos.Drawn as "DrawLine from to color" and the like).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string tag, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + tag + "] " + text);
			Application.RaiseLog(text, "", type);
		}

		public static void Log(object message) { Write("Log", message, LogType.Log); }
		public static void LogWarning(object message) { Write("Warning", message, LogType.Warning); }
		public static void LogError(object message) { Write("Error", message, LogType.Error); }
		public static void LogException(Exception exception) { Write("Exception", exception, LogType.Exception); }
	}

	public static class Gizmos
	{
		/// What was drawn, one entry per call, e.g. "DrawWireCube (0.0, 1.0, 0.0) (2.0, 2.0, 2.0) RGBA(...)".
		public static readonly List<string> Drawn = new List<string>();

		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		static void Record(string what) { Drawn.Add(what + " " + color); }

		public static void DrawLine(Vector3 from, Vector3 to) { Record("DrawLine " + from + " " + to); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Record("DrawWireCube " + center + " " + size); }

		internal static void Reset()
		{
			Drawn.Clear();
			color = Color.white;
			matrix = Matrix4x4.identity;
		}
	}
}
