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

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), "UnityCache"); } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; } = true;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string productName { get { return "MagicCraft"; } }
		public static string companyName { get { return "DefaultCompany"; } }
		public static string identifier { get { return "com.DefaultCompany.MagicCraft"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// English unless env UNITY_SYSTEM_LANGUAGE names another; settable.
		public static SystemLanguage systemLanguage { get; set; } = ParseLanguage(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"));

		static SystemLanguage ParseLanguage(string s)
		{
			SystemLanguage l;
			return s != null && Enum.TryParse(s, true, out l) ? l : SystemLanguage.English;
		}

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

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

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

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "i" : (pair.Value is float ? "f" : "s");
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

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

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	/// Screen size is set by the host (default 1280 x 720).
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool fullScreen { get; set; }
		public static float dpi { get; set; } = 96f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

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

	/// The machine's facts; the device id is stable for a machine and user.
	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static bool supportsComputeShaders { get { return false; } }

		public static string deviceUniqueIdentifier
		{
			get
			{
				using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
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
		public static int antiAliasing { get; set; }
		public static float shadowDistance { get; set; } = 150f;
		static int level_ = 3;

		public static int GetQualityLevel() { return level_; }
		public static void SetQualityLevel(int index) { level_ = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level_ = index; }
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
		English = 10, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
		Indonesian = 20, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian = 30, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified = 40, ChineseTraditional, Unknown
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
