// Stand-in only: reads settings.ini (key=value lines) for the engine, plug-in and server stand-ins.
// The file is found through GAME_SETTINGS or by looking upward from the working folder;
// an environment variable GAME_<key> overrides a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class StandInSettings
	{
		private static Dictionary<string, string> values;

		public static string Get(string key, string fallback = "")
		{
			string env = Environment.GetEnvironmentVariable("GAME_" + key);
			if(!string.IsNullOrEmpty(env)) return env;
			if(values == null) values = Load();
			string value;
			return values.TryGetValue(key, out value) ? value : fallback;
		}

		public static int GetInt(string key, int fallback)
		{
			int value;
			return int.TryParse(Get(key, ""), out value) ? value : fallback;
		}

		private static Dictionary<string, string> Load()
		{
			var result = new Dictionary<string, string>();
			string path = Environment.GetEnvironmentVariable("GAME_SETTINGS");
			for(string dir = Directory.GetCurrentDirectory(); path == null && dir != null; dir = Path.GetDirectoryName(dir))
			{
				if(File.Exists(Path.Combine(dir, "settings.ini"))) path = Path.Combine(dir, "settings.ini");
			}
			if(path == null || !File.Exists(path)) return result;
			foreach(string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if(line.TrimStart().StartsWith("#") || eq < 0) continue;
				result[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			return result;
		}
	}
}
