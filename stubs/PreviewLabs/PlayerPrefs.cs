// Replacement for PreviewLabs.PlayerPrefs (outside code, not served by a registry): the members Crossfire calls,
// kept in memory and written by Flush to playerprefs.txt in the data folder (Application.persistentDataPath,
// settable by UNITY_DATA_PATH), so values survive a restart. One line a key: key, type letter, value, tab-separated.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static Dictionary<string, char> types = new Dictionary<string, char>();
		static string loaded_path;

		// Called by the stand-in engine's FrameLoop.Reset: the next call reads the file again, as a new start would.
		internal static void Forget()
		{
			loaded_path = null;
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		// Reads the file the first time, and again whenever the data folder changes.
		static void Load()
		{
			string path = FilePath;
			if (path == loaded_path) return;
			loaded_path = path;
			values.Clear();
			types.Clear();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length < 3) continue;
				types[parts[0]] = parts[1][0];
				values[parts[0]] = Unescape(parts[2]);
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		static string Get(string key, char type)
		{
			Load();
			string v;
			char t;
			if (values.TryGetValue(key, out v) && types.TryGetValue(key, out t) && t == type) return v;
			return null;
		}

		static void Set(string key, char type, string value)
		{
			Load();
			values[key] = value;
			types[key] = type;
		}

		public static int GetInt(string key, int default_value)
		{
			string v = Get(key, 'i');
			return v == null ? default_value : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static long GetLong(string key, long default_value)
		{
			string v = Get(key, 'l');
			return v == null ? default_value : long.Parse(v, CultureInfo.InvariantCulture);
		}

		public static bool GetBool(string key, bool default_value)
		{
			string v = Get(key, 'b');
			return v == null ? default_value : v == "1";
		}

		public static string GetString(string key, string default_value)
		{
			string v = Get(key, 's');
			return v == null ? default_value : v;
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetLong(string key, long value) { Set(key, 'l', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetBool(string key, bool value) { Set(key, 'b', value ? "1" : "0"); }
		public static void SetString(string key, string value) { Set(key, 's', value); }

		public static void DeleteAll()
		{
			Load();
			values.Clear();
			types.Clear();
		}

		public static void Flush()
		{
			Load();
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values)
			{
				lines.Add(kv.Key + "\t" + types[kv.Key] + "\t" + Escape(kv.Value));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}
}
