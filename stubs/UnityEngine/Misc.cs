// Stand-in for Unity's Debug, PlayerPrefs, Resources, Screen, SystemInfo and TouchScreenKeyboard.
// Debug writes to standard error; PlayerPrefs live in a file under the data folder (setting
// dataPath); Resources gives blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(0, "[Log] ", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(1, "[Warning] ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(2, "[Error] ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(2, "[Exception] ", exception); }

		// Stand-in only: the last 20 lines logged at any level, which the debug console stand-in shows.
		public static readonly Queue<string> lastLines = new Queue<string>();

		// Setting logLevel: error, warning (default) or all.
		private static void Write(int level, string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			lock(lastLines)
			{
				lastLines.Enqueue(line);
				if(lastLines.Count > 20) lastLines.Dequeue();
			}
			string setting = StandInSettings.Get("logLevel", "warning");
			int min = setting == "all" ? 0 : (setting == "error" ? 2 : 1);
			if(level >= min) System.Console.Error.WriteLine(line);
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		// Stand-in only: read the file again on next use (for a changed data folder).
		public static void Reload() { values = null; }

		// Each line: type letter (i, f, s), tab, escaped key, tab, escaped value.
		private static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if(values != null && loadedFrom == path) return values;
				values = new Dictionary<string, string>();
				loadedFrom = path;
				if(File.Exists(path))
				{
					foreach(string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if(parts.Length == 3) values[Unescape(parts[1])] = parts[0] + Unescape(parts[2]);
					}
				}
				return values;
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		private static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		private static string Get(string key, char type)
		{
			string v;
			return Values.TryGetValue(key, out v) && v[0] == type ? v.Substring(1) : null;
		}

		private static void Set(string key, char type, string value)
		{
			Values[key] = type + value;
			Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if(Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			var lines = new List<string>();
			foreach(KeyValuePair<string, string> pair in Values) lines.Add(pair.Value[0] + "\t" + Escape(pair.Key) + "\t" + Escape(pair.Value.Substring(1)));
			File.WriteAllLines(FilePath, lines, Encoding.UTF8);
		}
	}

	public static class Resources
	{
		// No asset files: a blank AudioClip for paths under "sounds/", else a blank 2x2 Texture2D.
		public static Object Load(string path)
		{
			Object asset = path.StartsWith("sounds/") ? (Object)new AudioClip() : new Texture2D(2, 2);
			asset.name = path;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			if(typeof(T) == typeof(GameObject)) asset = Engine.NewPrefab(path);
			else if(typeof(Component).IsAssignableFrom(typeof(T))) asset = Engine.NewPrefab(path).AddComponent(typeof(T));
			else
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = path;
			}
			return (T)asset;
		}
	}

	public static class Screen
	{
		public static int width { get { return StandInSettings.GetInt("screenWidth", 960); } }
		public static int height { get { return StandInSettings.GetInt("screenHeight", 640); } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
		public static string operatingSystem { get { return "StandIn OS"; } }
	}

	public class TouchScreenKeyboard
	{
		// Stand-in only: the keyboard Open gave last, for the example to type into.
		public static TouchScreenKeyboard lastOpened;

		public string text;
		public bool done;
		public bool wasCanceled;
		public bool active = true;

		public static TouchScreenKeyboard Open(string text)
		{
			lastOpened = new TouchScreenKeyboard { text = text };
			return lastOpened;
		}
	}
}
