// Stand-in for the Unity engine (UnityEngine): Application, platform/language enums, SystemInfo (from this machine),
// Debug (to stderr), Screen and Input (from EngineHost), PlayerPrefs (memory, written through to EngineHost.PlayerPrefsPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application {
		public static RuntimePlatform platform { get { return EngineHost.platform; } }
		public static SystemLanguage systemLanguage {
			get {
				string two = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				string lang = two == "iv" ? "English" : System.Globalization.CultureInfo.GetCultureInfo(two).EnglishName.Split(' ')[0];
				return Enum.TryParse(lang, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		// Loads happen at the end of the frame.
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		public static void LoadLevel(int index) {
			if (index >= 0 && index < Engine.scenes.Count) Engine.pendingLoad = Engine.scenes[index].Key;
			else Debug.LogError("Level " + index + " couldn't be loaded");
		}
		public static AsyncOperation LoadLevelAsync(string name) {
			LoadLevel(name);
			return Engine.pendingOp = new AsyncOperation();
		}
	}

	public static class SystemInfo {
		static string id;
		// A stable hash of this machine's id.
		public static string deviceUniqueIdentifier {
			get {
				if (id != null) return id;
				string seed = Environment.MachineName;
				foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
					if (File.Exists(f)) { seed = File.ReadAllText(f).Trim(); break; }
				return id = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
			}
		}
		public static string deviceModel {
			get {
				const string f = "/sys/devices/virtual/dmi/id/product_name";
				string model = File.Exists(f) ? File.ReadAllText(f).Trim() : "";
				return model.Length > 0 ? model : "PC";
			}
		}
		// e.g. "Linux 6.1" (name, then version last).
		public static string operatingSystem {
			get {
				string name = OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsMacOS() ? "Mac OS X" : OperatingSystem.IsWindows() ? "Windows" : "Unknown";
				Version v = Environment.OSVersion.Version;
				return name + " " + v.Major + "." + v.Minor + (v.Build > 0 ? "." + v.Build : "");
			}
		}
	}

	public static class Debug {
		/// <summary>
		/// Unity returns true in the editor and in development builds, but this stub always returns
		/// false.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		static void Write(string kind, object message, Object context) {
			Console.Error.WriteLine(kind + (message ?? "Null") + (ReferenceEquals(context, null) ? "" : " [" + context.name + "]"));
		}
		public static void Log(object message) { Write("", message, null); }
		public static void Log(object message, Object context) { Write("", message, context); }
		public static void LogWarning(object message) { Write("Warning: ", message, null); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }
		public static void LogError(object message) { Write("Error: ", message, null); }
		public static void LogError(object message, Object context) { Write("Error: ", message, context); }
		public static void LogException(Exception exception) { Write("", exception, null); }
		public static void LogException(Exception exception, Object context) { Write("", exception, context); }
		/// <summary>
		/// Unity draws these lines in the Scene view; these stub methods draw nothing.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
	}

	public static class Screen {
		public static int width { get { return EngineHost.screenWidth; } }
		public static int height { get { return EngineHost.screenHeight; } }
	}

	public static class Input {
		/// <summary>
		/// Only the left button (0) can be down, and only while the host reports a touch; Unity
		/// also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.touching; }
		public static Vector3 mousePosition { get { return new Vector3(EngineHost.touchPosition.x, EngineHost.touchPosition.y, 0); } }
	}

	public static class PlayerPrefs {
		// Values are int or string; the file has one "key<TAB>type<TAB>value" line each, with \ escapes.
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string path;

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		/// <summary>
		/// Each set or delete rewrites the whole file at once, whereas Unity writes changes only on
		/// PlayerPrefs.Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }
		public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }

		static void Save() {
			if (path == null) return;
			var sb = new StringBuilder();
			foreach (var kv in values) {
				sb.Append(Escape(kv.Key)).Append(kv.Value is int ? "\ti\t" : "\ts\t").Append(Escape(kv.Value.ToString())).Append('\n');
			}
			File.WriteAllText(path, sb.ToString());
		}
		internal static void Load() {
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path)) {
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[0]), text = Unescape(p[2]);
				values[key] = p[1] == "i" ? int.Parse(text) : (object)text;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
