// Stand-ins for Unity's Debug (one line per message on stdout: "[Log] ...", "[Warning] ...",
// "[Error] ...", "[Exception] ...") and Gizmos (nothing is drawn: each call is recorded in
// Gizmos.Drawn as "DrawLine from to color" and the like).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		static void Write(string tag, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + tag + "] " + text);
			Application.RaiseLog(text, "", type);
		}

		public static void Log(object message) { Write("Log", message, LogType.Log); }
		public static void Log(object message, Object context) { Write("Log", message, LogType.Log); }
		public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args), LogType.Log); }
		public static void LogWarning(object message) { Write("Warning", message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write("Warning", message, LogType.Warning); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args), LogType.Warning); }
		public static void LogError(object message) { Write("Error", message, LogType.Error); }
		public static void LogError(object message, Object context) { Write("Error", message, LogType.Error); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args), LogType.Error); }
		public static void LogException(Exception exception) { Write("Exception", exception, LogType.Exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception", exception, LogType.Exception); }

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write("Error", "Assertion failed", LogType.Assert);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write("Error", message, LogType.Assert);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	public static class Gizmos
	{
		/// What was drawn, one entry per call, e.g. "DrawWireCube (0.0, 1.0, 0.0) (2.0, 2.0, 2.0) RGBA(...)".
		public static readonly List<string> Drawn = new List<string>();

		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		static void Record(string what) { Drawn.Add(what + " " + color); }

		public static void DrawLine(Vector3 from, Vector3 to) { Record("DrawLine " + from + " " + to); }
		public static void DrawRay(Vector3 from, Vector3 direction) { Record("DrawRay " + from + " " + direction); }
		public static void DrawRay(Ray r) { DrawRay(r.origin, r.direction); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Record("DrawWireCube " + center + " " + size); }
		public static void DrawCube(Vector3 center, Vector3 size) { Record("DrawCube " + center + " " + size); }
		public static void DrawWireSphere(Vector3 center, float radius) { Record("DrawWireSphere " + center + " " + radius.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void DrawSphere(Vector3 center, float radius) { Record("DrawSphere " + center + " " + radius.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void DrawIcon(Vector3 center, string name) { Record("DrawIcon " + center + " " + name); }

		internal static void Reset()
		{
			Drawn.Clear();
			color = Color.white;
			matrix = Matrix4x4.identity;
		}
	}
}
