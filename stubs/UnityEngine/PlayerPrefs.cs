// Stands in for Unity's PlayerPrefs: typed int/float values kept in a text file (PlayerPrefs.path), one "key<TAB>int|float<TAB>value" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string _path = "playerprefs.txt";
		static Dictionary<string, object> values;

		// Setting it drops the cached values; they are read again from the new file on next use.
		public static string path { get { return _path; } set { _path = value; values = null; } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(_path)) return values;
				foreach (string line in File.ReadAllLines(_path))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					if (p[1] == "int") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
					else if (p[1] == "float") values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
				}
				return values;
			}
		}

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				if (kv.Value is int) lines.Add(kv.Key + "\tint\t" + ((int)kv.Value).ToString(CultureInfo.InvariantCulture));
				else lines.Add(kv.Key + "\tfloat\t" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
			}
			File.WriteAllLines(_path, lines);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		// A value stored with the other type reads as the default, as in Unity.
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
