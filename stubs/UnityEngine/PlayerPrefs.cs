// Part of the stand-in for the Unity engine: PlayerPrefs, kept in the file PlayerPrefs.txt in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Read lazily (again when persistentDataPath changes), written on each change. One line per key: kind, key, value.
	public partial class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_values == null || file != s_file)
				{
					s_file = file;
					s_values = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							string[] p = line.Split('\t');
							if (p.Length != 3) continue;
							string key = Uri.UnescapeDataString(p[1]);
							if (p[0] == "i") s_values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
							else if (p[0] == "f") s_values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
							else if (p[0] == "s") s_values[key] = Uri.UnescapeDataString(p[2]);
						}
				}
				return s_values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		/// <summary>
		/// Unity keeps set values in memory until Save is called or the application quits. This
		/// stub rewrites the whole file on every set and delete.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string key = Uri.EscapeDataString(kv.Key);
				if (kv.Value is int) lines.Add("i\t" + key + "\t" + ((int)kv.Value).ToString(CultureInfo.InvariantCulture));
				else if (kv.Value is float) lines.Add("f\t" + key + "\t" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
				else lines.Add("s\t" + key + "\t" + Uri.EscapeDataString((string)kv.Value));
			}
			File.WriteAllLines(s_file, lines);
		}

		// The next use reads the file again.
		internal static void ResetState() { s_values = null; s_file = null; }
	}
}
