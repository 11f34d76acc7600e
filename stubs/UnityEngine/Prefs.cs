// Part of the engine stand-in: PlayerPrefs (a file under persistentDataPath), Caching, SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> (type: s string, f float; value)
		static Dictionary<string, KeyValuePair<char, string>> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void ResetState() { prefs = null; }

		static Dictionary<string, KeyValuePair<char, string>> Data
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3 && p[0].Length == 1)
							prefs[Uri.UnescapeDataString(p[1])] = new KeyValuePair<char, string>(p[0][0], Uri.UnescapeDataString(p[2]));
					}
				return prefs;
			}
		}

		static string Get(string key, char type)
		{
			KeyValuePair<char, string> v;
			return Data.TryGetValue(key, out v) && v.Key == type ? v.Value : null;
		}

		static void Set(string key, char type, string value)
		{
			Data[key] = new KeyValuePair<char, string>(type, value);
			// The file is rewritten on every set, whereas Unity writes prefs to disk on quit or on
			// an explicit save.
			Save();
		}

		public static string GetString(string key) { return Get(key, 's') ?? ""; }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static float GetFloat(string key) { string v = Get(key, 'f'); return v == null ? 0 : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> e in Data)
				lines.Add(e.Value.Key + "\t" + Uri.EscapeDataString(e.Key) + "\t" + Uri.EscapeDataString(e.Value.Value));
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Caching
	{
		// Nothing is cached by the stand-in (no LoadFromCacheOrDownload), so there is nothing to clean.
		public static bool CleanCache() { return true; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				// The id comes from an environment variable or a file in the data folder, so a new
				// data folder without the variable gives a new id; Unity derives it from the
				// device.
				string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(file, id);
				return id;
			}
		}
	}
}
