// Stand-in for Unity's PlayerPrefs (engine, not rebuilt): a key-value store kept in a file of the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Values stay in memory, loaded on first use from a file of tab-separated lines holding a type
	/// letter, the escaped key and the escaped value; only Save writes that whole file, and a value
	/// read as another type gives the default.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Store {
			get {
				if (store == null) {
					store = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath)) {
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
								continue;
							string key = Uri.UnescapeDataString(parts[1]);
							string value = Uri.UnescapeDataString(parts[2]);
							if (parts[0] == "i")
								store[key] = int.Parse(value, CultureInfo.InvariantCulture);
							else if (parts[0] == "f")
								store[key] = float.Parse(value, CultureInfo.InvariantCulture);
							else
								store[key] = value;
						}
				}
				return store;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			if (Store.TryGetValue(key, out value) && value is T)
				return (T)value;
			return defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Store[key] = value;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			Store[key] = value;
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			Store[key] = value;
		}

		public static void DeleteKey(string key)
		{
			Store.Remove(key);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Store) {
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
			}
			File.WriteAllLines(FilePath, lines.ToArray());
		}

		internal static void Clear()
		{
			store = new Dictionary<string, object>();
			if (File.Exists(FilePath))
				File.Delete(FilePath);
		}
	}
}
