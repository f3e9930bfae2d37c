// Stand-in for the engine's PlayerPrefs: keys and values kept in a JSON file, playerprefs.json,
// in the folder that the environment variable PLAYERPREFS_DIR names (by default a PlayerPrefs
// folder beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		public const string FolderVariable = "PLAYERPREFS_DIR";

		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable(FolderVariable);
				if (string.IsNullOrEmpty(folder)) folder = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs");
				return Path.Combine(folder, "playerprefs.json");
			}
		}

		// Read again whenever the setting names another folder.
		static Store Data
		{
			get
			{
				string path = FilePath;
				if (store == null || loadedFrom != path)
				{
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
					loadedFrom = path;
				}
				return store;
			}
		}

		public static bool HasKey(string key)
		{
			Store s = Data;
			return s.ints.ContainsKey(key) || s.strings.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Forget(key);
			Data.ints[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Forget(key);
			Data.strings[key] = value;
		}

		public static void Save()
		{
			string path = FilePath;
			Store s = Data;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(s));
		}

		// A key holds one type of value at a time.
		static void Forget(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
		}
	}
}
