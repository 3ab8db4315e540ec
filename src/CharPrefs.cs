using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

// One character's values, kept apart from the other characters' on PlayerPrefs under a prefix of
// the character's name. Save also writes them to <persistentDataPath>/characters/<name>.chr, the
// file that the cloud lists upload and download.
public class CharPrefs
{
	private static CharPrefs current;

	private readonly string name;

	private CharPrefs(string name)
	{
		this.name = name;
	}

	// The character played is the first one in the characters folder, or a new one named "Player"
	// when there is none yet; a character file not yet on PlayerPrefs (a download) is read in.
	public static CharPrefs Current()
	{
		if (current == null)
		{
			string name = "Player";
			foreach (string character in GetCharacters())
			{
				name = character;
				break;
			}
			current = new CharPrefs(name);
			if (current.Keys().Count == 0 && File.Exists(FilePath(name)))
				current.Import(File.ReadAllText(FilePath(name)));
		}
		return current;
	}

	public static IEnumerable<string> GetCharacters()
	{
		List<string> names = new List<string>();
		string folder = Path.Combine(Application.persistentDataPath, "characters");
		if (Directory.Exists(folder))
			foreach (string file in Directory.GetFiles(folder, "*.chr"))
				names.Add(Path.GetFileNameWithoutExtension(file));
		names.Sort();
		return names;
	}

	private static string FilePath(string name)
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, "characters"), name + ".chr");
	}

	private string Key(string key)
	{
		return name + "/" + key;
	}

	private string ListKey
	{
		get { return name + "//"; }
	}

	// Each of the character's keys, with its type in front ("i:", "f:" or "s:").
	private List<string> Keys()
	{
		string list = PlayerPrefs.GetString(ListKey, string.Empty);
		return list.Length == 0 ? new List<string>() : new List<string>(list.Split('\n'));
	}

	private void Track(string type, string key)
	{
		List<string> keys = Keys();
		string entry = type + ":" + key;
		if (keys.Contains(entry))
			return;
		keys.RemoveAll(k => k.Substring(2) == key);
		if (type.Length > 0)
			keys.Add(entry);
		PlayerPrefs.SetString(ListKey, string.Join("\n", keys.ToArray()));
	}

	public int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(Key(key), defaultValue);
	}

	public void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(Key(key), value);
		Track("i", key);
	}

	public float GetFloat(string key)
	{
		return GetFloat(key, 0.0f);
	}

	public float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(Key(key), defaultValue);
	}

	public void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(Key(key), value);
		Track("f", key);
	}

	public string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(Key(key), defaultValue);
	}

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(Key(key), value);
		Track("s", key);
	}

	public bool HasKey(string key)
	{
		return Keys().Exists(k => k.Substring(2) == key);
	}

	public void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(Key(key));
		Track(string.Empty, key);
	}

	// Wipes every value of this character, in its file too, so that no later start reads them back.
	public void Reset()
	{
		foreach (string entry in Keys())
			PlayerPrefs.DeleteKey(Key(entry.Substring(2)));
		PlayerPrefs.DeleteKey(ListKey);
		Save();
	}

	public void Save()
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		foreach (string entry in Keys())
		{
			string key = entry.Substring(2);
			if (entry[0] == 'i')
				values[key] = GetInt(key, 0);
			else if (entry[0] == 'f')
				values[key] = GetFloat(key);
			else
				values[key] = GetString(key, string.Empty);
		}
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath(name)));
		File.WriteAllText(FilePath(name), Json.Serialize(values));
		PlayerPrefs.Save();
	}

	private void Import(string text)
	{
		Dictionary<string, object> values = Json.Deserialize(text) as Dictionary<string, object>;
		if (values == null)
			return;
		foreach (KeyValuePair<string, object> pair in values)
		{
			if (pair.Value is long)
				SetInt(pair.Key, (int)(long)pair.Value);
			else if (pair.Value is double)
				SetFloat(pair.Key, (float)(double)pair.Value);
			else if (pair.Value is string)
				SetString(pair.Key, (string)pair.Value);
		}
	}
}
