// Stand-ins for Unity's Application (paths under the run's folder, reachable network, Quit),
// PlayerPrefs (kept in <persistentDataPath>/PlayerPrefs.txt), Screen, Cursor, QualitySettings and
// SleepTimeout, with their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath_;
		static string persistentDataPath_;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// Every Debug.Log* line logged on the main thread, as Unity's Application.logMessageReceived.
		public static event LogCallback logMessageReceived;

		/// Every Debug.Log* line, from any thread.
		public static event LogCallback logMessageReceivedThreaded;

		/// `<current dir>/Assets` (else the nearest Assets folder above, as for a run from bin/), or env
		/// UNITY_DATA_PATH; settable.
		public static string dataPath
		{
			get { return dataPath_ ?? (dataPath_ = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? FindAssets()); }
			set { dataPath_ = value; }
		}

		static string FindAssets()
		{
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			{
				if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
				{
					return Path.Combine(d.FullName, "Assets");
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		}

		/// `<current dir>/Persistent`, or env UNITY_PERSISTENT_PATH; settable; made on first use.
		public static string persistentDataPath
		{
			get
			{
				if (persistentDataPath_ == null)
				{
					persistentDataPath_ = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "Persistent");
				}
				Directory.CreateDirectory(persistentDataPath_);
				return persistentDataPath_;
			}
			set { persistentDataPath_ = value; }
		}
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always reports a local-network connection, whereas Unity reports the device's actual
		/// reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// English unless env UNITY_SYSTEM_LANGUAGE names another; settable.
		public static SystemLanguage systemLanguage { get; set; } = ParseLanguage(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"));

		static SystemLanguage ParseLanguage(string s)
		{
			SystemLanguage l;
			return s != null && Enum.TryParse(s, true, out l) ? l : SystemLanguage.English;
		}

		/// <summary>
		/// Only logs the URL, whereas Unity opens it in the system's browser or handler app.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

		/// Sets Engine.QuitRequested and sends OnApplicationQuit (once).
		public static void Quit()
		{
			if (Engine.QuitRequested)
			{
				return;
			}
			Engine.QuitRequested = true;
			Engine.SendApplicationQuit();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			Raise(logMessageReceivedThreaded, condition, stackTrace, type);
			if (System.Threading.Thread.CurrentThread.ManagedThreadId == Engine.MainThreadId)
			{
				Raise(logMessageReceived, condition, stackTrace, type);
			}
		}

		static void Raise(LogCallback cb, string condition, string stackTrace, LogType type)
		{
			if (cb != null)
			{
				try
				{
					cb(condition, stackTrace, type);
				}
				catch (Exception)
				{
				}
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values_;
		static string loadedFrom_;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values_ == null || loadedFrom_ != path)
				{
					values_ = new Dictionary<string, object>();
					loadedFrom_ = path;
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string key = Unescape(parts[1]), value = Unescape(parts[2]);
							switch (parts[0])
							{
								case "i": values_[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
								case "f": values_[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
								default: values_[key] = value; break;
							}
						}
					}
				}
				return values_;
			}
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }

		internal static void Reset()
		{
			values_ = null;
			loadedFrom_ = null;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	/// Screen size is set by the host (default 1280 x 720).
	public static class Screen
	{
		/// <summary>
		/// Width and height can be set here, whereas in Unity they are read-only and follow the
		/// real window.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution[] resolutions
		{
			get
			{
				// A fixed list of three modes, whereas Unity lists the display's supported modes.
				return new[]
				{
					new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

		/// <summary>
		/// Only stores the values, whereas Unity also resizes the real window or display mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
		English = 10, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
		Indonesian = 20, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian = 30, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified = 40, ChineseTraditional, Unknown
	}

	/// <summary>
	/// Unity's LogType also has Assert = 1, which this stub lacks.
	/// </summary>
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
