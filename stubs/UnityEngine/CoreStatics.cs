// Stand-in for UnityEngine.Application, Time, Screen, Debug, GUI, Resources, TextAsset, Texture, PlayerPrefs and SystemLanguage
// (engine replacement, no rendering, no network).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public sealed class Application
	{
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }

		// From the SYSTEM_LANGUAGE environment variable (a SystemLanguage name); English by default.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				string env = Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE");
				return env != null && Enum.TryParse(env.Trim(), true, out lang) ? lang : SystemLanguage.English;
			}
		}

		public static void LoadLevel(int index) { Engine.RequestLoad(index, null, false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(0, name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.RequestLoad(0, levelName, true); }

		// Sends OnApplicationQuit to every script, saves PlayerPrefs and sets Engine.QuitRequested.
		public static void Quit() { Engine.Quit(); }

		// No browser here: the URL goes to the log.
		public static void OpenURL(string url) { Engine.Write("[OpenURL] " + url); }
	}

	public sealed class Time
	{
		internal static double s_Time;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)s_Time; } }
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			// Unity caps deltaTime at Time.maximumDeltaTime, a third of a second by default; no
			// cap is applied here, so a long host step such as dt = 2 with timeScale 1 adds 2
			// seconds at once.
			deltaTime = dt * timeScale;
			s_Time += deltaTime;
		}

		internal static void ResetTime()
		{
			s_Time = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// The fullscreen argument is ignored, and width and height change at once, where Unity
		/// applies a resolution switch only when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void ResetScreen() { SetResolution(1280, 720, false); }
	}

	public sealed class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Engine.Write("[Log] " + Text(message)); }
		public static void LogWarning(object message) { Engine.Write("[Warning] " + Text(message)); }
		public static void LogError(object message) { Engine.Write("[Error] " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public class GUI
	{
		static readonly Dictionary<string, string> s_Labels = new Dictionary<string, string>();

		// No screen: a label's text goes to the log ("[GUI] text") whenever the text at that place changes.
		public static void Label(Rect position, string text)
		{
			string key = position.ToString(), old;
			if (s_Labels.TryGetValue(key, out old) && old == text) return;
			s_Labels[key] = text;
			Engine.Write("[GUI] " + text);
		}

		internal static void ResetLabels() { s_Labels.Clear(); }
	}

	public class Texture : Object
	{
		public int width { get; set; } = 1;
		public int height { get; set; } = 1;
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
		public override string ToString() { return text; }
	}

	public sealed class Resources
	{
		static readonly string[] s_Extensions = { ".txt", ".csv", ".bytes", ".json", ".xml", "", ".png", ".jpg", ".jpeg", ".tga", ".psd" };
		const int FirstImage = 6;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A registered asset (Engine.RegisterResource), else a file under <binaries>/Resources: a TextAsset for text, a blank
		// Texture for an image or when a Texture is asked for; null when nothing is there.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (Engine.s_Resources.TryGetValue(path, out o) && o != null) return systemTypeInstance.IsInstanceOfType(o) ? o : null;
			bool wantTexture = typeof(Texture).IsAssignableFrom(systemTypeInstance);
			string key = path + (wantTexture ? "|texture" : "");
			if (!s_Cache.TryGetValue(key, out o) || o == null)
			{
				bool image;
				string file = FindFile(path, out image);
				if (file == null) return null;
				o = wantTexture || image ? (Object)new Texture() : new TextAsset(File.ReadAllBytes(file));
				o.name = Path.GetFileName(path);
				s_Cache[key] = o;
			}
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static string FindFile(string path, out bool image)
		{
			image = false;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (path == null || !Directory.Exists(root)) return null;
			string want = path.Replace('\\', '/').Trim('/');
			string best = null;
			int bestRank = int.MaxValue;
			foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
				string ext = Path.GetExtension(rel);
				int rank = Array.FindIndex(s_Extensions, e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase));
				if (rank < 0 || rank >= bestRank || !string.Equals(rel.Substring(0, rel.Length - ext.Length), want, StringComparison.OrdinalIgnoreCase)) continue;
				best = f;
				bestRank = rank;
			}
			image = bestRank >= FirstImage && best != null;
			return best;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
		}

		/// <summary>
		/// Returns an operation that is already done and frees nothing; cached assets stay until
		/// UnloadAsset or ResetCache, whereas Unity unloads unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		internal static void ResetCache() { s_Cache.Clear(); }
	}

	// Kept in a file (PLAYERPREFS_DIR, default a folder under the temp dir) so saves outlive the program; written by Save()
	// and on Application.Quit, read again by Engine.Reset.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Prefs;

		static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs");
				return Path.Combine(dir, "playerprefs.txt");
			}
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs != null) return s_Prefs;
				s_Prefs = new Dictionary<string, object>();
				string file = FilePath;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") s_Prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else s_Prefs[key] = v;
					}
				return s_Prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return key != null && Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return key != null && Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (key != null) Prefs.Remove(key); }

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs)
			{
				string type = kv.Value is int ? "i" : "s";
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			string file = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file + ".tmp", b.ToString(), new UTF8Encoding(false));
			File.Move(file + ".tmp", file, true);
		}

		internal static void Reload() { s_Prefs = null; }
	}
}
