// Stand-in for Unity's engine API: PlayerPrefs, kept as JSON in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Read from the file on first use (and again after the data path changes); written on Save and on
	/// Application.Quit, as Unity writes them.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && loadedFrom == path)
					return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
				{
					PrefsFile file = JsonSerializer.Deserialize<PrefsFile>(File.ReadAllText(path));
					foreach (var p in file.ints)
						values[p.Key] = p.Value;
					foreach (var p in file.floats)
						values[p.Key] = p.Value;
					foreach (var p in file.strings)
						values[p.Key] = p.Value;
				}
				return values;
			}
		}

		/// <summary>The file's form: one map per value type.</summary>
		sealed class PrefsFile
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		/// <summary>clear: empty, not read from the file (until the data path changes); else saved now, read again on next use.</summary>
		internal static void Reset(bool clear)
		{
			if (clear)
			{
				values = new Dictionary<string, object>();
				loadedFrom = FilePath;
			}
			else
			{
				Save();
				values = null;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			if (values == null)
				return;
			PrefsFile file = new PrefsFile();
			foreach (var p in values)
			{
				if (p.Value is int i)
					file.ints[p.Key] = i;
				else if (p.Value is float f)
					file.floats[p.Key] = f;
				else
					file.strings[p.Key] = (string)p.Value;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(file));
		}
	}
}
